/*
 * Runs a platformer character frame by frame. Update first handles the level bounds, coins, spikes
 * and springs. It then takes either the cling branch (holding a wall side or a ceiling, with
 * corner wrapping and mantling) or the normal run, duck and jump branch. It then moves through the
 * Physics component, whose hitWallH and hitWallV callbacks start clings and zero speeds, and
 * finally picks an animation. The flags jumping, wallJumping, autoJump, clinging, ducking and
 * spinning are shared by Update, the jump starters, the wall callbacks and three one-shot timers
 * that clear them. Added must run before Update, because it creates the collider, physics, sprite
 * and timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using XPunk;
using XPunk.Core;
using XPunk.Core.Graphics;
using XPunk.Core.Logics;

namespace LudumDare21
{
    public enum ClingDir
    {
        Right = 0,
        Left = 1,
        Top = 2
    }

    public class Player : Entity
    {
        private const int WIDTH = 8;
        private const int HEIGHT = 12;
        private const float GRAVITY = 0.25f;
        private const float MAX_FALL = 3.4f;
        private const float JUMP = -3f;
        private const float RUN_ACCEL = 0.6f;
        private const float MAX_RUN = 2.7f;
        private const float FRICTION = 0.5f;
        private const float DUCK_FRICTION = 0.2f;
        private const float AIR_MULT = 0.3f;
        private const int JUMP_TIME = 16;
        private const int SPRINGJUMP_TIME = 28;
        private const int SPRINGJUMP_AUTO = 24;
        private const int WALL_JUMP_TIME = 8;
        private const int DUCKJUMP_TIME = 22;
        private const int DUCKJUMP_NOCON = 14;

        private const float HANG_SPEED = 1.4f;
        private const float CLIMB_SPEED = -1.2f;
        private const float SLIDE_SPEED = 1.6f;
        
        private const float OVER_EDGE = -2f;

        private const int LEDGE = 3;
        private const int CHECK = 4;
        private const float OVER_EDGEH = 1.2f;
        
        /// <summary>
        /// Spans x from -8 to 640 and y from -12 to 384. Update calls die() as soon as Collides
        /// reports that the player no longer touches this rectangle.
        /// </summary>
        private Rectangle LEVEL_BOUNDS = new Rectangle(-8, -12, 640 + 8, 396);

        private Physics physics;
        private Spritemap sprite;

        /// <summary>
        /// Velocities are in pixels per update. Positive vSpeed points down, since GRAVITY is added
        /// to it and JUMP is negative.
        /// </summary>
        private float hSpeed = 0, vSpeed = 0;
        /// <summary>
        /// While this is set and the player is airborne, holding A (or autoJump) pins vSpeed to
        /// JUMP every frame. It is cleared by timerJump or by letting go of A.
        /// </summary>
        private bool jumping = false;
        /// <summary>
        /// While set, run steering and friction are skipped. It is cleared by timerWallJump, by any
        /// wall or floor hit, or by releasing A mid-jump.
        /// </summary>
        private bool wallJumping = false;
        private bool clinging = false;
        /// <summary>
        /// Left means the held wall touches the player's left edge, Right means it touches the
        /// right edge, and Top means hanging under a ceiling.
        /// </summary>
        private ClingDir clingdir;
        private bool ducking = false;

        private bool dead = false;

        public bool intro = false;

        /// <summary>
        /// Rotates the sprite, and when no direction is held it skips air friction so a flip keeps
        /// its speed. It is cleared on the ground and on any wall hit.
        /// </summary>
        private bool spinning = false;

        /// <summary>
        /// Set by a spring so the jump keeps rising without A for SPRINGJUMP_AUTO frames.
        /// </summary>
        private bool autoJump = false;

        private Timer timerJump;
        private Timer timerWallJump;
        private Timer timerAutoJump;

        public Player(int x, int y)
            : base(x, y, true, true, false)
        {
            Depth = Escape.DEPTH_PLAYER;
        }

        public override void Added()
        {
            Collider = new XPunk.Core.Colliders.Hitbox(WIDTH, HEIGHT);

            Add(physics = new Physics());

            Add(sprite = new Spritemap(Assets.TexPlayer, 12, 16, null, -2, -4));
            sprite.Origin = new Vector2(6, 8);
            sprite.Position = new XPoint(4, 4);

            sprite.Define("dance", new uint[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, 9, true);
            sprite.Define("stand", new uint[] { 9, 10, 11, 12, 13, 12, 11, 10 }, 6, true);
            sprite.Define("run", new uint[] { 14, 15, 16, 17 }, 8, true);
            sprite.Define("jump", new uint[] { 36 }, 1, true);
            sprite.Define("hover", new uint[] { 37 }, 1, true);
            sprite.Define("fall", new uint[] { 38, 39, 38, 40 }, 4, true);
            sprite.Define("cling", new uint[] { 18, 19, 20, 19 }, 6, true);
            sprite.Define("climb", new uint[] { 21, 22 }, 10, true);
            sprite.Define("slide", new uint[] { 23, 24 }, 9, true);
            sprite.Define("hang", new uint[] { 27, 28, 29, 28 }, 6, true);
            sprite.Define("shimmy", new uint[] { 30, 31 }, 10, true);
            sprite.Define("ducking", new uint[] { 41, 42 }, 5, true);
            sprite.Define("spinning", new uint[] { 32 }, 1, true);

            // Intro starts on, so Update runs only the base update and the dance loops until the
            // public flag is cleared.
            intro = true;
            sprite.Play("dance");

            // timerJump serves normal, duck, spring and wall jumps. Each starter sets Duration
            // before calling Start.
            Add(timerJump = new Timer(JUMP_TIME, finishJump, TimerTypes.Oneshot, false));
            Add(timerWallJump = new Timer(WALL_JUMP_TIME, finishWallJump, TimerTypes.Oneshot, false));
            Add(timerAutoJump = new Timer(SPRINGJUMP_AUTO, finishAutoJump, TimerTypes.Oneshot, false));
            // Calls runSound every 12 updates to produce step and climb sounds.
            Add(new Timer(12, runSound, TimerTypes.Looping, true));
        }

        private void runSound()
        {
            if (physics.OnGround)
            {
                // Exact equality works because steering clamps hSpeed to exactly MAX_RUN, so steps
                // only sound at full run speed.
                if (Math.Abs(hSpeed) == MAX_RUN)
                    Assets.SndRun.Play(0.4f, -0.3f + (float) XP.Random.NextDouble() * 0.6f, 0f);
            }
            else if (clinging)
            {
                if (hSpeed != 0 || vSpeed != 0)
                    Assets.SndClimb.Play(0.4f, -0.3f + (float)XP.Random.NextDouble() * 0.6f, 0f);
            }
        }

        public bool Dead
        { get { return dead; } }

        public override void Removed()
        {

        }

        public override void Update()
        {
            if (intro)
            {
                base.Update();
                return;
            }

            // Ground is sampled once, before this frame's movement, and every branch below uses
            // that value.
            bool ground = physics.OnGround;
            if (ground)
                spinning = false;
            if (!Collides(LEVEL_BOUNDS))
            {
                die();
                return;
            }

            //COLLIDE W/SPIKES
            Entity ent = Collides("coin");
            // Removes the coin from the scene and reports it to the level, which requires Scene to
            // be a Level.
            if (ent != null)
            {
                Scene.Remove(ent);
                (Scene as Level).CollectCoin();
            }

            ent = Collides("spikes");
            // Spikes kill only while the player is not moving upward, so rising through them is
            // harmless.
            if (ent != null && vSpeed >= 0)
            {
                die();
                return;
            }

            ent = Collides("spring");
            if (ent != null)
            {
                (ent as Spring).Bounce();
                // Snaps the player's feet onto the spring's top edge before launching.
                Position.Y = ent.Position.Y - HEIGHT;
                springJump();
            }

            if (clinging)
            {
                // The grip ends on landing or on releasing B, but the rest of this branch still
                // runs this frame with the old clingdir.
                if (ground || !XP.Input.KeyCheck("B"))
                {
                    Assets.SndRelease.Play();
                    clinging = false;
                }

                if (clingdir == ClingDir.Top)
                {
                    if (XP.Input.KeyCheck("Right"))
                        hSpeed = HANG_SPEED;
                    else if (XP.Input.KeyCheck("Left"))
                        hSpeed = -HANG_SPEED;
                    else
                        hSpeed = 0f;
                }
                else
                {
                    //VERTICAL MOVEMENT
                    if (XP.Input.KeyCheck("Up"))
                        vSpeed = CLIMB_SPEED;
                    else if (XP.Input.KeyCheck("Down"))
                        vSpeed = SLIDE_SPEED;
                    else
                        vSpeed = 0f;

                    // Jumps away from the wall: a Left cling launches rightward (+1).
                    if (XP.Input.KeyPressed("A"))
                    {
                        wallJump(clingdir == ClingDir.Left ? 1 : -1);
                    }
                }

                if (clingdir == ClingDir.Top)
                {
                    //OVER EDGES
                    if (Collides("solid", Position - XPoint.UnitY) == null)
                    {
                        // No solid lies directly above, so the ceiling has ended. A block CHECK
                        // pixels to the left and one up means the ceiling lies to the left. The
                        // player then wraps onto that block's right face, LEDGE pixels higher, as
                        // a Left cling.
                        Solid s = Collides("solid", Position + new XPoint(-CHECK, -1)) as Solid;
                        if (s != null)
                        {
                            Position.X = s.Collider.ActualMask.X + s.Collider.ActualMask.Width;
                            Position.Y -= LEDGE;
                            hSpeed = 0f;
                            clingdir = ClingDir.Left;
                        }
                        else
                        {
                            // Mirror case: the ceiling lies to the right, so the player's right
                            // edge is set against the block's left face as a Right cling. With no
                            // block on either side, the grip is lost.
                            s = Collides("solid", Position + new XPoint(CHECK, -1)) as Solid;
                            if (s != null)
                            {
                                Position.X = s.Collider.ActualMask.X - WIDTH;
                                Position.Y -= LEDGE;
                                hSpeed = 0f;
                                clingdir = ClingDir.Right;
                            }
                            else
                            {
                                Assets.SndRelease.Play();
                                clinging = false;
                            }
                        }
                    }
                    
                }
                else if (clingdir == ClingDir.Right)
                {
                    //OVER EDGE
                    if (Collides("solid", Position + XPoint.UnitX) == null)
                    {
                        // The right wall has ended. A block below-right means the player climbed
                        // past its top, so the feet are placed on top and shifted LEDGE pixels
                        // onto it. The player is popped up with vSpeed -2 and hSpeed 1.2 to
                        // mantle, which ends the cling.
                        Solid s = Collides("solid", Position + new XPoint(1, CHECK)) as Solid;
                        if (s != null)
                        {
                            Position.Y = s.Collider.ActualMask.Y - HEIGHT;
                            Position.X += LEDGE;
                            vSpeed = OVER_EDGE;
                            clinging = false;
                            Assets.SndOveredge.Play();
                            hSpeed = OVER_EDGEH;
                        }
                        else
                        {
                            // A block above-right means the player slid below the wall's bottom.
                            // The head is placed against its underside and the cling turns into a
                            // Top hang.
                            s = Collides("solid", Position + new XPoint(1, -CHECK)) as Solid;
                            if (s != null)
                            {
                                Position.Y = s.Collider.ActualMask.Y + s.Collider.ActualMask.Height;
                                Position.X += LEDGE;
                                vSpeed = 0f;
                                clingdir = ClingDir.Top;
                            }
                            else
                            {
                                Assets.SndRelease.Play();
                                clinging = false;
                            }
                        }
                    }
                }
                else if (clingdir == ClingDir.Left)
                {
                    // Same corner handling as the right wall, mirrored toward negative x.
                    if (Collides("solid", Position - XPoint.UnitX) == null)
                    {
                        Solid s = Collides("solid", Position + new XPoint(-1, CHECK)) as Solid;
                        if (s != null)
                        {
                            Position.Y = s.Collider.ActualMask.Y - HEIGHT;
                            Position.X -= LEDGE;
                            vSpeed = OVER_EDGE;
                            clinging = false;
                            Assets.SndOveredge.Play();
                            // Gives -1.2, the leftward mirror of OVER_EDGEH.
                            hSpeed = CLIMB_SPEED;
                        }
                        else
                        {
                            s = Collides("solid", Position + new XPoint(-1, -CHECK)) as Solid;
                            if (s != null)
                            {
                                Position.Y = s.Collider.ActualMask.Y + s.Collider.ActualMask.Height;
                                Position.X -= LEDGE;
                                vSpeed = 0f;
                                clingdir = ClingDir.Top;
                            }
                            else
                            {
                                Assets.SndRelease.Play();
                                clinging = false;
                            }
                        }
                    }
                }
            }
            else
            {
                if (ducking)
                {
                    // The player stands back up on releasing Down or on leaving the ground; a duck
                    // can only start on the ground.
                    if (!XP.Input.KeyCheck("Down") || !ground)
                    {
                        Assets.SndDuck.Play();
                        ducking = false;
                    }
                }
                else
                {
                    if (XP.Input.KeyCheck("Down"))
                    {
                        if (ground)
                        {
                            Assets.SndDuck.Play();
                            ducking = true;
                        }
                    }
                }

                if (ducking)
                {
                    XP.Approach(ref hSpeed, DUCK_FRICTION, 0f);
                }
                else if (!wallJumping)
                {
                    // In the air, accel and friction drop to 30%. At 0.18 per frame, reaching
                    // MAX_RUN takes about 15 frames. On the ground at 0.6 it takes 5 frames: four
                    // steps give 2.4 and the fifth clamps to 2.7.
                    float accel = RUN_ACCEL;
                    float friction = FRICTION;
                    if (!ground)
                    {
                        accel *= AIR_MULT;
                        friction *= AIR_MULT;
                    }

                    //HORIZONTAL MOVEMENT
                    if (XP.Input.KeyCheck("Right"))
                        hSpeed = Math.Min(hSpeed + accel, MAX_RUN);
                    else if (XP.Input.KeyCheck("Left"))
                        hSpeed = Math.Max(hSpeed - accel, -MAX_RUN);
                    else if (!spinning)
                        XP.Approach(ref hSpeed, friction, 0f);
                }

                // Ordinary jumps start only from the ground; wall jumps come from the cling branch
                // instead.
                if (ground == true)
                {
                    if (XP.Input.KeyPressed("A"))
                    {
                        jump();
                    }
                }
                else
                {
                    if (jumping == true)
                    {
                        if (XP.Input.KeyCheck("A") || autoJump)
                        {
                            // While the jump is held, vSpeed is set to -3 and the gravity line
                            // below leaves -2.75. The player rises 2.75 pixels per frame until
                            // timerJump ends or A is released.
                            vSpeed = JUMP;
                        }
                        else
                        {
                            // Releasing A also ends wallJumping, which gives steering back early.
                            wallJumping = false;
                            jumping = false;
                        }
                    }

                    // Gravity adds 0.25 per frame up to the 3.4 cap. From rest the cap is reached
                    // on the 14th frame (13 frames give 3.25).
                    vSpeed = Math.Min(vSpeed + GRAVITY, MAX_FALL);
                }
            }

            // Moves horizontally, then vertically. The callbacks may set clinging for the next
            // frame and zero the blocked speed.
            physics.MoveH(hSpeed, hitWallH);
            physics.MoveV(vSpeed, hitWallV);

            // A flipped sprite faces right. At hSpeed 0 the last facing is kept.
            if (hSpeed != 0)
                sprite.FlipX = hSpeed > 0f;

            //ANIMATIONS
            if (ground)
            {
                if (ducking)
                {
                    sprite.Play("ducking");
                }
                else
                {
                    if (hSpeed != 0)
                        sprite.Play("run");
                    else
                        sprite.Play("stand");
                }
            }
            else
            {
                if (clinging)
                {
                    if (clingdir == ClingDir.Top)
                    {
                        if (hSpeed != 0)
                            sprite.Play("shimmy");
                        else
                            sprite.Play("hang");
                    }
                    else
                    {
                        // Turns the sprite to face the wall being held.
                        sprite.FlipX = clingdir == ClingDir.Right;
                        if (vSpeed < 0)
                            sprite.Play("climb");
                        else if (vSpeed > 0)
                            sprite.Play("slide");
                        else
                            sprite.Play("cling");
                    }
                }
                else if (spinning)
                {
                    sprite.Play("spinning");
                }
                else
                {
                    // A ±0.2 dead zone shows the hover frame near the top of a jump.
                    if (vSpeed < -0.2f) sprite.Play("jump");
                    else if (vSpeed > 0.2f) sprite.Play("fall");
                    else sprite.Play("hover");
                }   
            }

            // 0.3926991 is π/8, so turning π/16 per frame rotates the sprite fully in 32 frames.
            if (spinning)
                sprite.Rotation += 0.3926991f / 2;
            else
                sprite.Rotation = 0f;

            base.Update();
        }

        private void hitWallH(Entity other)
        {
            // Hitting a wall while airborne with B held grabs it. The side follows the sign of
            // hSpeed, so hSpeed 0 counts as Left.
            if (XP.Input.KeyCheck("B") && !physics.OnGround)
            {
                if (hSpeed > 0)
                    clingdir = ClingDir.Right;
                else
                    clingdir = ClingDir.Left;
                hSpeed = vSpeed = 0f;
                clinging = true;
                Assets.SndGrab.Play();
            }
            // Every horizontal hit ends a wall jump and a spin and stops horizontal motion,
            // whether or not a grab happened.
            wallJumping = false;
            spinning = false;
            hSpeed = 0f;
        }

        private void hitWallV(Entity other)
        {
            // Hitting something while rising or still, with B held, grabs the ceiling. A downward
            // hit is a landing.
            if (XP.Input.KeyCheck("B") && vSpeed <= 0f)
            {
                Assets.SndGrab.Play();
                clingdir = ClingDir.Top;
                hSpeed = vSpeed = 0f;
                clinging = true;
            }
            else if (vSpeed > 0)
            {
                Assets.SndLand.Play();
            }
            wallJumping = false;
            spinning = false;
            vSpeed = 0f;
        }

        public void Squish(Entity other)
        {
            // The other entity is ignored; every squish kills.
            die();
        }

        private void die()
        {
            Assets.SndDie.Play();
            // Leaves a Corpse at the death spot and tints the level background red, which requires
            // Scene to be a Level.
            Scene.Add(new Corpse(Position.X, Position.Y));
            (Scene as Level).bg.TweenColor(Color.Red);
            dead = true;
            RemoveSelf();
            // After removal the position is set to x -500, far outside LEVEL_BOUNDS.
            Position.X = -500;
        }

        private void jump()
        {
            vSpeed = JUMP;
            jumping = true;

            if (ducking)
            {
                Assets.SndDuckjump.Play();
                timerJump.Duration = DUCKJUMP_TIME;
                timerJump.Start();
                // A duck jump throws the player at full run speed the way they face; a flipped
                // sprite faces right. Steering stays locked for DUCKJUMP_NOCON frames of the longer
                // DUCKJUMP_TIME jump.
                hSpeed = MAX_RUN;
                if (!sprite.FlipX)
                    hSpeed *= -1f;
                ducking = false;
                wallJumping = true;
                spinning = true;
                timerWallJump.Duration = DUCKJUMP_NOCON;
                timerWallJump.Start();
            }
            else
            {
                Assets.SndJump.Play();
                timerJump.Duration = JUMP_TIME;
                timerJump.Start();
            }
        }

        private void springJump()
        {
            Assets.SndSpring.Play();
            vSpeed = JUMP;
            jumping = true;
            // autoJump keeps the jump rising for 24 frames; the last 4 frames of the 28-frame jump
            // need A held.
            autoJump = true;
            timerJump.Duration = SPRINGJUMP_TIME;
            timerJump.Start();
            timerAutoJump.Start();
        }

        private void wallJump(int dir)
        {
            Assets.SndWalljump.Play();
            vSpeed = JUMP;
            // Launches at full run speed away from the wall, with steering locked for
            // WALL_JUMP_TIME (8) frames.
            hSpeed = MAX_RUN * dir;
            timerJump.Duration = JUMP_TIME;
            timerJump.Start();
            jumping = true;
            clinging = false;
            wallJumping = true;
            spinning = true;
            timerWallJump.Duration = WALL_JUMP_TIME;
            timerWallJump.Start();
        }

        private void finishJump()
        {
            jumping = false;
        }

        private void finishAutoJump()
        {
            autoJump = false;
        }

        private void finishWallJump()
        {
            wallJumping = false;
        }

        public bool Clinging
        {
            get { return clinging; }
        }

        public ClingDir Clingdir
        {
            get { return clingdir; }
        }

        public Physics Physics
        {
            get { return physics; }
        }

        public override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Draws the sprite in black one pixel up, down, left and right to form an outline. The
            // base render then draws it in white on top.
            sprite.Color = Color.Black;
            sprite.Render(spriteBatch, 0.01f, Position - XPoint.UnitY);
            sprite.Render(spriteBatch, 0.01f, Position + XPoint.UnitY);
            sprite.Render(spriteBatch, 0.01f, Position - XPoint.UnitX);
            sprite.Render(spriteBatch, 0.01f, Position + XPoint.UnitX);
            sprite.Color = Color.White;
            base.Render(spriteBatch);
        }
    }
}
