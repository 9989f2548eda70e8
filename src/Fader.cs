/*
 * Fades a black overlay by stepping Utilities.Animate one frame at a time and putting its progress
 * value into the alpha.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {
	private SpriteRenderer renderer;

	private void Awake() {
		renderer = (SpriteRenderer)base.renderer;
	}

	public IEnumerator FadeOut(float duration) {
		Color clr = Color.black;
		IEnumerator it = Utilities.Animate(
			duration,
			delegate (float p) {
				// The alpha follows p directly, so the screen darkens as the animation runs.
				clr.a = p;
				renderer.color = clr;
			}
		);

		while (it.MoveNext()) {
			yield return null;
		}
	}

	public IEnumerator FadeIn(float duration) {
		Color clr = Color.black;
		IEnumerator it = Utilities.Animate(
			duration,
			delegate (float p) {
				// The alpha is inverted here, so the black overlay clears.
				clr.a = 1.0f - p;
				renderer.color = clr;
			}
		);
		
		while (it.MoveNext()) {
			yield return null;
		}
	}
}
