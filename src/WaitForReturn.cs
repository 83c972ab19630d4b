/*
 * Queues actions on one persistent object and runs all of them, once, on the next resume from
 * pause.
 */
using System;
using UnityEngine;

// Runs actions when the app comes back from the background.
public class WaitForReturn : MonoBehaviour
{
	private static WaitForReturn _instance;
	private Action _actions;

	public static void Do(Action action)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("WaitForReturn");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<WaitForReturn>();
		}
		_instance._actions += action;
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused || _actions == null)
			return;
		Action actions = _actions;
		// Cleared first, so an action queued while these run waits for the next resume.
		_actions = null;
		actions();
	}
}
