/*
 * A scrolling pickup that bobs its sprite diagonally on a repeating eased tween and carries the
 * "coin" tag while it is in a scene; Level places coins in rows of three above or below platforms.
 */
using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;
using XPunk.Core.Colliders;
using XPunk.Core.Graphics;
using XPunk.Core.Tweens;

namespace LudumDare21
{
    public class Coin : Mover
    {
        private static XPoint START = new XPoint(-2, -2);
        private const float MOVE = 4f;

        private Image image;

        public Coin(Level level, int x, int y)
            : base(level, x, y, true, false)
        {
            Add(image = new Image(Assets.TexCoin));
            image.Position = START;
            Depth = Escape.DEPTH_ITEMS;
            Collider = new Hitbox(-4, -4, 8, 8);
        }

        public override void Added()
        {
            Tween.Add(new Tween(this, 40, null, updateTween, Ease.cubeInOut, 0, -1, true));

            AddTag("coin");
        }

        public override void Removed()
        {
            // Drops the bobbing tween so it stops driving the image of a coin that has left the
            // scene.
            Tween.ClearOnTarget(this);

            RemoveTag("coin");
        }

        private void updateTween(Tween t)
        {
            // The offset runs from START at t.Value 0 to START plus 4 at 1 on both axes, truncated
            // to whole pixels; at t.Value 0.6 it is -2 + (int)2.4 = 0.
            image.Position = START + XPoint.One * (int)(MOVE * t.Value);
        }
    }
}
