/*
 * Each query returns true if any one of keyCodes, cast to Unity's KeyCode, is released, pressed or
 * held this frame; an empty array gives false.
 */
using UnityEngine;

[System.Serializable]
public class InputKey {
	public int[] keyCodes;

	public bool Up()
	{
		foreach (var i in keyCodes) {
			if (Input.GetKeyUp((KeyCode)i)) {
				return true;
			}
		}
		return false;
	}

	public bool Down()
	{
		foreach (var i in keyCodes) {
			if (Input.GetKeyDown((KeyCode)i)) {
				return true;
			}
		}
		return false;
	}

	public bool Active()
	{
		foreach (var i in keyCodes) {
			if (Input.GetKey((KeyCode)i)) {
				return true;
			}
		}
		return false;
	}
}
