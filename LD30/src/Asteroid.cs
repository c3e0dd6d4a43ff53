/*
 * Drives a drifting, spinning asteroid hazard. The constructor picks a random sprite, hitbox, draw
 * scale and spin rate, Added aims it roughly at the camera, and the base Enemy.Update moves it by
 * Speed each frame. Touching the player pushes the player and bounces the asteroid away. A hit
 * starts a short death coroutine that spawns an explosion and removes the asteroid, and it also
 * removes itself once it strays 1000 units past any camera edge.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections;

namespace LD30 {
	public class Asteroid : Enemy {
		private Coroutine deathCoroutine;

		private Subtexture texture;

		private float angle;

		private float rotate;

		private SineWave scaleSine;

		private Wiggler scaleWiggler;

		private float scale;

		public Asteroid() {
			switch (Calc.Choose(Calc.Random, 0, 1)) {
				case 0:
					texture = LD30Game.PlanetAtlas["asteroid1_" + Calc.Choose(Calc.Random, "0", "1")];
					Collider = new Hitbox(48f, 48f, -24f, -24f);
					scale = 1f;
					break;
				case 1:
					texture = LD30Game.PlanetAtlas["asteroid2_" + Calc.Choose(Calc.Random, "0", "1")];
					Collider = new Hitbox(80f, 80f, -40f, -40f);
					scale = 0.8f;
					break;
				case 2:
					texture = LD30Game.PlanetAtlas["asteroid3_0"];
					Collider = new Hitbox(48f, 48f, -24f, -24f);
					scale = 0.25f;
					break;
			}
			Add(scaleSine = new SineWave(0.5f, 0f));
			Add(scaleWiggler = Wiggler.Create(0.5f, 3f, null, null, false, false));
			angle = Calc.NextAngle(Calc.Random);
			// Spin is between pi/2 and about 3.49 radians per second, with a random sign choosing
			// the direction.
			rotate = (Calc.Range(Calc.Random, MathHelper.PiOver2, 3.49065852f) * Calc.Choose(Calc.Random, 1, -1));
		}

		public override void Added(Scene scene) {
			base.Added(scene);
			// Aims at the camera position at a random 300 to 500 units per second, then tilts the
			// heading by up to about 0.7 radians either way, so the path passes near the view
			// center rather than exactly through it.
			Speed = Calc.SafeNormalize(base.SpecScene.Camera.Position - base.Position, Calc.Range(Calc.Random, 300f, 500f));
			Speed = Calc.Rotate(Speed, Calc.Range(Calc.Random, -0.698131739f, 0.698131739f));
		}

		public override void Update() {
			if (Dead) {
				// Once hit it spins at a fixed 18.85 radians per second, three full turns a
				// second.
				angle += 18.84956f * Engine.DeltaTime;
			}
			else {
				angle += rotate * Engine.DeltaTime;
			}

			base.Update();

			// The 1000-unit margin past each camera edge sets how far it may drift out of view
			// before it is removed.
			if (X < base.SpecScene.Camera.Left - 1000f ||
				X > base.SpecScene.Camera.Right + 1000f ||
				Y < base.SpecScene.Camera.Top - 1000f ||
				Y > base.SpecScene.Camera.Bottom + 1000f) {
				RemoveSelf();
			}
		}

		public override void Render() {
			// Draw scale wobbles by 2% with the sine and swells by up to 20% while the wiggler
			// runs after a player bump.
			Draw.TextureCentered(texture, Position, Color.White, scale + scaleSine.Value * 0.02f + scaleWiggler.Value * 0.2f, angle);
		}

		internal override void OnHit(Vector2 force, bool beam) {
			Speed = force;

			Dead = true;

			Add(deathCoroutine = new Coroutine(Death()));
		}

		internal override void OnCollide(Player player) {
			if (!Dead) {
				player.Push(Position);

				// Bounces straight away from the player at 1000 units per second; Dead asteroids
				// ignore contact.
				this.Speed = Calc.SafeNormalize(this.Position - player.Position, 1000f);
				scaleWiggler.Start();
			}
		}

		private IEnumerator Death() {
			yield return 0.25f;

			Scene.CreateAndAdd<Explosion>().Initialize(Position);

			Remove(deathCoroutine);

			RemoveSelf();
		}
	}
}
