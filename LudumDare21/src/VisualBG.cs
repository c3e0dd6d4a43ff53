/*
 * Background layer: a tinted sky image, five clouds kept halfway between the sky tint and white,
 * and two guide lines at Level's score-zone heights. TweenColor fades to a new resting tint over
 * 30 steps; SetColor flashes a colour, then fades back to the resting tint. Both rely on Added
 * having built the image and clouds.
 */
using Microsoft.Xna.Framework;
using XPunk.Core;
using XPunk.Core.Graphics;
using XPunk.Core.Tweens;
using XPunk;

namespace LudumDare21
{
    public class VisualBG : Entity
    {
        /// <summary>
        /// bgColor is the resting tint that SetColor returns to; startColor and endColor are the
        /// two ends of the current fade.
        /// </summary>
        private Color bgColor, startColor, endColor;
        private Image bg;
        private Cloud[] clouds;

        public VisualBG()
            : base(0, 0, true, true, false)
        {
            Depth = Escape.DEPTH_BG;
        }

        public override void Added()
        {
            bg = new Image(Assets.TexBG);
            bg.Color = bgColor = new Color(70, 220, 255);
            bg.Scale *= 2;
            Add(bg);

            Level level = Scene as Level;
            clouds = new Cloud[5];
            // Spaced 120 px apart, from below the screen to above it.
            Add(clouds[0] = new Cloud(level, 340));
            Add(clouds[1] = new Cloud(level, 220));
            Add(clouds[2] = new Cloud(level, 100));
            Add(clouds[3] = new Cloud(level, -20));
            Add(clouds[4] = new Cloud(level, -140));

            for (int i = 0; i < clouds.Length; i++)
            {
                clouds[i].Color = Color.Lerp(bg.Color, Color.White, 0.5f);
            }

            // Guide lines at the heights of the two score zones.
            Image addLine = new Image(XP.CreateRect(ScoreDisplay.Gain, 640, 1), null, 0, Level.ADD_LINE);
            Add(addLine);
            Image minusLine = new Image(XP.CreateRect(ScoreDisplay.Lose, 640, 1), null, 0, Level.MINUS_LINE);
            Add(minusLine);
        }

        public override void Removed()
        {
        }

        public override void Update()
        {
            base.Update();
        }

        public void TweenColor(Color to)
        {
            // bgColor changes at once, so a flash that interrupts this fade still returns to the
            // new tint.
            bgColor = to;
            startColor = bg.Color;
            endColor = to;
            Tween.ClearOnTarget(this);
            Tween.Add(new Tween(this, 30, null, updateTween));
        }

        public void SetColor(Color to)
        {
            bg.Color = to;
            Tween.ClearOnTarget(this);
            startColor = to;
            endColor = bgColor;
            Tween.Add(new Tween(this, 10, null, updateTween, null, 40));

            for (int i = 0; i < clouds.Length; i++)
            {
                // Clouds take the flash colour exactly; updateTween brings back their half-white
                // blend as the fade runs.
                clouds[i].Color = bg.Color;
            }
        }

        private void updateTween(Tween t)
        {
            bg.Color = Color.Lerp(startColor, endColor, t.Value);

            for (int i = 0; i < clouds.Length; i++)
            {
                clouds[i].Color = Color.Lerp(bg.Color, Color.White, 0.5f);
            }
        }
    }
}
