/*
 * Holds a hit callback taking a vector and a flag, set only through the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    [Tracked(false)]
    public class Hittable : Component
    {
        public Action<Vector2, bool> OnHit { get; private set; }

        public Hittable(Action<Vector2, bool> onHit) : base(false, false)
        {
            OnHit = onHit;
        }

    }
}
