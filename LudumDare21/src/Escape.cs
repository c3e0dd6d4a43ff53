/*
 * Game engine root: it sets a 640x384 logical screen at double window scale, centres the camera,
 * names the input actions Level reads, loads assets and opens the first Level. The static best
 * score is kept here so it outlasts each new Level created on restart. ToggleScreen cycles through
 * three display modes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XPunk;
using XPunk.Core;
using Microsoft.Xna.Framework.Media;

namespace LudumDare21
{
    /// <summary>
    /// Game root: 640x384 logical screen, input names and the shared best score.
    /// </summary>
    public class Escape : Engine
    {
        /// <summary>
        /// Display mode for ToggleScreen: 0 is the doubled window set in the constructor, 1 the
        /// unscaled window, 2 fullscreen.
        /// </summary>
        static private int screen = 0;

        public const float DEPTH_BG = 0.9f;
        public const float DEPTH_SCORE = 0.8f;
        public const float DEPTH_PLAYER = 0.5f;
        public const float DEPTH_ITEMS = 0.4f;
        public const float DEPTH_BLOCKS = 0.2f;
        public const float DEPTH_FIRE = 0.1f;
        public const float DEPTH_TITLE = 0.1f;
        public const float DEPTH_CORPSE = 0.15f;

        /// <summary>
        /// Best displayed score across runs, raised by Level.Update whenever the current score
        /// passes it.
        /// </summary>
        public static long best = 0;

        public Escape()
            : base(640, 384)
        {
            XP.Camera.SetResolutionAsScale(2);
            Window.Title = "Action Monkey!";
        }

        protected override void Initialize()
        {
            base.Initialize();

            XP.Camera.Origin = new Vector2(0.5f, 0.5f);
            XP.Camera.ZoomXY = 1;

            XP.Camera.X = 320;
            XP.Camera.Y = 192;

            // "A" and "B" each accept three keys; Level treats either one as the start and restart
            // button.
            XP.Input.DefineKey("A", Keys.X, Keys.S, Keys.Space);
            XP.Input.DefineKey("B", Keys.Z, Keys.A, Keys.LeftShift);
            XP.Input.DefineKey("Right", Keys.Right);
            XP.Input.DefineKey("Left", Keys.Left);
            XP.Input.DefineKey("Down", Keys.Down);
            XP.Input.DefineKey("Up", Keys.Up);
            // Level only reads "Screen" while the title is waiting.
            XP.Input.DefineKey("Screen", Keys.F4);
            XP.Input.DefineKey("Quit", Keys.Escape);

            Scene = new Level();

            MediaPlayer.IsRepeating = true;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            Assets.Load(Content);
        }

        /// <summary>
        /// Steps 0 → 1 → 2 → 0, so three presses return to the starting mode.
        /// </summary>
        public static void ToggleScreen()
        {
            screen += 1;
            screen %= 3;

            if (screen == 0)
            {
                XP.Camera.SetFullscreen(false);
                XP.Camera.SetResolutionAsScale(2);
            }
            else if (screen == 1)
            {
                XP.Camera.SetFullscreen(false);
                XP.Camera.SetResolutionAsScale(1);
            }
            else if (screen == 2)
            {
                XP.Camera.SetFullscreen(true);
                XP.Camera.SetResolutionToMax();
            }
        }
    }
}
