/*
 * Drives a small gunship that homes in on the player with a sideways weave and, on a timer, pauses
 * to aim and fires a single ShooterBullet. Update handles movement and animation timers. The
 * Attack coroutine, started by Initialize, runs the wait-aim-fire cycle through the aboutToShoot
 * flag and the targetPlayer cached by Update. Render flips the sprite to face the player. A hit
 * kills it through a 0.25-second death coroutine that spawns an explosion; contact only pushes the
 * player.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections;
namespace LD30
{
	public class Fighter : Enemy
	{
		private Coroutine deathCoroutine;
		private Coroutine attackCoroutine;
		private SineWave sine;
		private Player targetPlayer;
		private bool aboutToShoot;
		private Subtexture[] focusTexture;
		private Subtexture[] shotTexture;
		private Subtexture[] texture;
		private float focusTimer;
		private int timer;
		private int scaleX;
		private SineWave scaleSine;
		private Wiggler scaleWiggler;
		private float deadAngle;
		public Fighter()
		{
			this.Collider = new Hitbox(48f, 32f, -24f, -16f);
			base.Add(this.sine = new SineWave(Calc.Range(Calc.Random, 1f, 2f), 0f));
			this.focusTexture = new Subtexture[3];
			this.focusTexture[0] = LD30Game.Atlas["Enemies/focus0"];
			this.focusTexture[1] = LD30Game.Atlas["Enemies/focus1"];
			this.focusTexture[2] = LD30Game.Atlas["Enemies/focus2"];
			this.shotTexture = new Subtexture[2];
			this.shotTexture[0] = LD30Game.Atlas["Enemies/shooterAim0"];
			this.shotTexture[1] = LD30Game.Atlas["Enemies/shooterAim1"];
			this.texture = new Subtexture[2];
			this.texture[0] = LD30Game.Atlas["Enemies/shooterIdle"];
			this.texture[1] = LD30Game.Atlas["Enemies/shooterShot"];
			base.Add(this.scaleSine = new SineWave(1f, 0f));
			this.scaleX = 1;
			base.Add(this.scaleWiggler = Wiggler.Create(0.5f, 4f, null, null, false, false));
		}
		public override void Initialize(Vector2 position)
		{
			base.Initialize(position);
			this.sine.Randomize();
			base.Add(this.attackCoroutine = new Coroutine(this.Attack()));
		}
		public override void Update()
		{
			Vector2 targetSpeed = Vector2.Zero;
			// While aiming, targetPlayer is not refreshed and the target speed stays zero, so the
			// Fighter brakes to a stop and fires at the player it cached before aiming.
			if (!this.Dead && !this.aboutToShoot)
			{
				this.targetPlayer = base.Scene.Tracker.GetEntity<Player>();
				if (this.targetPlayer != null)
				{
					targetSpeed = Calc.SafeNormalize(this.targetPlayer.Position - this.Position, 100f * base.GetSpeedMultiplier());
					targetSpeed += Calc.SafeNormalize(Calc.Perpendicular(this.targetPlayer.Position - this.Position), this.sine.Value * 60f);
				}
			}
			// Speed changes by at most 2000 units per second, so a 600 bump recoil fades out in
			// 0.3 seconds.
			this.Speed = Calc.Approach(this.Speed, targetSpeed, 2000f * Engine.DeltaTime);
			if (this.aboutToShoot)
			{
				// Advances the three-frame focus animation at 20 frames per second, wrapping to 0
				// after index 2 so the index stays inside focusTexture.
				this.focusTimer += 20f * Engine.DeltaTime;
				if ((int)this.focusTimer > 2)
				{
					this.focusTimer = 0f;
				}
			}
			if (this.Dead)
			{
				this.deadAngle += 18.84956f * Engine.DeltaTime;
			}
			base.Update();
		}
		public override void Render()
		{
			Player player = base.Scene.Tracker.GetEntity<Player>();
			if (player != null)
			{
				int prevScale = this.scaleX;
				// Mirrors the sprite horizontally to face the player and kicks the scale wiggler
				// whenever the facing flips.
				this.scaleX = ((player.X < base.X) ? -1 : 1);
				if (this.scaleX != prevScale)
				{
					this.scaleWiggler.Start();
				}
			}
			float scale = 1.4f + 0.1f * this.scaleSine.Value + 0.3f * this.scaleWiggler.Value;
			// Rotation sways with scaleSine, so the five-times rate set while aiming also quickens
			// the sway.
			float rotation = this.scaleSine.ValueOverTwo * 20f * Calc.DegToRad;
			if (!this.Dead)
			{
				this.deadAngle = rotation;
			}
			else
			{
				rotation = this.deadAngle;
			}
			Vector2 origin = new Vector2(32f, 32f);
			if (this.aboutToShoot)
			{
				Draw.Texture(this.focusTexture[(int)this.focusTimer], this.Position, Color.White, origin, new Vector2(this.scaleX, 1f) * scale, rotation);
				// The aim overlay alternates frames on every Render call rather than per unit of
				// time.
				Draw.Texture(this.shotTexture[(this.timer++ % 2 == 0) ? 1 : 0], this.Position, Color.White, origin, new Vector2(this.scaleX, 1f) * scale, rotation);
				return;
			}
			Draw.Texture(this.texture[0], this.Position, Color.White, origin, new Vector2(this.scaleX, 1f) * scale, rotation);
		}
		internal override void OnHit(Vector2 force, bool beam)
		{
			this.Speed = force;
			if (!this.Dead)
			{
				Sounds.HitEnemy.Play();
			}
			this.Dead = true;
			base.Add(this.deathCoroutine = new Coroutine(this.Death()));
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
		private IEnumerator Death()
		{
			yield return 0.25f;
			base.Scene.CreateAndAdd<Explosion>().Initialize(this.Position);
			base.Remove(this.deathCoroutine);
			this.RemoveSelf();
		}
		public IEnumerator Attack()
		{
            while (true)
            {
                yield return Calc.Range(Calc.Random, 2f, 3f);
                this.aboutToShoot = true;
                // Speeds the sine fivefold for the 0.7-second aim so the sprite pulses faster,
                // then divides it back afterwards.
                this.scaleSine.Rate *= 5f;
                yield return 0.7f;
                this.aboutToShoot = false;
                this.scaleSine.Rate /= 5f;
                if (!this.Dead && this.targetPlayer != null && this.targetPlayer.State.State != Player.ST_DEAD)
                {
                    // 640000 is 800 squared, so a shot is fired only when the player is within 800
                    // units; otherwise the aim ends without one.
                    if ((this.Position - this.targetPlayer.Position).LengthSquared() <= 640000f)
                    {
                        this.scaleWiggler.Start();
                        // Recoils away from the player at 500 units per second, which Update then
                        // brakes.
                        this.Speed = Calc.SafeNormalize(this.Position - this.targetPlayer.Position, 500f);
                        ShooterBullet bullet = base.Scene.CreateAndAdd<ShooterBullet>();
                        bullet.Initialize(this.Position);
                        bullet.Shoot(Calc.SafeNormalize(this.targetPlayer.Position - this.Position));
                    }
                }
                // Yields once before the loop starts the next random 2 to 3 second wait.
                yield return 0;
            }
		}
	}
}
