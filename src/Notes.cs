/*
 * Each enable slides the sprite down from one unit above its Awake position while alpha follows
 * the same progress.
 */
using UnityEngine;

public class Notes : MonoBehaviour {
	private SpriteRenderer renderer;
	private Vector3 startPos, endPos;
	
	void Awake() {
		renderer = (SpriteRenderer)base.renderer;
		endPos = transform.position;
		startPos = endPos;
		startPos.y += 1f;
	}

	void OnEnable() {
		var clr = Color.white;
		StartCoroutine(Utilities.Animate(0.5f, p => {
			transform.position = Vector3.Lerp(startPos, endPos, p);
			clr.a = p;
			renderer.color = clr;
		}));
	}
}
