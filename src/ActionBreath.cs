using UnityEngine;

/// <summary>
/// Scale swings between 1 - amplitude and 1 + amplitude every 2π/speed seconds, e.g. 0.9 to 1.1
/// for amplitude 0.1.
/// </summary>
public class ActionBreath : MonoBehaviour {
	public float amplitude;
	public float speed;
	
	void Update () {
		transform.localScale = (1 + Mathf.Sin(Time.time * speed) * amplitude) * Vector3.one;
	}
}
