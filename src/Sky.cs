/*
 * Moves the object in a circle of radius amplitude around a point amplitude above its start, one
 * turn per two periods, from a random phase.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{
	private float _phase;
	private Vector3 _startPosition;
	public float amplitude = 0.01f;
	public float period = 0.1f;
	private void Start()
	{
		_startPosition = transform.position;
		_phase = Random.value * 2 * Mathf.PI;
	}
	// Update is called once per frame
	private void Update ()
	{
		var ang = Time.fixedTime*Mathf.PI/period + _phase;
		transform.position = _startPosition + amplitude*new Vector3(Mathf.Cos(ang), Mathf.Sin(ang) + 1, 0);
	}
}
