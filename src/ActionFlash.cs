/*
 * Blinks the renderer while enabled: shown for half of each cycle seconds, hidden for the other
 * half.
 */
using UnityEngine;
using System.Collections;

public class ActionFlash : MonoBehaviour {
	public float cycle;
	
	void OnEnable () {
		StartCoroutine(FlashProc());
	}
	
	IEnumerator FlashProc () {
		while (true) {
			renderer.enabled = true;
			yield return new WaitForSeconds(cycle * 0.5f);
			renderer.enabled = false;
			yield return new WaitForSeconds(cycle * 0.5f);
		}
	}
}
