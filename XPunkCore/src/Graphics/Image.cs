/*
 * Graphic that draws a region of a texture. ClipRect defaults to the full texture bounds. Render
 * draws that region at the incoming position plus Position, at a layer depth equal to the entity's
 * depth plus addDepth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Graphics
{
    public class Image : Graphic
    {
        public Rectangle ClipRect;

        private Texture2D texture;

        public Image(Texture2D texture, Rectangle? clipRect = null, int x = 0, int y = 0)
            : base(x, y, false, true)
        {
            this.texture = texture;
            this.ClipRect = clipRect ?? texture.Bounds;
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            spriteBatch.Draw(texture, position + Position, ClipRect, Color, Rotation, Origin, Scale, effects, entity.Depth + addDepth);
            return;
        }

        public Texture2D Texture
        {
            get { return texture; }
        }
    }
}
