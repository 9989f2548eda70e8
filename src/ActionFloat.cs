/*
 * Bobs the object vertically between origin - amplitude and origin + amplitude, around the y it
 * had in Awake.
 */
using UnityEngine;

public class ActionFloat : MonoBehaviour {
	public float amplitude;
	public float speed;
	float origin;
	
	void Awake () {
		origin = transform.position.y;
	}
	
	void Update () {
		Vector3 p = transform.position;
		p.y = origin + Mathf.Sin(Time.time * speed) * amplitude;
		transform.position = p;
	}
}
