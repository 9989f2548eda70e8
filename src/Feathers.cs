/*
 * A puff of feather sprites. Each piece is placed at a random spot within amplitude of the centre.
 * Every 0.2 s each piece switches to a frame it was not showing, and after about 4 s all pieces
 * are hidden again.
 */
using UnityEngine;
using System.Collections;

public class Feathers : MonoBehaviour {
	public Sprite[] frames;
	public SpriteRenderer[] pieces;
	public float amplitude;

	public void Reset() {
		foreach (SpriteRenderer p in pieces) {
			p.gameObject.SetActive(false);
		}
		StopCoroutine("DropProc");
	}

	public void Drop() {
		StartCoroutine("DropProc");
	}
	
	private IEnumerator DropProc() {
		foreach (SpriteRenderer p in pieces) {
			p.transform.localPosition = Random.insideUnitCircle * amplitude;
			p.gameObject.SetActive(true);
		}
		
		int[] indexes = new int[pieces.Length];
		for (int i = 0; i < pieces.Length; i++) {
			indexes[i] = Random.Range(0, frames.Length);
		}
		
		float startTime = Time.time;
		do {
			yield return new WaitForSeconds(0.2f);
			for (int i = 0; i < pieces.Length; i++) {
				// Drawing from one fewer frame and stepping past the current index always picks a
				// different frame. With 4 frames and 2 current, a draw of 2 becomes 3. At least
				// two frames are needed.
				int newIdx = Random.Range(0, frames.Length - 1);
				if (newIdx == indexes[i]) newIdx++;
				indexes[i] = newIdx;
				pieces[i].sprite = frames[newIdx];
			}
		} while (Time.time - startTime < 4.0f);
		
		Reset();
	}
}
