/*
 * Plays the Escape game through the shared Host one frame at a time, with simulated key presses,
 * and checks what the player sees: the title and intro zoom, running, jumping, wall clinging,
 * ducking, coins, scrolling rows, springs, spikes, death and restart, and window sizes. Each test
 * starts a fresh scene, either the title screen from NewLevel or Playground's cleared floor.
 * Playground leaves the player standing at (316, 180). The game and keyboard are shared, so each
 * test sets all of its own input.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using XPunk;
using XPunk.Core;
using Xunit;
using static LudumDare21.Tests.Host;

namespace LudumDare21.Tests
{
    public class GameTests
    {
        [Fact]
        public void TitleWaitsThenStartZoomsOutAndScrolls()
        {
            Level level = NewLevel();
            Player player = Get<Player>(level, "player");
            Assert.Equal("Action Monkey!", Game.Window.Title);
            Assert.Equal(1280, Game.Window.ClientBounds.Width);
            Assert.Equal(768, Game.Window.ClientBounds.Height);
            Assert.Equal(6, XP.Camera.ZoomXY);

            // Without input the title keeps waiting, so the player stays in intro and no score is
            // counted.
            Step(30);
            Assert.True(player.intro);
            Assert.True(level.Contains(Get<Title>(level, "title")));
            Assert.Equal(0, level.Score);

            // Tap holds the keys for one frame and releases them for the next, so Space is seen as
            // a single press.
            Tap(Keys.Space);
            Assert.False(level.Contains(Get<Title>(level, "title")));
            Step(40);
            Assert.Equal(0, level.Score);
            Step(35);
            // After 75 frames past the title, the zoom has gone from 6 to 1, checked to three
            // decimal places, and the intro is over.
            Assert.Equal(1, XP.Camera.ZoomXY, 3);
            Assert.False(player.intro);

            Step(60);
            // Once the intro ends the level scrolls, and after 60 frames its vertical move is
            // above 0.6.
            Assert.True(level.LevelMove.Y > 0.6f);
        }

        [Fact]
        public void RunningAcceleratesAndFrictionStops()
        {
            Playground(out Player player);
            Assert.True(player.Physics.OnGround);
            int x = player.Position.X;
            Hold(Keys.Right);
            Step(10);
            // 0.6 per frame up to 2.7: 0.6 + 1.2 + 1.8 + 2.4 + 6 * 2.7 = 22.2.
            Assert.Equal(x + 22, player.Position.X);

            // Hold with no keys releases them all, leaving only friction acting.
            Hold();
            Step(10);
            x = player.Position.X;
            // Ten frames are enough for friction to stop the player, so five more frames move
            // nothing.
            Step(5);
            Assert.Equal(x, player.Position.X);
            // 180 is the floor height from Playground, so the player is still on the ground.
            Assert.Equal(180, player.Position.Y);
        }

        [Fact]
        public void HoldingJumpRisesHigherThanATapAndLandsOnTheFloor()
        {
            Playground(out Player player);
            Tap(Keys.X);
            int top = player.Position.Y;
            // Y grows downward, so the smallest Y over 40 frames is the jump's peak. Forty frames
            // is long enough to land again.
            for (int i = 0; i < 40; i++) { Step(); top = System.Math.Min(top, player.Position.Y); }
            Assert.Equal(180, player.Position.Y);
            Assert.True(player.Physics.OnGround);

            Hold(Keys.X);
            int held = player.Position.Y;
            for (int i = 0; i < 40; i++) { Step(); held = System.Math.Min(held, player.Position.Y); }
            // A held jump must peak more than 20 pixels higher than a tap.
            Assert.True(held < top - 20, held + " vs " + top);
            Assert.True(top < 180);
        }

        [Fact]
        public void GrabbingAWallAndWallJumpingPushesAway()
        {
            Level level = Playground(out Player player);
            level.Add(new Solid(level, player, Assets.TexTiles, 340, 80, 40, 112));
            Step();
            Hold(Keys.X, Keys.Right, Keys.Z);
            // Keep pressing jump, right and Z for at most 20 frames, stopping as soon as the
            // player clings.
            for (int i = 0; i < 20 && !player.Clinging; i++) Step();
            Assert.True(player.Clinging);
            Assert.Equal(ClingDir.Right, player.Clingdir);
            // While clinging, the player's X sits 8 pixels left of the wall's edge at 340.
            Assert.Equal(340 - 8, player.Position.X);

            // With Z still held, Up climbs the wall, so Y drops.
            Hold(Keys.Z, Keys.Up);
            int y = player.Position.Y;
            Step(3);
            Assert.True(player.Position.Y < y);

            Hold(Keys.Z);
            // Tapping jump while clinging lets go of the wall, and the next frames carry the
            // player left, away from it.
            Tap(Keys.X, Keys.Z);
            Assert.False(player.Clinging);
            Step(5);
            Assert.True(player.Position.X < 340 - 8 - 8);
        }

        [Fact]
        public void DuckingStopsRunningAndADuckJumpFliesSideways()
        {
            Playground(out Player player);
            Hold(Keys.Right);
            Step(3);
            Hold(Keys.Down);
            // Twenty frames of ducking use up the run speed, so X no longer changes.
            Step(20);
            int x = player.Position.X;
            Step(5);
            Assert.Equal(x, player.Position.X);

            // Jump is pressed while still ducking. One frame later only jump is held, and the
            // player flies right and up.
            Hold(Keys.Down, Keys.X);
            Step();
            Hold(Keys.X);
            Step(10);
            Assert.True(player.Position.X > x + 20);
            Assert.True(player.Position.Y < 180);
        }

        [Fact]
        public void CoinsRaiseTheScoreAndFillTheMultiplier()
        {
            Level level = Playground(out Player player);
            long score = level.Score;
            // The coin is placed on the player, so it is picked up within two frames.
            level.Add(new Coin(level, player.Position.X + 4, player.Position.Y + 6));
            Step(2);
            Assert.Equal(0, level.TagCount("coin"));
            Assert.InRange(level.Score - score, 30, 31);

            // 17 coins of 60 progress pass the first target of 1000.
            for (int i = 0; i < 17; i++)
            {
                level.Add(new Coin(level, player.Position.X + 4, player.Position.Y + 6));
            }
            // A Shake of -1 means no shake yet. It turns positive once the multiplier passes its
            // target.
            Assert.Equal(-1, level.Shake);
            Step(18);
            Assert.True(level.Shake > 0);
            Step(40);
            score = level.Score;
            Step(20);
            // Once the shake settles, twenty frames with no coins raise the score by exactly 4.
            Assert.Equal(score + 4, level.Score);
        }

        [Fact]
        public void RowsKeepComingAsTheLevelScrolls()
        {
            Level level = NewLevel(3);
            Tap(Keys.X);
            int solids = level.TagCount("solid");
            Step(200);
            // New rows are spawned above the top of the screen (Y < 0) while the level scrolls.
            Assert.Contains(level.GetEntitiesWithTag("solid"), e => e.Position.Y < 0);
            Assert.True(level.LevelMove.Y > 0);
        }

        [Fact]
        public void SpringsLaunchThePlayerWithoutInput()
        {
            Level level = Playground(out Player player);
            // The spring sits just under the player's feet and no key is held, so any rise comes
            // from the spring.
            level.Add(new Spring(level, player.Position.X, player.Position.Y + 4));
            Step(25);
            Assert.True(player.Position.Y < 180 - 50);
            Assert.False(player.Dead);
        }

        [Fact]
        public void SpikesAndFallingOutKillThePlayer()
        {
            Level level = Playground(out Player player);
            level.Add(new Spikes(level, player.Position.X, player.Position.Y + 8, 1));
            Step(2);
            Assert.True(player.Dead);
            Assert.False(level.Contains(player));

            level = Playground(out player);
            // A Y of 400 is below the screen, which counts as falling out.
            player.Position.Y = 400;
            Step();
            Assert.True(player.Dead);
        }

        [Fact]
        public void RestartAfterTheCorpseFallsKeepsTheBestScore()
        {
            Level level = Playground(out Player player);
            level.CollectCoin();
            Step(5);
            long best = Escape.best;
            // Collecting a coin raises the best score within five frames.
            Assert.True(best >= level.Score - 1 && best >= 30);

            player.Position.Y = 400;
            Step();
            // While the corpse is still falling, pressing jump does not restart.
            Tap(Keys.X);
            Assert.Same(level, Game.Scene);
            Step(100);
            Assert.True(level.CanQuit);
            // After 100 frames quitting is allowed, and jump starts a new scene while keeping the
            // best score.
            Tap(Keys.X);
            Assert.NotSame(level, Game.Scene);
            Assert.Equal(best, Escape.best);
        }

        [Fact]
        public void F4OnTheTitleCyclesTheWindowSizes()
        {
            NewLevel();
            // F4 cycles the window: 640 wide, then fullscreen, then back to 1280.
            Tap(Keys.F4);
            Assert.Equal(640, Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Tap(Keys.F4);
            Assert.True(XP.Camera.GetFullscreen());
            Tap(Keys.F4);
            Assert.False(XP.Camera.GetFullscreen());
            Assert.Equal(1280, Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
        }
    }
}
