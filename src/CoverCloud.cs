/*
 * Drifts a cloud left and wraps it forward by 2 × amplitude, where amplitude is half the visible
 * width plus the cloud's half-width, so the jump happens off screen.
 */
using UnityEngine;

public class CoverCloud : MonoBehaviour {
	public float speed;
	float amplitude;
	
	void Awake () {
		amplitude
			= Camera.main.orthographicSize * Camera.main.aspect
			+ renderer.bounds.extents.x;
	}
	
	void OnEnable () {
		Vector3 p = transform.localPosition;
		p.x = Random.Range(-amplitude, amplitude);
		transform.localPosition = p;
	}
	
	void Update () {
		transform.Translate(-speed * Time.deltaTime, 0, 0);
		if (transform.localPosition.x < -amplitude) transform.Translate(amplitude * 2, 0, 0);
	}
}
