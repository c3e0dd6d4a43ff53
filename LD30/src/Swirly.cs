/*
 * A pooled trail puff that Player spawns every 64 units it moves. After CreateAndAdd, Initialize
 * must be called: it places the puff, gives it a random spin and a colour from the player's state,
 * and starts Loop. Loop scales the puff up over 0.2 s with CubeOut, shrinks it over 0.8 s with
 * BounceIn, then removes it. The same UpdateTween handler serves both tweens, and easingIn tells
 * it which direction applies.
 */
using System;
using System.Collections.Generic;
using Monocle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD30
{
    [Pooled]
    public class Swirly : Entity
    {
        const float Duration = 0.8f;
        const float Scale = 0.4f;
        const float Alpha = 0.8f;

        Coroutine coroutine;
        float rotation;
        bool easingIn;
        Tween tween;
        float percent;
        Color color;

        public Swirly()
        {
            Depth = 10;
        }

        public void Initialize(Vector2 position, int state)
        {
            Position = position;
            rotation = Calc.NextFloat(Calc.Random, (float)Math.PI * 2);
            // A new coroutine is added on each Initialize, because pooled instances are reused.
            Add(coroutine = new Coroutine(Loop()));

            switch (state)
            {
                case Player.ST_DASH:
                    color = Color.OrangeRed;
                    break;
                case Player.ST_DEAD:
                    color = Color.Gray;
                    break;
                default:
                    color = Color.White;
                    break;
            }
        }

        IEnumerator<object> Loop()
        {
            Visible = true;
            easingIn = true;
            Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, 0.2f));
            tween.OnUpdate = UpdateTween;
            yield return tween.Wait();

            easingIn = false;
            Add(tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.BounceIn, Duration));
            tween.OnUpdate = UpdateTween;
            yield return tween.Wait();

            Visible = false;
            RemoveSelf();
            yield return 0;
        }

        public override void Update()
        {
            base.Update();
            // Spins four turns per second. Render adds a further full turn scaled by percent.
            rotation += Engine.DeltaTime * MathHelper.TwoPi * 4;
        }

        public void UpdateTween(Tween tween)
        {
            // Inverted runs from 1 down to 0, so the puff shrinks in the second phase.
            percent = easingIn ? tween.Eased : tween.Inverted;
        }

        public override void Render()
        {
            Draw.Texture(LD30Game.Atlas["swirly"], Position, color * Alpha, new Vector2(64, 64), Scale * percent, rotation + MathHelper.Pi * 2 * percent);
        }
    }
}
