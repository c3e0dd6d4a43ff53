/*
 * An enemy that keeps the player at mid range and shoots one Tether at a time. Without a tether,
 * it closes in when farther than 360 and fires when within 400 and off cooldown. While a tether is
 * out, it backs away if closer than 360. Otherwise it drifts on a sine bob. The Tether reports
 * back through TetherSnapped and StartTetherCooldown; a hit drops health from 1 to 0, and it spins
 * for a quarter second before exploding.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections.Generic;

namespace LD30
{
    [Tracked(false)]
    public class TetherLord : Enemy
    {
        /// <summary>
        /// Null when no tether is out; Update sets it and the Tether clears it.
        /// </summary>
        public Tether Tether;

        private int health;
        private Vector2 startLocation;
        private Coroutine deathCoroutine;
        private SineWave sine;

        /// <summary>
        /// Seconds left before another tether may be fired.
        /// </summary>
        private float canTetherCounter;

        private Subtexture[] texture;
        private int scaleX;
        private float deadAngle;
        private SineWave scaleSine;
        private Wiggler scaleWiggler;

        /// <summary>
        /// Set when the tether snapped, so the next cooldown is the longer one.
        /// </summary>
        private bool snapped;

        public TetherLord()
        {
            Collider = new Hitbox(64, 64, -32, -32);

            texture = new Subtexture[2];
            texture[0] = LD30Game.Atlas["Enemies/tetherLord"];
            texture[1] = LD30Game.Atlas["Enemies/tetherLordSnap"];

            sine = new SineWave(Calc.Range(Calc.Random, 1f, 2f));
            Add(sine);

            scaleX = 1;
            Add(scaleSine = new SineWave(1f));
            Add(scaleWiggler = Wiggler.Create(0.5f, 3f));
        }

        public override void Initialize(Vector2 position)
        {
            // The entity sits (32, 24) from the given point, while startLocation keeps the
            // unshifted point.
            base.Initialize(position + new Vector2(32, 24));

            startLocation = position;
            health = 1;
            sine.Randomize();
        }

        public override void Update()
        {
            if (canTetherCounter > 0)
            {
                canTetherCounter -= Engine.DeltaTime;
            }

            Vector2 speed = Vector2.Zero;

            if (!Dead)
            {
                var player = Scene.Tracker.GetEntity<Player>();
                if (player != null)
                {
                    var playerLengthSqr = (player.Position - Position).LengthSquared();
                    if (Tether == null)
                    {
                        if (playerLengthSqr > 360 * 360)
                        {
                            speed = Calc.SafeNormalize(player.Position - Position, 400) * GetSpeedMultiplier();
                        }
                        // The ranges overlap, so between 360 and 400 units it both advances and
                        // fires. At 380 it moves in at 400, scaled by GetSpeedMultiplier, and
                        // launches if the cooldown has run out.
                        if (playerLengthSqr <= 400 * 400 && canTetherCounter <= 0)
                        {
                            Tether = Scene.CreateAndAdd<Tether>();
                            Tether.Initialize(this, Calc.Angle(player.Position - Position));
                            scaleWiggler.Start();
                        }
                    }
                    else
                    {
                        if (playerLengthSqr <= 360 * 360)
                        {
                            speed = Calc.SafeNormalize(Position - player.Position, 300) * GetSpeedMultiplier();
                        }
                    }
                }
            }
            else
            {
                // A dead lord spins at 900° per second, or 2.5 turns.
                deadAngle += MathHelper.ToRadians(900) * Engine.DeltaTime;
            }

            // When no chase or retreat was chosen, including while dead, the sine bob becomes the
            // target velocity.
            if (speed == Vector2.Zero)
            {
                speed = new Vector2(sine.Value * 100, sine.ValueOverTwo * 60);
            }
            // Speed eases toward the target at 2000 per second. Knockbacks set directly by OnHit,
            // OnCollide or the tether therefore fade out instead of being overwritten at once.
            Speed = Calc.Approach(Speed, speed, 2000 * Engine.DeltaTime);

            base.Update();
        }

        public override void Render()
        {
            var player = Scene.Tracker.GetEntity<Player>();
            if (player != null)
            {
                var last = scaleX;
                // Turning to face the player starts a wiggle, so flips pop visually.
                scaleX = player.X > X ? 1 : -1;
                if (last != scaleX)
                {
                    scaleWiggler.Start();
                }
            }

            var origin = new Vector2(68, 62);
            // The scale is 1.2, plus up to ±0.1 breathing, plus the wiggle's swing times 0.4.
            var wiggleScale = 1.2f + scaleSine.Value * 0.1f + scaleWiggler.Value * 0.4f;
            var scale = Vector2.One * wiggleScale;
            scale.X *= scaleX;

            // visual crap
            var angle = MathHelper.ToRadians(scaleSine.ValueOverTwo * 20);

            if (Dead)
            {
                angle = deadAngle;
            }
            else
            {
                // While alive, deadAngle follows the current tilt, so the death spin starts from
                // that tilt without a jump.
                deadAngle = angle;
            }

            // The snap texture is shown while a tether is out.
            Draw.Texture(texture[Tether == null ? 0 : 1], Position, Color.White, origin, scale, angle);

            if (Tether != null)
            {
                float thickness = 5;
                var distance = (Tether.Position - Position).Length();
                if (distance > 300f)
                {
                    // The line thins from 5 at 300 units to 1 at 500 and beyond. At 400, the clamp
                    // gives 100/200 = 0.5, so the thickness is 3.
                    thickness = MathHelper.Lerp(5, 1, MathHelper.Clamp(distance - 300f, 0, 200f) / 200f);
                }

                // crappy tether visual
                Draw.Line(Position, Tether.Position, new Color(255, 43, 18), thickness);
            }
        }

        internal override void OnHit(Vector2 force, bool beam)
        {
            if (Tether != null)
            {
                // A hit releases any tether, which then retracts.
                Tether.ForceRelease = true;
            }

            Speed = force * 1.2f;

            health--;
            if (health <= 0)
            {
                // The sound plays only on the hit that first kills it.
                if (!Dead)
                {
                    Sounds.HitEnemy.Play();
                }
                Dead = true;
                Add(deathCoroutine = new Coroutine(Death()));
            }
        }

        internal override void OnCollide(Player player)
        {
            if (!Dead)
            {
                player.Push(Position);
                // Bumping pushes the player and knocks the lord away at 600, but only while alive.
                Speed = Calc.SafeNormalize(Position - player.Position, 600);
            }
        }

        private System.Collections.IEnumerator Death()
        {
            yield return 0.25f;

            // After the quarter-second spin it is replaced by an Explosion, which in turn checks
            // the Hittable components around it.
            Scene.CreateAndAdd<Explosion>().Initialize(Position);
            Remove(deathCoroutine);
            RemoveSelf();
        }

        public void TetherSnapped(Vector2 normal)
        {
            // The lord is flung along the snapped tether's direction at 1200.
            Speed = normal * 1200;
            snapped = true;
        }

        public void StartTetherCooldown(Vector2 normal)
        {
            scaleWiggler.Start();

            // After a snap, the cooldown is 1.5 seconds and there is no recoil. A normal return
            // gives 0.8 seconds and a push of 600 along the tether's final retraction direction.
            if (snapped)
            {
                snapped = false;
                canTetherCounter = 1.5f;
            }
            else
            {
                canTetherCounter = 0.8f;
                Speed = normal * 600;
            }
        }
    }
}
