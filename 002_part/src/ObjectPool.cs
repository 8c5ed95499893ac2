/*
 * Reuses GameObjects from a queue instead of always cloning the prefab. Instanciate takes an idle
 * object when the queue has one, or clones Prefab when it is empty. Recycle hides an object under
 * the pool and queues it for reuse. Awake must run before either call, since it creates the queue,
 * and Count reports how many idle objects are waiting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	public GameObject Prefab
	{
		get
		{
			return this.prefab;
		}
		set
		{
			this.prefab = value;
		}
	}
	
	public int Count
	{
		get
		{
			return this.pool.Count;
		}
	}
	
	public void Awake()
	{
		this.pool = new Queue<GameObject>();
	}
	
	public GameObject Instanciate(Vector3 position, Quaternion rotation)
	{
		GameObject instance;
		if (this.pool.Count < 1)
		{
			instance = (UnityEngine.Object.Instantiate(this.prefab, position, rotation) as GameObject);
		}
		else
		{
			instance = this.pool.Dequeue();
			// Detach the object from the pool, since Recycle parented it there.
			instance.transform.parent = null;
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			instance.SetActiveRecursively(true);
			// Unity calls Start only once per component, so a reused object is sent "Start" again
			// to rerun its setup; objects without a Start method are allowed.
			instance.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
		return instance;
	}
	
	public void Recycle(GameObject obj)
	{
		// The pool owns the object from here until Instanciate hands it out again.
		obj.active = false;
		obj.transform.parent = base.gameObject.transform;
		this.pool.Enqueue(obj);
	}
	
	private GameObject prefab;
	
	private Queue<GameObject> pool;
}
