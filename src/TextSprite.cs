/*
 * Applies the sorting layer and order set in the inspector to the TextMesh renderer, so the text
 * sorts among sprites.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextSprite : MonoBehaviour {
	public string sortingLayer;
	public int sortingOrder;

	private void Awake() {
		renderer.sortingLayerName = sortingLayer;
		renderer.sortingOrder = sortingOrder;
	}
}
