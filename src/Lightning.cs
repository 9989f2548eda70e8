/*
 * Passes each trigger contact's EnemyCloud component to Global.it.OnLightningHitCloud.
 */
using UnityEngine;

public class Lightning : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D other)
	{
		Global.it.OnLightningHitCloud(other.GetComponent<EnemyCloud>());
	}
}
