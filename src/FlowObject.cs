/*
 * Base for scrolling objects. Trigger contacts are told apart by the other collider's object name,
 * and subclasses override the matching hook.
 */
using UnityEngine;

public class FlowObject : MonoBehaviour {
	public int index;
	public bool replaceable;
	internal bool paused;
	internal int serial;

	private void OnTriggerEnter2D(Collider2D other) {
		// Colliders with any other name are ignored.
		switch (other.name) {
		case "Bird": {
			OnHitBird();
		} break;
		case "Lightning": {
			OnHitLightning();
		} break;
		}
	}
	
	protected virtual void OnHitBird() {
	}

	protected virtual void OnHitLightning() {
	}
}
