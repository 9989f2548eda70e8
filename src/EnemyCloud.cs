/*
 * An enemy cloud that a pool reuses and that can be knocked aside, struck by lightning or flung
 * away. Burn and Repel detach the body sprite and let physics carry it off while the root stops
 * colliding. OnPoolAllocate undoes all of that for the next use. Bird and lightning contacts are
 * passed to Global.
 */
using UnityEngine;
using System.Collections;

// Acts as enemy
public class EnemyCloud : FlowObject {
	public Sprite lightningStruck;
	public SpriteRenderer body;
	private Sprite normalSprite;
		
	private void Awake() {
		normalSprite = body.sprite;
	}
	
	/// <summary>
	/// Restores everything Jerk, Burn and Repel change, so a reused cloud starts collidable,
	/// kinematic and with its body back at the root.
	/// </summary>
	private void OnPoolAllocate() {
		collider2D.enabled = true;
		replaceable = true;
		
		body.sprite = normalSprite;
		body.rigidbody2D.isKinematic = true;
		body.transform.localPosition = Vector3.zero;
		body.transform.localRotation = Quaternion.identity;
		body.gameObject.SetActive(true);
		body.renderer.sortingOrder = 0;
	}
	
	/// <summary>
	/// Sorting order 2 draws the body above clouds left at the default 0.
	/// </summary>
	private void Raise() {
		body.renderer.sortingOrder = 2;
	}
	
	private void OnPoolRecycle() {
		// Burn and Repel set the body's parent to null, so it must be re-attached here or it would
		// stay behind when the root moves.
		body.transform.parent = transform;
	}
	
	public void Jerk() {
		StartCoroutine("JerkProc");
	}
	
	private IEnumerator JerkProc() {
		// The collider is not re-enabled when the pause ends; it stays off until the next
		// OnPoolAllocate.
		paused = true;
		collider2D.enabled = false;
		yield return new WaitForSeconds(0.2f);
		paused = false;
	}
	
	public void Burn() {
		StartCoroutine("BurnProc");
	}
	
	private IEnumerator BurnProc() {
		collider2D.enabled = false;
		replaceable = false;
		// With no parent, the body falls under its own physics while the root keeps its place.
		body.transform.parent = null;
		body.rigidbody2D.isKinematic = false;
		body.rigidbody2D.gravityScale = 3;
		body.rigidbody2D.velocity = new Vector2(6, 9);
		
		float startTime = Time.time;
		// Each pass takes about 0.1 s, so the sprite flickers about 20 times over the 2 seconds
		// before the body is hidden.
		do {
			body.sprite = lightningStruck;
			yield return new WaitForSeconds(0.05f);
			body.sprite = normalSprite;
			yield return new WaitForSeconds(0.05f);
		} while (Time.time - startTime < 2.0f);
		
		body.gameObject.SetActive(false);
	}

	public void Repel() {
		SpriteRenderer hint = ObjectPool.Allocate(Global.it.bonusHint);
		hint.sprite = Global.it.bonusHints[0];
		hint.transform.position = transform.position;
		StartCoroutine("RepelProc");
	}
	
	private IEnumerator RepelProc() {
		collider2D.enabled = false;
		replaceable = false;
		body.transform.parent = null;
		body.rigidbody2D.isKinematic = false;
		body.rigidbody2D.gravityScale = 0;
		// Speed 27, aimed straight away from the bird, while the body spins at 640 degrees a
		// second.
		body.rigidbody2D.velocity = ((Vector2)(transform.position - Global.it.bird.transform.position)).normalized * 27;
		body.rigidbody2D.angularVelocity = -640;
		yield return new WaitForSeconds(4);
		body.gameObject.SetActive(false);
	}
	
	protected override void OnHitBird() {
		Global.it.OnBirdHitCloud(this);
	}

	protected override void OnHitLightning() {
		Global.it.OnLightningHitCloud(this);
	}
}
