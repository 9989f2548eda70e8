/*
 * A yes/no exit prompt. It takes input focus while enabled, moves the highlight with left and
 * right, and quits on yes. No or cancel hides it and sends OnExitNo to owner, which must be set by
 * then.
 */
using UnityEngine;

public class ExitConfirm : MonoBehaviour {
	public SpriteRenderer yes;
	public SpriteRenderer no;
	public Sprite yesNormal;
	public Sprite yesHover;
	public Sprite noNormal;
	public Sprite noHover;
	internal Transform owner;
	
	/// <summary>
	/// 0 is the Yes button and 1 is No.
	/// </summary>
	private int col;
	
	private void OnEnable() {
		// Input focus
		InputStack.Push("Exit");
		col = 0;
		RefreshButtons();
	}

	private void OnDisable() {
		InputStack.Pop();
	}

	private void RefreshButtons() {
		yes.sprite = (col == 0) ? yesHover : yesNormal;
		no.sprite = (col == 1) ? noHover : noNormal;
	}

	private void Update() {
		// Must have input focus
		if (!InputStack.Check("Exit")) {
			return;
		}
		
		int prev = col;
		
		// Left only moves from No to Yes, and right only from Yes to No, so col never leaves 0..1.
		if (Global.it.keyLeft.Down() && col == 1) {
			col = 0;
		}

		if (Global.it.keyRight.Down() && col == 0) {
			col = 1;
		}
		
		if (col != prev) {
			RefreshButtons();
		}

		if (Global.it.keyOk.Down()) {
			if (col == 0) {
				// YES
				Application.Quit();
			} else if (col == 1) {
				// NO
				gameObject.SetActive(false);
				owner.SendMessage("OnExitNo");
			}
		}
		
		if (Global.it.keyCancel.Down()) {
			// NO
			gameObject.SetActive(false);
			owner.SendMessage("OnExitNo");
		}
	}
}
