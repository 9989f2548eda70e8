/*
 * Holds the Rank record and static helpers for timed animation, wrapping an integer into a range,
 * and building centred screen rectangles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct Rank {
	public int score;
	public string name;
	public int time;
}

public static class Utilities {
	/// <summary>
	/// Passes progress from 0 to 1 on each frame, with the last call at exactly 1.
	/// </summary>
	public static IEnumerator<YieldInstruction> Animate(float duration, Action<float> action) {
		float startTime = Time.time;
		while (true) {
			float progress = Mathf.Min((Time.time - startTime) / duration, 1f);
			action(progress);
			if (progress == 1f)
				break;
			yield return null;
		}
	}

	/// <summary>
	/// Wraps into 0 to range-1 for negative values too, e.g. -1 with range 5 gives 4 and -6 gives
	/// 4; range must be positive.
	/// </summary>
	public static int Repeat(int val, int range) {
		if (val >= 0)
			return val % range;
		else
			return range - 1 - (-val - 1) % range;
	}

	public static Rect ViewportRect(float x, float y, float width, float height) {
		// Non-negative values are fractions of the screen and negative values are pixels with the
		// sign dropped, e.g. x 0.5 on an 800-wide screen with width -100 gives a rect from 350 to
		// 450.
		x *= x < 0f ? -1f : Screen.width;
		y *= y < 0f ? -1f : Screen.height;
		width *= width < 0f ? -1f : Screen.width;
		height *= height < 0f ? -1f : Screen.height;
		return new Rect(x - width * .5f, y - height * .5f, width, height);
	}
}
