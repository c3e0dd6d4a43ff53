/*
 * Game host that ties the framework together. The constructor registers the instance in XP.Engine
 * and creates the shared Input, Camera and FileLoader, and LoadContent builds the SpriteBatch and
 * asks the loader for content. Each Update polls input, advances all tweens and updates the
 * current scene, and only then carries out any pending scene switch. Draw renders the current
 * scene inside one SpriteBatch pass transformed by the camera matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XPunk.Core.Tweens;

namespace XPunk.Core
{
    public class Engine : Game
    {
        internal GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private Scene scene, switchTo;

        public BasicEffect DrawEffects;

        public Engine(int gameWidth, int gameHeight)
        {
            XP.Engine = this;

            IsFixedTimeStep = true;
            // TimeSpan ticks are 100 ns, so 166667 ticks is about 16.67 ms, or roughly 60 updates
            // per second.
            TargetElapsedTime = new System.TimeSpan(166667L);

            graphics = new GraphicsDeviceManager(this);
            
            Content.RootDirectory = "Content";

            XP.Input = new Input();
            XP.Camera = new Camera(gameWidth, gameHeight);
            XP.Loader = new FileLoader();
        }

        protected override void Initialize()
        {
            base.Initialize();

            var blendState = new BlendState();
            blendState.AlphaSourceBlend = Blend.One;
            blendState.AlphaDestinationBlend = Blend.One;
            blendState.ColorDestinationBlend = Blend.One;
            blendState.ColorBlendFunction = BlendFunction.Add;
            
            GraphicsDevice.BlendState = blendState;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            XP.Loader.LoadContent();
        }

        protected override void UnloadContent()
        {
            return;
        }

        protected override void Update(GameTime gameTime)
        {
            XP.Input.Update();
            Tween.Update();
            
            if (scene != null)
            {
                scene.Update();
            }
            
            // The switch runs after the current scene's Update. The old scene finishes its frame
            // and gets End, then the new one gets Begin, and the new scene is first updated on the
            // next frame.
            if (switchTo != null)
            {
                if (scene != null)
                {
                    scene.End();
                }

                scene = switchTo;
                scene.Begin();
                switchTo = null;
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.PowderBlue);
            // BackToFront sorting orders sprites by the layer depth each graphic passes, and the
            // camera matrix transforms everything drawn in this pass.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null, XP.Camera.Matrix);

            if (scene != null)
            {
                scene.Render(spriteBatch);
            }
            
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public Scene Scene
        {
            get { return scene; }
            // Setting only queues the scene, and the getter keeps returning the old one until the
            // next Update applies it.
            set { switchTo = value; }
        }
    }
}
