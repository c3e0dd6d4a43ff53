/*
 * Runs a charging enemy whose step is held in chargeState: 0 stalks the player with a sideways
 * weave, 1 stops and aims for 0.3 seconds, and 2 lunges for 0.5 seconds before an 0.8-second
 * cooldown back in state 0. Each Update sets targetSpeed for the current step, then eases Speed
 * and lookAngle toward it before the base Update moves the entity. Hits knock it back and kill it
 * through a delayed death coroutine, and contact hurts the player instead of pushing.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections;
namespace LD30
{
	public class Charger : Enemy
	{
		private Coroutine deathCoroutine;
		private SineWave sine;
		private Subtexture texture;
		private Subtexture textureDead;
		private float deadAngle;
		private SineWave scaleSine;
		private Wiggler scaleWiggler;
		private Vector2 targetSpeed;
		private Wiggler angleWiggler;
		private int chargeState;
		private float lookAngle;
		private float chargeCounter;
		public Charger()
		{
			this.Collider = new Hitbox(100f, 100f, -50f, -50f);
			this.sine = new SineWave(Calc.Range(Calc.Random, 1f, 2f), 0f);
			this.texture = LD30Game.Atlas["Enemies/charger"];
			this.textureDead = LD30Game.Atlas["Enemies/chargerDead"];
			this.sine.Randomize();
			base.Add(this.sine);
			base.Add(this.scaleSine = new SineWave(0.5f, 0f));
			base.Add(this.scaleWiggler = Wiggler.Create(0.5f, 3f, null, null, false, false));
			base.Add(this.angleWiggler = Wiggler.Create(0.3f, 6f, null, null, false, false));
		}
		public override void Added(Scene scene)
		{
			base.Added(scene);
			this.lookAngle = Calc.Angle(base.SpecScene.Camera.Position - this.Position);
		}
		public override void Update()
		{
			// Reset every frame, so any step that sets no target (aiming, death, or no player
			// present) brakes Speed toward zero.
			this.targetSpeed = Vector2.Zero;
			if (!this.Dead)
			{
				Player player = base.Scene.Tracker.GetEntity<Player>();
				if (player != null)
				{
					if (this.chargeState == 0)
					{
						this.targetSpeed = Calc.SafeNormalize(player.Position - this.Position, 200f * base.GetSpeedMultiplier());
						// Adds a sideways weave perpendicular to the line to the player, scaled by
						// the sine value times 200.
						this.targetSpeed += Calc.SafeNormalize(Calc.Perpendicular(player.Position - this.Position), this.sine.Value * 200f);
						if (this.chargeCounter > 0f)
						{
							this.chargeCounter -= Engine.DeltaTime;
						}
						else if (Vector2.DistanceSquared(player.Position, this.Position) <= 122500f)
						{
							this.scaleWiggler.Start();
							this.angleWiggler.Start();
							this.targetSpeed = Vector2.Zero;
							this.chargeState = 1;
							this.chargeCounter = 0.3f;
						}

					}
					else if (this.chargeState == 1)
					{
						// Turns toward the player by up to 3.49 radians per update while the
						// target stays zero, so the Charger brakes as it aims.
						this.lookAngle = Calc.AngleApproach(this.lookAngle, Calc.Angle(player.Position - this.Position), 3.49065852f);
						this.chargeCounter -= Engine.DeltaTime;
						if (this.chargeCounter <= 0f)
						{
							this.chargeState = 2;
							this.chargeCounter = 0.5f;
							// The launch speed is assigned directly instead of eased, so the lunge
							// starts at the full 1000 units per second.
							this.Speed = (this.targetSpeed = Calc.AngleToVector(this.lookAngle, 1000f));
						}

					}
					else if (this.chargeState == 2)
					{
						this.targetSpeed = this.Speed;
						// During the lunge the target trails the current speed, losing 300 units
						// per second, so the 2000 rate below never limits it and the charge slows
						// from 1000 to 850 over its 0.5 seconds.
						this.targetSpeed = Calc.Approach(this.targetSpeed, Vector2.Zero, 300f * Engine.DeltaTime);
						this.chargeCounter -= Engine.DeltaTime;
						if (this.chargeCounter <= 0f)
						{
							this.chargeCounter = 0.8f;
							this.chargeState = 0;
						}

					}
				}
			}
			if (this.targetSpeed != Vector2.Zero)
			{
				// Turns the facing toward the direction of travel at up to 1.745 radians (100
				// degrees) per second; skipped while the target is zero, which keeps the aim set
				// in state 1.
				this.lookAngle = Calc.AngleApproach(this.lookAngle, Calc.Angle(this.targetSpeed), 1.74532926f * Engine.DeltaTime);
			}
			this.Speed = Calc.Approach(this.Speed, this.targetSpeed, 2000f * Engine.DeltaTime);
			if (this.Dead)
			{
				this.deadAngle += 18.84956f * Engine.DeltaTime;
			}
			base.Update();
		}
		public override void Render()
		{
			Subtexture texture = this.Dead ? this.textureDead : this.texture;
			float scale = 1.4f + 0.05f * this.scaleSine.Value + 0.2f * this.scaleWiggler.Value;
			float rotation;
			if (this.Dead)
			{
				rotation = this.deadAngle;
			}
			else
			{
				rotation = this.lookAngle + this.angleWiggler.Value * 30f * Calc.DegToRad;
				// Stores the live rotation so the death spin starts from the last pose instead of
				// jumping.
				this.deadAngle = rotation;
			}
			Draw.TextureCentered(texture, this.Position, Color.White, Vector2.One * scale, rotation);
		}
		internal override void OnHit(Vector2 force, bool beam)
		{
			this.Speed = force;
			// Resetting the step cancels any wind-up or lunge, but chargeCounter keeps whatever
			// value it had.
			this.chargeState = 0;
			if (!this.Dead)
			{
				// The sound plays only on the hit that kills it, not on later hits to the already
				// dead body.
				Sounds.HitEnemy.Play();
			}
			this.Dead = true;
			base.Add(this.deathCoroutine = new Coroutine(this.Death()));
		}
		internal override void OnCollide(Player player)
		{
			if (!this.Dead)
			{
				player.Hurt(this.Position);
				this.Speed = Calc.SafeNormalize(this.Position - player.Position, 1000f);
				this.scaleWiggler.Start();
				// A bump also drops it back to stalking, with its recoil speed left to brake under
				// the 2000 rate.
				this.chargeState = 0;
			}
		}
		private IEnumerator Death()
		{
			yield return 0.25f;
			base.Scene.CreateAndAdd<Explosion>().Initialize(this.Position);
			base.Remove(this.deathCoroutine);
			this.RemoveSelf();
		}
	}
}
