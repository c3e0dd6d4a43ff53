/*
 * A sword entity that drifts to a stop at 2000 units/s² and wiggles every 2 s. WiggleMe
 * reschedules itself with a one-shot Alarm and adds a fresh Wiggler each time. Render grows the
 * sprite up to 1.5× with the wiggle and turns it slowly at π/10 radians per second.
 */
using System;
using Monocle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace LD30
{
    [Tracked(false)]
    public class Sword : Entity
    {
        public Wiggler wiggle;
        public Vector2 Speed = Vector2.Zero;

        public Sword(Vector2 position) 
        : base(position) {
            // A 64×64 box centred on Position.
            Collider = new Hitbox(64, 64, -32, -32);
            WiggleMe();
        }

        public void WiggleMe() {
            Alarm.Set(this, 2, WiggleMe, Alarm.AlarmMode.Oneshot);
            Add(wiggle = Wiggler.Create(1, 2, null, null, true, true));
        }

        public override void Update() {
            Speed = Calc.Approach(Speed, Vector2.Zero, 2000f * Engine.DeltaTime);
            Position += Engine.DeltaTime * Speed;
            base.Update();
        }

        public override void Render() {
            var w = wiggle == null ? 1 : wiggle.Value;

            Draw.Texture(
                LD30Game.Atlas["Player/sword"],
                Position,
                Color.White,
                new Vector2(32, 32),
                Vector2.One * (1 + w * 0.5f), 
                (float)(w * Math.PI / 4 + Scene.TimeActive * (Math.PI / 10))
            );
        }
    }
}
