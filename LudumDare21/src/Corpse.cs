/*
 * Dead-player sprite that sinks off screen: a 100-step back-in tween pushes it 400 px below where
 * it started and removes it when it finishes, and that removal lets Level accept a restart.
 */
using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;
using XPunk.Core.Tweens;

namespace LudumDare21
{
    public class Corpse : Entity
    {
        private int startY;

        public Corpse(int x, int y)
            : base(x, y, false, true, false)
        {
            Depth = Escape.DEPTH_CORPSE;

            startY = y;

            Add(new Image(Assets.TexPlayer, new Rectangle(84, 32, 12, 16), -2, -4));
        }

        public override void Added()
        {
            Tween.Add(new Tween(this, 100, RemoveSelf, updateTween, Ease.backIn));
        }

        /// <summary>
        /// Setting CanQuit here makes Level's restart key wait until the fall has finished.
        /// </summary>
        public override void Removed()
        {
            (Scene as Level).CanQuit = true;
        }

        private void updateTween(Tween t)
        {
            Position.Y = startY + (int)(400 * t.Value);
        }
    }
}
