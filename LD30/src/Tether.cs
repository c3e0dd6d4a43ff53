/*
 * A TetherLord launches this projectile. It flies out and slowly homes on the player, latches on
 * and follows the player while touching them, and is finally reeled back to its lord. It talks to
 * the lord through Lord.Tether, ForceRelease, TetherSnapped and StartTetherCooldown.
 */
using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    [Pooled, Tracked(false)]
    public class Tether : Entity
    {
        public TetherLord Lord;
        public bool ForceRelease;

        private float shootAngle;
        private float tetherTime;

        private Subtexture texture;

        public Tether()
        {
            Depth = 5;
            Collider = new Hitbox(64, 64, -32, -32);

            texture = LD30Game.Atlas["Enemies/tether"];
        }

        public void Initialize(TetherLord lord, float shootAngle)
        {
            Lord = lord;
            Position = lord.Position;
            ForceRelease = false;

            this.shootAngle = shootAngle;
            tetherTime = 3f;
        }

        public override void Update()
        {
            // Once released, the tether no longer collides, so it cannot latch again on the way
            // back.
            Collidable = !ForceRelease;

            var player = Scene.Tracker.GetEntity<Player>();
            if (!ForceRelease && player != null && Collider.Collide(player))
            {
                // While overlapping, it moves toward the player at up to 400 units per second, so
                // it stays stuck to a moving player.
                Position = Calc.Approach(Position, player.Position, 400 * Engine.DeltaTime);

                var lengthSqr = (Position - Lord.Position).LengthSquared();
                // Stretching past 500 units snaps the tether, and the lord is flung toward where
                // it was.
                if (lengthSqr > 500 * 500)
                {
                    ForceRelease = true;
                    Lord.TetherSnapped(Calc.SafeNormalize(Position - Lord.Position));
                }

                // The 3-second hold only counts down while the tether is latched.
                tetherTime -= Engine.DeltaTime;
                if (tetherTime <= 0)
                {
                    ForceRelease = true;
                }
            }
            else if (!ForceRelease && player != null && (Position - Lord.Position).LengthSquared() < 460 * 460)
            {
                var angle = Calc.Angle(player.Position - Position);
                shootAngle = Calc.AngleApproach(shootAngle, angle, MathHelper.ToRadians(60f * Engine.DeltaTime));
                Position += Calc.AngleToVector(shootAngle, 800) * Engine.DeltaTime;
            }
            else
            {
                ForceRelease = true;
                var last = Position;
                // Retraction is fast, at 4000 units per second. On touching the lord, the lord
                // gets the last step's direction for its recoil, and the return skips the rest of
                // Update.
                Position = Calc.Approach(Position, Lord.Position, Engine.DeltaTime * 4000);
                if (CollideCheck(Lord))
                {
                    Lord.Tether = null;
                    Lord.StartTetherCooldown(Calc.SafeNormalize(Position - last));
                    RemoveSelf();
                    return;
                }
            }

            // If the lord dies, the tether vanishes at once instead of retracting.
            if (Lord.Dead)
            {
                Lord.Tether = null;
                RemoveSelf();
                return;
            }

            base.Update();
        }

        public override void Render()
        {
            base.Render();
            Draw.Texture(texture, Position - new Vector2(16, 16), Color.White);
        }
    }
}
