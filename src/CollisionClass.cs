using UnityEngine;

namespace AShim
{
	public static class CollisionClass
	{
		// Where the segment, walked from its start, first meets the box; null when it misses.
		public static Vector2? GetIntersect(Segment segment, Box box)
		{
			Vector2 d = segment.end - segment.start;
			float t0 = 0, t1 = 1;
			if (!Clip(segment.start.x, d.x, box.min.x, box.max.x, ref t0, ref t1) ||
				!Clip(segment.start.y, d.y, box.min.y, box.max.y, ref t0, ref t1))
				return null;
			return segment.start + d * t0;
		}

		// Narrows [t0, t1] to the part of the segment between min and max on one axis.
		private static bool Clip(float p, float d, float min, float max, ref float t0, ref float t1)
		{
			if (d == 0)
				return p >= min && p <= max;
			float a = (min - p) / d;
			float b = (max - p) / d;
			t0 = Mathf.Max(t0, Mathf.Min(a, b));
			t1 = Mathf.Min(t1, Mathf.Max(a, b));
			return t0 <= t1;
		}
	}
}
