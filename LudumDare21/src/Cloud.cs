/*
 * Draws one background cloud, cut from the shared cloud sheet at triple scale, that drifts
 * sideways at its own speed and scrolls vertically with the level's LevelMove. Both motions keep
 * fractional remainders, so slow speeds still add up to whole-pixel steps over time. Once the
 * cloud passes the bottom of the 384-pixel-high screen, it is lifted 560 pixels and respawned with
 * a new shape, position, facing and speed.
 */
using System;

using Microsoft.Xna.Framework;

using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;


using Microsoft.Xna.Framework.Graphics;

namespace LudumDare21
{
    public class Cloud : Graphic
    {
        /// <summary>
        /// Source rectangles are in unscaled sheet pixels; at Scale 3 the widest one, 158 pixels,
        /// covers 474 screen pixels.
        /// </summary>
        private static Rectangle[] clouds = new Rectangle[] 
        { 
            new Rectangle(0, 0, 158, 51), 
            new Rectangle(0, 49, 92, 56), 
            new Rectangle(100, 66, 90, 39), 
            new Rectangle(2, 107, 106, 25), 
            new Rectangle(122, 111, 65, 24), 
            new Rectangle(6, 135, 54, 34), 
            new Rectangle(73, 146, 45, 22), 
            new Rectangle(129, 139, 71, 29) 
        };

        private Rectangle clip;
        private Level level;

        private float vCounter;
        private float hCounter;
        private float speed;

        public Cloud(Level level, int y)
            : base(0, y)
        {
            this.level = level;
            Scale.X = Scale.Y = 3;

            respawn();
        }

        public override void Added()
        {

        }

        public override void Removed()
        {

        }

        public override void Update()
        {
            // Example: a vCounter of 0.4 plus a LevelMove.Y of 0.3 gives 0.7, which rounds to a
            // 1-pixel step and leaves -0.3 for the next frame.
            XPoint move = new XPoint();
            vCounter += level.LevelMove.Y;
            move.Y += (int)Math.Round(vCounter);
            vCounter -= move.Y;

            hCounter += speed;
            move.X += (int)Math.Round(hCounter);
            hCounter -= move.X;

            Position += move;

            // Subtracting 560 instead of setting a fixed height keeps any overshoot, so clouds
            // keep their spacing as they wrap.
            if (Position.Y >= 384)
            {
                Position.Y -= 560;
                respawn();
            }
        }

        private void respawn()
        {
            clip = clouds[XP.Random.Next(clouds.Length)];
            // The range runs half the scaled width past each screen edge, so a cloud may start
            // partly or wholly off screen; for the 158-wide shape it runs from -237 up to 876.
            Position.X = XP.Random.Next(-clip.Width * 3 / 2, 640 + clip.Width * 3 / 2);

            FlipX = XP.RandomBool;
            speed = (float) XP.Random.NextDouble() * 0.5f;

            // Clouds on the right half drift left and the rest drift right, at less than 0.5
            // pixels per frame.
            if (Position.X > 320)
            {
                speed *= -1;
            }
        }

        public override void Render(SpriteBatch spriteBatch, float addDepth, XPoint position = default(XPoint))
        {
            spriteBatch.Draw(Assets.TexClouds, position + Position, 
                clip, Color, Rotation, Origin, Scale, effects, 
                base.Entity.Depth + addDepth);
        }
    }
}
