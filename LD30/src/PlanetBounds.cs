/*
 * A square countdown zone around a planet. Initialize sets it up, and Show, called when the player
 * first touches the planet, fades it in and then flickers it. Once Percent reaches 1, Time counts
 * down only while the living player is inside; outside, the timer pauses and the zone flashes red
 * and orange. At zero it notifies the spawner and the planet and then hides itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Monocle;

namespace LD30
{
	[Tracked(false)]
	public class PlanetBounds : SpecEntity<Level>
	{
		public Spawner Spawner;
		public Planet Planet;
		public float Time;
		public float Percent = 0f;

		public Color Color;

		private Rectangle bounds;
		private float scale = 1f;
		private bool finished;
		private float startTime;

		public void Initialize(Planet planet, float time)
		{
			Depth = 20;
			Position = planet.Position;

			this.Planet = planet;
			// startTime keeps the full length, which the shrinking scale uses.
			Time = startTime = time;
			Percent = 0f;
			finished = false;

			scale = 1f;

			Color = Color.Aqua;
		}

		public void Show()
		{
			Spawner = Scene.Tracker.GetEntity<Spawner>();
			Spawner.StartPlanetCountdown();

			Tween tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, 0.5f, true);
			tween.OnUpdate = (t) =>
			{
				Percent = t.Eased;
			};
			Add(tween);

			// The flicker starts only after the 0.5-second fade-in has finished.
			Alarm.Set(this, 0.5f, delegate
				{
					Tween tweentwo = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 0.5f, true);
					tweentwo.OnUpdate = FlickerTween;
					tweentwo.OnComplete = FlickerTweenEnd;
					Add(tweentwo);
				});
		}

		public void Hide()
		{
			Tween tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, 0.5f, true);
			tween.OnUpdate = (t) =>
			{
				FlickerOutTween(t);
			};
			tween.OnComplete = (t) =>
			{
				flicker = flickerPercent = 0f;
			};
			Add(tween);
			// The fade-out of Percent waits 0.5 seconds for the flicker-out to finish, and then
			// the entity removes itself.
			Alarm.Set(this, 0.5f, delegate
			{
				Tween tweentwo = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 0.5f, true);
				tweentwo.OnUpdate = (t) =>
				{
					Percent = 1f - t.Eased;
				};
				tweentwo.OnComplete = (t) =>
				{
					RemoveSelf();
				};
				Add(tweentwo);
			});
		}

		private float flicker = 0f;
		private float flickerPercent = 0f;

		public void FlickerTween(Tween tween)
		{
			// Toggles the flicker whenever the eased value and the eased value minus this frame's
			// DeltaTime fall in different 0.05-wide steps.
			if ((int)((tween.Eased - Engine.DeltaTime)/0.05f)<(int)(tween.Eased/0.05f))
			{
				flicker = 1f-flicker;
			}
			flickerPercent = tween.Eased;
		}

		public void FlickerOutTween(Tween tween)
		{
			float value = 1f - tween.Eased;
			if ((int)((value - Engine.DeltaTime) / 0.05f) < (int)(value / 0.05f))
			{
				flicker = 1f - flicker;
			}
			flickerPercent = value;
		}

		public void FlickerTweenEnd(Tween tween)
		{
			flicker = 1f;
			flickerPercent = 1f;
		}

		bool flash = false;

		public override void Update()
		{
			if (Scene.OnInterval(0.1f))
			{
				flash = !flash;
			}
			// The zone is 1232 pixels across at scale 1, centred on Position.
			bounds = new Rectangle((int)(Position.X - 616f * scale), (int)(Position.Y - 616f * scale), (int)(1232f * scale), (int)(1232f * scale));

			if (Percent >= 1f)
			{
				Player player = Scene.Tracker.GetEntity<Player>();
				if (player != null && player.State.State != (int)ShipStates.Dying && player.X > bounds.Left && player.Y > bounds.Top && player.X < bounds.Right && player.Y < bounds.Bottom)
				{
					if (Color != Color.Aqua)
						Sounds.PlanetGot.Play();

					Color = Color.Aqua;
					// The whole second is taken before and after the decrement, so the planet
					// wiggles once per second. For example, 3.01 going to 2.99 changes 3 to 2.
					int second = (int)Time;
					if (Time > 0f)
						Time -= Engine.DeltaTime;
					if (second != (int)Time)
						Planet.Wiggle();

					if (Time <= 1.5f && !finished)
						Engine.TimeRate = MathHelper.Lerp(1f, 0.4f, Ease.CubeOut(1f - Time / 1.5f));

					if (Time <= 0f && !finished)
					{
						finished = true;
						// The finished flag makes this block run once, even though the Hide fade
						// keeps Percent at 1 for another 0.5 seconds.
						Scene.Tracker.GetEntity<Spawner>().FinishPlanetCountdown();

						if (Scene.Tracker.GetEntity<Player>() != null)
							Scene.Tracker.GetEntity<Player>().CancelHurt();

						Engine.TimeRate = 1f;
						Planet.FinishCountdown();
						Hide();
					}
				}
				else
				{
					if (Color == Color.Aqua)
					{
						Sounds.PlanetLost.Play();
						// Leaving the zone ends the countdown's slowdown; it comes back on the way in.
						if (Time <= 1.5f && !finished)
							Engine.TimeRate = 1f;
					}

					if (flash)
						Color = Color.Red;
					else
						Color = Color.Orange;
				}
			}

			if (Spawner != null)
			{
				// At later levels the zone shrinks as time runs out. At level 9 or above it goes
				// from 1 to 0.5; for example, half the time left gives 0.75. From level 4 to 8 it
				// goes from 1 to 0.7.
				if (Spawner.LevelNumber >= 9)				
					scale = 0.5f + Time / startTime * 0.5f;				
				else if (Spawner.LevelNumber >= 4)				
					scale = 0.7f + Time / startTime * 0.3f;
				
			}

			base.Update();
		}

		public override void Render()
		{
			Draw.Texture(LD30Game.Bounds, Position, Color * Percent, new Vector2(640, 640), Vector2.One*scale, 0f);
			// The flicker and flickerPercent factors make this translucent fill appear only while
			// the zone flickers.
			Draw.Rect(bounds, Color * Percent * flicker * flickerPercent * 0.2f);
		}
	}
}
