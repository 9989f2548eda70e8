using UnityEngine;

public class Particle : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Particles draw on the "Bird" sorting layer at order 20.
		particleSystem.renderer.sortingLayerName = "Bird";
		particleSystem.renderer.sortingOrder = 20;
	}
}
