/*
 * An orb drawn from the planet toward the player along a Bezier curve. The curve uses a jittered
 * start, the player's position at spawn time and a randomly offset midpoint. It takes 0.8 to 1
 * second and removes itself at the end.
 */
using Monocle;
using System;
using Microsoft.Xna.Framework;

namespace LD30
{
	[Tracked(false)]
	public class PlanetOrb : Entity
	{
		Bezier bezier;
		Tween tween;
		float percent;
		float rotation;

		public void Initialize(Player player, Vector2 position)
		{
			position.X += -64+Calc.NextFloat(Calc.Random, 128);
			position.Y += -64 + Calc.NextFloat(Calc.Random, 128);

			Vector2 pos = (player.Position + position) / 2;
			pos.X += -256+ Calc.NextFloat(Calc.Random, 512);
			pos.Y += -256 + Calc.NextFloat(Calc.Random, 512);
			bezier = new Bezier(position, player.Position, pos);

			tween = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 0.8f + Calc.NextFloat(Calc.Random, 0.2f), true);
			tween.OnUpdate = OnTweenUpdate;
			tween.OnComplete = OnTweenEnd;
			Add(tween);

			percent = 0f;
			rotation = Calc.NextFloat(Calc.Random, (float)Math.PI * 2f);
		}
		
		private void OnTweenUpdate(Tween tween)
		{
			percent = tween.Eased;
			Position = bezier.GetPoint(percent);
		}

		private void OnTweenEnd(Tween tween)
		{
			RemoveSelf();
		}

		public override void Render()
		{
			// The scale grows from 0.2 to 1 over the first half of the path and shrinks to 0 over
			// the second half.
			float scale = percent < 0.5f ? 0.2f + percent * 2f * 0.8f : 1f - (percent - 0.5f) * 2f;

			Draw.Texture(LD30Game.Atlas["powerorb"], Position, Color.White, new Vector2(64, 64), scale, rotation + percent*(float)Math.PI);
		}
	}
}
