/*
 * Shows progress by replacing the bar sprite with the texture cropped to that fraction of its
 * width.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
	public SpriteRenderer bar;
	public float progress;
	private Texture2D barTex;
	private Sprite barSprite;
	private float barOrigin;
	private float oldProgress = float.NegativeInfinity;

	// Use this for initialization
	void Start() {
		barTex = bar.sprite.texture;
		// Moves the bar to its sprite's left edge, where the left-centre pivot of the cropped
		// sprites anchors them.
		barOrigin = bar.transform.position.x - bar.sprite.bounds.extents.x;
		var pos = bar.transform.position;
		pos.x = barOrigin;
		bar.transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () {
		if (progress == oldProgress)
			return;
		
		oldProgress = progress;
		// Each new crop destroys the previous one; progress 0.5 on a 256-wide texture gives a
		// 128-wide sprite.
		if (barSprite != null && barSprite) {
			Destroy(barSprite);
		}
		barSprite = Sprite.Create(barTex, new Rect(0, 0, barTex.width * progress, barTex.height), new Vector2(0, 0.5f));
		bar.sprite = barSprite;
	}
}
