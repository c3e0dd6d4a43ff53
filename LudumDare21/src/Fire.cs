/*
 * Draws a row of 32 orange-red 20x20 squares at y 386, each given a random starting angle and a
 * random scale from 1 to 1.2. Update turns every square a little each frame before the base entity
 * update runs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;
using XPunk.Core.Colliders;

namespace LudumDare21
{
    public enum RisingDir
    {
        Down = 0,
        Up = 1,
        Left = 2,
        Right = 3
    }

    public class Fire : Entity
    {
        private const int AMOUNT = 32;

        private Image[] images;

        public Fire()
            : base(0, 386, true, true, false)
        {
            this.Depth = Escape.DEPTH_FIRE;
            Texture2D tex = XP.CreateRect(Color.OrangeRed, 20, 20);

            images = new Image[AMOUNT];
            for (int i = 0; i < AMOUNT; i++)
            {
                Add(images[i] = new Image(tex));
                // Squares sit 21 pixels apart, so the row runs from x 0 to 651.
                images[i].Position.X = 21 * i;
                // The origin is the centre of the 20x20 texture, so each square spins about its
                // middle.
                images[i].Origin = new Vector2(10, 10);
                images[i].Rotation = (float) (XP.Random.NextDouble() * Math.PI * 2);
                images[i].Scale = Vector2.One * (1f + (float) (XP.Random.NextDouble() * 0.2f));
            }
        }

        public override void Added()
        {
        }

        public override void Removed()
        {
        }

        public override void Update()
        {
            for (int i = 0; i < AMOUNT; i++)
            {
                // Each square turns 0.04 radians per update, all at the same rate.
                images[i].Rotation += 0.04f;
            }

            base.Update();
        }
    }
}
