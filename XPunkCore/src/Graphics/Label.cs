/*
 * Graphic that draws a string in a SpriteFont, aligned around its position. The alignment shift is
 * cached in offset, and updateHOffset and updateVOffset recompute it whenever the font, the text
 * or an alignment changes, so Render only has to add it. Width and Height measure the string again
 * on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XPunk.Core.Graphics
{
    public class Label : Graphic
    {
        private SpriteFont spriteFont;
        private string text;
        private HAlign hAlign;
        private VAlign vAlign;
        private Vector2 offset;

        public Label(SpriteFont spriteFont, string text, HAlign hAlign = HAlign.Left, VAlign vAlign = VAlign.Top, int x = 0, int y = 0)
            : base(x, y, false, true)
        {
            this.spriteFont = spriteFont;
            this.text = text;
            this.hAlign = hAlign;
            this.vAlign = vAlign;
            // Both helpers read spriteFont and text, so they have to run after those fields are
            // assigned.
            updateHOffset();
            updateVOffset();
        }

        public float Width
        {
            get { return spriteFont.MeasureString(text).X; }
        }

        public float Height
        {
            get { return spriteFont.MeasureString(text).Y; }
        }

        public SpriteFont SpriteFont
        {
            get { return spriteFont; }
            set
            {
                spriteFont = value;
                updateHOffset();
                updateVOffset();
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                updateHOffset();
                updateVOffset();
            }
        }

        public HAlign HAlign
        {
            get { return hAlign; }
            set
            {
                hAlign = value;
                // Only the horizontal shift depends on HAlign, so the vertical shift is left as it
                // is.
                updateHOffset();
            }
        }

        public VAlign VAlign
        {
            get { return vAlign; }
            set
            {
                vAlign = value;
                updateVOffset();
            }
        }

        private void updateHOffset()
        {
            switch (hAlign)
            {
                case HAlign.Left:
                    offset.X = 0;
                    break;
                case HAlign.Center:
                    // Center shifts left by half the measured width: a string 40 px wide gets
                    // offset.X = -20, so Position marks its middle. Right uses the full width, so
                    // Position marks the right edge.
                    offset.X = -spriteFont.MeasureString(text).X/2;
                    break;
                case HAlign.Right:
                    offset.X = -spriteFont.MeasureString(text).X;
                    break;
            }
        }

        private void updateVOffset()
        {
            switch (vAlign)
            {
                case VAlign.Top:
                    offset.Y = 0;
                    break;
                case VAlign.Center:
                    // The same applies to height: a 16 px tall line gets -8 when centered and -16
                    // when bottom-aligned.
                    offset.Y = -spriteFont.MeasureString(text).Y / 2;
                    break;
                case VAlign.Bottom:
                    offset.Y = -spriteFont.MeasureString(text).Y;
                    break;
            }
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            // position + Position is an XPoint, and it converts implicitly to Vector2 here, so a
            // fractional offset is kept: a 41 px wide centered string shifts by -20.5.
            spriteBatch.DrawString(spriteFont, text, position + Position + offset, Color, Rotation, Origin, Scale, effects, entity.Depth + addDepth);
        }
    }
}
