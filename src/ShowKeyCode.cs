using UnityEngine;

public class ShowKeyCode : MonoBehaviour {
	private void OnGUI() {
		// Shows the numeric key code from a key press event until a key is released.
		if (Event.current.type == EventType.KeyDown &&
		    Event.current.keyCode != KeyCode.None)
			guiText.text = ((int)Event.current.keyCode).ToString();
		else if (Event.current.type == EventType.KeyUp)
			guiText.text = string.Empty;
	}
}
