/*
 * Pools of inactive clones, keyed by asset path. InitPool loads a prefab through LoaderMgr,
 * instantiates one copy as the pool's template under the shared root, and registers a Pool under a
 * new id in two maps, path to id and id to pool. Allocate pops a clone, marks it as out and
 * activates it. Recycle resets the clone's transform under the root, deactivates it and pushes it
 * back. Free destroys the idle clones and, when none are out, the template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.FirmWare;
using UnityEngine;
using static Peldatia.Base.Assets;

namespace Peldatia.Framework;

/// <summary>
/// Increment adds InitSize clones on each refill; Double adds as many clones as the pool already
/// holds.
/// </summary>
public enum GameObjectPoolInflationType
{
	Increment,
	Double,
}

public static class GameObjectPool
{
	private class Pool
	{
		internal int ObjectsInUse { get; private set; }
		/// <summary>
		/// Idle clones in the stack plus the clones handed out.
		/// </summary>
		internal int TotalObjects
		{
			get { return GameObjStack == null ? ObjectsInUse : GameObjStack.Count + ObjectsInUse; }
		}

		private GameObject SelfPoolRoot { get; set; }
		private GameObject PrefabObj { get; set; }
		private GameObjectPoolInflationType InflationType { get; set; }
		private Stack<PoolObject> GameObjStack { get; set; }
		private int InitSize { get; set; }

		/// <summary>
		/// InitSize is at least 1, and the pool is filled at once.
		/// </summary>
		internal Pool(GameObject prefabObj, int initSize = 1, GameObjectPoolInflationType inflationType = GameObjectPoolInflationType.Double)
		{
			ObjectsInUse = 0;
			InflationType = inflationType;
			PrefabObj = prefabObj;
			SelfPoolRoot = PoolRoot;
			InitSize = initSize > 0 ? initSize : 1;

			ResizePool();
		}

		/// <summary>
		/// The pool refills only when the stack is empty, then counts the clone as out before
		/// popping it.
		/// </summary>
		internal PoolObject Allocate()
		{
			if (GameObjStack.Count == 0)
			{
				ResizePool();
			}

			++ObjectsInUse;
			return GameObjStack.Pop();
		}

		/// <summary>
		/// No duplicate check is made here; GameObjectPool.Recycle uses isPooled to keep one object
		/// from being pushed twice.
		/// </summary>
		internal void Recycle(PoolObject poolObj)
		{
			--ObjectsInUse;

			GameObjStack.Push(poolObj);
		}

		/// <summary>
		/// Only clones still in the stack are destroyed. Clones that are out stay alive, and the
		/// template is kept while any are out.
		/// </summary>
		internal void Free()
		{
			if (GameObjStack != null)
			{
				var objList = GameObjStack.ToArray();
				for (int i = 0; i < objList.Length; ++i)
				{
					if (objList[i] != null && objList[i].isPooled)
					{
						GameObject.Destroy(objList[i].gameObject);
					}
				}
				GameObjStack.Clear();
			}

			if (PrefabObj != null && ObjectsInUse == 0)
			{
				GameObject.Destroy(PrefabObj);
			}
		}

		private void ResizePool()
		{
			if (GameObjStack == null)
				GameObjStack = new Stack<PoolObject>();

			if (GameObjStack.Count == 0)
			{
				// The first fill uses InitSize because TotalObjects is 0. After that, Double with
				// 4 clones in all and an empty stack adds 4, for 8, while Increment with InitSize
				// 3 always adds 3.
				int inflationSize = InflationType == GameObjectPoolInflationType.Double && TotalObjects > 0 ? TotalObjects : InitSize;
				for (int i = 0; i < inflationSize; ++i)
				{
					var clone =  GameObject.Instantiate(PrefabObj, SelfPoolRoot.transform, false);
					clone.SetActive(false);
					var poolObj = clone.GetOrAddComponent<PoolObject>();
					poolObj.isPooled = true;
					GameObjStack.Push(poolObj);
				}
			}
		}
	}

	private class PoolObject : MonoBehaviour
	{
		public int					poolId;
		public bool					isPooled;
	}

	/// <summary>
	/// Both maps are linked through the pool id.
	/// </summary>
	private static readonly DoubleMap<int, Pool>    _id2Pool = new DoubleMap<int, Pool>(20);
	private static readonly DoubleMap<string, int> _path2ID = new DoubleMap<string, int>(20);
	/// <summary>
	/// Parent of every template and every idle clone.
	/// </summary>
	private static readonly GameObject _poolRoot = new GameObject("[GAMEOBJECT POOL]");

	private static DoubleMap<int, Pool> ID2Pool => _id2Pool;
	private static DoubleMap<string, int> Path2ID => _path2ID;
	private static GameObject PoolRoot => _poolRoot;
	/// <summary>
	/// The last pool id given; ids are unique across all pools.
	/// </summary>
	private static int counter;


	/// <summary>
	/// The path is registered only when the load finishes, so the ContainsKey check does not stop a
	/// second request made while the first is still loading. A failed load logs a warning, skips
	/// the callback and leaves its id used.
	/// </summary>
	public static void InitPool(string assetPath, int size, AssetFrom assetFrom, LoaderMgr.Priority priority, LoaderMgr.Channel channel, GameObjectPoolInflationType inflationType = GameObjectPoolInflationType.Double, Action<int> callback = null)
	{
		if (Path2ID.ContainsKey(assetPath) == true)
			return;

		// The id is copied into a local so the callback registers this call's id even if other
		// InitPool calls run before it finishes.
		int counter_cpy = ++counter;
		LoaderMgr.LoadAsync(assetPath, assetFrom, channel, priority, false, (code, prefab) =>
			{
				GameObject	go = prefab == null ? null : prefab.InstanceSync() as GameObject;
				if (go == null)
				{
					Debug.LogWarning($"{assetPath} can't been instantiated");
					return;
				}

				go.transform.SetParent(PoolRoot.transform, false);
				var pool = new GameObjectPool.Pool(go, size, inflationType);
				ID2Pool.Add(counter_cpy, pool);
				Path2ID.Add(assetPath, counter_cpy);

				if (callback != null)
				{
					callback(counter_cpy);
				}
			});
	}

	/// <summary>
	/// Each path gets the next pool id, as a single path does.
	/// </summary>
	public static void InitPool(string[] assetPaths, int size, AssetFrom assetFrom, LoaderMgr.Priority priority, LoaderMgr.Channel channel, GameObjectPoolInflationType inflationType = GameObjectPoolInflationType.Double, Action<int> callback = null)
	{
		// The path and id are declared inside the loop, so each callback registers its own pair,
		// and the callback runs once per path that loads.
		for (int i = 0; i < assetPaths.Length; ++i)
		{
			string assetPath = assetPaths[i];
			if (Path2ID.ContainsKey(assetPath) == true)
				continue;

			int counter_cpy = ++counter;
			LoaderMgr.LoadAsync(assetPath, assetFrom, channel, priority, false, (code, prefab) =>
				{
					GameObject go = prefab == null ? null : prefab.InstanceSync() as GameObject;
					if (go == null)
					{
						Debug.LogWarning($"{assetPath} can't been instantiated");
						return;
					}
					go.transform.SetParent(PoolRoot.transform, false);

					var pool = new GameObjectPool.Pool(go, size, inflationType);
					ID2Pool.Add(counter_cpy, pool);
					Path2ID.Add(assetPath, counter_cpy);

					if (callback != null)
					{
						callback(counter_cpy);
					}
				});
			}
	}

	public static bool PoolIsInit(string assetPath)
	{
		return Path2ID.ContainsKey(assetPath);
	}

	/// <summary>
	/// Returns null when the path has no pool. The object comes back active under PoolRoot (its
	/// callers only reparent it), and Recycle deactivates it again.
	/// </summary>
	public static GameObject Allocate(string assetPath)
	{
		// An empty pool grows inside pool.Allocate before it pops a clone.
		int id;
		if (Path2ID.TryGetValue(assetPath, out id) == false)
		{
			return null;
		}

		var pool = ID2Pool[id];
		var poolObj = pool.Allocate();
		poolObj.poolId = id;
		poolObj.isPooled = false;
		poolObj.gameObject.SetActive(true);

		return poolObj.gameObject;
	}

	/// <summary>
	/// isPooled true means the object is already back in its stack, so a second Recycle of the same
	/// object returns early instead of pushing it twice.
	/// </summary>
	public static void Recycle(GameObject gameObj)
	{
		var poolObj = gameObj.GetOrAddComponent<PoolObject>();
		if (poolObj.isPooled == true)
			return;

		var pool = ID2Pool[poolObj.poolId];
		if (pool == null)
			return;

		// Reset to identity under PoolRoot and deactivated before it returns to the stack.
		poolObj.transform.SetParent(PoolRoot.transform, false);
		poolObj.transform.localPosition = Vector3.zero;
		poolObj.transform.localRotation = new Quaternion(0,0,0,1);
		poolObj.transform.localScale = Vector3.one;
		poolObj.gameObject.SetActive(false);
		poolObj.isPooled = true;
		pool.Recycle(poolObj);
	}

	/// <summary>
	/// The path is unregistered before the pool is freed, so InitPool can set it up again
	/// afterwards.
	/// </summary>
	public static void Free(string assetPath)
	{
		int id;
		if (Path2ID.TryGetValue(assetPath, out id) == false)
		{
			return;
		}

		var pool = ID2Pool[id];
		ID2Pool.RemoveByKey(id);
		Path2ID.RemoveByKey(assetPath);
		pool.Free();
	}

	/// <summary>
	/// Active is the number of clones handed out; Total adds the idle ones.
	/// </summary>
	public static void PrintPoolUsageStatistics()
	{
		Debug.LogFormat("Pool count:{0}", ID2Pool.Count);
		foreach (KeyValuePair<string, int> entry in Path2ID)
		{
			var pool = ID2Pool[entry.Value];
			Debug.LogFormat("Name:{0}, Active:{1}, Total:{2}", entry.Key, pool.ObjectsInUse, pool.TotalObjects);
		}
	}
}
