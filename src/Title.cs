/*
 * Title menu with Start on row 0 and Ranks and Help side by side on row 1. While enabled it holds
 * "Title" on the InputStack and reads keys only when that entry is current. The chosen option is
 * reported to owner by message, so owner must be set before input arrives. If the menu stays up
 * for 20 seconds the global demo flag is set, and disabling it clears the flag.
 */
using UnityEngine;

public class Title : MonoBehaviour {
	public SpriteRenderer start;
	public SpriteRenderer ranks;
	public SpriteRenderer help;
	public Sprite startNormal;
	public Sprite startHover;
	public Sprite ranksNormal;
	public Sprite ranksHover;
	public Sprite helpNormal;
	public Sprite helpHover;

	internal Transform owner;

	private int row;
	private int col;

	private void OnEnable() {
		InputStack.Push("Title");
		row = 0;
		col = 0;
		RefreshButtons();
		// OnDisable cancels this timer, so the demo flag is set only if the menu stays open for
		// the full 20 seconds.
		Invoke("EnableDemo", 20f);
	}

	private void EnableDemo() {
		Global.it.demoEnabled = true;
	}

	private void OnDisable() {
		InputStack.Pop();
		CancelInvoke("EnableDemo");
		Global.it.demoEnabled = false;
	}

	private void RefreshButtons() {
		start.sprite = row == 0 ? startHover : startNormal;
		ranks.sprite = (row == 1 && col == 0) ? ranksHover : ranksNormal;
		help.sprite = (row == 1 && col == 1) ? helpHover : helpNormal;
	}

	private void Update() {
		if (!InputStack.Check("Title"))
			return;

		int oldRow = row, oldCol = col;

		// Moves only between existing buttons; col is kept when moving up, so going back down
		// returns to the last column.
		if (Global.it.keyDown.Down() && row == 0)
			row = 1;
		if (Global.it.keyUp.Down() && row == 1)
			row = 0;
		if (Global.it.keyLeft.Down() && row == 1 && col == 1)
			col = 0;
		if (Global.it.keyRight.Down() && row == 1 && col == 0)
			col = 1;

		if (row != oldRow || col != oldCol)
			RefreshButtons();

		if (Global.it.keyOk.Down()) {
			if (row == 0) {
				// Start leaves the menu active and lets owner decide what to hide.
				owner.SendMessage("OnTitleStart");
			} else if (col == 0) {
				// Disabling first runs OnDisable, which pops "Title" off the input stack before
				// owner handles the message.
				gameObject.SetActive(false);
				owner.SendMessage("OnTitleRanks");
			} else if (col == 1) {
				gameObject.SetActive(false);
				owner.SendMessage("OnTitleHelp");
			}
		}

		if (Global.it.keyCancel.Down()) {
			gameObject.SetActive(false);
			owner.SendMessage("OnTitleExit");
		}
	}
}
