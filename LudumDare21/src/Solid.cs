/*
 * A rectangular blocking entity tagged solid, drawn as a nine-slice tilemap of 8-pixel tiles taken
 * from a 3 by 3 tile sheet. Each Update moves it by its own Speed plus the level's LevelMove,
 * keeping fractional remainders per axis. Before it moves, it pushes the player out of its path,
 * or carries the player along when the player rides its top or clings to it. It removes itself
 * once its hitbox no longer overlaps the play bounds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XPunk;
using XPunk.Core;
using XPunk.Core.Colliders;
using XPunk.Core.Graphics;

namespace LudumDare21
{
    public class Solid : Entity
    {
        private float hCounter;
        private float vCounter;

        protected Level level;
        protected Player player;
        protected Tilemap tilemap;

        /// <summary>
        /// The 640 by 384 screen widened to x from -8 to 648 and y from -32 to 392, so solids may
        /// sit partly off screen, mostly above it, without being removed.
        /// </summary>
        private static Rectangle BOUNDS = new Rectangle(-8, -32, 640 + 16, 384 + 8 + 32);

        public Vector2 Speed;

        public Solid(Level level, Player player, Texture2D tiles, int x, int y, int width, int height)
            : base(x, y)
        {
            this.level = level;
            this.player = player;

            Depth = Escape.DEPTH_BLOCKS;

            Collider = new Hitbox(width, height);

            // Width and height are in pixels and divided down to whole tiles, so a size that is
            // not a multiple of 8 leaves the hitbox larger than the drawn tiles.
            int widthT = width / 8;
            int heightT = height / 8;

            Tilemap map = new Tilemap(width, height, 8, 8);
            tilemap = map;

            // Corners take the corner tiles of the sheet; the loops below fill the top and bottom
            // edges, then the left and right edges, then the interior with the centre tile.
            map.SetTile(tiles, 0, 0, 0, 0);
            map.SetTile(tiles, 2, 0, widthT - 1, 0);
            map.SetTile(tiles, 0, 2, 0, heightT - 1);
            map.SetTile(tiles, 2, 2, widthT - 1, heightT - 1);

            if (widthT > 2)
            {
                for (int i = 1; i < widthT - 1; ++i)
                {
                    map.SetTile(tiles, 1, 0, i, 0);
                    map.SetTile(tiles, 1, 2, i, heightT - 1);
                }
            }
            if (heightT > 2)
            {
                for (int i = 1; i < heightT - 1; ++i)
                {
                    map.SetTile(tiles, 0, 1, 0, i);
                    map.SetTile(tiles, 2, 1, widthT - 1, i);
                }
            }
            if (widthT > 2 && heightT > 2)
            {
                for (int i = 1; i < widthT - 1; ++i)
                {
                    for (int j = 1; j < heightT - 1; ++j)                    
                    {   
                        map.SetTile(tiles, 1, 1, i, j);
                    }
                }
            }

            Add(map);
        }

        public override void Added()
        {
            AddTag("solid");
        }

        public override void Removed()
        {
            RemoveTag("solid");
        }

        public override void Update()
        {
            Move(Speed + level.LevelMove);

            base.Update();
        }

        /// <summary>
        /// The hitbox grown by one pixel on each side, so a player resting flush against any face
        /// counts as touching.
        /// </summary>
        protected Rectangle touchRect
        {
            get { return new Rectangle(Collider.ActualMask.X - 1, Collider.ActualMask.Y - 1, Collider.ActualMask.Width + 2, Collider.ActualMask.Height + 2); }
        }
		
		public void Move(Vector2 m)
		{
			Move(m.X, m.Y);
		}

        public void Move(float h, float v)
        {
            XPoint move = new XPoint();
            hCounter += h;
            move.X += (int)Math.Round(hCounter);
            hCounter -= move.X;

            vCounter += v;
            move.Y += (int)Math.Round(vCounter);
            vCounter -= move.Y;

            // With no whole-pixel step this frame, there is nothing to push or carry.
            if (move == XPoint.Zero)
            {
                return;
            }

            if (!player.Dead)
            {
                // The player is in the path. This solid is lifted far away so the player's own
                // solid checks ignore it; then the player is shoved the full step, and Squish runs
                // if another solid blocks it. The vertical shove is skipped if the horizontal one
                // killed the player.
                if (Collides(player, Position + move))
                {
                    Position.Y -= 10000;
                    player.Physics.MoveH(move.X, player.Squish);

                    if (!player.Dead)
                    {
                        player.Physics.MoveV(move.Y, player.Squish);
                    }

                    Position.Y += 10000;
                }
                else if (player.Clinging)
                {
                    // Shifting this solid one pixel toward the clinging player shows whether the
                    // player holds this solid rather than another one; if so, the player is
                    // carried along.
                    if (player.Clingdir == ClingDir.Top && Collides(player, Position + XPoint.UnitY)
                        || player.Clingdir == ClingDir.Right && Collides(player, Position - XPoint.UnitX)
                        || player.Clingdir == ClingDir.Left && Collides(player, Position + XPoint.UnitX))
                    {
                        Position.Y -= 10000;

                        player.Physics.MoveH(move.X);
                        player.Physics.MoveV(move.Y);

                        Position.Y += 10000;
                    }
                }
                else
                {
                    // A player standing on top is carried; moving the player before the solid
                    // keeps the player resting on the surface whether the solid goes up or down.
                    if (Collides(player, Position - XPoint.UnitY))
                    {
                        Position.Y -= 10000;

                        player.Physics.MoveH(move.X);
                        player.Physics.MoveV(move.Y);

                        Position.Y += 10000;
                    }
                }
            }

            Position += move;

            // Once the hitbox no longer overlaps the widened bounds, the solid removes itself.
            if (!Collides(BOUNDS))
            {
                RemoveSelf();
            }

        }
    }
}
