/*
 * Loops forever: each character in turn hops once, then waits jumpInterval; after a full pass the
 * loop waits passInterval.
 */
using UnityEngine;
using System.Collections;

public class LoadingText : MonoBehaviour {
	public Transform[] characters;
	public float jumpHeight;
	public float jumpDuration;
	public float jumpInterval;
	public float passInterval;
	
	// Use this for initialization
	IEnumerator Start () {
		while (true) {
			foreach (var i in characters) {
				var c = i;
				var it = Utilities.Animate(
					jumpDuration,
					p => {
						var pos = c.localPosition;
						// The height is a parabola in p: zero at p 0 and 1, peaking at jumpHeight
						// when p is 0.5.
						pos.y = jumpHeight * (1 - Mathf.Pow(p * 2 - 1, 2));
						c.localPosition = pos;
					});
				while (it.MoveNext()) {
					yield return null;
				}
				yield return new WaitForSeconds(jumpInterval);
			}
			yield return new WaitForSeconds(passInterval);
		}
	}
}
