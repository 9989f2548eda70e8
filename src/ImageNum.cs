using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ImageNum : MonoBehaviour {
	public SpriteRenderer[] glyphs;
	public int value;

	private int oldValue = -1;
	private List<SpriteRenderer> digits = new List<SpriteRenderer>();
	
	// Update is called once per frame
	void Update () {
		// Negative values are never drawn. oldValue starts at -1, so the first non-negative value
		// always builds digits.
		if (value == oldValue || value < 0) {
			return;
		}

		foreach (var i in digits) {
			ObjectPool.Recycle(i);
		}
		digits.Clear();

		// Digits are collected least significant first, so 305 gives 5, 0, 3.
		for (int x = value; x > 0; x /= 10) {
			var digit = ObjectPool.Allocate(glyphs[x % 10]);
			digit.transform.parent = this.transform;
			digits.Add(digit);
		};

		// Zero yields no digits from the loop, so a single 0 glyph is added.
		if (digits.Count == 0) {
			var digit = ObjectPool.Allocate(glyphs[0]);
			digit.transform.parent = this.transform;
			digits.Add(digit);
		}

		var pos = transform.position;
		// Start half the total width right of the object and step left, so the first digit
		// collected sits rightmost.
		pos.x += digits.Select(d => d.bounds.size.x).Sum() * 0.5f;
		foreach (var i in digits) {
			i.transform.position = pos;
			pos.x -= i.bounds.size.x;
		}
		oldValue = value;
	}
}
