/*
 * Serves as the base for enemies: it wires Hittable and PlayerCollider components to the virtual
 * OnHit and OnCollide hooks, moves the entity by Speed each frame, and scales chase speed with
 * distance from the player.
 */
using Microsoft.Xna.Framework;
using Monocle;
namespace LD30
{
	[Tracked(true)]
	public class Enemy : SpecEntity<Level>
	{
		public Vector2 Speed;
		public bool Dead;
		public Enemy()
		{
			base.Add(new Hittable(this.OnHit));
			base.Add(new PlayerCollider(this.OnCollide));
		}
		public virtual void Initialize(Vector2 position)
		{
			this.Position = position;
			this.Dead = false;
		}
		public override void Update()
		{
			this.Position += this.Speed * Engine.DeltaTime;
			base.Update();
		}
		internal virtual void OnHit(Vector2 force, bool beam)
		{
		}
		internal virtual void OnCollide(Player player)
		{
		}
		public float GetSpeedMultiplier()
		{
			Player player = base.Scene.Tracker.GetEntity<Player>();
			if (player == null)
			{
				return 1f;
			}
			// Squared distance is clamped to between 400 and 2000 units; at 1200 away, (1440000 -
			// 160000) / 3840000 = 1/3, giving 1 + 7/3 ≈ 3.33, so distant enemies close in up to
			// eight times faster.
			float distanceSqr = MathHelper.Clamp((player.Position - this.Position).LengthSquared(), 160000f, 4000000f);
			return MathHelper.Lerp(1f, 8f, (distanceSqr - 160000f) / 3840000f);
		}
	}
}
