/*
 * Exercises the level loop around the planet zone, together with enemy spawning, damage and the
 * game-over screen. Each test starts from Quick and moves the player by setting Position directly.
 * Loops step one frame at a time with an upper bound, waiting for a condition, so that a failure
 * ends as a failed assert and not as a hang. Spawner, Planet, PlanetBounds, Player and GameOver
 * are read through the level's Tracker. GameOver's private fields are read by name.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;
using static LD30.Tests.Host;

namespace LD30.Tests
{
    public class LevelTests
    {
        public LevelTests()
        {
            // Reading Host.Game creates the shared game if needed, and ShowMouse off keeps the
            // cursor from steering the player.
            Host.Game.ToString();
            LD30Game.ShowMouse = false;
        }

        [Fact]
        public void ThePlanetZoneCountsOnlyWithThePlayerInsideThenBreaksIntoTheNextLevel()
        {
            Level level = Quick(out Player player);
            Spawner spawner = level.Tracker.GetEntity<Spawner>();
            Planet planet = level.Tracker.GetEntity<Planet>();
            PlanetBounds bounds = level.Tracker.GetEntity<PlanetBounds>();
            // At the start the planet is over 1000 from the player, waits for them, and its zone's
            // clock holds the spawner's full planet time.
            Assert.True((planet.Position - player.Position).Length() > 1000);
            Assert.True(planet.WaitingForPlayer);
            Assert.Equal(spawner.GetPlanetTimer(), bounds.Time);

            // One frame after the player stands on the planet, the wait ends. Two seconds inside
            // must then take more than 0.9 off the clock.
            player.Position = planet.Position;
            Step();
            Assert.False(planet.WaitingForPlayer);
            Seconds(2f);
            float time = bounds.Time;
            Assert.True(time < spawner.GetPlanetTimer() - 0.9f);

            // At 700 from the center the player counts as outside: a full second leaves the clock
            // unchanged and the zone is not Aqua.
            player.Position = planet.Position + new Vector2(700, 0);
            Seconds(1f);
            Assert.Equal(time, bounds.Time);
            Assert.NotEqual(Color.Aqua, bounds.Color);

            // At 500 the player is inside. Up to 1200 frames (20 s) run until at most one second
            // is left, by which point time is expected to be slowed.
            player.Position = planet.Position + new Vector2(500, 0);
            for (int i = 0; i < 1200 && bounds.Time > 1f; i++) Step();
            Assert.True(Engine.TimeRate < 1);
            // Stepping outside for one frame is expected to restore normal time immediately.
            player.Position = planet.Position + new Vector2(700, 0);
            Step();
            Assert.Equal(1f, Engine.TimeRate);

            // Back inside until the planet breaks, when normal time must also be in force.
            player.Position = planet.Position + new Vector2(500, 0);
            for (int i = 0; i < 1200 && !planet.Breaking; i++) Step();
            Assert.True(planet.Breaking);
            Assert.Equal(1f, Engine.TimeRate);
            Step(2);
            // Two frames into the break the player's state equals ShipStates.Idle, compared as an
            // int because State.State holds a plain number.
            Assert.Equal((int)ShipStates.Idle, player.State.State);

            // Waits up to 600 frames for the planet to leave, after which the beam starts. 3.5 s
            // later level 2 has a new planet.
            for (int i = 0; i < 600 && planet.Scene != null; i++) Step();
            Assert.Null(planet.Scene);
            Assert.Equal(Player.ST_BEAM, player.State.State);
            Seconds(3.5f);
            Assert.Equal(2, spawner.LevelNumber);
            Assert.Equal(Player.ST_NORMAL, player.State.State);
            Assert.NotSame(planet, level.Tracker.GetEntity<Planet>());
        }

        [Fact]
        public void EnemiesComeFromOutOfViewMoreKindsAsLevelsRise()
        {
            // Passing true leaves the spawner running; the test covers 1800 frames, which is 30 s.
            Level level = Quick(out Player player, true);
            Spawner spawner = level.Tracker.GetEntity<Spawner>();
            System.Collections.Generic.HashSet<Enemy> seen = new System.Collections.Generic.HashSet<Enemy>();
            for (int i = 0; i < 60 * 30; i++)
            {
                // At the 10 s mark at least three enemies must have come, every one an Asteroid or
                // LittlePenguin. Raising LevelNumber to 5 then lets other kinds appear.
                if (i == 60 * 10)
                {
                    Assert.True(seen.Count >= 3);
                    Assert.All(seen, e => Assert.True(e is Asteroid || e is LittlePenguin));
                    spawner.LevelNumber = 5;
                }
                Step();
                // Resetting position and health every frame keeps the player alive and the camera
                // in one place.
                player.Position = Vector2.Zero;
                player.Health = 3;
                // HashSet.Add returns true only for an enemy not yet seen, so each one is checked
                // once, on the first frame it is tracked. It must be more than 734 from the
                // camera.
                foreach (Enemy e in level.Tracker.GetEntities<Enemy>().Where(seen.Add))
                {
                    Assert.True((e.Position - level.Camera.Position).Length() > 734);
                }
            }
            Assert.Contains(seen, e => !(e is Asteroid || e is LittlePenguin));
        }

        [Fact]
        public void HitsHurtBlinkAndKnockBackAndTheThirdEndsTheGame()
        {
            Level level = Quick(out Player player);
            // The penguin is placed 10 left and 30 above, touching the player. The hit costs one
            // health and knocks the player faster than 700 with positive Y, away from the penguin.
            Place<LittlePenguin>(level, player.Position + new Vector2(-10, -30));
            Step();
            Assert.Equal(2, player.Health);
            Assert.Equal(Player.ST_HURT, player.State.State);
            Assert.True(player.JustHurt);
            Assert.True(player.Speed.Length() > 700 && player.Speed.Y > 0);
            bool blinked = false;
            // Over the next 30 frames the player must be invisible at least once, and back in the
            // normal state by the end.
            for (int i = 0; i < 30; i++) { Step(); blinked |= !player.Visible; }
            Assert.True(blinked);
            Assert.Equal(Player.ST_NORMAL, player.State.State);

            // A second touch during the blink leaves health at 2. After 2.5 s the player is
            // visible again.
            Place<LittlePenguin>(level, player.Position + new Vector2(-10, -30));
            Step();
            Assert.Equal(2, player.Health);
            Seconds(2.5f);
            Assert.True(player.Visible);

            // Two direct hits 2.6 s apart, far enough apart not to fall inside the blink, take
            // health from 2 to 0. Death slows time, and a GameOver appears one frame later.
            player.Hurt(player.Position + Vector2.UnitX);
            Seconds(2.6f);
            player.Hurt(player.Position + Vector2.UnitX);
            Assert.Equal(0, player.Health);
            Assert.Equal(Player.ST_DEAD, player.State.State);
            Assert.True(Engine.TimeRate < 1);
            Step();
            Assert.NotNull(level.Tracker.GetEntity<GameOver>());
        }

        [Fact]
        public void GameOverSpinsTheLevelIntoItsDigitsAndAttackRestarts()
        {
            Level level = Quick(out Player player);
            // With health 1, a single hurt ends the game at level 42. The target digits are ten
            // wide, "0000000042", and eight are gray, as many as the leading zeros.
            level.Tracker.GetEntity<Spawner>().LevelNumber = 42;
            player.Health = 1;
            player.Hurt(Vector2.Zero);
            Step();
            GameOver over = level.Tracker.GetEntity<GameOver>();
            Assert.Equal("0000000042", string.Concat(Get<string[]>(over, "targetChars")));
            Assert.Equal(8, Get<bool[]>(over, "grayChars").Count(g => g));

            // The first J tap keeps the same scene. Digits then stop randomizing within 600
            // frames, and four frames later the drawn digits match the target.
            Tap(Keys.J);
            Assert.Same(level, Engine.Scene);
            for (int i = 0; i < 600 && Get<int>(over, "randomizeChars") > 0; i++) Step();
            Step(4);
            Assert.Equal("0000000042", string.Concat(Get<string[]>(over, "drawChars")));

            // The second J tap restarts with a new Level, one that has no title, is at level 1 and
            // gives the player the sword.
            Tap(Keys.J);
            Step();
            Assert.NotSame(level, Engine.Scene);
            Level restarted = (Level)Engine.Scene;
            Step();
            Assert.Null(restarted.Tracker.GetEntity<GameTitle>());
            Assert.Equal(1, restarted.Tracker.GetEntity<Spawner>().LevelNumber);
            Assert.True(restarted.Tracker.GetEntity<Player>().HasSword);
        }
    }
}
