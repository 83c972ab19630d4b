/// <summary>
/// Maps progress t fast-then-slow; 0 gives 0, 0.5 gives 0.875.
/// </summary>
public static class Easing
{
	public static float EaseOutCubic(float t)
	{
		t -= 1;
		return t * t * t + 1;
	}
}
