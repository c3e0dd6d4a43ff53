/*
 * Gives its entity pixel-exact movement against entities tagged solid, keeping the fractional part
 * of each requested move per axis until it adds up to whole pixels. MoveH and MoveV first test the
 * full rounded step. If that spot is clear, the entity jumps there; otherwise it advances one
 * pixel at a time until the next pixel would overlap a solid. Either way, ending flush against a
 * solid clears that axis's remainder and runs the optional callback. The entity carries the
 * physics tag only while this component is attached.
 */
using System;

using XPunk;
using XPunk.Core;

namespace LudumDare21
{
    public class Physics : Logic
    {
        public delegate void CollisionCallback(Entity other);

        private float hCounter;
        private float vCounter;

        public Physics()
            : base(false)
        {
            hCounter = vCounter = 0;
        }

        public override void Added()
        {
            Entity.AddTag("physics");
        }

        public override void Removed()
        {
            Entity.RemoveTag("physics");
        }

        /// <summary>
        /// Returns true only when the full step was blocked; a clear step that merely ends touching
        /// a solid returns false but still runs the callback, which then receives null.
        /// </summary>
        public bool MoveH(float amount, CollisionCallback callback = null)
        {
            hCounter += amount;
            // Math.Round rounds halves to even by default, so a counter of 0.5 gives no move and
            // keeps its 0.5, while the next 0.5 makes 1.0 and a one-pixel step.
            int move = (int)Math.Round(hCounter);
            hCounter -= move;

            if (move == 0)
            {
                return false;
            }
            
            XPoint moveOne = new XPoint(Math.Sign(move), 0);
            Entity other = Entity.Collides("solid", Entity.Position + new XPoint(move, 0));

            if (other == null)
            {
                Entity.Position.X += move;

                // Probes one pixel further so that a remainder cannot keep building up against a
                // wall.
                if (Entity.Collides("solid", Entity.Position + moveOne) != null)
                {
                    hCounter = 0;

                    if (callback != null)
                    {
                        callback(other);
                    }
                }

                return false;
            }
            else
            {
                int directionCheck = Math.Sign(move);

                // Example: a move of 5 toward a solid 3 pixels away takes three single steps, then
                // the fourth probe hits and the loop stops flush.
                while (move != 0)
                {
                    if (Entity.Collides("solid", Entity.Position + moveOne) != null)
                    {
                        break;
                    }

                    Entity.Position += moveOne;
                    move -= directionCheck;
                }

                hCounter = 0;

                if (callback != null)
                {
                    callback(other);
                }

                return true;
            }
        }

        /// <summary>
        /// Works like MoveH on the vertical axis, with positive amounts moving down, as the probe
        /// in OnGround shows.
        /// </summary>
        public bool MoveV(float amount, CollisionCallback callback = null)
        {
            vCounter += amount;
            int move = (int)Math.Round(vCounter);
            vCounter -= move;

            if (move == 0)
            {
                return false;
            }


            XPoint moveOne = new XPoint(0, Math.Sign(move));
            Entity other = Entity.Collides("solid", Entity.Position + new XPoint(0, move));

            if (other == null)
            {
                Entity.Position.Y += move;

                if (Entity.Collides("solid", Entity.Position + moveOne) != null)
                {
                    vCounter = 0;

                    if (callback != null)
                    {
                        callback(other);
                    }
                }

                return false;
            }
            else
            {
                int directionCheck = Math.Sign(move);

                while (move != 0)
                {
                    if (Entity.Collides("solid", Entity.Position + moveOne) != null)
                    {
                        break;
                    }

                    Entity.Position += moveOne;
                    move -= directionCheck;
                }

                vCounter = 0;

                if (callback != null)
                {
                    callback(other);
                }

                return true;
            }
        }

        /// <summary>
        /// Drops the stored horizontal remainder, so the next MoveH starts from whole pixels only.
        /// </summary>
        public void FlushH()
        {
            hCounter = 0;
        }

        public void FlushV()
        {
            vCounter = 0;
        }

        /// <summary>
        /// True when a solid sits directly one pixel below the entity.
        /// </summary>
        public bool OnGround
        {
            get
            {
                return Entity.Collides("solid", Entity.Position + XPoint.UnitY) != null;
            }
        }
    }
}
