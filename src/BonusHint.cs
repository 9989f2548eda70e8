/*
 * Each time it is enabled, fades the hint sprite to clear, lifts it 1 unit per second and grows it
 * from scale 1 to 2, then returns it to ObjectPool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusHint : MonoBehaviour {
	new SpriteRenderer renderer;
	
	void Awake () {
		// Cast once so that color can be set without casting at each step.
		renderer = (SpriteRenderer) base.renderer;
	}
	
	void OnEnable () {
		StartCoroutine("ShowProc");
	}
	
	IEnumerator ShowProc () {
		Vector3 beginPos = transform.position;
		Vector3 endPos = beginPos;
		endPos.y += 1;
		Color endColor = new Color(1, 1, 1, 0);
		IEnumerator<YieldInstruction> it = Utilities.Animate(1, delegate (float p) {
			renderer.color = Color.Lerp(Color.white, endColor, p);
			transform.Translate(0, 1 * Time.deltaTime, 0);
			transform.localScale = Vector3.one * Mathf.Lerp(1, 2, p);
		});
		while (it.MoveNext()) yield return null;
		ObjectPool.Recycle(this);
	}
}
