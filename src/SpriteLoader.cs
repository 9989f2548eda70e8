/*
 * Loads the numbered sprites name_0 to name_(count-1) from Resources in the background. Preload
 * starts the requests, and the Collect coroutine waits on each in turn and stores the results.
 */
using UnityEngine;
using System.Collections;

public static class SpriteLoader {
	public static ResourceRequest[] Preload(string name, int count) {
		ResourceRequest[] requests = new ResourceRequest[count];
		for (int i = 0; i < count; i++)
			requests[i] = Resources.LoadAsync<Sprite>(name + "_" + i.ToString());
		return requests;
	}
	
	/// <summary>
	/// output must be at least as long as requests and is filled in index order.
	/// </summary>
	public static IEnumerator Collect(ResourceRequest[] requests, Sprite[] output) {
		for (int i = 0; i < requests.Length; i++) {
			while (!requests[i].isDone)
				yield return null;
			// Stays null when the loaded asset is not a Sprite.
			output[i] = requests[i].asset as Sprite;
		}
	}
}
