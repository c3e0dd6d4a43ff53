/*
 * A Solid platform that triggers once, when the player touches the one-pixel ring around it. It
 * plays the shake sound and jitters its tiles up and down each frame for a delay. Then it sets its
 * Speed along its direction through a tween. Solid's Update adds that Speed to the level scroll,
 * and Solid removes the platform once it leaves the play bounds.
 */
using Microsoft.Xna.Framework.Graphics;

using XPunk;
using XPunk.Core.Tweens;
using XPunk.Core.Graphics;

namespace LudumDare21
{
    public class Rising : Solid
    {
        private RisingDir dir;

        private bool shaking;
        private bool stepped;

        public Rising(Level level, Player player, RisingDir dir, int x, int y, int width, int height)
            : base(level, player, dir == RisingDir.Up ? Assets.TexRising : (dir == RisingDir.Down ? Assets.TexFalling : Assets.TexMoving), x, y, width, height)
        {
            this.dir = dir;

            // Rightward platforms reuse the sideways texture, mirrored.
            if (dir == RisingDir.Right)
            {
                tilemap.FlipX = true;
            }
        }

        public override void Update()
        {
            if (!stepped)
            {
                if (player.Collides(touchRect))
                {
                    Assets.SndShake.Play();

                    tilemap.Position = new XPoint(0, -1);

                    stepped = true;
                    shaking = true;

                    // Shake delay given to the tween: 60 for falling, 40 for rising and 20 for
                    // sideways platforms.
                    if (dir == RisingDir.Down)
                    {
                        Tween.Add(new Tween(this, 30 * 2, drop));
                    }
                    else if (dir == RisingDir.Up)
                    {
                        Tween.Add(new Tween(this, 30 * 2 - 20, drop));
                    }
                    else
                    {
                        Tween.Add(new Tween(this, 30 * 2 - 40, drop));
                    }
                }
            }
            else
            {
                if (shaking)
                {
                    // Flipping the sign swaps the tile offset between one pixel up and one pixel
                    // down; only the drawing moves, not the hitbox.
                    tilemap.Position *= -1;
                }
            }

            base.Update();
        }

        private void drop()
        {
            tilemap.Position = XPoint.Zero;
            shaking = false;

            Tween.Add(new Tween(this, 30, null, gravity, null, 10));
        }

        /// <summary>
        /// Scales the tween value into Speed: times 3 upward, 1.8 downward, 3 rightward, and 3
        /// leftward for any other direction.
        /// </summary>
        private void gravity(Tween t)
        {
            if (dir == RisingDir.Up)
            {
                Speed.Y = t.Value * 3 * -1;
            }
            else if (dir == RisingDir.Down)
            {
                Speed.Y = t.Value * 1.8f;
            }
            else if (dir == RisingDir.Right)
            {
                Speed.X = t.Value * 3;
            }
            else
            {
                Speed.X = t.Value * 3 * -1;
            }
        }
    }
}
