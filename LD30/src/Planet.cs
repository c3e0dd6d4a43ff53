/*
 * A planet that the player must reach. Touching it shows its PlanetBounds, which starts the
 * countdown. When PlanetBounds finishes, it calls FinishCountdown. That sets Breaking, which makes
 * Level freeze everything else, and runs the Break coroutine. The coroutine sets explosions off,
 * splits the planet into two fading halves, sends orbs to the player and moves the camera. Then it
 * gives control back, tells the Spawner and removes the planet. While the planet is off screen,
 * RenderHUD points an arrow toward it.
 */
using System;
using System.Collections;
using Monocle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD30
{
    [Tracked(false)]
    public class Planet : SpecEntity<Level>
    {
        private Subtexture normalTexture;
        private Subtexture brokenLeftTexture;
        private Subtexture brokenRightTexture;

		public bool WaitingForPlayer;

        private float alpha = 1f;
        private float scale = 1f;
        private float rotation = 0f;

		public bool Breaking = false;
		public bool Absorbing = false;

		public PlanetBounds Bounds;

		SineWave arrowSine;
		Wiggler wiggle;

		private float brokenDistance = 0f;

        public Planet(Vector2 position)
        {
			WaitingForPlayer = true;

			Position = position;
            // The 500 by 500 hitbox is centred on Position.
            Collider = new Hitbox(500f, 500f, -250f, -250f);
            Depth = 15;

            // Next(1, 4) picks 1, 2 or 3, which chooses one of the normal and broken texture sets.
            int id = Calc.Random.Next(1, 4);
            normalTexture = LD30Game.PlanetAtlas["Planets/" + id];
            brokenLeftTexture = LD30Game.PlanetAtlas["Planets/" + id + "brokenleft"];
            brokenRightTexture = LD30Game.PlanetAtlas["Planets/" + id + "brokenright"];

			Add(arrowSine = new SineWave(1f));

			Add(wiggle = Wiggler.Create(0.25f, 2f));
        }

		public void Wiggle()
		{
			wiggle.Start();
		}

		public override void Awake(Scene scene)
		{
			base.Awake(scene);

			//add bounds
			scene.Add(Bounds = new PlanetBounds());
			// Needs a Spawner tracked in the scene; its planet timer becomes the countdown length.
			Bounds.Initialize(this, Scene.Tracker.GetEntity<Spawner>().GetPlanetTimer());
		}
		
		public override void Update()
		{
			Player player = Scene.Tracker.GetEntity<Player>();

			if (player != null)
			{
				if (WaitingForPlayer)
				{
					// Only the first touch counts: WaitingForPlayer is cleared, so Show runs once.
					if (CollideCheck(player))
					{
						Sounds.PlanetGot.Play();
						WaitingForPlayer = false;
						Bounds.Show();
						//countdown has begun
					}
				}
			}
			// Adds 2π/50 radians per second, which is one full turn every 50 seconds.
			rotation += Engine.DeltaTime * (float)Math.PI * 2f / 50f;
			base.Update();
		}

		public override void Render()
		{
			if (!Absorbing)
				Draw.Texture(normalTexture, Position, Color.White, new Vector2(256f, 256f), scale + 0.05f * wiggle.Value, rotation + 0.1308997f * wiggle.Value);
			else
			{
				if (scale > 0f)
				{
					Vector2 posLeft = Position;
					// The left half moves along rotation plus π and the right half along rotation.
					// Their origins at 256,256 and 0,256 make the halves meet at the centre when
					// brokenDistance is 0.
					posLeft.X += (float)Math.Cos(rotation + (float)Math.PI) * brokenDistance;
					posLeft.Y += (float)Math.Sin(rotation + (float)Math.PI) * brokenDistance;

					Vector2 posRight = Position;
					posRight.X += (float)Math.Cos(rotation) * brokenDistance;
					posRight.Y += (float)Math.Sin(rotation) * brokenDistance;

					Draw.Texture(brokenLeftTexture, posLeft, Color.White * alpha, new Vector2(256f, 256f), scale + 0.1f * wiggle.Value, rotation);
					Draw.Texture(brokenRightTexture, posRight, Color.White * alpha, new Vector2(0f, 256f), scale + 0.1f * wiggle.Value, rotation);
				}
			}
		}

		public void RenderHUD()
		{
			Camera camera = SpecScene.Camera;
			// The planet counts as off screen only when its 512-pixel image, with a margin of 256
			// on each side of centre, lies wholly outside the camera.
			if (camera.Right < X - 256f || camera.Bottom < Y - 256f || camera.Left > X + 256f	|| camera.Top > Y + 256f)
			{
				Vector2 vec = Calc.SafeNormalize(Position - SpecScene.Camera.Position) * 800f;
				float limX = Engine.Width / 2f - 80f;
				float limY = Engine.Height / 2f - 80f;
				vec.Y = MathHelper.Clamp(vec.Y, -limY, limY);
				float xadd = 0f;
				
				// Near the bottom the arrow's left limit is pushed right by up to 140. For
				// example, vec.Y = 160 gives (160-100)/120*140 = 70.
				if (vec.Y >= 220)
					xadd = 140f;
				else if (vec.Y >= 100)
					xadd = (vec.Y - 100) / 120f * 140f;

				vec.X = MathHelper.Clamp(vec.X, -limX + xadd, limX);
				Draw.Texture(LD30Game.Atlas["arrow"], new Vector2(640, 360) + vec, Color.White, new Vector2(64f, 64f), 0.8f + Math.Abs(arrowSine.Value * 0.2f), Calc.Angle(vec));
			}
		}


		public IEnumerator Break()
		{
			Player player = Scene.Tracker.GetEntity<Player>();
			Spawner spawner = Scene.Tracker.GetEntity<Spawner>();

			if (player != null)
				player.State.State = (int)ShipStates.Idle;

			if (player != null)
				LerpCamera(SpecScene.Camera.Position, (player.Position + Position) / 2f, 0.8f);

			yield return 0.2f;

			// Five explosions go off 0.1 seconds apart, at -200, -100, 0, 100 and 200 pixels along
			// the planet's rotated vertical axis.
			for (int i = -2; i <= 2; i++)
			{
				Vector2 add = Calc.Rotate(Vector2.UnitY * 100 * i, rotation);
				Scene.CreateAndAdd<Explosion>().Initialize(Position + add);
				yield return 0.1f;
			}

			yield return 0.2f;

			Add(wiggle = Wiggler.Create(0.20f, 2f, null, null, true));

			yield return 0.4f;
			
			Sounds.PlanetExplosion.Play();

			yield return 0.1f;

			Absorbing = true;

			Add(wiggle = Wiggler.Create(0.20f, 2f, null, null, true));

			Sounds.PlanetDrain.Play();
			// Alpha drops by 1 per second, so the drain lasts about one second; in that time the
			// halves drift about 64 pixels apart. Orbs spawn only while alpha is above 0.2.
			while (alpha > 0f)
			{
				if (player != null && alpha > 0.2f && Scene.OnInterval(0.01f))
				{
					Scene.CreateAndAdd<PlanetOrb>().Initialize(player, Position);
				}

				brokenDistance += 64f * Engine.DeltaTime;
				alpha -= Engine.DeltaTime * 1f;
				yield return 0;
			}

			Absorbing = false;
			Visible = false;


			if (player != null)
			{
				LerpCamera(SpecScene.Camera.Position, player.Position, 1f);
				// Waits 1.1 seconds so the 1-second camera tween finishes before the player gets
				// control back.
				yield return 1.1f;
			}

			if (player != null)
				player.State.State = (int)ShipStates.Normal;
			
			spawner.FinishPlanetBreakSequence();

			RemoveSelf();
		}

		public void LerpCamera(Vector2 a, Vector2 b, float duration)
		{
			Tween tween;
			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeInOut, duration, true));
			tween.OnUpdate = (t) =>
			{
				SpecScene.Camera.Position = Vector2.Lerp(a, b, t.Eased);
			};
			tween.OnComplete = (t) =>
			{
				// Sets the camera exactly to the target at the end, whatever the last eased step
				// left.
				SpecScene.Camera.Position = b;
			};
		}

		public void FinishCountdown()
		{
			Breaking = true;
			Add(new Coroutine(Break()));
		}
    }
}
