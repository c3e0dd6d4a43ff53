/*
 * Shows the score, the multiplier, the best score and a bar that fills toward a required progress
 * value. UpdateScore sets the labels, clips the bar to progress/required of 400 pixels and tweens
 * the bar colour by whether progress rose, fell or levelled up. The colorStart and colorEnd fields
 * are shared between tweenBarTo and updateTween. A level-up fills the bar and flashes it. After
 * that tween, Update shrinks the bar back to the current progress, and bar changes are ignored
 * until it finishes.
 */
using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;
using Microsoft.Xna.Framework.Graphics;
using XPunk.Core.Tweens;

namespace LudumDare21
{
    public class ScoreDisplay : Entity
    {
        public static Color Normal = new Color(80, 255, 210, 100);
        public static Color Gain = new Color(255, 130, 230, 180);
        public static Color Lose = new Color(255, 20, 30, 100);
        public static Color LevelUp = new Color(30, 255, 20, 100);
        public static Color Coin = new Color(255, 215, 50, 100);

        private const int BAR_WIDTH = 400;
        private const int BAR_HEIGHT = 16;

        private const int BAR_Y = 32;
        private const int TEXT_Y = 32;

        private Label bestLabel;
        private Label scoreLabel;
        private Image upgradeBar;
        private Label multLabel;

        private int oldProgress = 0;
        private Color colorStart, colorEnd;
        private bool levelling = false, falling = false;

        private int required;

        public ScoreDisplay()
            : base(320, 0, true, true, false)
        {
            this.Depth = Escape.DEPTH_SCORE;
            Image bdr;
            // A dark border one pixel larger than the bar on every side.
            Add(bdr = new Image(XP.CreateHollowRect(Color.White, BAR_WIDTH + 2, BAR_HEIGHT + 2), null, -(BAR_WIDTH / 2) - 1, 23));
            bdr.Color = new Color(0, 0, 0, 100);

            // The width of the clip rectangle sets how much of the bar shows; it starts at 0.
            Add(upgradeBar = new Image(XP.CreateRect(Color.White, BAR_WIDTH, BAR_HEIGHT), new Rectangle(0, 0, 0, BAR_HEIGHT), -(BAR_WIDTH / 2), 24));
            colorEnd = upgradeBar.Color = Normal;
            Add(scoreLabel = new Label(Assets.FonScore, "0", HAlign.Center, VAlign.Center, 0, TEXT_Y));
            Add(multLabel = new Label(Assets.FonScore, "x1", HAlign.Left, VAlign.Top, 176, BAR_Y - 12));
            multLabel.Color = new Color(0, 0, 0, 200);
            multLabel.Scale = Vector2.One * 0.35f;
            Add(bestLabel = new Label(Assets.FonScore, "Top: 0", HAlign.Left, VAlign.Top, -315, 5));

            scoreLabel.Color = new Color(0, 0, 0, 200);
            bestLabel.Color = new Color(0, 0, 0, 200);
            bestLabel.Scale = Vector2.One * 0.2f;
        }

        public override void Added()
        {
        }

        public override void Removed()
        {
        }

        public void UpdateScore(long score, int multiplier, int progress, int required, bool levelUp, long best)
        {
            scoreLabel.Text = score.ToString();
            multLabel.Text = "x" + multiplier;
            this.required = required;

            // During a level-up, the bar width and colour are left to the tween and to Update;
            // only the labels change.
            if (!levelling)
            {
                if (!levelUp)
                    upgradeBar.ClipRect.Width = getWidth(progress);

                // The bar fills completely and fades from LevelUp to Normal. finishLevel then
                // starts the shrink in Update.
                if (levelUp)
                {
                    upgradeBar.ClipRect.Width = getWidth(required);
                    upgradeBar.Color = LevelUp;
                    levelling = true;
                    falling = false;

                    Tween.ClearOnTarget(this);
                    colorStart = LevelUp; colorEnd = Normal;
                    Tween.Add(new Tween(this, 10, finishLevel, updateTween, null, 40, 1, false));
                }
                else if (oldProgress < progress)
                {
                    // A gain of 10 or more in one call, e.g. 20 to 32, jumps to the Coin colour
                    // and forces a long 100-step fade. Smaller gains fade toward Gain.
                    if (progress >= oldProgress + 10)
                    {
                        upgradeBar.Color = Coin;
                        tweenBarTo(Normal, true, true);
                    }
                    else
                        tweenBarTo(Gain);
                }
                else if (oldProgress > progress)
                    tweenBarTo(Lose);
                else
                    tweenBarTo(Normal);
            }

            bestLabel.Text = "Top: " + best;
            // Updated even during a level-up, so the shrink in Update targets the latest progress.
            oldProgress = progress;
        }

        private int getWidth(int prog)
        {
            // Scales progress to 400 pixels: 15 of 60 gives 100. required must be positive for a
            // meaningful width.
            return (int) (((float) prog / (float) required) * BAR_WIDTH);
        }

        private void tweenBarTo(Color to, bool more = false, bool restart = false)
        {
            // Returns early if the bar is already heading to this colour, so repeated calls don't
            // restart the fade, unless restart forces it.
            if (colorEnd == to && !restart)
                return;

            colorStart = upgradeBar.Color;
            colorEnd = to;

            Tween.ClearOnTarget(this);

            Tween.Add(new Tween(this, more ? 100 : 15, finishTween, updateTween, null, 0, 1, false));
        }

        private void finishTween()
        {
            // Black is never a target, so setting colorEnd to it makes the next tweenBarTo call
            // always start, even for the same colour.
            colorEnd = Color.Black;
        }

        private void finishLevel()
        {
            falling = true;
            finishTween();
        }

        private void updateTween(Tween t)
        {
            upgradeBar.Color = Color.Lerp(colorStart, colorEnd, t.Value);
        }

        public override void Update()
        {
            if (falling)
            {
                // Shrinks 5 pixels per update, e.g. from 400 to 100 in 60 updates, then clears
                // levelling so UpdateScore drives the bar again.
                if (upgradeBar.ClipRect.Width > getWidth(oldProgress))
                    upgradeBar.ClipRect.Width -= 5;
                else
                    levelling = false;
            }

            base.Update();
        }
    }
}
