/*
 * Drives whole play sequences the way a player would. Keys are pressed through Host.Hold and
 * Host.Tap, which write straight into the keyboard's held-key list, and the cursor is moved with
 * Mouse.SetPosition. The tests cover the title sequence up to the first level, movement, aiming,
 * sword swings, the dash cooldown, and the beam that clears a line between levels. Progress is
 * checked through tracked entities, the player's state number and the spawner's LevelNumber. Some
 * checks read private fields by name through Host.Get.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;
using static LD30.Tests.Host;

namespace LD30.Tests
{
    public class GameTests
    {
        public GameTests()
        {
            // Reading Host.Game makes sure the shared game exists before any test steps it.
            Host.Game.ToString();
            // Aim stays where it is unless a test moves the mouse.
            LD30Game.ShowMouse = false;
        }

        [Fact]
        public void TitleFliesInTheSwordThenTheGameStarts()
        {
            // A Level built without arguments starts with the title; Quick's Level(true) skips it.
            Level level = Switch(new Level());
            Assert.NotNull(level.Tracker.GetEntity<GameTitle>());
            // After 2.5 s the player is expected to be swordless and still off to the left, with
            // the Sword entity waiting somewhere in the level.
            Seconds(2.5f);
            Player player = level.Tracker.GetEntity<Player>();
            Assert.False(player.HasSword);
            Assert.True(player.X < -150);
            Assert.NotNull(level.Tracker.GetEntity<Sword>());

            // Holds D to move right until the sword is picked up, for at most 300 frames. The
            // empty Hold releases every key so that no later step keeps moving.
            Hold(Keys.D);
            for (int i = 0; i < 300 && !player.HasSword; i++) Step();
            Hold();
            Assert.True(player.HasSword);
            Assert.Equal(Player.ST_SWORD, player.State.State);
            Assert.Null(level.Tracker.GetEntity<Sword>());

            // Three seconds later explosions have appeared. The loop then waits up to 300 frames
            // for the title to leave, after which the player is expected in the beam state at
            // level 0.
            Seconds(3f);
            Assert.True(level.Tracker.GetEntities<Explosion>().Count > 0);
            for (int i = 0; i < 300 && level.Tracker.GetEntity<GameTitle>() != null; i++) Step();
            Assert.Null(level.Tracker.GetEntity<GameTitle>());
            Assert.Equal(Player.ST_BEAM, player.State.State);
            Spawner spawner = level.Tracker.GetEntity<Spawner>();
            Assert.Equal(0, spawner.LevelNumber);

            // 3.5 s of beam takes the game to level 1, with normal control, a planet, and the
            // camera centered on the player.
            Seconds(3.5f);
            Assert.Equal(1, spawner.LevelNumber);
            Assert.Equal(Player.ST_NORMAL, player.State.State);
            Assert.NotNull(level.Tracker.GetEntity<Planet>());
            Assert.Equal(player.Position, level.Camera.Position);
        }

        [Fact]
        public void MovingFollowsTheKeysAndAimingFollowsTheMouse()
        {
            Level level = Quick(out Player player);
            // D and S held together for 30 frames move the player right and down. Equal X and Y,
            // to one decimal place, show that diagonal movement is the same on both axes.
            Hold(Keys.D, Keys.S);
            Seconds(0.5f);
            Hold();
            Assert.True(player.X > 150 && player.Y > 150);
            Assert.Equal(player.X, player.Y, 1);
            // After release, half a second is enough to stop; ten more frames must then leave the
            // position unchanged.
            Seconds(0.5f);
            Vector2 stopped = player.Position;
            Step(10);
            Assert.Equal(stopped, player.Position);
            Assert.Equal(player.Position, level.Camera.Position);

            // Moving the cursor is expected to turn ShowMouse back on and to point aimAxis
            // straight up, Y being -1 to two places. The second position is expected to point it
            // right.
            Mouse.SetPosition(640, 100);
            Step(30);
            Assert.True(LD30Game.ShowMouse);
            Vector2 aim = Get<Vector2>(player, "aimAxis");
            Assert.Equal(-1, aim.Y, 2);
            Mouse.SetPosition(1200, 360);
            Step(30);
            Assert.Equal(1, Get<Vector2>(player, "aimAxis").X, 2);
        }

        [Fact]
        public void ASwingHitsAnEnemyOnceAndTheNextSwingHitsAgain()
        {
            Level level = Quick(out Player player);
            // The penguin sits at (86, -36) from the player, inside the reach of a swing. J taps
            // once, and two frames later the slash exists, the penguin is dead and it is knocked
            // right faster than 800.
            LittlePenguin penguin = Place<LittlePenguin>(level, new Vector2(86, -36));
            Tap(Keys.J);
            Step(2);
            Assert.NotNull(level.Tracker.GetEntity<SwordSlash>());
            Assert.True(penguin.Dead);
            Assert.True(penguin.Speed.X > 800);
            Seconds(0.35f);
            Assert.Null(penguin.Scene);
            Assert.Equal(1, Count<Explosion>(level));

            // Waiting 0.5 s before the second swing places a fresh penguin at the same offset from
            // wherever the player now is. Space is checked as the second attack key.
            Seconds(0.5f);
            LittlePenguin second = Place<LittlePenguin>(level, player.Position + new Vector2(86, -36));
            Tap(Keys.Space);
            Step(2);
            Assert.True(second.Dead);
        }

        [Fact]
        public void DashRushesAlongTheAimAndWaitsForItsCooldown()
        {
            Level level = Quick(out Player player);
            Charger charger = Place<Charger>(level, new Vector2(300, 0));
            // Tap has already stepped two frames, and the player is expected to be dashing by
            // then.
            Tap(Keys.K);
            Assert.Equal(Player.ST_DASH, player.State.State);
            Assert.True(player.Dashing);
            // After 0.45 s the dash is over. The player is past x 400 and the charger at 300 is
            // dead, so the dash carried the player through it.
            Seconds(0.45f);
            Assert.Equal(Player.ST_NORMAL, player.State.State);
            Assert.True(player.X > 400);
            Assert.True(charger.Dead);

            // A second dash right away is refused. After a further second, LeftShift starts one,
            // showing it as a second dash key.
            Tap(Keys.K);
            Assert.Equal(Player.ST_NORMAL, player.State.State);
            Seconds(1f);
            Tap(Keys.LeftShift);
            Assert.Equal(Player.ST_DASH, player.State.State);
        }

        [Fact]
        public void TheBeamClearsItsLineThenTheNextLevelBegins()
        {
            Level level = Quick(out Player player);
            Spawner spawner = level.Tracker.GetEntity<Spawner>();
            // One penguin sits on the beam's line, 700 to the right and 24 up. The other is 700 to
            // the left and 300 down. The bullet is at (400, 0), also on the line.
            LittlePenguin inLine = Place<LittlePenguin>(level, new Vector2(700, -24));
            LittlePenguin aside = Place<LittlePenguin>(level, new Vector2(-700, 300));
            ShooterBullet bullet = level.CreateAndAdd<ShooterBullet>();
            bullet.Initialize(new Vector2(400, 0));
            // The break sequence is finished directly, so the test gets the beam without first
            // waiting out a planet zone.
            spawner.FinishPlanetBreakSequence();
            Assert.Equal(Player.ST_BEAM, player.State.State);
            // After 0.5 s the beam has killed only the penguin in line, removed the bullet, and
            // faded BeamAlpha above 0.9.
            Seconds(0.5f);
            Assert.True(inLine.Dead);
            Assert.False(aside.Dead);
            Assert.Null(bullet.Scene);
            Assert.True(level.BeamAlpha > 0.9f);

            // 2.8 s later control returns at level 2, with two planets tracked.
            Seconds(2.8f);
            Assert.Equal(Player.ST_NORMAL, player.State.State);
            Assert.Equal(2, spawner.LevelNumber);
            Assert.Equal(2, Count<Planet>(level));
        }
    }
}
