/*
 * Builds the game scene and runs it each frame: the camera, the layered background, the entities
 * and the on-screen HUD. The constructor adds the renderer and a Spawner, and then either a
 * GameTitle or, on quickstart, a Player and music. Update runs every entity normally, but while a
 * Planet is Breaking it runs only the planet, explosions, orbs and bounds, so everything else
 * holds still during the break sequence. Render draws the parallax background layers, then the
 * world, then the optional beam overlay, then the HUD and cursor in screen space.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Monocle;
using System;


namespace LD30
{
	public class Level : Scene
	{
		/// <summary>
		/// With ReverseSubtract the result is destination minus source times source alpha, so
		/// drawing with this state darkens what is already on screen instead of painting over it.
		/// </summary>
		public static readonly BlendState Subtract = new BlendState()
		{
			ColorSourceBlend = Blend.SourceAlpha,
			ColorDestinationBlend = Blend.One,
			ColorBlendFunction = BlendFunction.ReverseSubtract,
			AlphaSourceBlend = Blend.SourceAlpha,
			AlphaDestinationBlend = Blend.One,
			AlphaBlendFunction = BlendFunction.ReverseSubtract,
		};

		public const int Size = 20;
		public Camera Camera { get; private set; }
		public float BeamAlpha = 0f;
		public float BeamAngle = 0f;

		public float ScreenShake = 0f;
		private Vector2 shakeOffset;
		private float shakeCounter;
		
		private Subtexture cursor;
		private EverythingRenderer renderer;
		
		/// <summary>
		/// On quickstart the title is skipped: the player starts at the origin, and the spawner is
		/// told to begin at once.
		/// </summary>
		public Level(bool quickstart = false)
		{
			renderer = new EverythingRenderer();
			renderer.SamplerState = SamplerState.AnisotropicClamp;
			Renderers.Add(renderer);
			
			Camera = renderer.Camera;
			Camera.CenterOrigin();
			Camera.Zoom = 1f;

			cursor = LD30Game.Atlas["CursorBeam"];
			
			Spawner spawner;
			Add(spawner = new Spawner());
			if (!quickstart)
				Add(new GameTitle());
			else
			{
				MediaPlayer.Volume = 1f;
				MediaPlayer.Play(LD30Game.Music);

				Add(new Player(Vector2.Zero, true));
				
				spawner.StartImmediate = true;
			}
		}

		public override void Update()
		{
			Player player = Tracker.GetEntity<Player>();
			Planet planet = Tracker.GetEntity<Planet>();

			GameTitle gameTitle = Tracker.GetEntity<GameTitle>();

			// Only these tracked entity types are updated here; the player and every other entity
			// are not updated until the planet stops breaking.
			if (planet != null && planet.Breaking)
			{
				//break stuff

				planet.Update();
				foreach (Explosion explosion in Tracker.GetEntities<Explosion>())
					explosion.Update();

				foreach (PlanetOrb orb in Tracker.GetEntities<PlanetOrb>())
					orb.Update();

				foreach (PlanetBounds bounds in Tracker.GetEntities<PlanetBounds>())
					bounds.Update();
			}
			else
			{

				base.Update();
			}

			// The camera follows only when a player exists and any title screen allows camera
			// movement.
			if (player != null && (gameTitle == null || gameTitle.AllowCameraMovement))
			{
				if (planet != null && planet.Breaking)
				{

					if (planet.Absorbing)
					{
						// break camera
						if (OnInterval(0.1f))
						{
							// Every 0.1 seconds the camera jumps by a random amount between -32
							// and 32 on each axis, which shakes it while the planet is being
							// absorbed.
							Camera.X += -32f + Calc.NextFloat(Calc.Random, 64f);
							Camera.Y += -32f + Calc.NextFloat(Calc.Random, 64f);
						}
						else if (OnInterval(0.05f))
						{
							// Between jumps it snaps back every 0.05 seconds to the midpoint of
							// player and planet; at times on both intervals, the jump branch is
							// checked first and wins.
							Vector2 pos = (player.Position + planet.Position) / 2f;
							Camera.Position = pos;
						}
					}
				}
				else
				{
					// normal camera
					if (ScreenShake > 0)
					{
						// Dividing by TimeRate removes Monocle's time scaling from DeltaTime, so
						// the shake lasts the same real time even while PlanetBounds has slowed
						// the game.
						ScreenShake -= Engine.DeltaTime / Engine.TimeRate;
						if (shakeCounter <= 0)
						{
							// A new random offset between -15 and 15 on each axis is picked every
							// 0.05 seconds, and the camera keeps it in between.
							shakeOffset.X = Calc.Range(Calc.Random, -15, 15);
							shakeOffset.Y = Calc.Range(Calc.Random, -15, 15);
							shakeCounter = 0.05f;
						}
						else
						{
							shakeCounter -= Engine.DeltaTime / Engine.TimeRate;
						}
					}
					else
						shakeOffset = Vector2.Zero;
					Camera.Position = player.Position + shakeOffset;
				}
			}
		}

		public override void Render()
		{
			float top = Camera.Top;
			float left = Camera.Left;
			float bottom = Camera.Bottom;
			float right = Camera.Right;
			Rectangle srcBounds = new Rectangle(-1000000, -1000000, 2000000, 2000000);
			Rectangle bgBounds = new Rectangle(-1000000, -1000000, 2000000, 2000000);

			// Each background layer lerps its transform only part of the way from identity to the
			// camera transform: at 0.01 the space layer barely moves, and at 1.2 the clouds move
			// faster than the camera. The huge source and destination rectangles, together with
			// the Wrap sampler, tile the texture over the whole view.
			Draw.SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.Opaque, SamplerState.AnisotropicWrap, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.Lerp(Matrix.Identity, Camera.Matrix * LD30Game.DrawMatrix, 0.01f));
			Draw.SpriteBatch.Draw(LD30Game.Space.Texture2D, srcBounds, bgBounds, Color.White);
			Draw.SpriteBatch.End();

			Draw.SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied, SamplerState.AnisotropicWrap, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.Lerp(Matrix.Identity, Camera.Matrix * LD30Game.DrawMatrix, 0.2f));
			// The same star texture is drawn three times, each time with a different flip and
			// parallax factor, so the layers don't line up.
			Draw.SpriteBatch.Draw(LD30Game.Stars.Texture2D, srcBounds, bgBounds, Color.White * 0.5f, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
			Draw.SpriteBatch.End();

			Draw.SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied, SamplerState.AnisotropicWrap, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.Lerp(Matrix.Identity, Camera.Matrix * LD30Game.DrawMatrix, 0.4f));
			Draw.SpriteBatch.Draw(LD30Game.Stars.Texture2D, srcBounds, bgBounds, Color.White);
			Draw.SpriteBatch.End();

			Draw.SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied, SamplerState.AnisotropicWrap, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.Lerp(Matrix.Identity, Camera.Matrix * LD30Game.DrawMatrix, 0.5f));
			Draw.SpriteBatch.Draw(LD30Game.Stars.Texture2D, srcBounds, bgBounds, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
			Draw.SpriteBatch.End();

			Draw.SpriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied, SamplerState.AnisotropicWrap, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.Lerp(Matrix.Identity, Camera.Matrix * LD30Game.DrawMatrix, 1.2f));
			Draw.SpriteBatch.Draw(LD30Game.Clouds.Texture2D, srcBounds, bgBounds, Color.White * 0.6f);
			Draw.SpriteBatch.End();

			Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.None, RasterizerState.CullNone, null, Camera.Matrix * LD30Game.DrawMatrix);
			Entities.Render();
			// Debug outlines are drawn only while the command console is open.
			if (Engine.Commands.Open)
				Entities.DebugRender();
			Draw.SpriteBatch.End();

			if (BeamAlpha > 0f)
			{
				Draw.SpriteBatch.Begin(SpriteSortMode.Texture, Subtract, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, Camera.Matrix * LD30Game.DrawMatrix);
				// The 1600-pixel overlay is centred on the camera by its 800,800 origin and
				// rotated by BeamAngle; BeamAlpha is scaled down to at most 0.30.
				Draw.SpriteBatch.Draw(LD30Game.BeamOverlay.Texture2D, new Rectangle((int)Camera.X, (int)Camera.Y, 1600, 1600), new Rectangle(0, 0, 1600, 1600), Color.White * BeamAlpha * 0.30f, BeamAngle, new Vector2(800f, 800f), SpriteEffects.None, 0f);
				Draw.SpriteBatch.End();
			}

			// The HUD pass uses only DrawMatrix, not the camera, so the HUD is drawn in screen
			// coordinates.
			Draw.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.None, RasterizerState.CullNone, null, LD30Game.DrawMatrix);
			
			foreach (Spawner spawn in Tracker.GetEntities<Spawner>())
				spawn.RenderHUD();

			foreach (Planet p in Tracker.GetEntities<Planet>())
				p.RenderHUD();

			foreach (GameOver over in Tracker.GetEntities<GameOver>())
				over.RenderHUD();
            
			if (LD30Game.ShowMouse)
			{
				// The cursor is rotated so that it points from the mouse toward the centre of the
				// screen, with 31,31 as its pivot.
				Draw.Texture(cursor, new Vector2(MInput.Mouse.X, MInput.Mouse.Y), Color.White, new Vector2(31, 31), 1f, Calc.Angle(new Vector2(Engine.Width / 2, Engine.Height / 2) - MInput.Mouse.Position));
			}
			Draw.SpriteBatch.End();
		}
	}
}
