/*
 * An enemy that chases the player, weaving sideways on a sine wave. Its sprite faces the direction
 * it is steering toward and wiggles whenever it flips. Once hit, it flies off with the given
 * force, spins, and 0.25 s later explodes and removes itself. Update computes targetSpeed, and
 * Render reads that value to pick the facing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    public class LittlePenguin : Enemy
    {
        private Coroutine deathCoroutine;
        private SineWave sine;
        private Subtexture texture;
        private Subtexture textureDead;
        private int scaleX;
        private float deadAngle;
        private SineWave scaleSine;
        private Wiggler scaleWiggler;
        private Vector2 targetSpeed;

        public LittlePenguin()
        {
            // The box is offset 12 down. Render centres the sprite at Position + (24, 24).
            Collider = new Hitbox(48, 48, 0, 12);

            // A random frequency and phase keep several penguins from weaving in step.
            sine = new SineWave(Calc.Range(Calc.Random, 1, 2));
            texture = LD30Game.Atlas["Enemies/littlePenguin"];
            textureDead = LD30Game.Atlas["Enemies/littlePenguinDead"];
            sine.Randomize();
            Add(sine);

            scaleX = 1;
            scaleSine = new SineWave(0.5f);
            Add(scaleSine);
            scaleWiggler = Wiggler.Create(0.5f, 3, null, null, false, false);
            Add(scaleWiggler);
        }

        public override void Update()
        {
            // Reset every frame, so a dead penguin's speed decays toward zero.
            targetSpeed = Vector2.Zero;

            if (!Dead)
            {
                var player = Scene.Tracker.GetEntity<Player>();
                if (player != null)
                {
                    // Chase speed is at least 300 units/s (200 × 1.5). A multiplier of 2 gives
                    // 400.
                    targetSpeed = Calc.SafeNormalize(player.Position - Position, 200f * Math.Max(1.5f, GetSpeedMultiplier()));
                    // The sideways weave adds up to ±200, perpendicular to the line toward the
                    // player.
                    targetSpeed += Calc.SafeNormalize(Calc.Perpendicular(player.Position - Position), sine.Value * 200f);
                }
            }

            // Acceleration is capped at 2000 units/s², so going from rest to 300 takes 0.15 s.
            Speed = Calc.Approach(Speed, targetSpeed, 2000f * Engine.DeltaTime);
            
            if (Dead)
                deadAngle += MathHelper.TwoPi * 3 * Engine.DeltaTime;

            base.Update();
        }

        public override void Render()
        {
            int lastScaleX;
            // Facing is updated here in Render, and a flip starts the scale wiggle.
            if (!Dead && targetSpeed.X != 0)
            {
                lastScaleX = scaleX;
                scaleX = Math.Sign(targetSpeed.X);
                if (scaleX != lastScaleX)
                    scaleWiggler.Start();
            }

            float angle;
            if (Dead)
                angle = deadAngle;
            else
                angle = deadAngle = sine.Value * 30 * Calc.DegToRad * scaleX;

            // The base scale is 1.2, with a ±0.05 breathing pulse and up to 0.2 of wiggle. X is
            // negated when facing left.
            Draw.Texture(Dead ? textureDead : texture, Position + new Vector2(24, 24), Color.White, new Vector2(35, 32), new Vector2(scaleX, 1) * (1.2f + 0.05f * scaleSine.Value + 0.2f * scaleWiggler.Value), angle);
        }

        internal override void OnHit(Vector2 force, bool beam)
        {
            if (!Dead)
                Sounds.HitEnemy.Play();
            // The hit force replaces the current velocity outright.
            Speed = force;
            Dead = true;
            Add(deathCoroutine = new Coroutine(Death()));
        }

        internal override void OnCollide(Player player)
        {
            if (!Dead)
         {
                player.Hurt(Position);
             // The penguin is knocked away from the player at 1000 units/s, and Update then steers
             // it back.
             Speed = Calc.SafeNormalize(Position - player.Position, 1000);
             scaleWiggler.Start();
         }
        }

        private IEnumerator Death()
        {
            yield return 0.25f;
            Scene.CreateAndAdd<Explosion>().Initialize(Position);
            Remove(deathCoroutine);
            RemoveSelf();
        }
    }
}
