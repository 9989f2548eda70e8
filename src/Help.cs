/*
 * While enabled, keeps the "Help" input layer on top; OK or Cancel hides it and calls owner's
 * OnHelpClose.
 */
using UnityEngine;

public class Help : MonoBehaviour {
	internal Transform owner;

	void OnEnable() {
		InputStack.Push("Help");
	}

	void OnDisable() {
		InputStack.Pop();
	}

	void Update () {
		if (!InputStack.Check("Help")) {
			return;
		}

		if (Global.it.keyOk.Down() || Global.it.keyCancel.Down()) {
			gameObject.SetActive(false);
			owner.SendMessage("OnHelpClose");
		}
	}
}
