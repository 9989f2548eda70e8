/*
 * Shows the value of InputStack.Current in this object's GUIText each frame.
 */
using UnityEngine;

public class ShowInputStack : MonoBehaviour {
	private void Update() {
		guiText.text = InputStack.Current;
	}
}
