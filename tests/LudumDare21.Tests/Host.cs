using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using LudumDare21;
using XPunk;
using XPunk.Core;
using XPunk.Core.Tweens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LudumDare21.Tests
{
    /// <summary>
    /// The one Escape game that every test steps frame by frame, and the keyboard it reads.
    /// </summary>
    public static class Host
    {
        private static Escape game;
        private static List<Keys> keys;

        public static Escape Game
        {
            get
            {
                if (game == null)
                {
                    game = new Escape();
                    game.IsFixedTimeStep = false;
                    keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    game.RunOneFrame();
                }
                return game;
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Game.RunOneFrame();
            }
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

        public static Scene Switch(Scene scene)
        {
            Hold();
            Tween.ClearAll();
            Game.Scene = scene;
            // One frame begins the scene, the next lets the entities it added join.
            Step(2);
            return Game.Scene;
        }

        /// <summary>
        /// A new run on the title screen, with the random rows seeded.
        /// </summary>
        public static Level NewLevel(int seed = 1)
        {
            XP.Random = new Random(seed);
            return (Level)Switch(new Level());
        }

        /// <summary>
        /// A run whose player is free on the floor at (316, 180) with nothing else in reach and no
        /// scrolling: the title is gone and the random rows are cleared.
        /// </summary>
        public static Level Playground(out Player player)
        {
            Level level = NewLevel();
            player = Get<Player>(level, "player");
            level.Remove(Get<Title>(level, "title"));
            Set(level, "waiting", false);
            player.intro = false;
            foreach (string tag in new[] { "solid", "coin", "spring", "spikes" })
            {
                foreach (Entity e in (level.GetEntitiesWithTag(tag) ?? new List<Entity>()).ToList())
                {
                    if (e.Position.Y < 192)
                    {
                        level.Remove(e);
                    }
                }
            }
            Step();
            return level;
        }
    }
}
