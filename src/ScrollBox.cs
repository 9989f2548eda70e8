/*
 * Shows a window of `height` world units onto a taller sprite and scrolls it with the up and down
 * keys. `position` runs from 0 (top) to 1 (bottom) in steps of 0.1, and a cropped sprite is
 * rebuilt only on frames where it changed.
 */
using UnityEngine;

public class ScrollBox : MonoBehaviour {
	public Sprite contents;
	public float position;
	public float height;

	private SpriteRenderer renderer;
	private float totalHeight;
	private float texHeight;
	/// <summary>
	/// Negative infinity never equals a valid position, so the first Update always builds a sprite.
	/// </summary>
	private float oldPosition = float.NegativeInfinity;
	private Texture2D spriteTex;
	private Sprite tempSprite;

	private void Start() {
		renderer = base.renderer as SpriteRenderer;
		spriteTex = contents.texture;
		totalHeight = contents.bounds.size.y;
		// World height converted to texture pixels, e.g. height 4 of total 16 on a 512-pixel
		// texture gives 128.
		texHeight = height / totalHeight * spriteTex.height;
	}

	private void OnEnable() {
		// Every time the box is shown it goes back to the top.
		position = 0f;
	}

	private void Update() {
		if (Global.it.keyUp.Down())
			position = Mathf.Max(position - .1f, 0f);
		if (Global.it.keyDown.Down())
			position = Mathf.Min(position + .1f, 1f);

		if (position == oldPosition) return;

		oldPosition = position;

		// Each rebuild destroys the sprite created by the previous one.
		if (tempSprite != null && tempSprite)
			Destroy(tempSprite);

		// Texture rows count from the bottom, so 0 maps to the top slice and 1 to the bottom
		// slice.
		float y = Mathf.Lerp(spriteTex.height - texHeight, 0f, position);
		tempSprite = Sprite.Create(spriteTex, new Rect(0f, y, spriteTex.width, texHeight), new Vector2(.5f, 0f), 25f);
		renderer.sprite = tempSprite;
	}
}
