/*
 * Scrolling spring placed on a platform top, with an 8x8 hitbox and the "spring" tag while in a
 * scene; Bounce plays the four-frame sequence 0, 1, 2, 1.
 */
using XPunk;
using XPunk.Core;
using XPunk.Core.Colliders;
using XPunk.Core.Graphics;

namespace LudumDare21
{
    public class Spring : Mover
    {
        private Spritemap sprite;

        public Spring(Level level, int x, int y)
            : base(level, x, y, true, false)
        {
            sprite = new Spritemap(Assets.TexSpring, 8, 8);
            sprite.Define("spring", new uint[] { 0, 1, 2, 1 }, 6, false);
            // Frame 0 stays on screen until Bounce plays the sequence.
            sprite.Frame = 0;
            Add(sprite);

            Collider = new Hitbox(8, 8);
        }

        public override void Added()
        {
            AddTag("spring");
        }

        public override void Removed()
        {
            RemoveTag("spring");
        }

        public void Bounce()
        {
            sprite.Play("spring", false);
        }
    }
}
