/*
 * Implements a pooled enemy projectile. Callers take it from the pool with CreateAndAdd, call
 * Initialize to reset its timers and position, then call Shoot to set its velocity and play a
 * laser sound. For its first 0.35 seconds it is harmless and drawn with the plain frames; then it
 * arms, halves its speed and switches to the active frames. After 1.4 seconds it shrinks away over
 * half a second and removes itself, or sooner if it hurts the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Monocle;
using System;
namespace LD30
{
	[Tracked(false), Pooled]
	public class ShooterBullet : Entity
	{
		public Vector2 Speed;
		private float duration;
		private float canHitCounter;
		private Subtexture[] texture;
		private float animTimer;
		private Subtexture[] textureActive;
		private float rotation;
		private Wiggler scaleWiggler;
		private float tweenScale;
		public ShooterBullet()
		{
			this.Depth = -10000;
			this.Collider = new Hitbox(32f, 32f, -16f, -16f);
			base.Add(new PlayerCollider(this.OnCollide));
			this.texture = new Subtexture[4];
			this.texture[0] = LD30Game.Atlas["Bullets/shot0"];
			this.texture[1] = LD30Game.Atlas["Bullets/shot1"];
			this.texture[2] = LD30Game.Atlas["Bullets/shot2"];
			this.texture[3] = LD30Game.Atlas["Bullets/shot3"];
			this.textureActive = new Subtexture[4];
			this.textureActive[0] = LD30Game.Atlas["Bullets/shot0A"];
			this.textureActive[1] = LD30Game.Atlas["Bullets/shot1A"];
			this.textureActive[2] = LD30Game.Atlas["Bullets/shot2A"];
			this.textureActive[3] = LD30Game.Atlas["Bullets/shot3A"];
			base.Add(this.scaleWiggler = Wiggler.Create(0.5f, 3f, null, null, false, false));
		}
		public void Initialize(Vector2 position)
		{
			this.Position = position;
			this.duration = 1.4f;
			this.canHitCounter = 0.35f;
			this.tweenScale = 1f;
		}
		public void Shoot(Vector2 direction)
		{
			// Gives 500 units per second only for a unit-length direction, which both shooters
			// pass through SafeNormalize.
			Speed = direction * 500f;
			Sounds.Laser[Calc.Choose(Calc.Random, 0, 1, 2)].Play();
		}
		public override void Update()
		{
			if (this.duration > 0f)
			{
				this.duration -= Engine.DeltaTime;
			}
			else
			{
				// After the lifetime ends, tweenScale falls at 2 per second, so the bullet is
				// removed 0.5 seconds later.
				this.tweenScale -= Engine.DeltaTime * 2f;
				if (this.tweenScale <= 0f)
				{
					this.RemoveSelf();
				}
			}
			if (this.canHitCounter > 0f)
			{
				this.canHitCounter -= Engine.DeltaTime;
				if (this.canHitCounter <= 0f)
				{
					this.scaleWiggler.Start();
					// Arming halves the flight speed, from 500 to 250 units per second.
					Speed *= 0.5f;
				}
			}
			this.Position += this.Speed * Engine.DeltaTime;
			this.rotation += MathHelper.TwoPi * Engine.DeltaTime;
			this.animTimer += 20f * Engine.DeltaTime;
			if ((int)this.animTimer > 2)
			{
				this.animTimer = 0f;
			}
			base.Update();
		}
		private void OnCollide(Player player)
		{
			// Contact before arming is ignored; once armed, a single touch hurts the player and
			// removes the bullet.
			if (this.canHitCounter <= 0f)
			{
				player.Hurt(this.Position);
				this.RemoveSelf();
			}
		}
		public override void Render()
		{
			if (this.canHitCounter > 0f)
			{
				Draw.TextureCentered(this.texture[(int)this.animTimer], this.Position, Color.White, 1.6f, this.rotation);
				return;
			}
			// Ease.BackIn of tweenScale stays 1 until the lifetime ends, then shrinks the drawn
			// bullet toward nothing as tweenScale falls.
			Draw.TextureCentered(this.textureActive[(int)this.animTimer], this.Position, Color.White, (1.6f + 0.8f * this.scaleWiggler.Value) * Ease.BackIn(this.tweenScale), this.rotation);
		}
	}
}
