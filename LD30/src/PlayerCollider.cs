/*
 * Holds a callback that takes a Player, given when it is constructed.
 */
using System;
using Monocle;

namespace LD30
{
	[Tracked(false)]
	public class PlayerCollider : Component
	{
		public Action<Player> OnCollide { get; private set; }

		public PlayerCollider(Action<Player> onCollide) : base(false, false)
		{
			OnCollide = onCollide;
		}
	}
}
