/*
 * Counts frames for just over a second, then stores their average rate and draws it as a red
 * label.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour {
	private float fps;
	private int frames;
	private float time;

	private void Update() {
		frames++;
		time += Time.deltaTime;
		if (time > 1.0f) {
			// For example, 61 frames in 1.01 s gives about 60.4 FPS.
			fps = frames / time;
			time = 0.0f;
			frames = 0;
		}
	}

	private void OnGUI() {
		GUI.color = Color.red;
		GUILayout.Label(string.Format("{0:0.0} FPS", fps));
	}
}
