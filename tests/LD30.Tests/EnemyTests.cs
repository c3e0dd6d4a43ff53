/*
 * Checks each enemy kind against a player standing at the origin of a level built by Quick, which
 * also stops the spawner so only the placed enemies act. ChasesAndDiesInAnExplosion is the shared
 * path: an enemy closes the distance, then an Explosion next to it kills it and removes it. The
 * other tests cover the Charger's stop-then-charge, the bullets fired by Fighter and Shooter, and
 * the TetherLord's tether. Time advances through Host.Step and Host.Seconds at 60 frames a second.
 * Private fields are read by name through Host.Get, so renaming a field such as chargeState breaks
 * these tests.
 */
using System;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;
using static LD30.Tests.Host;

namespace LD30.Tests
{
    public class EnemyTests
    {
        public EnemyTests()
        {
            // Reading Host.Game creates the single shared game the first time any test needs it;
            // the string itself is thrown away.
            Host.Game.ToString();
            // With the mouse hidden, player aim is not taken from wherever the real cursor happens
            // to be.
            LD30Game.ShowMouse = false;
        }

        /// <summary>
        /// Generic over any enemy with a parameterless constructor; seconds is how long the enemy
        /// gets to approach. Worked case: placed at (600, 300), it starts about 670.8 from the
        /// player, so it must end up closer than about 570.8.
        /// </summary>
        private static void ChasesAndDiesInAnExplosion<T>(float seconds) where T : Enemy, new()
        {
            Level level = Quick(out Player player);
            T enemy = Place<T>(level, new Vector2(600, 300));
            float start = (enemy.Position - player.Position).Length();
            Seconds(seconds);
            Assert.True((enemy.Position - player.Position).Length() < start - 100, typeof(T).Name);

            Vector2 at = enemy.Position;
            // The explosion goes 40 pixels to the enemy's right, close enough to hit it; the two
            // steps let it join the scene and then act.
            level.CreateAndAdd<Explosion>().Initialize(at + new Vector2(40, 0));
            Step(2);
            Assert.True(enemy.Dead, typeof(T).Name);
            // The test expects 0.7 s (42 frames) to be enough for the dead enemy to leave the
            // scene, with exactly one Explosion and some Dust left over.
            Seconds(0.7f);
            Assert.Null(enemy.Scene);
            Assert.Equal(1, Count<Explosion>(level));
            Assert.True(Count<Dust>(level) > 0);
        }

        [Fact]
        public void EachKindChasesAndDiesInAnExplosion()
        {
            ChasesAndDiesInAnExplosion<LittlePenguin>(0.5f);
            ChasesAndDiesInAnExplosion<Charger>(0.5f);
            // The Fighter gets a full second to cover the 100 pixels, where every other kind gets
            // half a second.
            ChasesAndDiesInAnExplosion<Fighter>(1f);
            ChasesAndDiesInAnExplosion<Shooter>(0.5f);
            ChasesAndDiesInAnExplosion<TetherLord>(0.5f);

            // The Asteroid is checked on its own: starting at x 900, it must fall below 800 within
            // half a second.
            Level level = Quick(out Player player);
            Asteroid asteroid = Place<Asteroid>(level, new Vector2(900, 0));
            Seconds(0.5f);
            Assert.True(asteroid.X < 800);
        }

        [Fact]
        public void ChargerStopsThenChargesAtThePlayer()
        {
            Level level = Quick(out Player player);
            Charger charger = Place<Charger>(level, new Vector2(330, 0));
            Step();
            // One frame after appearing 330 pixels to the player's right, the charger is expected
            // in state 1, which the test treats as the stop before the charge.
            Assert.Equal(1, Get<int>(charger, "chargeState"));
            Seconds(0.35f);
            // After 21 more frames it is in state 2 and moving left, toward the player, faster
            // than 900 per second.
            Assert.Equal(2, Get<int>(charger, "chargeState"));
            Assert.True(charger.Speed.X < -900);
            Seconds(0.3f);
            // The charge lands once, so health drops from 3 to 2.
            Assert.Equal(2, player.Health);
        }

        [Fact]
        public void FighterAndShooterShootBulletsThatHurtOnceArmed()
        {
            Level level = Quick(out Player player);
            Place<Fighter>(level, new Vector2(400, 0));
            Place<Shooter>(level, new Vector2(-400, 0));
            // Waits at most 300 frames (5 s) for the first bullet from either shooter, and stops
            // as soon as one exists.
            for (int i = 0; i < 300 && Count<ShooterBullet>(level) == 0; i++) Step();
            ShooterBullet bullet = level.Tracker.GetEntity<ShooterBullet>();
            Assert.NotNull(bullet);
            // The bullet's speed must be 500 to one decimal place. A positive dot product with the
            // direction to the player means it is heading toward them.
            Assert.Equal(500, bullet.Speed.Length(), 1);
            Assert.True(Vector2.Dot(bullet.Speed, player.Position - bullet.Position) > 0);

            // Unarmed for its first 0.35 seconds, then it hurts and goes.
            bullet.Position = player.Position;
            // With zero speed the bullet stays on top of the player while the unarmed time runs
            // out.
            bullet.Speed = Vector2.Zero;
            Step();
            Assert.Equal(3, player.Health);
            // 0.4 s is 24 frames, just past the 0.35 s unarmed time. The bullet is put back on the
            // player so that it still overlaps them.
            Seconds(0.4f);
            bullet.Position = player.Position;
            Step(2);
            Assert.Equal(2, player.Health);
            Assert.Null(bullet.Scene);
        }

        [Fact]
        public void TetherLordsTetherSlowsThePlayerAndLetsGoWhenHurt()
        {
            Level level = Quick(out Player player);
            TetherLord lord = Place<TetherLord>(level, new Vector2(300, 0));
            // A single step after placement is expected to be enough for the lord to create its
            // Tether and keep a reference to it.
            Step();
            Tether tether = level.Tracker.GetEntity<Tether>();
            Assert.NotNull(tether);
            Assert.Same(tether, lord.Tether);
            // Gives the tether up to 60 frames (1 s) to reach the player.
            for (int i = 0; i < 60 && !player.CollideCheck<Tether>(); i++) Step();
            Assert.True(player.CollideCheck<Tether>());
            // The extra frame lets the player act on the contact, which is expected to halve its
            // speedMultiplier.
            Step();
            Assert.Equal(0.5f, Get<float>(player, "speedMultiplier"));

            // Hurting the player from a point just below it is expected to set ForceRelease at
            // once. Within 0.3 s the tether leaves, the lord drops its reference and the speed is
            // back to normal.
            player.Hurt(player.Position + Vector2.UnitY);
            Assert.True(tether.ForceRelease);
            Seconds(0.3f);
            Assert.Null(tether.Scene);
            Assert.Null(lord.Tether);
            Assert.Equal(1f, Get<float>(player, "speedMultiplier"));
        }
    }
}
