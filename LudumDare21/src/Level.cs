/*
 * One run of the game: it waits on the title, zooms the camera in, then ramps up a downward scroll
 * that every Mover follows through LevelMove. Each Update uses the player's height to speed or
 * slow the scroll and fill or drain multiplier progress, lets entities update, then adds the
 * scrolled distance and spawns a platform row above the screen whenever the required spacing is
 * passed. Rows sit on an 80-column grid of 8 px tiles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using XPunk;
using XPunk.Core;
using XPunk.Core.Tweens;

namespace LudumDare21
{
    public class Level : Scene
    {
        /// <summary>
        /// At or above ADD_LINE (Y ≤ 100) the scroll runs at 1.3x and progress rises each frame; at
        /// or below MINUS_LINE (Y ≥ 300) it runs at 0.7x and progress falls.
        /// </summary>
        public const int ADD_LINE = 100;
        public const int MINUS_LINE = 300;

        /// <summary>
        /// Frames of camera shake left; -1 means no shake.
        /// </summary>
        public int Shake = -1;

        private Player player;
        private ScoreDisplay scoreDisplay;

        private Vector2 levelMove;
        private float moveFactor;
        private uint level;
        /// <summary>
        /// Scroll distance since the last spawned row, and the distance needed before the next one.
        /// </summary>
        private float travelled, required;
        private Texture2D tiles;
        private bool waiting;

        /// <summary>
        /// Kept at ten times the shown score, so at multiplier 1 the per-frame gain adds one shown
        /// point every ten frames.
        /// </summary>
        private long score;
        private int multiplier;
        private int upgradeProgress, upgradeRequired;

        private Title title;
        public VisualBG bg;

        public bool CanQuit;

        public Level()
            : base(false)
        {
            waiting = true;
        }

        public long Score
        {
            get { return score / 10; }
        }

        public override void Begin()
        {
            level = 0;

            travelled = 0;
            required = 64;

            moveFactor = 1;

            tiles = Assets.TexTiles;

            score = 0L;
            multiplier = 1;
            upgradeProgress = 0;
            upgradeRequired = 1000;

            XP.Camera.ZoomXY = 6;
            XP.Camera.X = 320;
            XP.Camera.Y = 190;

            Add(bg = new VisualBG());

            Add(new Fire());
            Add(scoreDisplay = new ScoreDisplay());

            Add(player = new Player(292 + 24, 180));

            Add(new Solid(this, player, tiles, -8, 192, 656, 200));

            // The opening rows pass zero for every hazard, mover and big-platform chance.
            generatePlatformRow(144, 4, 0, 0, 0, 0, 0, 0, 0);
            generatePlatformRow(72, 3, 0, 0, 0, 0, 0, 0, 0);
            generatePlatformRow(0, 4, 0, 0, 0, 0, 0, 0, 0);

            Add(title = new Title());

            // Checking the state keeps the track playing across restarts.
            if (MediaPlayer.State != MediaState.Playing)
            {
                MediaPlayer.Play(Assets.Music);
            }
        }

        public override void Update()
        {
            if (XP.Input.KeyCheck("Quit"))
            {
                XP.Engine.Exit();
            }

            if (waiting)
            {
                if (XP.Input.KeyPressed("Screen"))
                {
                    Escape.ToggleScreen();
                }

                // The title is removed on the same press, so the intro tween is added only once.
                if (Contains(title))
                {
                    if (XP.Input.KeyPressed("A") || XP.Input.KeyPressed("B"))
                    {
                        Assets.SndBegin.Play();

                        waiting = false;

                        // The 60-step zoom calls Start when it finishes.
                        Tween.Add(new Tween(this, 60, Start, updateZoom, Ease.backIn, 10, 1, false));

                        Remove(title);
                    }
                }
            }

            if (player.Dead)
            {
                // CanQuit is set when the Corpse leaves the scene; the new Level still sees the
                // static best score.
                if (CanQuit && (XP.Input.KeyPressed("A") || XP.Input.KeyPressed("B")))
                {
                    XP.Engine.Scene = new Level();
                }
            }
            else if (levelMove != Vector2.Zero)
            {
                if (player.Position.Y <= ADD_LINE)
                {
                    upgradeProgress += 1;
                    moveFactor = 1.3f;
                }
                else if (player.Position.Y >= MINUS_LINE)
                {
                    upgradeProgress -= 1;
                    moveFactor = 0.7f;
                }
                else
                {
                    moveFactor = 1;
                }
            }

            // Entities update after moveFactor is set, so Movers use this frame's factor through
            // LevelMove.
            base.Update();

            bool achieve = false;

            // Negative progress is clamped to 0 only when no upgrade happens this frame.
            if (upgradeProgress >= upgradeRequired)
            {
                upgradeMultiplier();
                achieve = true;
            }
            else if (upgradeProgress < 0)
            {
                upgradeProgress = 0;
            }

            // Measured with the same scaled vector the Movers apply. At most one row spawns per
            // frame, and levelUp resets travelled to 0, dropping any overshoot.
            travelled += (levelMove * moveFactor).Length();
            if (travelled >= required)
            {
                levelUp();
            }

            // Nothing is scored on the title or during the intro zoom.
            if (!player.Dead && !player.intro)
            {
                score += multiplier;
            }

            if (Score > Escape.best)
            {
                Escape.best = Score;
            }

            scoreDisplay.UpdateScore(Score, multiplier, upgradeProgress, upgradeRequired, achieve, Escape.best);

            // Shake = 30 gives 30 frames alternating the camera between x 318/322 and y 190/194;
            // the decrement to -1 then recentres it at 320, 192.
            if (Shake > -1)
            {
                Shake -= 1;

                if (Shake == -1)
                {
                    XP.Camera.X = 320;
                    XP.Camera.Y = 192;
                }
                else
                {
                    if (XP.Camera.X == 322)
                    {
                        XP.Camera.X = 318;
                    }
                    else
                    {
                        XP.Camera.X = 322;
                    }
                    if (XP.Camera.Y == 190)
                    {
                        XP.Camera.Y = 194;
                    }
                    else
                    {
                        XP.Camera.Y = 190;
                    }
                }
            }
        }

        private void upgradeMultiplier()
        {
            Assets.SndLevelup.Play();
            // Subtracting keeps any overshoot; the target then grows 20% each time, 1000 → 1200 →
            // 1440, truncated to int.
            upgradeProgress -= upgradeRequired;
            upgradeRequired = (int)(upgradeRequired * 1.2f);
            multiplier += 1;
            Shake = 30;
            // Flashes the background green; SetColor fades it back to the resting tint.
            bg.SetColor(new Color(30, 255, 20));
        }
        public void CollectCoin()
        {
            Assets.SndCoin.Play();
            // 300 raw is 30 shown points, plus 60 multiplier progress.
            score += 300;
            upgradeProgress += 60;
        }

        /// <summary>
        /// Runs when the intro zoom completes: scoring starts, and a 40-step tween ramps the scroll
        /// to 0.7 px per frame.
        /// </summary>
        public void Start()
        {
            player.intro = false;

            Tween.Add(new Tween(this, 40, null, updateMovement, Ease.cubeOut, 20, 1, false));
        }

        private void levelUp()
        {
            level += 1;
            travelled = 0;

            // Speed gains 0.05 every fifth row up to row 35 (seven steps, 0.7 → 1.05), then only
            // on multiples of ten from row 40; the else keeps rows 10, 20 and 30 from counting
            // twice.
            if (level % 5 == 0 && level <= 35)
            {
                levelMove.Y += 0.05f;
            }
            else if (level % 10 == 0)
            {
                levelMove.Y += 0.05f;
            }
            // Row spacing widens 64 → 72 → 80 → 88 at rows 10, 30 and 70.
            if (level == 10 || level == 30 || level == 70)
            {
                required += 8;
            }

            // A new tile set only applies to solids created after this point.
            if (level == 15)
            {
                bg.TweenColor(new Color(220, 165, 165));
                tiles = Assets.TexTilesB;
            }
            else if (level == 35)
            {
                bg.TweenColor(new Color(255, 140, 115));
                tiles = Assets.TexTilesC;
            }
            else if (level == 60)
            {
                bg.TweenColor(new Color(125, 195, 120));
                tiles = Assets.TexTilesD;
            }
            else if (level == 90)
            {
                bg.TweenColor(new Color(160, 145, 255));
                tiles = Assets.TexTilesE;
            }

            // New rows spawn at y -16, above the screen, with hazard and mover chances picked by
            // the row count.
            if (level < 10)
            {
                generatePlatformRow(-16, XP.Random.Next(3, 5), 0, 0.1, 0, 0, 0, 0, 0);
            }
            else if (level < 20)
            {
                generatePlatformRow(-16, XP.Random.Next(3, 5), 0.05, 0.15, 0, 0, 0.05, 0, 0.05);
            }
            else if (level < 40)
            {
                generatePlatformRow(-16, XP.Random.Next(2, 5), 0.05, 0.15, 0.1, 0.05, 0.1, 0.05, 0.1);
            }
            else if (level < 70)
            {
                generatePlatformRow(-16, XP.Random.Next(2, 5), 0.05, 0.1, 0.1, 0.1, 0.1, 0.05, 0.1);
            }
            else if (level < 100)
            {
                generatePlatformRow(-16, XP.Random.Next(2, 4), 0.05, 0.1, 0.1, 0.15, 0.1, 0.1, 0.05);
            }
            else if (level < 120)
            {
                generatePlatformRow(-16, XP.Random.Next(2, 4), 0.04, 0.15, 0.1, 0.1, 0.15, 0.15, 0.05);
            }
            else
            {
                generatePlatformRow(-16, XP.Random.Next(2, 4), 0.03, 0.15, 0.1, 0.15, 0.15, 0.2, 0.05);
            }
        }

        public Vector2 LevelMove
        {
            get
            {
                return levelMove * moveFactor;
            }
        }

        private void updateZoom(Tween t)
        {
            // Zooms from 6 at t.Value 0 to 1 at t.Value 1.
            XP.Camera.ZoomXY = 6f - (t.Value * 5);
        }

        private void updateMovement(Tween t)
        {
            XP.Camera.Y = 190 + (int)(2 * t.Value);
            levelMove.Y = 0.7f * t.Value;
        }

        private void generatePlatform(int y, int sections, int section, bool coins, double topSpikeChance, double bottomSpikeChance, double springChance)
        {
            Solid platform;
            // The 80 columns are split evenly, so with 4 sections each owns 20; a random start
            // column below space - width keeps the platform inside its section.
            int space = 80 / sections;
            bool top = XP.Chance(topSpikeChance);
            bool bottom = XP.Chance(bottomSpikeChance);
            int width = XP.Random.Next(5, 14);
            int height = XP.Random.Next(2, 5);
            int x = (XP.Random.Next(space - width) + (section * space)) * 8;
            // Its lower edge lands at y or 8 px above it.
            int yy = y - (XP.Random.Next(2) + height) * 8;
            if (top || bottom)
            {
                // Height is raised after yy is computed, so a spiked platform that was 2 tiles
                // tall extends one tile further down.
                if (height <= 2)
                {
                    height += 1;
                }
            }

            Add(platform = new Solid(this, player, tiles, x, yy, width * 8, height * 8));

            if (coins)
            {
                // No coins when both faces are spiked; otherwise they go on the unspiked face, or
                // a random face when neither is.
                if (!(top && bottom))
                {
                    bool isTop = bottom || (!top && XP.RandomBool);
                    generateCoins(platform, isTop);
                }
            }

            // A spring sits on a random tile of an unspiked top, 8 px above the surface.
            if (!top && XP.Chance(springChance))
            {
                Add(new Spring(this, x + (XP.Random.Next(width) * 8), yy - 8));
            }

            if (top)
            {
                Add(new Spikes(this, x, yy - 4, width, false));
            }
            if (bottom)
            {
                Add(new Spikes(this, x, yy + (height * 8), width, true));
            }
        }

        private void generateBigPlatform(int y, bool coins)
        {
            Solid platform;
            // Spans most of the 80 columns and starts at column 2 or later; its coins always go on
            // top.
            int width = XP.Random.Next(40, 63);
            int height = XP.Random.Next(4, 7);
            int x = XP.Random.Next(2, 79 - width) * 8;
            int yy = y - (XP.Random.Next(2) + height) * 8;

            Add(platform = new Solid(this, player, tiles, x, yy, width * 8, height * 8));

            if (coins)
            {
                generateCoins(platform, true);
            }
        }

        private void generateMover(int y, int sections, int section, bool coins, RisingDir dir)
        {
            Solid platform;
            int space = 80 / sections;
            int width = XP.Random.Next(5, 14);
            int height = XP.Random.Next(3, 5);
            int x = (XP.Random.Next(space - width) + (section * space)) * 8;
            int yy = y - (XP.Random.Next(2) + height) * 8;

            if (dir == RisingDir.Left || dir == RisingDir.Right)
            {
                // A sideways mover heads toward the screen centre: one that starts left of x 320
                // moves right.
                dir = x < 320 ? RisingDir.Right : RisingDir.Left;
            }

            Add(platform = new Rising(this, player, dir, x, yy, width * 8, height * 8));

            if (coins)
            {
                generateCoins(platform, XP.RandomBool);
            }
        }

        private void generateCoins(Solid platform, bool top)
        {
            int y = platform.Position.Y;
            if (!top)
            {
                // Below the platform the coins end 3 px under its lower edge (13 - 10); on top
                // they sit 10 px above it.
                y += platform.Collider.Mask.Height + 13;
            }

            // Three coins 12 px apart, centred on the platform width.
            Add(new Coin(this, platform.Position.X + (int)(platform.Collider.Mask.Width * 0.5f) - 12, y - 10));
            Add(new Coin(this, platform.Position.X + (int)(platform.Collider.Mask.Width * 0.5f), y - 10));
            Add(new Coin(this, platform.Position.X + (int)(platform.Collider.Mask.Width * 0.5f) + 12, y - 10));
        }

        private void generatePlatformRow(int y, int sections, double bigChance, double fallChance, double riseChance, double sideChance, double spikeChance, double bottomSpikeChance, double springChance)
        {
            int coinSection = -1;
            // A 40% roll picks one section to carry coins; -1 means none.
            if (XP.Chance(0.4))
            {
                coinSection = XP.Random.Next(sections);
            }

            // A big platform replaces the whole row and carries coins if any section was picked.
            if (XP.Chance(bigChance))
            {
                generateBigPlatform(y, coinSection != -1);
                return;
            }
            for (int i = 0; i < sections; i++)
            {
                // Chances are tried in order, so each applies only when the earlier ones fail:
                // with fall 0.1 and rise 0.1 a riser appears 9% of the time.
                if (XP.Chance(fallChance))
                {
                    generateMover(y, sections, i, coinSection == i, RisingDir.Down);
                }
                else if (XP.Chance(riseChance))
                {
                    generateMover(y, sections, i, coinSection == i, RisingDir.Up);
                }
                else if (XP.Chance(sideChance))
                {
                    generateMover(y, sections, i, coinSection == i, RisingDir.Right);
                }
                else
                {
                    generatePlatform(y, sections, i, coinSection == i, spikeChance, bottomSpikeChance, springChance);
                }
            }
        }
    }
}
