/*
 * Rocks the object about z within ±amplitude degrees, one full swing every cycle seconds.
 */
using UnityEngine;

public class ActionSway : MonoBehaviour {
	public float amplitude;
	public float cycle;
	
	void Update () {
		transform.localRotation = Quaternion.Euler(
			0, 0, Mathf.Sin(Time.time * Mathf.PI * 2 / cycle) * amplitude
		);
	}
}
