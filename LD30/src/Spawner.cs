using System;
using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    /// <summary>
    /// Drives the levels: each puts a planet out of view for the player to defend, and enemies
    /// come in from out of view, more kinds and more often as LevelNumber rises. When a planet's
    /// break sequence ends, the player fires the beam for a while, then the next level begins.
    /// </summary>
    [Tracked(false)]
    public class Spawner : SpecEntity<Level>
    {
        const float BeamTime = 3f;
        const float PlanetDistance = 1800f;
        // Past the corners of the 1280x720 view from its centre.
        const float SpawnDistance = 850f;

        public bool StartImmediate;
        public int LevelNumber;

        private bool countingDown;
        private float beamCounter;
        private float spawnCounter;

        public Spawner()
        {
            Visible = false;
        }

        public override void Awake(Scene scene)
        {
            base.Awake(scene);
            if (StartImmediate)
            {
                NextLevel();
            }
        }

        /// <summary>
        /// Seconds the player must stay in a planet's zone.
        /// </summary>
        public float GetPlanetTimer()
        {
            return 10f + Math.Min(LevelNumber, 10);
        }

        public void StartPlanetCountdown()
        {
            countingDown = true;
        }

        public void FinishPlanetCountdown()
        {
            countingDown = false;
        }

        public void FinishPlanetBreakSequence()
        {
            Player player = Scene.Tracker.GetEntity<Player>();
            if (player != null)
            {
                player.State.State = Player.ST_BEAM;
                beamCounter = BeamTime;
            }
        }

        public override void Update()
        {
            Player player = Scene.Tracker.GetEntity<Player>();
            if (player == null)
            {
                return;
            }

            if (beamCounter > 0)
            {
                beamCounter -= Engine.DeltaTime;
                if (beamCounter <= 0)
                {
                    player.EndBeam();
                    NextLevel();
                }
            }
            else if (LevelNumber > 0 && player.State.State != Player.ST_DEAD)
            {
                spawnCounter -= Engine.DeltaTime;
                if (spawnCounter <= 0 && Scene.Tracker.GetEntities<Enemy>().Count < 6 + 2 * LevelNumber)
                {
                    spawnCounter = Math.Max(0.5f, 3f - 0.25f * LevelNumber);
                    Spawn(Calc.Random.Next(Math.Min(LevelNumber + 1, 6)));
                }
            }
            base.Update();
        }

        private void Spawn(int kind)
        {
            Enemy enemy;
            switch (kind)
            {
                case 0: enemy = new Asteroid(); break;
                case 1: enemy = new LittlePenguin(); break;
                case 2: enemy = new Charger(); break;
                case 3: enemy = new Fighter(); break;
                case 4: enemy = new Shooter(); break;
                default: enemy = new TetherLord(); break;
            }
            enemy.Initialize(SpecScene.Camera.Position + Calc.AngleToVector(Calc.NextAngle(Calc.Random), SpawnDistance));
            Scene.Add(enemy);
        }

        private void NextLevel()
        {
            LevelNumber++;
            Player player = Scene.Tracker.GetEntity<Player>();
            Scene.Add(new Planet(player.Position + Calc.AngleToVector(Calc.NextAngle(Calc.Random), PlanetDistance)));
        }

        /// <summary>
        /// The level number and, while it runs, the planet countdown, in screen space.
        /// </summary>
        public void RenderHUD()
        {
            if (LevelNumber > 0)
            {
                Draw.Text(LD30Game.TimerFont, "LEVEL " + LevelNumber, new Vector2(24, 16), Color.White, Vector2.Zero, Vector2.One * 0.4f, 0);
            }
            PlanetBounds bounds = Scene.Tracker.GetEntity<PlanetBounds>();
            if (countingDown && bounds != null)
            {
                Draw.OutlineTextCentered(LD30Game.TimerFont, Math.Ceiling(Math.Max(0, bounds.Time)).ToString(), new Vector2(640, 70), Color.White, Color.Black);
            }
        }
    }
}
