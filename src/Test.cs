using System;
using UnityEngine;
using AShim;
using Object = UnityEngine.Object;

public class Test : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		Debug.Log(CollisionClass.GetIntersect(new Segment(new Vector2(1, 4), new Vector2(4, 1)), new Box(new Vector2(0, 0), new Vector2(5, 3))));
		Debug.Log(CollisionClass.GetIntersect(new Segment(new Vector2(4, 4), new Vector2(1, 1)), new Box(new Vector2(0, 0), new Vector2(5, 3))));
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
}
