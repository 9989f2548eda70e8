/*
 * Hides the cursor, loads the "play" scene asynchronously and copies load progress to the bar each
 * frame.
 */
using UnityEngine;

public class Preface : MonoBehaviour {
	public ProgressBar progressBar;
	AsyncOperation loadingOperation;

	// Use this for initialization
	void Start () {
		Screen.showCursor = false;
		loadingOperation = Application.LoadLevelAsync("play");
	}

	void Update () {
		progressBar.progress = loadingOperation.progress;
	}
}
