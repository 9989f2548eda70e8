/*
 * Keeps reusable copies of template GameObjects in static per-template stacks. Allocate pops a
 * parked instance or instantiates one and records its template, then broadcasts OnPoolAllocate;
 * Recycle broadcasts OnPoolRecycle and parks the object under a hidden, inactive root. Being a
 * child of that root is what marks an object as recycled, and the root's component sweeps
 * destroyed instances after each level load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class ObjectPool : MonoBehaviour {
	private static Transform _root;
	
	/// <summary>
	/// Per template, the parked instances ready for reuse.
	/// </summary>
	private static Dictionary<GameObject, Stack<GameObject>> buckets = new Dictionary<GameObject, Stack<GameObject>>();
	/// <summary>
	/// Maps every instance the pool created to its template; Recycle rejects anything not here.
	/// </summary>
	private static Dictionary<GameObject, GameObject> objects = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		// The root survives scene loads and stays inactive, so parked children are inactive in the
		// hierarchy.
		gameObject.hideFlags = HideFlags.HideInHierarchy;
		DontDestroyOnLoad(gameObject);
		gameObject.SetActive(false);
	}

	void OnLevelWasLoaded()
	{
		Sweep();
	}

	private static Transform root {
		get
		{
			// Created on first use; Unity's null check also recreates it if the root was
			// destroyed.
			if (_root == null)
			{
				_root = new GameObject("ObjectPool", typeof(ObjectPool)).transform;
			}
			return _root;
		}
	}
	
	private static Stack<GameObject> GetBucket(GameObject template)
	{
		try {
			return buckets[template];
		} catch (KeyNotFoundException) {
			var ret = new Stack<GameObject>();
			buckets[template] = ret;
			return ret;
		}
	}

	private static GameObject GetObject(GameObject template)
	{
		var bucket = GetBucket(template);
		try {
			var ret = bucket.Pop();
			// Detaching from root is what makes IsRecycled false again.
			ret.transform.parent = null;
			return ret;
		} catch (InvalidOperationException) {
			return null;
		}
	}

	public static void Recycle(GameObject obj)
	{
		// An already parked object is ignored, so recycling twice never pushes it twice.
		if (obj.transform.parent == root)
			return;

		GameObject template;
		try {
			template = objects[obj];
		} catch (KeyNotFoundException) {
			throw new System.ArgumentException("Recycling non-pooled object");
		}
		obj.BroadcastMessage("OnPoolRecycle", SendMessageOptions.DontRequireReceiver);
		
		obj.transform.parent = root;
		GetBucket(template).Push(obj);
	}

	public static void Recycle<T>(T comp) where T : Component
	{
		Recycle(comp.gameObject);
	}

	public static GameObject Allocate(GameObject template)
	{
		var ret = GetObject(template);
		if (ret == null)
		{
			// New instances are recorded so Recycle accepts them later.
			ret = (GameObject)Instantiate(template);
			objects[ret] = template;
		}
		ret.BroadcastMessage("OnPoolAllocate", SendMessageOptions.DontRequireReceiver);

		return ret;
	}

	public static T Allocate<T>(T template) where T : Component
	{
		return Allocate(template.gameObject).GetComponent<T>();
	}

	/// <summary>
	/// Only tops the bucket up to count parked instances; extras are never removed.
	/// </summary>
	public static void Prefill(GameObject template, int count) {
		var bucket = GetBucket(template);
		while (bucket.Count < count) {
			var ret = (GameObject)Instantiate(template);
			objects[ret] = template;
			ret.transform.parent = root;
			bucket.Push(ret);
		}
	}

	public static void Prefill<T>(T template, int count) where T : Component {
		Prefill(template.gameObject, count);
	}

	public static bool IsPooled(GameObject obj)
	{
		return objects.ContainsKey(obj);
	}

	public static bool IsPooled<T>(T obj) where T : Component {
		return IsPooled(obj.gameObject);
	}
	
	public static bool IsRecycled(GameObject obj)
	{
		return obj.transform.parent == root;
	}

	public static bool IsRecycled<T>(T obj) where T : Component {
		return IsRecycled(obj.gameObject);
	}

	public static int Count(GameObject template)
	{
		// Querying an unknown template creates an empty bucket for it.
		var bucket = GetBucket(template);
		return bucket == null ? 0 : bucket.Count;
	}

	public static int Count<T>(T template) where T : Component {
		return Count(template.gameObject);
	}

	public static int Count()
	{
		return buckets.Select(i => i.Value.Count).Sum();
	}

	public static void Sweep()
	{
		// Destroyed objects test false; keys are copied with ToArray before removal because the
		// dictionary can't change while enumerated.
		foreach (var i in objects.Where(i => !i.Key).Select(i => i.Key).ToArray()) {
			objects.Remove(i);
		}
	}
}
