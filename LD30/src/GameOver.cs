/*
 * Runs the game-over screen. When added, it takes the Spawner's level number as the score and
 * splits it into ten digit strings. A coroutine then fades the music out, darkens the screen,
 * fades in the title and score, restarts the menu music, and locks the digits in one at a time
 * from the right. Meanwhile Update rerolls every digit that is not yet locked every 0.05 seconds.
 * RenderHUD draws this shared state, and pressing attack at the end starts a new Level.
 */
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections;
using Monocle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace LD30
{
    [Tracked(false)]
    public class GameOver : SpecEntity<Level>
    {
        private float fadeAlpha;
        private float gameOverAlpha;
        private float scoreAlpha;
        private int score;
        private string[] drawChars;
        private string[] targetChars;
        private bool[] grayChars;
        private int randomizeChars;

        public GameOver()
        {
            Add(new Coroutine(Sequence()));
        }

        public override void Added(Scene scene)
        {
            base.Added(scene);

            Engine.TimeRate = 1;
            score = Scene.Tracker.GetEntity<Spawner>().LevelNumber;

            // Init score chars
            drawChars = new string[10];
            targetChars = new string[10];
            grayChars = new bool[10];
            for (int i = 0; i < 10; i++)
            {
                drawChars[i] = Calc.Random.Next(10).ToString();
                // targetChars[9 - i] takes the i-th digit from the right. For a score of 345,
                // index 9 gets 5, index 8 gets 4, index 7 gets 3, and the rest get 0.
                targetChars[9 - i] = ((score % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i)).ToString();
            }

            var start = false;
            // Leading zeros are marked gray until the first nonzero digit. For 345, indexes 0–6
            // are gray; for a score of 0, all ten are.
            for (int i = 0; i < 10; i++)
            {
                if (!start && targetChars[i] != "0")
                {
                    start = true;
                }
                grayChars[i] = !start;
            }

            // randomizeChars counts how many digits, counted from the right, are still rolling;
            // the coroutine lowers it to 0.
            randomizeChars = 10;
        }

        public override void Update()
        {
            base.Update();

            if (Scene.OnInterval(0.05f))
            {
                // Randomize
                for (int i = 0; i < randomizeChars; i++)
                {
                    // i counts from the right, so the rightmost digits are the first to stop
                    // rolling as randomizeChars drops.
                    var index = 9 - i;
                    drawChars[index] = Calc.Random.Next(10).ToString();
                }

                // Static
                for (int i = randomizeChars; i < 10; i++)
                {
                    var index = 9 - i;
                    drawChars[index] = targetChars[index];
                }
            }
        }

        public void RenderHUD()
        {
            // Fade
            Draw.Rect(0, 0, 1280, 720, Color.Black * fadeAlpha);

            // Game over
            Draw.OutlineTextCentered(LD30Game.TimerFont, "GAME OVER", new Vector2(640, 200), Color.White * gameOverAlpha, Color.Black * gameOverAlpha * gameOverAlpha);

            // Score string
            Draw.OutlineTextCentered(LD30Game.TimerFont, "YOUR SCORE:", new Vector2(450, 400), Color.White * scoreAlpha, Color.Black * scoreAlpha * scoreAlpha, 0.4f);

            // Score
            for (int i = 0; i < 10; i++)
            {
                var color = Color.Yellow;
                // Index i is still rolling while randomizeChars > 9 - i. A locked digit can also
                // still differ until the next 0.05-second Update copies it. Both cases draw white;
                // locked leading zeros draw gray, and other locked digits draw yellow.
                if (randomizeChars > 9 - i || drawChars[i] != targetChars[i])
                {
                    color = Color.White;
                }
                else if (grayChars[i])
                {
                    color = Color.Gray;
                }
                // Ten slots 80 apart, starting at 280, span 280–1000 and centre the number on x =
                // 640.
                Draw.OutlineTextCentered(LD30Game.TimerFont, drawChars[i].ToString(), new Vector2(280 + 80 * i, 500), color * scoreAlpha, Color.Black * scoreAlpha * scoreAlpha);
            }
        }

        private IEnumerator Sequence()
        {
            var tween = Tween.Create(Tween.TweenMode.Oneshot, null, 0.5f, true);
            tween.OnUpdate = t =>
            {
                MediaPlayer.Volume = 1 - t.Eased;
            };
            Add(tween);
            // The wait matches the 0.5-second music fade, so the fade finishes before the next
            // step.
            yield return 0.5f;

            tween = Tween.Create(Tween.TweenMode.Oneshot, null, 2f, true);
            tween.OnUpdate = t =>
            {
                fadeAlpha = t.Eased * 0.5f;
            };
            Add(tween);
            // The later tweens last 2 seconds, but the sequence waits only 0.5 seconds between
            // them, so the three fades overlap.
            yield return 0.5f;

            tween = Tween.Create(Tween.TweenMode.Oneshot, null, 2f, true);
            tween.OnUpdate = t =>
            {
                gameOverAlpha = t.Eased;
            };
            Add(tween);
            yield return 0.5f;

            tween = Tween.Create(Tween.TweenMode.Oneshot, null, 2f, true);
            tween.OnUpdate = t =>
            {
                scoreAlpha = t.Eased;
            };
            Add(tween);

            // Volume is restored only after the old track has faded, so the menu music starts at
            // full volume.
            MediaPlayer.Volume = 1;
            MediaPlayer.Play(LD30Game.MenuMusic);

            while (randomizeChars > 0)
            {
                // Waits shorten near the end: 0.5 seconds while 5 or more digits remain, then 0.4,
                // 0.3, 0.2 and 0.1, about 4 seconds in total.
                yield return Math.Min(0.5f, randomizeChars * 0.1f);
                randomizeChars--;
            }

            while (!LD30Game.Attack.Pressed)
            {
                yield return 0;
            }
            // Consuming the buffer keeps the same press from carrying into the new Level.
            LD30Game.Attack.ConsumeBuffer();

            Engine.Scene = new Level(true);
        }
    }
}
