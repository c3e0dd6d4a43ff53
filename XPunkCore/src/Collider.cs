using Microsoft.Xna.Framework;

namespace XPunk.Core
{
    /// <summary>
    /// A basic collider.
    /// </summary>
    public class Collider
    {
        /// <summary>
        /// Offset of the collision box from the owning entity's position, not world coordinates.
        /// </summary>
        public Rectangle Mask;
        internal Entity entity;
        
        /// <summary>
        /// Creates a new Collider component for an Entity.
        /// </summary>
        /// <param name="width">Collider width.</param>
        /// <param name="height">Collider height.</param>
        /// <param name="x">X offset.</param>
        /// <param name="y">Y offset.</param>
        public Collider(int x, int y, int width, int height)
        {
            Mask.X = x;
            Mask.Y = y;
            Mask.Width = width;
            Mask.Height = height;
        }
        
        /// <summary>
        /// Gets the actual collider mask, relative to the position of the Entity.
        /// </summary>
        public Rectangle ActualMask
        {
            // Shifts the mask by the entity's position and keeps its size. With Mask.X = 4 and the
            // entity at X = 10, the result starts at X = 14.
            get { return new Rectangle(Mask.X + entity.Position.X, Mask.Y + entity.Position.Y, Mask.Width, Mask.Height); }
        }
        
        /// <summary>
        /// Checks if this collider collides with another.
        /// </summary>
        /// <param name="other">The other collider.</param>
        /// <returns>If they overlap.</returns>
        public virtual bool Collides(Collider other)
        {
            return false;
        }
        
        /// <summary>
        /// Checks if this collider collides with a specified rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>If they overlap.</returns>
        public virtual bool Collides(Rectangle rect)
        {
            return false;
        }
        
        /// <summary>
        /// Checks if this collider collides with a specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>If they overlap.</returns>
        public virtual bool Collides(Point point)
        {
            return false;
        }
    }
}
