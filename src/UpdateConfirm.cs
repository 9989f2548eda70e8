/*
 * Yes/No prompt about an update, shown with "Update" pushed on the InputStack. Left and right move
 * the highlight. Yes opens the download link and quits, while No or cancel just quit.
 */
using UnityEngine;

public class UpdateConfirm : MonoBehaviour {
	public SpriteRenderer yes;
	public SpriteRenderer no;
	public Sprite yesNormal;
	public Sprite yesHover;
	public Sprite noNormal;
	public Sprite noHover;
	
	internal Transform owner;
	
	/// <summary>
	/// 0 means Yes is highlighted and 1 means No; OnEnable always starts on Yes.
	/// </summary>
	private int col;
	
	private void OnEnable() {
		InputStack.Push("Update");
		col = 0;
		RefreshButtons();
	}
	
	private void OnDisable() {
		InputStack.Pop();
	}
	
	private void RefreshButtons() {
		yes.sprite = col == 0 ? yesHover : yesNormal;
		no.sprite = col == 1 ? noHover : noNormal;
	}
	
	private void Update() {
		if (!InputStack.Check("Update"))
			return;
		
		int oldCol = col;
		
		if (Global.it.keyLeft.Down() && col == 1)
			col = 0;
		if (Global.it.keyRight.Down() && col == 0)
			col = 1;
		
		if (col != oldCol)
			RefreshButtons();

		if (Global.it.keyOk.Down()) {
			if (col == 0) {
				// Builds "{updateUrl}/{gameName}/{gameName}.apk", so the game name appears as both
				// folder and file name.
				Application.OpenURL(string.Format("{0}/{1}/{1}.apk", Global.it.updateUrl, Global.it.gameName));
				Application.Quit();
			} else if (col == 1) {
				Application.Quit();
			}
		}
		
		if (Global.it.keyCancel.Down()) {
			Application.Quit();
		}
	}
}
