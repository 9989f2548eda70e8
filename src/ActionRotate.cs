/*
 * Spins the object about its z axis at speed degrees per second.
 */
using UnityEngine;

public class ActionRotate : MonoBehaviour {
	public float speed;
	
	void Update () {
		transform.Rotate(Vector3.forward, speed * Time.deltaTime);
	}
}
