/*
 * Runs a bird's sprite parts, effects, songs and death through named coroutines that toggle the
 * wing and beak sprites and play clips. The fluttering and crying flags mark a loop that is
 * already running, so a repeat call starts no second loop. Hearts cloned in Awake trail the bird's
 * height every frame. Reset stops every coroutine and restores the idle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bird : MonoBehaviour {
	public Sprite[] clothes;
	public Sprite[] hats;
	public Vector2[] hatOffsets;
	public Sprite[] tails;
	public Sprite[] glasses;
	public Sprite[] bonusTips;
	public SpriteRenderer wingUp;
	public SpriteRenderer wingDown;
	public SpriteRenderer beakOpen;
	public SpriteRenderer beakClosed;
	public SpriteRenderer cloth;
	public SpriteRenderer hat;
	public SpriteRenderer tail;
	public SpriteRenderer glass;
	public SpriteRenderer bonusTip;
	public SpriteRenderer heart;
	public Transform stealthEffect;
	public Transform flowerEffect;
	public Transform lightningEffect;
	public Feathers feathers;
	public float shakeAmplitude;
	internal SpriteRenderer[] hearts;
	internal OneShotSound voice;
	bool flutterEnabled;
	bool fluttering;
	bool cryEnabled;
	bool crying;
	bool pendingSong;
	
	void Awake () {
		// One heart clone per allowed revival; SetHearts later shows the first count of them.
		hearts = new SpriteRenderer[Global.it.maxRevivals];
		for (int i = 0; i < hearts.Length; ++i) {
			hearts[i] = (SpriteRenderer) Instantiate(heart);
		}
	}
	
	void ToggleWing (bool value) {
		wingUp.gameObject.SetActive(!value);
		wingDown.gameObject.SetActive(value);
	}
	
	void ToggleBeak (bool value) {
		beakClosed.gameObject.SetActive(!value);
		beakOpen.gameObject.SetActive(value);
	}
	
	public void Reset () {
		// Stopping the coroutines leaves their flags set, so the flags are cleared below;
		// otherwise SetFlutter and SetCry would never restart their loops.
		StopAllCoroutines();
		gameObject.SetActive(true);
		rigidbody2D.isKinematic = true;
		collider2D.enabled = true;
		transform.rotation = Quaternion.identity;
		ToggleWing(false);
		ToggleBeak(false);
		flutterEnabled = fluttering = false;
		cryEnabled = crying = false;
		pendingSong = false;
		ClearEffects();
		feathers.Reset();
	}
	
	public void SetRandomCostume () {
		cloth.sprite = Random.value < 0.2f? null: clothes[Random.Range(0, clothes.Length)];
		
		// The hat index is drawn even when no hat is shown, so its offset is always applied.
		int i = Random.Range(0, hats.Length);
		hat.sprite = Random.value < 0.2f? null: hats[i];
		hat.transform.localPosition = hatOffsets[i];
		tail.sprite = Random.value < 0.3f? null: tails[Random.Range(0, tails.Length)];
		glass.sprite = Random.value < 0.3f? null: glasses[Random.Range(0, glasses.Length)];
	}
	
	public void SetFlutter (bool on) {
		flutterEnabled = on;
		// The do-while lets the current flap finish after flutter is turned off; turning it on
		// again in the meantime keeps that loop going.
		if (on && !fluttering) StartCoroutine("FlutterProc");
	}
	
	IEnumerator FlutterProc () {
		fluttering = true;
		do {
			ToggleWing(true);
			yield return new WaitForSeconds(0.12f);
			ToggleWing(false);
			yield return new WaitForSeconds(0.12f);
		} while (flutterEnabled);
		fluttering = false;
	}
	
	public void SetCry (bool on) {
		cryEnabled = on;
		if (on && !crying) StartCoroutine("CryProc");
	}
	
	IEnumerator CryProc () {
		crying = true;
		do {
			ToggleBeak(true);
			yield return new WaitForSeconds(0.4f);
			ToggleBeak(false);
			yield return new WaitForSeconds(0.4f);
		} while (cryEnabled);
		crying = false;
	}
	
	public void SetHearts(int count) {
		for (int i = 0; i < hearts.Length; ++i) {
			hearts[i].renderer.enabled = i < count;
		}
	}
	
	public void SetStealthEffect () {
		stealthEffect.gameObject.SetActive(true);
		gameObject.layer = LayerMask.NameToLayer("StealthBird");
		// Restarting means a repeated call begins the shrink again from full size.
		StopCoroutine("StealthProc");
		StartCoroutine("StealthProc");
	}
	
	IEnumerator StealthProc () {
		// Shrinks the stealth ring from scale 12 at p = 0 to 3 at p = 1.
		IEnumerator<YieldInstruction> it = Utilities.Animate(1, delegate (float p) {
			stealthEffect.localScale = (12 - p * 9) * Vector3.one;
		});
		while (it.MoveNext()) yield return it.Current;
	}
	
	public void SetFlowerEffect () {
		flowerEffect.gameObject.SetActive(true);
	}
	
	public void SetLightningEffect () {
		lightningEffect.gameObject.SetActive(true);
	}
	
	public void ClearEffects () {
		StopCoroutine("StealthProc");
		gameObject.layer = LayerMask.NameToLayer("Bird");
		
		stealthEffect.gameObject.SetActive(false);
		flowerEffect.gameObject.SetActive(false);
		lightningEffect.gameObject.SetActive(false);
	}
	
	public void ArrangeHearts () {
		// Hearts sit in a row behind the bird, at x - 3, x - 5.5, x - 8 and so on.
		float x = transform.position.x - 3;
		foreach (SpriteRenderer it in hearts) {
			Vector3 p = it.transform.position;
			p.x = x;
			it.transform.position = p;
			x -= 2.5f;
		}
	}
	
	public void Sing () {
		CancelVoice();
		StopCoroutine("SingProc");
		StartCoroutine("SingProc");
	}
	
	IEnumerator SingProc () {
		// pendingSong is still true only when an earlier song was cut off before its end, so that
		// song is reported as unfinished first.
		if (pendingSong) {
			ShowTip(3);
			Global.it.OnBirdFinishSong(false);
		}
		pendingSong = true;
		SetCry(true);
		// Plays the cough, then a random song; voice is kept so that CancelVoice can cut the clip
		// off.
		voice = OneShotSound.Play(Global.it.birdCough, 1);
		
		yield return new WaitForSeconds(Global.it.birdCough.length);
		AudioClip song = Global.it.songs[Random.Range(0, Global.it.songs.Length)];
		voice = OneShotSound.Play(song, 1);
		
		yield return new WaitForSeconds(song.length);
		voice = null;
		SetCry(false);
		ShowTip(3);
		Global.it.OnBirdFinishSong(true);
		pendingSong = false;
		
		OneShotSound.Play(Global.it.birdGotHeart, 1);
	}
	
	public void CryOnce () {
		StartCoroutine(CryOnceProc());
	}
	
	IEnumerator CryOnceProc () {
		// Cry is switched off one frame later, but if no cry loop was running, CryProc's do-while
		// still opens and closes the beak once, 0.8 s in all.
		SetCry(true);
		yield return null;
		SetCry(false);
	}
	
	public void ShowTip (int index) {
		bonusTip.sprite = bonusTips[index];
		bonusTip.gameObject.SetActive(true);
		// Restarting the timer keeps a new tip up for a full second.
		if (IsInvoking("HideTip")) CancelInvoke("HideTip");
		Invoke("HideTip", 1);
	}
	
	void HideTip () {
		bonusTip.gameObject.SetActive(false);
	}
	
	public void CancelVoice () {
		StopCoroutine("SingProc");
		if (voice != null) {
			voice.Cancel();
			voice = null;
		}
	}
	
	public void Die () {
		SetFlutter(false);
		SetCry(false);
		StopAllCoroutines();
		CancelVoice();
		StartCoroutine("DieProc");
	}
	
	IEnumerator DieProc () {
		collider2D.enabled = false;
		Vector3 pos = transform.position;
		float x = pos.x;
		IEnumerator<YieldInstruction> it = Utilities.Animate(0.5f, delegate (float p) {
			// sin(p·2π·8) gives eight side-to-side shakes if p runs from 0 to 1; the hearts are
			// realigned to follow.
			pos.x = x + Mathf.Sin(p * 2 * Mathf.PI * 8) * shakeAmplitude;
			transform.position = pos;
			ArrangeHearts();
		});
		while (it.MoveNext()) yield return null;
		
		bonusTip.gameObject.SetActive(false);
		rigidbody2D.isKinematic = false;
		rigidbody2D.angularVelocity = 480f;
		feathers.transform.position = transform.position;
		feathers.Drop();
		
		yield return new WaitForSeconds(3);
		gameObject.SetActive(false);
	}
	
	void Update () {
		// A new coroutine each frame captures this frame's height, and heart i takes it (i + 1) ×
		// 0.1 s later: heart 0 lags by 0.1 s and heart 2 by 0.3 s, so the row trails the bird.
		StartCoroutine(SetHeartAltitudes(transform.position.y));
		
		if (bonusTip.gameObject.activeSelf) {
			// Keeps a shown tip 2 units right of and 3 units above the bird.
			bonusTip.transform.position = transform.position + new Vector3(2, 3, 0);
		}
	}
	
	IEnumerator SetHeartAltitudes(float val) {
		for (int i = 0; i < hearts.Length; ++i) {
			yield return new WaitForSeconds(0.1f);
			Vector3 pos = hearts[i].transform.position;
			pos.y = val;
			hearts[i].transform.position = pos;
		}
	}
}
