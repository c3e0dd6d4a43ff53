/*
 * Plays the game's opening sequence as one coroutine, then hands control to gameplay. Tween
 * callbacks write the percent fields, and Render reads them to scale and rotate the title images.
 * The sequence has these stages: the control hints pop in, and a player and a sword fly toward
 * each other. The hints shrink, and the music fades out when the player touches the sword. After
 * that the music restarts, the logo bursts in with explosions and camera shake, and the spawner is
 * triggered. Update clamps the player and staggers the credit pop-ins until the entity removes
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LD30;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Monocle;

namespace LD30
{
	[Tracked(false)]
	public class GameTitle : SpecEntity<Level>
	{
		/// <summary>
		/// Each entry gets its own creditsScale slot and is drawn 200 units right of the previous
		/// one, starting at x = -320.
		/// </summary>
		private string[] credits = new []{
			"Ravi Lindqvist",
			"Corin Vale",
			"Tamsin Okafor",
			"Jules Hartwell",
			"Priya Sandoval",
		};

		/// <summary>
		/// Stays false until the very end of Intro.
		/// </summary>
		public bool AllowCameraMovement;

		/// <summary>
		/// Turned on only after the player has had 0.5 s to fly in, so its spawn point at x = -700
		/// is not snapped to the -600 limit.
		/// </summary>
		private bool clampPlayer;
		private bool started;
		/// <summary>
		/// These are 0 to 1 progress values written by tween callbacks. BigBackOut and BackIn
		/// easing can push them briefly past that range, which overshoots the scale.
		/// </summary>
		private float percentWasd;
		private float percentAttack;
		private float percentDash;
		private float percentTitle;
		private float[] creditsScale;
		private Wiggler titleWiggle;

		public GameTitle()
		{
			Depth = -100;
			Add(new Coroutine(Intro()));

			creditsScale = new float[credits.Length];
			titleWiggle = Wiggler.Create(0.5f, 4, null, null, false, false);
			Add(titleWiggle);
		}

		public IEnumerator Intro()
		{
			Tween tween;

			// A float yield waits that many seconds; yielding 0 waits one frame.
			yield return 0.2f;

			started = true;
			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BigBackOut, 1, true));
			tween.OnUpdate = t => percentWasd = t.Eased;
			yield return 0.5f;

			// Each wait is shorter than the tween before it, so the three hints pop in
			// overlapping.
			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BigBackOut, 0.5f, true));
			tween.OnUpdate = t => percentAttack = t.Eased;
			yield return 0.25f;

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BigBackOut, 0.5f, true));
			tween.OnUpdate = t => percentDash = t.Eased;
			yield return 0.25f;

			// The player and the sword start on opposite sides and are launched toward the centre
			// at 1200 units/s.
			var player = new Player(new Vector2(-700, 0), false);
		    player.Speed.X = 1200;
			Scene.Add(player);

			var sword = new Sword(new Vector2(700, 0));
		    sword.Speed.X = -1200;
			Scene.Add(sword);

			yield return 0.5f;
			clampPlayer = true;

			while (player.X < -150)
				yield return 0;

			LD30Game.Whisper.Play();

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BigBackIn, 0.5f, true));
			// Inverted runs from 1 down to 0, which shrinks and tilts the wasd hint away.
			tween.OnUpdate = t => percentWasd = t.Inverted;
			yield return 0.1f;

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackIn, 0.5f, true));
			tween.OnUpdate = t => percentAttack = t.Inverted;
			yield return 0.1f;

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackIn, 0.5f, true));
			tween.OnUpdate = t => percentDash = t.Inverted;
			yield return 0.1f;

			// Nothing after this runs until the player actually touches the sword.
			while(!player.CollideCheck<Sword>())
				yield return 0;

			tween = Tween.Create(Tween.TweenMode.Oneshot, null, 0.5f, true);
			tween.OnUpdate = t => MediaPlayer.Volume = 1 - t.Eased;
			Add(tween);

			player.HasSword = true;
			player.State.State = Player.ST_SWORD;
			Scene.Remove(sword);

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeInOut, 0.5f, true));
			// Multiplying by the eased value slides the camera from the origin onto the player,
			// following it while it moves.
			tween.OnUpdate = t => SpecScene.Camera.Position = player.Position * t.Eased;

			yield return 1.2f;

			// Volume is restored only after the 0.5 s fade has finished.
			MediaPlayer.Volume = 1;
			MediaPlayer.Play(LD30Game.Music);

			yield return 0.3f;

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 0.2f, true));
			tween.OnUpdate = t => percentTitle = t.Eased;

			Sounds.Title.Play();

			yield return 0.2f;

			titleWiggle.Start();

			var orig = SpecScene.Camera.Position;
			// 50 steps of 0.025 s give about 1.25 s of explosions inside a 1200 by 800 area around
			// the camera. The shake alternates: one step jitters the camera by up to ±16, and the
			// next snaps it back to orig.
			for (int i = 0; i < 50; i++)
			{
				Scene.CreateAndAdd<Explosion>().Initialize(SpecScene.Camera.Position + new Vector2(-600 + Calc.NextFloat(Calc.Random, 1200), -400 + Calc.NextFloat(Calc.Random, 800)));

				if (SpecScene.Camera.Position == orig)
				{
					SpecScene.Camera.X += -16 + Calc.NextFloat(Calc.Random, 32);
					SpecScene.Camera.Y += -16 + Calc.NextFloat(Calc.Random, 32);
				}
				else
				{
					SpecScene.Camera.Position = orig;
				}

				yield return 0.025f;
			}

			yield return 0.1f;

			Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackIn, 0.3f, true));
			tween.OnUpdate = t => percentTitle = t.Inverted;

			yield return 0.8f;

			// Gameplay takes over here: camera control, the beam state and the spawner's planet
			// sequence.
			AllowCameraMovement = true;
			player.State.State = Player.ST_BEAM;

			var spawner = Scene.Tracker.GetEntity<Spawner>();
			spawner.FinishPlanetCountdown();
			spawner.FinishPlanetBreakSequence();

			RemoveSelf();
		}

		public override void Update()
		{
			if (clampPlayer)
			{
				var player = Scene.Tracker.GetEntity<Player>();
				if (player != null)
				{
					player.X = MathHelper.Clamp(player.X, -600, 600);
					player.Y = MathHelper.Clamp(player.Y, -350, 350);
				}
			}

			if (started)
			{
				// Credit i starts growing at 2 per second once credit i-1 passes 0.25, which is
				// about 0.125 s later. The last step can leave a value slightly above 1.
				for (int i = 0; i < creditsScale.Length; i++)
				{
					if (creditsScale[i] < 1)
					{
						if (i == 0 || creditsScale[i - 1] > 0.25f)
						{
							creditsScale[i] += Engine.DeltaTime * 2f;
						}
					}
				}
			}

			base.Update();
		}

		public override void Render()
		{
			// The logo is drawn at the camera position, so it stays on screen after the camera
			// pan. At percentTitle 0 it is tilted 45°, and at 1 it is upright.
			Draw.Texture(LD30Game.PlanetAtlas["Logo"], SpecScene.Camera.Position + new Vector2(0, 0), Color.White, new Vector2(375, 250), Vector2.One * (percentTitle + 0.1f * titleWiggle.Value), (1 - percentTitle) * MathHelper.Pi / 4);
			Draw.Texture(LD30Game.Atlas["title/wasd"], new Vector2(0, -80), Color.White, new Vector2(120, 88), Vector2.One * percentWasd, (1 - percentWasd) * MathHelper.Pi / 4);
			Draw.Texture(LD30Game.Atlas["title/attack"], new Vector2(-120, 110), Color.White, new Vector2(88, 88), Vector2.One * percentAttack, (1 - percentAttack) * MathHelper.Pi / 4);
			Draw.Texture(LD30Game.Atlas["title/dash"], new Vector2(120, 110), Color.White, new Vector2(88, 88), Vector2.One * percentDash, (1 - percentDash) * MathHelper.Pi / 4);

			for (int i = 0; i < credits.Length; i++)
				Draw.TextCentered(LD30Game.TimerFont, credits[i], new Vector2(-320 + 200 * i, 300), Color.White * 0.8f * percentWasd, Ease.BackOut(creditsScale[i]) * 0.15f, 0);

			// As percentDash drops to 0, this line slides 64 units down.
			Draw.Text(LD30Game.TimerFont, "Made in 72 Hours for Ludum Dare 30 || music by Ravi || sfx from freesfx.co.uk", new Vector2(-395, 320 + 64 * (1 - percentDash)), Color.White * 0.5f, Vector2.Zero, Vector2.One * 0.15f, 0);
		}
	}
}
