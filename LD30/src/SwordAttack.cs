/*
 * A pooled, short-lived hitbox that follows a player at a fixed offset. Each frame it calls OnHit
 * with its force on every overlapping Hittable, and it removes itself when its time runs out. The
 * static hit list is shared by all instances, so each target is hit once per volley. Player clears
 * the list before spawning each volley.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    [Pooled]
    public class SwordAttack : Entity
    {
        private Hitbox hitbox;
        private Action<Hittable> hitDo;

        private Player player;
        private Vector2 offset;
        private float counter;
        private Vector2 force;

        public SwordAttack()
        {
            Collider = hitbox = new Hitbox(0, 0, 0, 0);
            // Built once per instance and reused on every Update, so collision checks allocate no
            // closures.
            hitDo = (h) =>
            {
                if (!hitlist.Contains(h))
                {
                    hitlist.Add(h);
                    h.OnHit(force, false);
                }
            };
        }

        public void Initialize(Player player, Vector2 offset, float width, float height, float time, Vector2 force)
        {
            this.player = player;
            this.offset = offset;
            hitbox.Width = width;
            hitbox.Height = height;
            // Centres the box on the entity's position.
            hitbox.Position = new Vector2(-width / 2, -height / 2);
            this.counter = time;
            this.force = force;
        }

        public override void Update()
        {
            // Follows the player before checking collisions, so hits use this frame's position.
            Position = player.Position + offset;

            CollideDoByComponent<Hittable>(hitDo);
            counter -= Engine.DeltaTime;
            if (counter <= 0)
            {
                RemoveSelf();
            }
        }

        #region VWA
        static HashSet<Hittable> hitlist = new HashSet<Hittable>();
        public static void ClearHitList()
        {
            hitlist.Clear();
        }
        #endregion
    }
}
