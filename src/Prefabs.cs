using UnityEngine;

public static class Prefabs
{
	private static Slow _slow;

	// A template kept under an inactive holder, so it never runs itself while its clones do.
	public static Slow slow
	{
		get
		{
			if (_slow == null)
			{
				GameObject holder = new GameObject("Prefabs");
				holder.SetActive(false);
				Object.DontDestroyOnLoad(holder);
				GameObject go = new GameObject("Slow");
				go.transform.parent = holder.transform;
				go.AddComponent<Renderer>();
				_slow = go.AddComponent<Slow>();
			}
			return _slow;
		}
	}
}
