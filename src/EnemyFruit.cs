/*
 * An enemy fruit that the bird cuts in two. The root's collider triggers the hit, and the two
 * halves, both rigidbodies, stay kinematic until Cut releases them. OnPoolAllocate puts both
 * halves back together for reuse.
 */
using UnityEngine;
using System.Collections;

// Acts as enemy
public class EnemyFruit : FlowObject {
	public Rigidbody2D frontPart;
	public Rigidbody2D backPart;

	private void OnPoolAllocate() {
		collider2D.enabled = true;
		replaceable = true;
		frontPart.isKinematic = true;
		frontPart.transform.localPosition = Vector3.zero;
		frontPart.transform.localRotation = Quaternion.identity;
		frontPart.gameObject.SetActive(true);
		backPart.isKinematic = true;
		backPart.transform.localPosition = Vector3.zero;
		backPart.transform.localRotation = Quaternion.identity;
		backPart.gameObject.SetActive(true);
		// The back half always sorts one above the front half, at rest and after Raise.
		frontPart.renderer.sortingOrder = 0;
		backPart.renderer.sortingOrder = 1;
	}
	
	private void Raise() {
		frontPart.renderer.sortingOrder = 2;
		backPart.renderer.sortingOrder = 3;
	}

	public void Cut() {
		SpriteRenderer hint = ObjectPool.Allocate(Global.it.bonusHint);
		hint.sprite = Global.it.bonusHints[0];
		hint.transform.position = transform.position;
		StartCoroutine("CutProc");
	}
	
	private IEnumerator CutProc() {
		collider2D.enabled = false;
		replaceable = false;
		frontPart.isKinematic = false;
		// The halves fly up and apart, to the left and to the right, spinning in opposite
		// directions, and are hidden after 3 seconds.
		frontPart.velocity = new Vector2(-9, 6);
		frontPart.angularVelocity = 120;
		backPart.isKinematic = false;
		backPart.velocity = new Vector2(9, 6);
		backPart.angularVelocity = -120;
		yield return new WaitForSeconds(3);
		frontPart.gameObject.SetActive(false);
		backPart.gameObject.SetActive(false);
	}
	
	protected override void OnHitBird() {
		Global.it.OnBirdHitFruit(this);
	}
}
