/*
 * Rectangle collider whose tests all use its ActualMask: rectangles by intersection, points by
 * containment, and other colliders only when they are Hitboxes, any other kind raising
 * NotSupportedException.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace XPunk.Core.Colliders
{
    public class Hitbox : Collider
    {
        public Hitbox(int x, int y, int width, int height)
            : base(x, y, width, height)
        {
        }

        public Hitbox(int width, int height)
            : base(0, 0, width, height)
        {
        }

        public override bool Collides(Collider other)
        {
            if(other is Hitbox)
            {
                return Collides(other.ActualMask);
            }
            throw new NotSupportedException();
        }

        public override bool Collides(Rectangle rect)
        {
            return ActualMask.Intersects(rect);
        }

        public override bool Collides(Point point)
        {
            return ActualMask.Contains(point);
        }
    }
}
