/*
 * Keeps a growing list of instances of one prefab under a shared parent. Initialize must run first
 * to create the list and the initial inactive copies. GetObject hands out an inactive instance
 * without activating it.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Pool/ObjectPooling")]
public class ObjectPooling
{
	private List<PoolObject> objects;
	private Transform objectsParent;
	private PoolObject prefab;

	public void Initialize(int count, PoolObject sample, Transform objects_parent)
	{
		objects = new List<PoolObject>();
		prefab = sample;

		objectsParent = objects_parent;

		for (int i = 0; i < count; i++)
		{
			AddObject(sample, objects_parent);
		}
	}

	/// <summary>
	/// Returns the first inactive instance; when every instance is in use it instantiates one more,
	/// so the pool grows instead of failing.
	/// </summary>
	public PoolObject GetObject()
	{
		for (int i = 0; i < objects.Count; i++)
		{
			if (!objects[i].gameObject.activeInHierarchy)
			{
				return objects[i];
			}
		}

		AddObject(prefab, objectsParent);
		return objects[objects.Count - 1];
	}

	private void AddObject(PoolObject sample, Transform objects_parent)
	{
		GameObject newObject = Object.Instantiate(sample.gameObject);

		newObject.name = sample.name;
		newObject.transform.SetParent(objects_parent);

		objects.Add(newObject.GetComponent<PoolObject>());

		// Any Animator on the copy is put into playback mode before the copy is deactivated.
		if (newObject.GetComponent<Animator>())
		{
			newObject.GetComponent<Animator>().StartPlayback();
		}

		newObject.SetActive(false);
	}
}
