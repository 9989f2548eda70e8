using UnityEngine;

public class ShowKeyCode : MonoBehaviour {
	private void OnGUI() {
		// Shows the numeric key code only during a key press event, blank otherwise.
		if (Event.current.type == EventType.KeyDown &&
		    Event.current.keyCode != KeyCode.None)
			guiText.text = ((int)Event.current.keyCode).ToString();
		else
			guiText.text = string.Empty;
	}
}
