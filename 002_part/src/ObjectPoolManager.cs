using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static front of ObjectPool: one pool per prefab, kept under this object, so that effects
/// and munitions are reused instead of made anew.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
	static ObjectPoolManager instance;
	Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	Dictionary<GameObject, ObjectPool> pooled = new Dictionary<GameObject, ObjectPool>();

	void Awake()
	{
		instance = this;
	}

	static ObjectPoolManager Instance
	{
		get
		{
			if (instance == null)
				new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
			return instance;
		}
	}

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPoolManager manager = Instance;
		ObjectPool pool;
		if (!manager.pools.TryGetValue(prefab, out pool))
		{
			GameObject holder = new GameObject(prefab.name + " Pool");
			holder.transform.parent = manager.transform;
			pool = holder.AddComponent<ObjectPool>();
			pool.Prefab = prefab;
			manager.pools[prefab] = pool;
		}
		GameObject obj = pool.Instanciate(position, rotation);
		manager.pooled[obj] = pool;
		return obj;
	}

	/// <summary>
	/// An object that no pool made is destroyed.
	/// </summary>
	public static void DestroyPooled(GameObject obj)
	{
		ObjectPool pool;
		if (instance != null && instance.pooled.TryGetValue(obj, out pool) && pool != null)
			pool.Recycle(obj);
		else
			Destroy(obj);
	}
}
