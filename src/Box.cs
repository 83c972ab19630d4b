using UnityEngine;

namespace AShim
{
	// An axis-aligned box from its lowest to its highest corner.
	public struct Box
	{
		public Vector2 min;
		public Vector2 max;

		public Box(Vector2 min, Vector2 max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
