using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T _instance;

	// Made on first use and kept across scene loads.
	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
				_instance.Init();
			}
			return _instance;
		}
	}

	// Runs when the instance is made, before its Start.
	public virtual void Init()
	{
	}

	// Runs when the instance is destroyed.
	public virtual void Cleanup()
	{
	}

	public void OnDestroy()
	{
		Cleanup();
	}
}
