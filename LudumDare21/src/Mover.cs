/*
 * Base for objects carried by the level scroll: each Update moves the entity by Level.LevelMove,
 * keeping fractional remainders so slow speeds still add up to whole-pixel steps, and removes it
 * once it leaves a margin around the screen.
 */
using System;
using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;

namespace LudumDare21
{
    public class Mover : Entity
    {
        protected Level level;

        private float hCounter, vCounter;

        public Mover(Level level, int x, int y, bool visible, bool collidable)
            : base(x, y, true, visible, collidable)
        {
            this.level = level;
        }

        /// <summary>
        /// The screen plus 64 px on each side and below, and 128 px above.
        /// </summary>
        private static Rectangle BOUNDS = new Rectangle(-64, -128, 640 + 128, 384 + 192);
        public override void Update()
        {
            Move(level.LevelMove);

            base.Update();
        }

        public void Move(Vector2 vec)
        {
            hCounter += vec.X;
            // At 0.7 per frame the counter reaches 0.7, moves 1 and keeps -0.3; then 0.4 moves 0;
            // then 1.1 moves 1 again.
            int h = (int)Math.Round(hCounter);
            Position.X += h;
            hCounter -= h;

            vCounter += vec.Y;
            h = (int)Math.Round(vCounter);
            Position.Y += h;
            vCounter -= h;

            if (!Collides(BOUNDS))
            {
                RemoveSelf();
            }
        }
    }
}
