// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Monocle
{
    /// <summary>
    /// The game: a fixed game size, a frame loop over one scene at a time and scaled time.
    /// </summary>
    public class Engine : Game
    {
        internal static Engine Instance { get; private set; }
        public static int Width { get; private set; }
        public static int Height { get; private set; }
        /// <summary>
        /// This frame's seconds, times TimeRate.
        /// </summary>
        public static float DeltaTime { get; private set; }
        public static float TimeRate = 1f;
        public static Commands Commands { get; private set; }

        private static Scene scene, nextScene;

        public Engine(int width, int height, string windowTitle)
        {
            Instance = this;
            Width = width;
            Height = height;
            Commands = new Commands();

            var graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            Window.Title = windowTitle;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Setting it switches at the end of the frame: the old scene ends, the new one begins.
        /// </summary>
        public static Scene Scene
        {
            get { return scene; }
            set { nextScene = value; }
        }

        protected override void LoadContent()
        {
            Monocle.Draw.Initialize(GraphicsDevice);
        }

        protected override void Update(GameTime gameTime)
        {
            DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds * TimeRate;
            MInput.Update();
            if (MInput.KeyPressed(Keys.OemTilde))
            {
                Commands.Open = !Commands.Open;
            }

            if (scene != null)
            {
                scene.BeforeUpdate();
                scene.Update();
                scene.AfterUpdate();
            }

            if (nextScene != null)
            {
                if (scene != null)
                {
                    scene.End();
                }
                scene = nextScene;
                nextScene = null;
                scene.Begin();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (scene != null)
            {
                scene.Render();
            }
            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// The debug overlay's switch; the ~ key toggles it.
    /// </summary>
    public class Commands
    {
        public bool Open;
    }
}
