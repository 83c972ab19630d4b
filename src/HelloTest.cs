using UnityEngine;

public class HelloTest : MonoBehaviour {

	// Use this for initialization
	public void Start ()
	{
		Debug.Log("Hello, world!");
	}
	
	// Update is called once per frame
	public void Update ()
	{
		Debug.Log(Time.deltaTime);
	}
}
