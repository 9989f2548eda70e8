/*
 * Builds a grid of sprite tiles under this object, laid out `repeats` times side by side, and
 * slides the object left every frame to make a looping strip. Awake creates and positions all
 * tiles and records the starting x, so SetSprites and SetColor only work after it has run. Update
 * advances an offset by the global flow speed times speedFactor and wraps it at one grid width, so
 * the copy to the right takes the place of the first. Reset returns the strip to its starting
 * position on the next Update.
 */
using UnityEngine;

public class Scroll : MonoBehaviour {
	public int cols;
	public int rows;
	public float tileWidth;
	public float tileHeight;
	public int repeats;
	public string sortingLayerName;
	public int sortingOrder;
	public float speedFactor;

	/// <summary>
	/// Indexed as [copy, column, row].
	/// </summary>
	private SpriteRenderer[,,] renderers;
	private float origin;
	private float offset;

	public Vector2 tileScale = Vector2.one;

	public int Cells {
		get { return cols * rows; }
	}

	private void Awake() {
		renderers = new SpriteRenderer[repeats, cols, rows];
		// Top row y so the rows are centred vertically, e.g. rows 3 and tileHeight 2 give rows at
		// 2, 0 and -2.
		float y = (rows - 1) * .5f * tileHeight;
		for (int r = 0; r < repeats; r++) {
			// Each copy starts cols tiles further right and copy 0 is centred horizontally, e.g.
			// cols 4 and width 1 give copy 0 from -1.5 and copy 1 from 2.5.
			float x = (-(cols - 1) * .5f + r * cols) * tileWidth;
			for (int c = 0; c < cols; c++) {
				for (int t = 0; t < rows; t++) {
					SpriteRenderer renderer = new GameObject("tile" + c.ToString() + t.ToString(), typeof(SpriteRenderer)).renderer as SpriteRenderer;
					renderer.sortingLayerName = sortingLayerName;
					renderer.sortingOrder = sortingOrder;
					renderer.transform.parent = transform;
					renderer.transform.localPosition = new Vector3(x + c * tileWidth, y - t * tileHeight, 0f);
					renderer.transform.localScale = new Vector3(tileScale.x, tileScale.y, 1f);
					renderers[r, c, t] = renderer;
				}
			}
		}

		// World x after layout, used by Update as the unscrolled position.
		origin = transform.position.x;
	}

	/// <summary>
	/// Expects at most Cells sprites, filled row by row into every copy: with cols 4, sprite 5 goes
	/// to column 1, row 1.
	/// </summary>
	public void SetSprites(Sprite[] sprites) {
		for (int r = 0; r < repeats; r++)
			for (int i = 0; i < sprites.Length; i++)
				renderers[r, i % cols, i / cols].sprite = sprites[i];
	}

	public void SetColor(Color color) {
		foreach (var renderer in renderers)
			renderer.color = color;
	}

	public void Reset() {
		offset = 0f;
	}

	private void Update() {
		offset += Time.deltaTime * Global.it.flowSpeed * speedFactor;
		// Wraps at one copy's width, e.g. cols 4 and width 1 turn 4.3 into 0.3, where the next
		// copy lines up with the first copy's old place.
		offset = Mathf.Repeat(offset, tileWidth * cols);
		Vector3 pos = transform.position;
		pos.x = origin - offset;
		transform.position = pos;
	}
}
