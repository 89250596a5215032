using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of reusable objects, by pool name; emptied before a scene load.
/// </summary>
public class ObjectManager
{
	private static ObjectManager instance;

	public static ObjectManager Instance
	{
		get { return instance ?? (instance = new ObjectManager()); }
	}

	private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

	public void clearAll()
	{
		foreach (List<GameObject> pool in pools.Values)
		{
			foreach (GameObject go in pool) Object.Destroy(go);
		}
		pools.Clear();
	}
}
