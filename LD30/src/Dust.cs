/*
 * Shows a pooled puff of dust that drifts away from a given point, fading in while it shrinks and
 * turns, then removes itself when a one-second eased tween completes. Initialize must run on every
 * reuse because it resets each per-puff field. An optional delay keeps the puff invisible until an
 * Alarm starts the tween.
 */
using Microsoft.Xna.Framework;
using Monocle;
namespace LD30
{
	[Pooled]
	public class Dust : Entity
	{
		public const float Duration = 1f;
		public const float Scale = 1f;
		public const float Speed = 80f;
		private Vector2 origin;
		private float rotation;
		private Color color;
		private float percent;
		public Dust()
		{
			this.Depth = 10;
		}
		public void Initialize(Vector2 moveFrom, Vector2 position, Color col, float delay = 0f)
		{
			this.Position = position;
			this.rotation = Calc.NextFloat(Calc.Random, MathHelper.TwoPi);
			this.origin = moveFrom;
			this.color = col;
			this.percent = 0f;
			this.Visible = false;
			if (delay > 0f)
			{
				Alarm.Set(this, delay, this.SetTween, Alarm.AlarmMode.Oneshot);
				return;
			}
			this.SetTween();
		}
		public void SetTween()
		{
			this.Visible = true;
			Tween tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, Duration, true);
			base.Add(tween);
			tween.OnUpdate = this.UpdateTween;
			tween.OnComplete = this.EndTween;
		}
		public void UpdateTween(Tween tween)
		{
			this.percent = tween.Eased;
		}
		public void EndTween(Tween tween)
		{
			this.RemoveSelf();
		}
		public override void Update()
		{
			// Moves outward from origin at up to 80 units per second, speeding up as the eased
			// percent rises toward 1.
			this.Position += Calc.SafeNormalize(this.Position - this.origin, Speed * this.percent * Engine.DeltaTime);
			base.Update();
		}
		public override void Render()
		{
			// Alpha rises with percent while scale falls from 1 to 0, so the puff shrinks away as
			// it appears; rotation adds up to about 0.39 radians.
			Draw.Texture(LD30Game.Atlas["dust"], this.Position, this.color * this.percent, new Vector2(64f, 64f), Scale * (1f - this.percent), this.rotation + 0.392699093f * this.percent);
		}
	}
}
