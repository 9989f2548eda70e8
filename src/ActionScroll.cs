/*
 * Scrolls left from the Awake x and wraps back by size; size 10 and speed 4 reach offset 12 at 3
 * s, which shows as 2.
 */
using UnityEngine;

public class ActionScroll : MonoBehaviour {
	public float size;
	public float speed;
	float origin;
	float offset;
	
	void Awake () {
		origin = transform.position.x;
	}
	
	void Update () {
		offset += Time.deltaTime * speed;
		offset = Mathf.Repeat(offset, size);
		
		Vector3 p = transform.position;
		p.x = origin - offset;
		transform.position = p;
	}
}
