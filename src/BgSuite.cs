/*
 * Holds the day top, day background and night background sprite sets together.
 */
using UnityEngine;

[System.Serializable]
public class BgSuite {
	public Sprite[] dayTops;
	public Sprite[] dayBgs;
	public Sprite[] nightBgs;
}
