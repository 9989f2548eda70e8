/*
 * Pause menu with resume, restart and title rows shown by sprite swaps. While "Pause" is the top
 * input layer, Up and Down move within rows 0 to 2, OK hides the panel and runs the row's Global
 * action, and Cancel resumes.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour {
	public SpriteRenderer resume, restart, title;
	public Sprite resumeNormal, resumeHover, restartNormal, restartHover, titleNormal, titleHover;

	private int row = 0;

	void OnEnable() {
		InputStack.Push("Pause");
		// Every opening starts on resume.
		row = 0;
		RefreshButtons();
	}

	void OnDisable() {
		InputStack.Pop();
	}

	void RefreshButtons() {
		resume.sprite = row == 0 ? resumeHover : resumeNormal;
		restart.sprite = row == 1 ? restartHover : restartNormal;
		title.sprite = row == 2 ? titleHover : titleNormal;
	}

	void Update () {
		if (!InputStack.Check("Pause")) {
			return;
		}

		int oldRow = row;
		if (Global.it.keyDown.Down() && row < 2) {
			++row;
		}
		if (Global.it.keyUp.Down() && row > 0) {
			--row;
		}

		if (row != oldRow) {
			RefreshButtons();
		}

		if (Global.it.keyOk.Down()) {
			if (row == 0) {
				// Hiding first pops the Pause layer through OnDisable.
				gameObject.SetActive(false);
				Global.it.ResumeGame();
			} else if (row == 1) {
				gameObject.SetActive(false);
				Global.it.RestartGame();
			} else if (row == 2) {
				gameObject.SetActive(false);
				Global.it.ResetGame();
			}
		}

		if (Global.it.keyCancel.Down()) {
			gameObject.SetActive(false);
			Global.it.ResumeGame();
		}
	}
}
