/*
 * Makes a mesh wobble sideways by moving the x of vertices 1 and 2 along a sine wave while keeping
 * them one unit apart.
 */
using UnityEngine;

public class Skew : MonoBehaviour
{
	private float _phase;
	private Mesh _mesh;
	private Vector3[] _vertices;
	
	public float amplitude = 0.01f;
	public float period = 0.1f;

	// Use this for initialization
	private void Start () {
		_mesh = GetComponent<MeshFilter>().mesh;
		_vertices = _mesh.vertices;
		_phase = Random.value * 2 * Mathf.PI;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// One full cycle takes two periods, so period 0.1 gives 0.2 s.
		var ang = Time.fixedTime*Mathf.PI/period + _phase;
		var v = (0.5f + amplitude*Mathf.Sin(ang));
		_vertices[1].x = v;
		_vertices[2].x = v - 1;
		_mesh.vertices = _vertices;
	}
}
