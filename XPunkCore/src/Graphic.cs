/*
 * Drawable component holding the transform and tint that Image and Label use: position offset,
 * color, rotation, origin, scale, and flip flags stored as SpriteEffects. Positions compose by
 * addition, so a graphic is drawn at the offset passed to Render plus its own Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core
{
    public class Graphic : Component
    {
        public XPoint Position;
        public Color Color;
        public float Rotation;
        public Vector2 Origin, Scale;
        protected SpriteEffects effects;

        /// <summary>
        /// These defaults leave the drawing unchanged: white tint, no rotation, unit scale and no
        /// flip.
        /// </summary>
        public Graphic(int x = 0, int y = 0, bool active = true, bool visible = true) : base(active, visible)
        {
            Position.X = x;
            Position.Y = y;

            Color = Color.White;
            Rotation = 0;
            Origin = Vector2.Zero;
            Scale = Vector2.One;
            effects = SpriteEffects.None;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            // Passes the offset on with Position added; the base Render does nothing with it.
            base.Render(spriteBatch, addDepth, position + Position);
        }
        
        public bool FlipX
        {
            // The vertical bit is masked out first, so this is true whenever the horizontal bit is
            // set, whatever FlipY is.
            get { return (effects & ~SpriteEffects.FlipVertically) == SpriteEffects.FlipHorizontally; }
            set
            {
                if (value)
                {
                    effects |= SpriteEffects.FlipHorizontally;
                }
                else
                {
                    effects &= ~SpriteEffects.FlipHorizontally;
                }
            }
        }

        public bool FlipY
        {
            get { return (effects & ~SpriteEffects.FlipHorizontally) == SpriteEffects.FlipVertically; }
            set
            {
                if (value)
                {
                    effects |= SpriteEffects.FlipVertically;
                }
                else
                {
                    effects &= ~SpriteEffects.FlipVertically;
                }
            }
        }

        public float Alpha
        {
            get { return Color.A / 255f; }
            // The value is stored in the tint's alpha byte and the cast truncates, so 0.5 gives
            // 127, which reads back as about 0.498.
            set { Color.A = (byte)(255f * value); }
        }
    }
}
