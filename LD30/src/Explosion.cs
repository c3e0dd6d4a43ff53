/*
 * Creates a short-lived blast that, once added to a scene, knocks back each tracked Hittable whose
 * entity both overlaps its square hitbox and lies within Radius of its centre, then plays one of
 * two explosion sounds. On Awake it scatters dust particles, and Update removes it after its
 * six-frame animation ends.
 */
using Microsoft.Xna.Framework;
using System;
using Monocle;
using Microsoft.Xna.Framework.Audio;

namespace LD30
{
    [Pooled, Tracked(false)]
    public class Explosion : Entity
    {
        private const float HitForce = 1000;
        private const float Radius = 128;
        private const float PushRadius = 32;

        private Sprite<int> sprite;

        public Explosion()
        {
            Depth = 5;
            // The 256-unit square is centred on Position and acts as the broad test; CanHit then
            // narrows it to a circle, so a target offset by (100, 100) overlaps the box but is not
            // hit, because 20000 > 128².
            Collider = new Hitbox(256, 256, -128, -128);

            Add(sprite = new Sprite<int>(LD30Game.PlanetAtlas["explosion"], 256, 256, 0));
            sprite.Add(0, 0.1f, false, 0, 1, 2, 3, 4, 5);
            sprite.CenterOrigin();
        }

        public void Initialize(Vector2 position)
        {
            Position = position;

            sprite.Play(0, true);
            sprite.Rotation = Calc.Random.NextFloat(MathHelper.TwoPi);
        }

        public override void Added(Scene scene)
        {
            base.Added(scene);

            foreach (var hittable in scene.Tracker.GetComponents<Hittable>())
            {
                if (CollideCheck(hittable.Entity) && CanHit(hittable.Entity.Position))
                {
                    // The force points from the blast to the target with length HitForce; a target
                    // at exactly the same point is pushed straight up instead.
                    hittable.OnHit(Calc.SafeNormalize(hittable.Entity.Position - Position, -Vector2.UnitY, HitForce), false);
                }
            }

            Sounds.Explosion[Calc.Choose(Calc.Random, 0, 1)].Play();
        }

        public override void Awake(Scene scene)
        {
            base.Awake(scene);

            var dust = 25;
            for (int i = 0; i < dust; i++)
            {
                // Get a position that is somewhere within this circle
                var angle = Calc.Random.NextFloat(MathHelper.TwoPi);
                var position = Position + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Calc.Random.NextFloat(Radius);

                // Integer division groups the dust delays: i 0–9 start at 0, i 10–19 at 0.05 and i
                // 20–24 at 0.1 seconds. Each particle starts at the centre and heads for its
                // random point.
                scene.CreateAndAdd<Dust>().Initialize(Position, position, Color.White, i / 10 * 0.05f);
            }
        }

        public override void Update()
        {
            if (sprite.Finished)
            {
                RemoveSelf();
            }

            base.Update();
        }

        private bool CanHit(Vector2 position)
        {
            return (position - Position).LengthSquared() <= Radius * Radius;
        }
    }
}
