using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LD30.Tests
{
    /// <summary>
    /// The one LD30Game that every test steps, a sixtieth of a second a frame, and the keyboard
    /// it reads.
    /// </summary>
    public static class Host
    {
        private static LD30Game game;
        private static List<Keys> keys;
        private static MethodInfo events, update, draw;
        private static object platform;
        private static TimeSpan total;
        private static int frames;

        public static LD30Game Game
        {
            get
            {
                if (game == null)
                {
                    game = new LD30Game();
                    keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    // What Game.Tick does, without waiting for real time to pass: the window's
                    // events, then the update with a fixed frame time, and every eighth frame the
                    // draw, shown without waiting for the screen.
                    platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
                    events = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
                    update = typeof(Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
                    draw = typeof(Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);
                    GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
                    graphics.SynchronizeWithVerticalRetrace = false;
                    game.RunOneFrame();
                }
                return game;
            }
        }

        public static void Step(int count = 1)
        {
            Game.ToString();
            TimeSpan frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            for (int i = 0; i < count; i++)
            {
                total += frame;
                GameTime time = new GameTime(total, frame);
                events.Invoke(platform, null);
                update.Invoke(game, new object[] { time });
                if (++frames % 8 == 0)
                {
                    draw.Invoke(game, new object[] { time });
                }
            }
        }

        public static void Seconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds * 60));
        }

        public static void Hold(params Keys[] held)
        {
            Game.ToString();
            keys.Clear();
            keys.AddRange(held);
        }

        /// <summary>
        /// Holds the keys for one frame, then lets go for one.
        /// </summary>
        public static void Tap(params Keys[] tapped)
        {
            Hold(tapped);
            Step();
            Hold();
            Step();
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Set(object owner, string field, object value)
        {
            owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        /// <summary>
        /// Switches to the scene and steps until its first entities have joined.
        /// </summary>
        public static Level Switch(Level level)
        {
            Hold();
            Game.ToString();
            Calc.Random = new Random(1);
            Engine.Scene = level;
            Step();
            Engine.TimeRate = 1;
            Step();
            return level;
        }

        /// <summary>
        /// A game started as after a game over: the first level, its planet placed, the player at
        /// the origin with the sword. With spawn false no enemies come.
        /// </summary>
        public static Level Quick(out Player player, bool spawn = false)
        {
            Level level = Switch(new Level(true));
            player = level.Tracker.GetEntity<Player>();
            if (!spawn)
            {
                Set(level.Tracker.GetEntity<Spawner>(), "spawnCounter", float.MaxValue);
            }
            // The planet joins, then its zone.
            Step(2);
            return level;
        }

        public static T Place<T>(Level level, Vector2 position) where T : Enemy, new()
        {
            T enemy = new T();
            enemy.Initialize(position);
            level.Add(enemy);
            Step();
            return enemy;
        }

        public static int Count<T>(Level level) where T : Entity
        {
            return level.Tracker.GetEntities<T>().Count;
        }
    }
}
