using Microsoft.Xna.Framework;
using Monocle;

namespace LD30
{
    /// <summary>
    /// The flash of a sword swing: drawn at the swing's angle, it grows and fades out, then goes.
    /// </summary>
    [Pooled]
    public class SwordSlash : Entity
    {
        const float Duration = 0.2f;

        private float angle;
        private float percent;

        public SwordSlash()
        {
            Depth = -5;
        }

        public void Initialize(Vector2 position, float angle)
        {
            Position = position;
            this.angle = angle;
            percent = 0;
        }

        public override void Update()
        {
            percent += Engine.DeltaTime / Duration;
            if (percent >= 1)
            {
                RemoveSelf();
            }
            base.Update();
        }

        public override void Render()
        {
            Draw.TextureCentered(LD30Game.Atlas["Player/slash"], Position, Color.White * (1 - percent), 1 + 0.3f * percent, angle);
        }
    }
}
