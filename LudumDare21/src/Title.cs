/*
 * Title screen entity placed at 320, 192; it shows the title image centred 25 pixels above that
 * point and the how-to image centred 16 pixels below it.
 */
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;

namespace LudumDare21
{
    public class Title : Entity
    {
        public Title()
            : base(320, 192, false, true)
        {
            Depth = Escape.DEPTH_TITLE;

            Image img = new Image(Assets.TexTitle);
            img.Position.X = -img.Texture.Width / 2;
            img.Position.Y = -img.Texture.Height / 2 - 25;

            Add(img);

            img = new Image(Assets.TexHowto);
            img.Position.X = -img.Texture.Width / 2;
            img.Position.Y = -img.Texture.Height / 2 + 16;

            Add(img);
        }
    }
}
