/*
 * Starts the attached 2D rigidbody moving left at 7 units per second.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {
	private void Start() {
		rigidbody2D.velocity = Vector2.right * -7f;
	}
}
