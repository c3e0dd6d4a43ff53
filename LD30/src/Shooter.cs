/*
 * Runs a larger gunner that circles the player at a chosen range and periodically stops to fire a
 * ShooterBullet from its muzzle. Initialize sets a random orbit phase and distance and one point
 * of health, and starts the Attack coroutine. Update steers toward a moving spot near the player,
 * or brakes while aiming. Render computes the facing angle that Attack then uses to place the
 * muzzle. A killing hit sets Dead, and an Alarm 0.3 seconds later spawns an explosion, stops the
 * attack coroutine and removes the entity.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections;
namespace LD30
{
	public class Shooter : Enemy
	{
		private Player targetPlayer;
		private float targetOffset;
		private float targetDistance;
		private Coroutine attackCoroutine;
		private int health;
		private bool aboutToShoot;
		private Subtexture textureIdle;
		private Subtexture[] textureAim;
		private float aimTimer;
		private float deadAngle;
		private float angle;
		private SineWave scaleSine;
		private Wiggler scaleWiggler;
		public Shooter()
		{
			this.Collider = new Hitbox(64f, 64f, -32f, -32f);
			this.textureIdle = LD30Game.Atlas["Enemies/bigShooterIdle"];
			this.textureAim = new Subtexture[2];
			this.textureAim[0] = LD30Game.Atlas["Enemies/bigShooterAim0"];
			this.textureAim[1] = LD30Game.Atlas["Enemies/bigShooterAim1"];
			base.Add(this.scaleSine = new SineWave(1f, 0f));
			base.Add(this.scaleWiggler = Wiggler.Create(0.5f, 3f, null, null, false, false));
		}
		public override void Initialize(Vector2 position)
		{
			base.Initialize(position);
			// With health at 1, the first OnHit kills it.
			this.health = 1;
			this.targetOffset = Calc.NextFloat(Calc.Random, MathHelper.TwoPi);
			this.targetDistance = Calc.Range(Calc.Random, 320, 360);
			base.Add(this.attackCoroutine = new Coroutine(this.Attack()));
		}
		public override void Update()
		{
			if (this.aboutToShoot)
			{
				// While aiming it brakes at 4000 units per second, so it stands still well before
				// the 0.5-second aim ends.
				this.Speed = Calc.Approach(this.Speed, Vector2.Zero, 4000f * Engine.DeltaTime);
			}
			else if (!this.Dead)
			{
				this.targetPlayer = base.Scene.Tracker.GetEntity<Player>();
				if (this.targetPlayer != null)
				{
					this.targetOffset += Engine.DeltaTime * MathHelper.Pi / 2f;
					// The orbit radius swings 16 units around targetDistance; targetOffset
					// advances pi/2 per second, giving one cycle every 4 seconds.
					float dist = this.targetDistance + (float)Math.Sin(this.targetOffset) * 16f;
					Vector2 from = Calc.SafeNormalize(this.Position - this.targetPlayer.Position, 1f);
					Vector2 wanted = this.targetPlayer.Position + from * dist;
					// Shifts the goal sideways along the perpendicular (-from.Y, from.X) by up to
					// 16 units, a slower drift driven by a quarter of targetOffset.
					wanted += new Vector2(-from.Y, from.X) * (float)Math.Cos(Math.Sin(this.targetOffset / 4f) * 2f * MathHelper.Pi) * 16f;
					// Heads for the goal at 400 units per second scaled by GetSpeedMultiplier,
					// with steering capped at 4000 units per second of change.
					this.Speed = Calc.Approach(this.Speed, Calc.SafeNormalize(wanted - this.Position, 400f * base.GetSpeedMultiplier()), 4000f * Engine.DeltaTime);
				}
			}
			else
			{
				// Dead shooters spin and keep their knockback Speed unchanged until Die removes
				// them.
				this.deadAngle += 18.84956f * Engine.DeltaTime;
			}
			base.Update();
		}
		public IEnumerator Attack()
		{
            while (true)
            {
                yield return Calc.Range(Calc.Random, 1.5f, 3f);
                this.aboutToShoot = true;
                this.scaleSine.Rate *= 5f;
                yield return 0.5f;
                this.aboutToShoot = false;
                this.scaleSine.Rate /= 5f;
                // Fires only if still alive, the player cached by Update exists and isn't dead,
                // and it is within 800 units (640000 is 800 squared).
                if (!this.Dead && this.targetPlayer != null && this.targetPlayer.State.State != Player.ST_DEAD)
                {
                    if ((this.Position - this.targetPlayer.Position).LengthSquared() <= 640000f)
                    {
                        ShooterBullet shooterBullet = base.Scene.CreateAndAdd<ShooterBullet>();
                        Vector2 bulletPos = new Vector2(35f, 5f);
                        this.scaleWiggler.Start();
                        this.Speed = Calc.SafeNormalize(this.Position - this.targetPlayer.Position, 1000f);
                        // The muzzle offset (35, 5) is rotated by the angle Render last computed,
                        // so the bullet leaves from the side facing the player.
                        bulletPos = Calc.Rotate(bulletPos, this.angle);
                        shooterBullet.Initialize(this.Position + bulletPos);
                        shooterBullet.Shoot(Calc.SafeNormalize(this.targetPlayer.Position - this.Position));
                    }
                }
                yield return 0;
            }
		}
		public override void Render()
		{
			float scale = 1.2f + 0.05f * this.scaleSine.Value + 0.4f * this.scaleWiggler.Value;
			this.angle = 0f;
			Player player = base.Scene.Tracker.GetEntity<Player>();
			if (player != null)
			{
				this.angle = (float)Math.Atan2(player.Y - base.Y, player.X - base.X);
			}
			if (this.Dead)
			{
				this.angle = this.deadAngle;
			}
			else
			{
				this.deadAngle = this.angle;
			}
			if (this.aboutToShoot)
			{
				// aimTimer grows by 0.05 per Render call, so the two aim frames swap every 20
				// calls and the index stays 0 or 1.
				this.aimTimer += 0.05f;
				if ((int)this.aimTimer > 1)
				{
					this.aimTimer = 0f;
				}
				Draw.TextureCentered(this.textureAim[(int)this.aimTimer], this.Position, Color.White, Vector2.One * scale, this.angle);
				return;
			}
			Draw.TextureCentered(this.textureIdle, this.Position, Color.White, scale, this.angle);
		}
		internal override void OnHit(Vector2 force, bool beam)
		{
			// Every hit applies 1.2 times the force as knockback, including hits after death.
			this.Speed = force * 1.2f;
			this.health--;
			if (this.health <= 0)
			{
				if (!this.Dead)
				{
					Sounds.HitEnemy.Play();
				}
				this.Dead = true;
				// Death is delayed through an Alarm; Die also stops attackCoroutine before
				// removing the entity.
				Alarm.Set(this, 0.3f, this.Die, Alarm.AlarmMode.Oneshot);
			}
		}
		internal override void OnCollide(Player player)
		{
			if (!this.Dead)
			{
				player.Push(this.Position);
				this.Speed = Calc.SafeNormalize(this.Position - player.Position, 600f);
				this.scaleWiggler.Start();
			}
		}
		private void Die()
		{
			base.Scene.CreateAndAdd<Explosion>().Initialize(this.Position);
			base.Remove(this.attackCoroutine);
			this.RemoveSelf();
		}
	}
}
