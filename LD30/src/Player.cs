/*
 * The player avatar, run as a six-state machine: normal, hurt, dash, beam, dead and sword. Each
 * state is registered by name, so the machine can bind the matching methods such as NormalUpdate,
 * HurtBegin, DashCoroutine and BeamUpdate. Update first turns the aim toward the mouse or stick.
 * It then runs the components, so the current state sets Speed, and only then moves the player by
 * that Speed. After moving it fires PlayerCollider callbacks, ticks invulnerability, drops Swirly
 * trail puffs and feeds the beam overlay to the scene. Hurt, Push, CancelHurt and EndBeam are the
 * entry points for other entities.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Monocle;

namespace LD30
{
    [Tracked(false)]
    public class Player : SpecEntity<Level>
    {
        /// <summary>
        /// State IDs given to the StateMachine. Swirly also switches on ST_DASH and ST_DEAD to tint
        /// its trail.
        /// </summary>
        public const int ST_NORMAL = 0;
        public const int ST_HURT = 1;
        public const int ST_DASH = 2;
        public const int ST_BEAM = 3;
        public const int ST_DEAD = 4;
        public const int ST_SWORD = 5;
        
        const float MoveSpeed = 600;
        /// <summary>
        /// At 3000 units/s² the player goes from rest to MoveSpeed (600) in 0.2 s.
        /// </summary>
        const float MoveAccel = 100f * 30f;

        const float AttackForce = 100f * 10;
        const float AttackCooldown = 0.1f;

        const float HurtTime = 0.2f;
        const float HurtKnockSpeed = 800;
        /// <summary>
        /// Steering while hurt is six times weaker than normal, so during the 0.2 s hurt state
        /// input changes speed by at most 100 and the 800 knockback mostly survives.
        /// </summary>
        const float HurtAccel = 100f * 5f;
        /// <summary>
        /// JustHurt is true for the first 1 s of these 2.5 s, while invulnCounter is above 1.5.
        /// </summary>
        const float InvulnTime = 2.5f;

        const float DashSpeed = 1200;
        /// <summary>
        /// At DashSpeed a dash covers 1200 × 0.4 = 480 units.
        /// </summary>
        const float DashTime = 0.4f;
        const float DashHitForce = 1000;
        const float DashCooldown = 1f;

        public int Health;
        public Vector2 Speed;
        public StateMachine State;

        public bool HasSword;

        private Vector2 moveAxis = new Vector2();
        /// <summary>
        /// Always a unit vector, because Update rebuilds it from an angle with length 1.
        /// </summary>
        private Vector2 aimAxis = Vector2.UnitX;
        /// <summary>
        /// Extra rotation added to the arm and body lean while a sword swing plays. It is 0 at
        /// rest.
        /// </summary>
        private float aimAngleAdd;
        /// <summary>
        /// Set to false during an attack swing and a dash, which freezes aimAxis.
        /// </summary>
        private bool canAim;
        private Coroutine attackCoroutine;
        /// <summary>
        /// Jumps to 1.4 on each attack and relaxes back to 1 at 1 per second.
        /// </summary>
        private float armScale;
        /// <summary>
        /// Counts down from InvulnTime. While it is positive, Hurt and the knockback in Push are
        /// skipped and the sprite blinks.
        /// </summary>
        private float invulnCounter;
        private float canDashCounter;
        
        /// <summary>
        /// Recomputed each frame after movement, so a tether slowdown takes effect on the next
        /// frame's move.
        /// </summary>
        private float speedMultiplier = 1f;

        /// <summary>
        /// Scale of the beam sprite. Beam damage only applies once it reaches 1.
        /// </summary>
        private float beamPercent;
        private SineWave beamSine;
        /// <summary>
        /// Position at which the last trail puff was spawned.
        /// </summary>
        private Vector2 lastSwirly;

        private SineWave bobSine;
        private Wiggler bodyWiggler;
        /// <summary>
        /// Arm pose chosen in the previous Render. A change starts the body wiggle.
        /// </summary>
        private int currentPose;
        
        /// <summary>
        /// Advances at 12 frames per second while in the sword state. It indexes textureSword.
        /// </summary>
        private float swordFrameCounter;
        private Wiggler swordWiggler;
        private Subtexture[] textureBeam;
        private Subtexture[] textureSword;

        public Player(Vector2 position, bool hasSword)
            : base(position)
        {
            // A 48×48 box centred on Position.
            Collider = new Hitbox(48, 48, -24, -24);

            aimAxis = Vector2.UnitX;

            HasSword = hasSword;

            Add(attackCoroutine = new Coroutine());
            // The coroutine component is kept after finishing, so NormalUpdate can reuse it
            // through Replace and test Active to block overlapping attacks.
            attackCoroutine.RemoveOnComplete = false;

            canAim = true;
            armScale = 1;

            Health = 3;

            // Sized for up to ten state IDs; six are registered below.
            State = new StateMachine(10);
            State.ReflectState(this, ST_NORMAL, "Normal");
            State.ReflectState(this, ST_HURT, "Hurt");
            State.ReflectState(this, ST_DASH, "Dash");
            State.ReflectState(this, ST_BEAM, "Beam");
            State.ReflectState(this, ST_DEAD, "Dead");
            State.ReflectState(this, ST_SWORD, "Sword");
            Add(State);

            Add(bobSine = new SineWave(2));
            lastSwirly = Position;

            bodyWiggler = Wiggler.Create(0.3f, 4);
            Add(bodyWiggler);

            Add(swordWiggler = Wiggler.Create(0.5f, 5));

            textureBeam = new Subtexture[]
            {
                LD30Game.Atlas["Bullets/beam0"],
                LD30Game.Atlas["Bullets/beam1"],
                LD30Game.Atlas["Bullets/beam2"],
            };

            // grab_09 is listed twice, so that frame holds twice as long. Render clamps the index
            // to the eleventh entry, so the last frame stays on screen.
            textureSword = new Subtexture[]
            {
                LD30Game.Atlas["Player/grab_01"],
                LD30Game.Atlas["Player/grab_02"],
                LD30Game.Atlas["Player/grab_03"],
                LD30Game.Atlas["Player/grab_04"],
                LD30Game.Atlas["Player/grab_05"],
                LD30Game.Atlas["Player/grab_06"],
                LD30Game.Atlas["Player/grab_07"],
                LD30Game.Atlas["Player/grab_08"],
                LD30Game.Atlas["Player/grab_09"],
                LD30Game.Atlas["Player/grab_09"],
                LD30Game.Atlas["Player/grab_10"],
            };

            Add(beamSine = new SineWave(0.5f));
        }

        public override void Update()
        {
            if (canAim)
            {
                // With no mouse and a centred stick the previous aim is kept, so letting go of the
                // stick does not snap the aim.
                Vector2 aim = aimAxis;
                if (LD30Game.ShowMouse)
                {
                    // Maps the mouse through the camera and makes it relative to the player before
                    // normalizing it to a direction.
                    aim = SpecScene.Camera.GlobalToCamera(MInput.Mouse.Position);
                    aim -= Position;
                    aim = aim.SafeNormalize();
                }
                else if (LD30Game.Aim.Value != Vector2.Zero)
                {
                    aim = LD30Game.Aim.Value;
                }

                float aimAngle = aimAxis.Angle();
                float target = aim.Angle();
                // Turn rate in degrees per second. A 180° turn takes 0.2 s normally but 1.2 s
                // while beaming, which makes the beam sweep slowly.
                float speed = (State.State == ST_BEAM ? 150 : 900);
                aimAngle = Calc.AngleApproach(aimAngle, target, speed * Calc.DegToRad * Engine.DeltaTime);

                aimAxis = Calc.AngleToVector(aimAngle, 1);
            }

            if (armScale != 1)
            {
                armScale = Calc.Approach(armScale, 1, 1 * Engine.DeltaTime);
            }

            if (canDashCounter > 0)
            {
                canDashCounter -= Engine.DeltaTime;
            }

            // Runs the state machine and coroutines. The Speed they set is applied on the next
            // line in the same frame.
            base.Update();

            Position += Speed * speedMultiplier * Engine.DeltaTime;


            // Every overlapping PlayerCollider is notified on every frame of the overlap, not only
            // on entry.
            foreach (PlayerCollider component in Scene.Tracker.GetComponents<PlayerCollider>())
            {
                if (CollideCheck(component.Entity))
                {
                    component.OnCollide(this);
                }
            }

            if (invulnCounter > 0)
            {
                invulnCounter -= Engine.DeltaTime;
                // Toggles visibility every 0.05 s to blink, and forces the sprite visible once the
                // counter runs out.
                if (invulnCounter > 0)
                {
                    if (Scene.OnInterval(0.05f))
                    {
                        Visible = !Visible;
                    }
                }
                else
                {
                    Visible = true;
                }
            }

            if (CollideCheck<Tether>())
            {
                speedMultiplier = 0.5f;
            }
            else
            {
                speedMultiplier = 1f;
            }

            // Drops a trail puff for every 64 units travelled. The puff is tinted by the current
            // state.
            if ((Position - lastSwirly).Length() > 64)
            {
                Scene.CreateAndAdd<Swirly>().Initialize(Position, State.State);
                lastSwirly = Position;
            }

            // Fades the scene's beam overlay in or out at 4 per second, so a full fade takes 0.25
            // s.
            SpecScene.BeamAlpha = Calc.Approach(SpecScene.BeamAlpha, State.State == ST_BEAM ? 1 : 0, Engine.DeltaTime * 4);
            SpecScene.BeamAngle = Calc.Angle(aimAxis);
        }

        public override void Render()
        {
            float aimAngle = Calc.Angle(aimAxis);
            Vector2 bobOffset = Vector2.UnitY * 4 * bobSine.Value;

            // The frame index is clamped, so the final frame holds after the animation ends.
            if (State.State == ST_SWORD)
            {
                var tex = textureSword[Math.Min((int)swordFrameCounter, textureSword.Length - 1)];
                Draw.TextureCentered(tex, Position + bobOffset, Color.White, 1 + 0.2f * swordWiggler.Value, 0);
            }
            else if (State.State == ST_DEAD)
            {
                Subtexture texBase = LD30Game.Atlas["Player/dead"];
                Draw.Texture(texBase, Position + bobOffset, Color.White, new Vector2(94, 94), 1 + 0.2f * bodyWiggler.Value, deadAngle);
            }
            else if (State.State == ST_DASH)
            {
                // Cycles dash_01 to dash_03 at 15 frames per second, rotated 60° past the aim.
                Subtexture texBase = LD30Game.Atlas["Player/dash_0" + (1 + (int)((Scene.TimeActive * 15) % 3))];

                float rot = aimAngle + MathHelper.ToRadians(60);
                Draw.Texture(texBase, Position, Color.White, new Vector2(94, 94), 1, rot);
            }
            else if (State.State == ST_BEAM)
            {
                Subtexture texBase = LD30Game.Atlas["Player/beam_0" + (1 + (int)((Scene.TimeActive * 15) % 2))];

                float rot = aimAngle + MathHelper.ToRadians(60);
                // Beam frames cycle at 20 per second. The beam is scaled by beamPercent along the
                // aim.
                Subtexture beamTex = textureBeam[(int)(Scene.TimeActive * 20 % 3)];
                Draw.Texture(beamTex, Position, Color.White, new Vector2(50, 120), beamPercent, Calc.Angle(aimAxis));

                Draw.Texture(texBase, Position, Color.White, new Vector2(98, 98), 1 + 0.05f * beamSine.Value, rot);
            }
            else if (!HasSword)
            {
                Subtexture texBase = LD30Game.Atlas["Player/floating"];
                Draw.Texture(texBase, Position + bobOffset, Color.White, new Vector2(94, 94), 1 + 0.2f * bodyWiggler.Value, 0);
            }
            else
            {
                int oldPose = currentPose;

                bool above = false;

                Subtexture texArm, texBody;
                Vector2 armJustify, bodyJustify;
                float rot;
                Vector2 offset;
                float bodyRot;

                // aimAngle runs from -π to π. Pose 0 covers -90° to 22.5°, pose 1 covers above
                // 135° or up to -90°, and pose 2 covers the rest. For example, an aim of 90° falls
                // in pose 2.
                if (aimAngle > -MathHelper.PiOver2 && aimAngle < MathHelper.Pi / 8)
                {
                    above = true;
                    texArm = LD30Game.Atlas["Player/pose1_arm"];
                    texBody = LD30Game.Atlas[attackCoroutine.Active ? "Player/pose1_body_attack" : "Player/pose1_body"];

                    armJustify = new Vector2(3, 87);
                    rot = MathHelper.ToRadians(50);

                    bodyJustify = new Vector2(74, 105);
                    offset = new Vector2(82, 91) - bodyJustify;
                    // Each pose leans the body by 20% of the aim's offset from that pose's
                    // reference angle, including any swing offset.
                    bodyRot = (aimAngle + aimAngleAdd) * 0.2f;

                    currentPose = 0;
                }
                else if (aimAngle > (3 * MathHelper.PiOver4) || aimAngle <= -MathHelper.PiOver2)
                {
                    above = false;
                    texArm = LD30Game.Atlas["Player/pose2_arm"];
                    texBody = LD30Game.Atlas[attackCoroutine.Active ? "Player/pose2_body_attack" : "Player/pose2_body"];
                    armJustify = new Vector2(77, 88);
                    rot = MathHelper.ToRadians(125);

                    bodyJustify = new Vector2(101, 113);
                    offset = new Vector2(90, 98) - bodyJustify;
                    bodyRot = (Calc.AngleDiff(MathHelper.Pi, aimAngle + aimAngleAdd)) * 0.2f;

                    currentPose = 1;
                }
                else
                {
                    above = true;
                    texArm = LD30Game.Atlas["Player/pose3_arm"];
                    texBody = LD30Game.Atlas[attackCoroutine.Active ? "Player/pose3_body_attack" : "Player/pose3_body"];
                    armJustify = new Vector2(8, 4);
                    rot = MathHelper.ToRadians(-30);

                    bodyJustify = new Vector2(86, 107);
                    offset = new Vector2(98, 107) - bodyJustify;
                    bodyRot = (Calc.AngleDiff(MathHelper.PiOver2, aimAngle + aimAngleAdd)) * 0.2f;

                    currentPose = 2;
                }

                if (currentPose != oldPose)
                {
                    bodyWiggler.Start();
                }

                // Scale goes up to 1.2 while the wiggle is active.
                var bodyScale = 1 + bodyWiggler.Value * 0.2f;

                // When above is true the arm is drawn first, so the body covers it. Otherwise the
                // arm is drawn on top.
                if (above)
                {
                    Draw.Texture(texArm, Position + offset + bobOffset, Color.White, armJustify, armScale, aimAngle + rot + aimAngleAdd);
                    Draw.Texture(texBody, Position + bobOffset, Color.White, bodyJustify, bodyScale, bodyRot);
                }
                else
                {
                    Draw.Texture(texBody, Position + bobOffset, Color.White, bodyJustify, bodyScale, bodyRot);
                    Draw.Texture(texArm, Position + offset + bobOffset, Color.White, armJustify, armScale, aimAngle + rot + aimAngleAdd);
                }
            }
        }

        /// <summary>
        /// A sword swing driven by attackCoroutine. It spawns hitboxes once, then animates
        /// aimAngleAdd through four phases.
        /// </summary>
        IEnumerator<object> Attack()
        {
            canAim = false;

            armScale = 1.4f;

            Sounds.Sword[Calc.Choose(Calc.Random, 0, 1)].Play();

            var aimForce = aimAxis * AttackForce;

            Scene.CreateAndAdd<SwordSlash>().Initialize(Position + aimAxis * 130, aimAxis.Angle());

            // The hit list is shared by every SwordAttack. Clearing it here lets the three boxes
            // below together hit each target once.
            SwordAttack.ClearHitList();

            // A centre box of 80×80 placed 110 ahead, plus two 60×60 boxes at ±40° placed 100 out.
            // Each lasts 0.15 s and its push is rotated to match its direction.
            Scene.CreateAndAdd<SwordAttack>().Initialize(this, aimAxis * 110, 80, 80, 0.15f, aimForce);
            Scene.CreateAndAdd<SwordAttack>().Initialize(this, Calc.Rotate(aimAxis, MathHelper.ToRadians(-40f)) * 100, 60, 60, 0.15f, Calc.Rotate(aimForce, MathHelper.ToRadians(-40f)));
            Scene.CreateAndAdd<SwordAttack>().Initialize(this, Calc.Rotate(aimAxis, MathHelper.ToRadians(40f)) * 100, 60, 60, 0.15f, Calc.Rotate(aimForce, MathHelper.ToRadians(40f)));

            // Phases: wind up to -40°, swing to +60°, back to -60°, then settle to 0°. At rates of
            // 15, 15, 15 and 12 per second this totals about 0.28 s.
            float p = 0;
            while (p < 1)
            {
                p = Math.Min(1, p + Engine.DeltaTime * 15);
                aimAngleAdd = MathHelper.Lerp(0, MathHelper.ToRadians(-40f), p);
                yield return 0;
            }
            p = 0;
            while (p < 1)
            {
                p = Math.Min(1, p + Engine.DeltaTime * 15);
                aimAngleAdd = MathHelper.Lerp(MathHelper.ToRadians(-40f), MathHelper.ToRadians(60f), Ease.CubeInOut(p));
                yield return 0;
            }
            p = 0;
            while (p < 1)
            {
                p = Math.Min(1, p + Engine.DeltaTime * 15);
                aimAngleAdd = MathHelper.Lerp(MathHelper.ToRadians(60f), MathHelper.ToRadians(-60f), Ease.CubeInOut(p));
                yield return 0;
            }
            p = 0;
            while (p < 1)
            {
                p = Math.Min(1, p + Engine.DeltaTime * 12);
                aimAngleAdd = MathHelper.Lerp(MathHelper.ToRadians(-60f), MathHelper.ToRadians(0f), p);
                yield return 0;
            }
            // Aim is freed before the cooldown. The coroutine stays Active for 0.1 s more, which
            // keeps NormalUpdate from starting another attack or dash.
            canAim = true;
            yield return AttackCooldown;
        }

        public bool Dashing { get { return State.State == ST_DASH || State.State == ST_SWORD; } }

        public bool JustHurt { get { return invulnCounter > InvulnTime * 0.6f; } }

        #region Normal

        int NormalUpdate()
        {
            // Dash is checked before attack, so pressing both in one frame dashes. Consuming the
            // buffer stops one press from firing twice.
            if (HasSword && !attackCoroutine.Active && canDashCounter <= 0 && LD30Game.Dash.Pressed)
            {
                LD30Game.Dash.ConsumeBuffer();
                return ST_DASH;
            }

            if (HasSword && !attackCoroutine.Active && LD30Game.Attack.Pressed)
            {
                LD30Game.Attack.ConsumeBuffer();
                attackCoroutine.Replace(Attack());
            }

            moveAxis = LD30Game.Move.Value;

            // Moves Speed toward the target velocity by at most MoveAccel × dt, so changes of
            // direction are smoothed too.
            Speed = Calc.Approach(Speed, moveAxis * MoveSpeed, MoveAccel * Engine.DeltaTime);

            return ST_NORMAL;
        }

        #endregion

        #region Hurt

        void HurtBegin()
        {
            canAim = true;
        }

        int HurtUpdate()
        {
            moveAxis = LD30Game.Move.Value;

            Speed = Calc.Approach(Speed, moveAxis * MoveSpeed, HurtAccel * Engine.DeltaTime);

            return ST_HURT;
        }

        IEnumerator<object> HurtCoroutine()
        {
            // Returns to normal after 0.2 s. Invulnerability keeps running separately for the full
            // 2.5 s.
            yield return HurtTime;
            State.State = ST_NORMAL;
        }

        public void Hurt(Vector2 from)
        {
            if (invulnCounter <= 0)
            {
                // Knockback and wiggle still apply to a dead player, but no more damage does.
                Push(from);

                if (State.State == ST_DEAD)
                {
                    return;
                }

                // The beam state makes the player immune to damage, and Push skips knockback in
                // that state too.
                if (State.State != ST_BEAM)
                {
                    Sounds.Hit.Play();
                    SpecScene.ScreenShake = 0.4f;

                    Health--;
                    if (Health <= 0)
                    {
                        Scene.Add(new GameOver());
                        // Entering ST_DEAD runs DeadBegin.
                        State.State = ST_DEAD;
                    }
                    else
                    {
                        Sounds.VoiceHit[Calc.Random.Next(15)].Play();

                        // Any tether the player overlaps is forced to let go when the player is
                        // hit.
                        foreach (Tether t in Scene.Tracker.GetEntities<Tether>())
                        {
                            if (CollideCheck(t))
                            {
                                t.ForceRelease = true;
                            }
                        }
                        invulnCounter = InvulnTime;
                        State.State = ST_HURT;
                    }
                }
            }
        }

        public void Push(Vector2 from)
        {
            bodyWiggler.Start();
            if (invulnCounter <= 0 && State.State != ST_BEAM)
            {
                // Knockback of length 800 pointing away from the source.
                Speed = (Position - from).SafeNormalize(HurtKnockSpeed);
            }
            // A dead player is nudged at half speed and given a new random spin of 20° to 60°
            // either way.
            if (State.State == Player.ST_DEAD)
            {
                Speed *= 0.5f;
                deadRotate = Calc.Range(Calc.Random, MathHelper.ToRadians(20), MathHelper.ToRadians(60)) * Calc.Choose(Calc.Random, 1, -1);
            }
        }

        public void CancelHurt()
        {
            Visible = true;
            invulnCounter = 0;
        }

        #endregion

        #region Dash

        void DashBegin()
        {
            Sounds.Dash.Play();

            canAim = false;

            // Speed is set once here and kept until DashCoroutine ends the dash.
            Speed = DashSpeed * aimAxis;

            SwordAttack.ClearHitList();
            // Two 50×50 boxes at ±8° placed 110 ahead. They live 0.05 s longer than the dash and
            // knock targets 50° to either side.
            Scene.CreateAndAdd<SwordAttack>().Initialize(this, Calc.Rotate(aimAxis, MathHelper.ToRadians(-8)) * 110, 50, 50, DashTime + 0.05f, Calc.Rotate(aimAxis, MathHelper.ToRadians(-50)) * AttackForce);
            Scene.CreateAndAdd<SwordAttack>().Initialize(this, Calc.Rotate(aimAxis, MathHelper.ToRadians(8)) * 110, 50, 50, DashTime + 0.05f, Calc.Rotate(aimAxis, MathHelper.ToRadians(50)) * AttackForce);
        }

        IEnumerator<object> DashCoroutine()
        {
            // After 0.4 s control returns and the 1 s dash cooldown starts.
            yield return DashTime;
            canAim = true;
            State.State = ST_NORMAL;
            canDashCounter = DashCooldown;
        }
        #endregion

        #region Beam

        void BeamBegin()
        {
            Sounds.Beam.Play();

            canAim = true;
            beamPercent = 0;
            beamSine.Restart();

            // Grows beamPercent to 1.5 over 0.5 s. The BackOut overshoot makes it swell, and
            // damage starts once it passes 1.
            var tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackOut, 0.5f);
            tween.OnUpdate = delegate(Tween t)
            {
                beamPercent = t.Eased * 1.5f;
            };
            Add(tween);
        }

        int BeamUpdate()
        {
            // Screen shake is held at 0.2 on every beam frame.
            SpecScene.ScreenShake = HurtTime;
            if (beamPercent >= 1)
            {
                foreach (var e in Scene.Tracker.GetEntities<Enemy>())
                {
                    if (BeamCheck(e))
                    {
                        // Hits repeat on every frame an enemy stays in the beam.
                        e.OnHit(aimAxis * AttackForce, true);
                    }
                }

                foreach (var h in Scene.Tracker.GetEntities<ShooterBullet>())
                {
                    if (BeamCheck(h))
                    {
                        h.RemoveSelf();
                    }
                }
            }

            moveAxis = LD30Game.Move.Value;

            // Movement is limited to a quarter of normal speed while beaming.
            Speed = Calc.Approach(Speed, moveAxis * MoveSpeed * 0.25f, MoveAccel * Engine.DeltaTime);

            return ST_BEAM;
        }

        bool BeamCheck(Entity entity)
        {
            Vector2 perp = Calc.Perpendicular(aimAxis).SafeNormalize(50);
            return entity.CollideLine(Position, Position + aimAxis * 64 * 20) ||
                entity.CollideLine(Position + perp, Position + perp + aimAxis * 64 * 20) ||
                entity.CollideLine(Position - perp, Position - perp + aimAxis * 64 * 20);
        }

        public void EndBeam()
        {
            Sounds.VoiceLaugh[Calc.Random.Next(8)].Play();

            // Shrinks the beam to 0 over 0.2 s and returns to normal at the same moment.
            var tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackIn, HurtTime);
            tween.OnUpdate = delegate(Tween t)
            {
                beamPercent = 1 - t.Eased;
            };
            Add(tween);

            Alarm.Set(this, HurtTime, delegate
            {
                State.State = ST_NORMAL;
            }, Alarm.AlarmMode.Oneshot);
        }
        #endregion

        #region Dead

        float deadAngle;
        float deadRotate;
        void DeadBegin()
        {
            Speed *= 0.5f;

            Sounds.VoiceDeath[Calc.Random.Next(14)].Play();
            deadAngle = Calc.Range(Calc.Random, MathHelper.ToRadians(-20), MathHelper.ToRadians(20));
            deadRotate = Calc.Range(Calc.Random, MathHelper.ToRadians(20), MathHelper.ToRadians(40)) * Calc.Choose(Calc.Random, 1, -1);

            bodyWiggler.Start();
            invulnCounter = 0;
            // Slows game time to 0.4 (the DashTime value), then eases it back to 1 over 0.5 s.
            Engine.TimeRate = DashTime;

            var tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 0.5f);
            tween.OnUpdate = delegate(Tween t)
            {
                Engine.TimeRate = MathHelper.Lerp(DashTime, 1f, t.Eased);
            };
            Add(tween);
        }

        int DeadUpdate()
        {
            // Spins the corpse at deadRotate radians per second, which Render draws through
            // deadAngle.
            deadAngle += deadRotate * Engine.DeltaTime;

            // Slides to a stop at 200 units/s².
            Speed = Calc.Approach(Speed, Vector2.Zero, 200f * Engine.DeltaTime);
            return ST_DEAD;
        }

        #endregion

        #region Sword

        /// <summary>
        /// Makes the sword wiggle fire only once, when the animation reaches frame 8, about 0.67 s
        /// in.
        /// </summary>
        bool hasWiggled;
        void SwordBegin()
        {
            Speed = Vector2.Zero;
            Sounds.VoiceLaugh[Calc.Random.Next(8)].Play();
        }

        int SwordUpdate()
        {
            swordFrameCounter += 12 * Engine.DeltaTime;

            if (!hasWiggled && swordFrameCounter >= 8)
            {
                hasWiggled = true;
                swordWiggler.Start();
            }

            return ST_SWORD;
        }

        #endregion
    }
}
