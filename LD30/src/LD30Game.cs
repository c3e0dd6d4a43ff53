/*
 * Loads the game's textures, atlases, font, music and sounds into static fields, builds the four
 * virtual inputs, then sets a new Level as the scene, so the statics stay null until LoadContent
 * has run. Each Update first recomputes DrawMatrix as one uniform scale that fits 1280x720 into
 * the current viewport. It then decides whether the mouse or the right stick aims, and only after
 * that runs the engine's own update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Monocle;

namespace LD30
{
    /// <summary>
    /// Game root: the 1280x720 game, its content and its controls. Starts on the title.
    /// </summary>
    public class LD30Game : Engine
    {
        public static Atlas Atlas;
        public static Atlas PlanetAtlas;
        public static Monocle.Texture Space;
        public static Monocle.Texture Stars;
        public static Monocle.Texture Clouds;
        public static Monocle.Texture BeamOverlay;
        public static Monocle.Texture Bounds;
        public static SpriteFont TimerFont;
        public static Song Music;
        public static Song MenuMusic;
        public static SoundEffect Whisper;

        /// <summary>
        /// Scales the 1280x720 game to the window.
        /// </summary>
        public static Matrix DrawMatrix = Matrix.Identity;

        /// <summary>
        /// True while the mouse aims, false while the gamepad's right stick does.
        /// </summary>
        public static bool ShowMouse = true;

        public static VirtualButton Attack;
        public static VirtualButton Dash;
        public static VirtualJoystick Move;
        public static VirtualJoystick Aim;

        /// <summary>
        /// Mouse position from the previous Update; a change from it counts as mouse use.
        /// </summary>
        private Point lastMouse;

        public LD30Game()
            : base(1280, 720, "LD30")
        {
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            Atlas = new Atlas(Content.Load<Texture2D>("Atlas"), "Content/Atlas.txt");
            PlanetAtlas = new Atlas(Content.Load<Texture2D>("PlanetAtlas"), "Content/PlanetAtlas.txt");
            Space = new Monocle.Texture(Content.Load<Texture2D>("space"));
            Stars = new Monocle.Texture(Content.Load<Texture2D>("stars"));
            Clouds = new Monocle.Texture(Content.Load<Texture2D>("clouds"));
            BeamOverlay = new Monocle.Texture(Content.Load<Texture2D>("beamOverlay"));
            Bounds = new Monocle.Texture(Content.Load<Texture2D>("bounds"));
            TimerFont = Content.Load<SpriteFont>("TimerFont");
            Music = Content.Load<Song>("music");
            MenuMusic = Content.Load<Song>("menuMusic");
            Whisper = Content.Load<SoundEffect>("SFX/whisper");
            // Fills the Sounds statics from the same ContentManager.
            Sounds.Load(Content);

            // Attack answers to J, Space, gamepad X, the right trigger or the left mouse button;
            // Dash answers to K, Left Shift, A, the left trigger or the right mouse button.
            Attack = new VirtualButton(0.1f, new[] { Keys.J, Keys.Space }, Buttons.X, Buttons.RightTrigger) { MouseLeft = true };
            Dash = new VirtualButton(0.1f, new[] { Keys.K, Keys.LeftShift }, Buttons.A, Buttons.LeftTrigger) { MouseRight = true };
            Move = new VirtualJoystick(false, new[] { Keys.A, Keys.Left }, new[] { Keys.D, Keys.Right }, new[] { Keys.W, Keys.Up }, new[] { Keys.S, Keys.Down });
            Aim = new VirtualJoystick(true);

            Scene = new Level();
        }

        protected override void Update(GameTime gameTime)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            // The smaller ratio wins so the game keeps its shape: a 1920x1080 window gives
            // min(1.5, 1.5) = 1.5, while 1280x1024 gives min(1.0, 1.42) = 1.0, leaving the extra
            // height unused.
            DrawMatrix = Matrix.CreateScale(Math.Min(viewport.Width / (float)Width, viewport.Height / (float)Height));

            // Moving or clicking the mouse hands aiming to it; the right stick takes it back.
            MouseState mouse = Mouse.GetState();
            // Pressed holds on every frame a button is down, and this test runs before the stick
            // test, so a held mouse button keeps the mouse in charge even while the stick is
            // pushed.
            if (mouse.Position != lastMouse || mouse.LeftButton == ButtonState.Pressed || mouse.RightButton == ButtonState.Pressed)
            {
                ShowMouse = true;
            }
            else if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Length() > 0.2f)
            {
                // The 0.2 dead zone keeps a resting stick from taking over; with neither input
                // active, ShowMouse keeps its last value.
                ShowMouse = false;
            }
            // Stored after the test so that the next frame compares against this one.
            lastMouse = mouse.Position;

            // Runs last, so the scene's update this frame already sees the new DrawMatrix and
            // ShowMouse.
            base.Update(gameTime);
        }
    }
}
