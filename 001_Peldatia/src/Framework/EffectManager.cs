/*
 * The static registry behind Effect. CreateEffect only queues a request, and Update, called each
 * frame by EffectRoot, dequeues one request every few frames. LoadEffect reuses the first free
 * instance cached for the path's hash; otherwise it loads the prefab through LoaderMgr,
 * instantiates and initialises it, and either shows it at once or leaves it hidden for the caller.
 * Shown effects go into ActivateEffects, and Effect.Free moves them into FreeCache. The clear
 * methods destroy cached copies, drop queued requests and free active effects one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Peldatia.Base;
using Peldatia.Builder;
using Peldatia.FirmWare;

namespace Peldatia.Framework;

public static class EffectManager
{
    #region Cache
    internal const int cacheLimit = 5;

    /// <summary>
    /// Free instances grouped by path hash. It is created on first access, and PoolClear sets it
    /// back to null so the next access creates a fresh one.
    /// </summary>
    private static CapDictionary<int, CapList<Effect>> _freeCache;
    internal static CapDictionary<int, CapList<Effect>> FreeCache
    {
        get
        {
            if (_freeCache == null)
                _freeCache = new CapDictionary<int, CapList<Effect>>();
            return _freeCache;
        }
    }

    /// <summary>
    /// Pending requests, served first in, first out.
    /// </summary>
    private static Queue<LoadEffectCache> _loadEffectCacheQueue;
    private static Queue<LoadEffectCache> LoadEffectCacheQueue
    {
        get
        {
            if (_loadEffectCacheQueue == null)
                _loadEffectCacheQueue = new Queue<LoadEffectCache>();
            return _loadEffectCacheQueue;
        }
    }

    /// <summary>
    /// Effects currently shown. Effect.Free and Effect.OnDestroy take them out.
    /// </summary>
    private static CapList<Effect> _activateEffects;
    internal static CapList<Effect> ActivateEffects
    {
        get
        {
            if (_activateEffects == null)
                _activateEffects = new CapList<Effect>();
            return _activateEffects;
        }
    }
    #endregion

    #region API

    /// <summary>
    /// 销毁缓存
    /// </summary>
    public static void ClearActivateEffects()
    {
        EffectRoot.Instance.StartCoroutine(ClearActivateEffectByCoroutine());
    }

    static IEnumerator ClearActivateEffectByCoroutine()
    {
        // The walk runs backwards from the count taken at the start. Each Free removes its effect
        // from the list, so the index check skips positions past the shrinking end. Null entries
        // are skipped without waiting a frame; three live effects take three frames.
        int count = ActivateEffects.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            if (i >= ActivateEffects.Count || ActivateEffects[i] == null)
                continue;

            ActivateEffects[i].Free();
            yield return null;
        }
    }

    /// <summary>
    /// Only cached instances are destroyed; active effects are not touched.
    /// </summary>
    static void PoolClear()
    {
        if (_freeCache != null)
        {
            foreach (var item in _freeCache.Values)
            {
                item.SafeForEach((x) =>
                {
                    GameObject.Destroy(x.gameObject);
                });
            }
            _freeCache.Clear();
            _freeCache = null;
        }
    }

    /// <summary>
    /// 清除加载队列
    /// </summary>
    public static void ClearLoadQueue()
    {
        LoadEffectCacheQueue.Clear();
    }

    /// <summary>
    /// 销毁缓存和剩余加载
    /// </summary>
    public static void ClearAll()
    {
        // Cached copies are destroyed first and the queue is emptied. The active effects are then
        // freed over the following frames, and any with Cache set go into a new FreeCache instead
        // of being destroyed.
        PoolClear();
        ClearLoadQueue();
        ClearActivateEffects();
    }

    /// <summary>
    /// Keys are effect numbers turned into "fx_" paths under FX_ROOT; values are the wanted counts.
    /// A path with no list queues one creation and counts it as 1, then queues Value − 1 more, so
    /// Value 3 gives three requests and Value 0 still gives one. A list holding 2 with Value 3
    /// queues one more. Requests still in the queue are not counted.
    /// </summary>
    public static void PreallocEffectCache(Dictionary<int, int> toPrealloc)
    {
        if (toPrealloc == null || toPrealloc.Count <= 0)
            return;

        foreach (var item in toPrealloc) //路径{key  加载数量{Value
        {
            int alreadyLoad;//已加载数量
            var path = Assets.GetAssetPath(Assets.FX_ROOT, "fx_" + item.Key);
            if (FreeCache.TryGetValue(path.GetHashCode(), out CapList<Effect> list))
            {
                alreadyLoad = list.Count;
            }
            else
            {
                alreadyLoad = -1;
            }

            if (alreadyLoad < 0)
            {
                EffectManager.CreateEffect(path, (int)DrawLayer.eBattle, LoaderMgr.Priority.HIGHT_PRIORITY, true, false, false, false, (effect) =>
                {
                    effect.gameObject.SetActive(false);
                });
                alreadyLoad = 1;
            }

            if (alreadyLoad <= item.Value)
            {
                for (int i = 0, m = item.Value - alreadyLoad; i < m; i++)
                {
                    EffectManager.CreateEffect(path, (int)DrawLayer.eBattle, LoaderMgr.Priority.HIGHT_PRIORITY, true, false, false, false, (effect) =>
                    {
                        effect.gameObject.SetActive(false);
                    });
                }
            }
        }
    }
    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Nothing loads here. The callback runs when Update reaches the request, and not at all if the
    /// queue is cleared first or the load fails.
    /// </summary>
    public static void CreateEffect(string assetPath, int layer, LoaderMgr.Priority priority, bool cache, bool autoFree, bool doFilter, bool autoStop, System.Action<Effect> onFinishCallback)
    {
        LoadEffectCacheQueue.Enqueue(new LoadEffectCache(assetPath, layer, priority, cache, autoFree, doFilter, autoStop, onFinishCallback));
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Update loads only when loadFrameIndex exceeds this. With 1 the index goes 0, 1, 2 and the
    /// third frame loads, so one request is served per three frames while the queue is non-empty.
    /// </summary>
    const int frameInterval = 1;//加载间隔
    static int loadFrameIndex = 0;

    internal static void Update()
    {
        if (LoadEffectCacheQueue.Count > 0)
        {
            if (loadFrameIndex > frameInterval)
            {
                loadFrameIndex = 0;
                LoadEffectCache param = LoadEffectCacheQueue.Dequeue();
                LoadEffect(param);
            }
            else
            {
                loadFrameIndex++;
            }
        }
    }

    /// <summary>
    /// The key is assetPath.GetHashCode(), the same value as Effect.pathCode and the key
    /// PreallocEffectCache looks up.
    /// </summary>
    static void LoadEffect(LoadEffectCache param)
    {
        //use cache effect first
        if (FreeCache.TryGetValue(param.assetPath.GetHashCode(), out CapList<Effect> effects))
        {
            if (effects.Count > 0)
            {
                //特效截断粒子footside(错误的预加载个数导致)
                Effect effect = effects[0];
                // A destroyed entry is dropped and the request is used up without loading
                // anything, so its callback never runs.
                if (effect == null || effect.gameObject == null || effect.transform == null)
                {
                    Debug.LogError("bug bug bug! 脏数据错误粒子" + param.assetPath);
                    effects.Remove(effect);
                    return;
                }

                // The layer number doubles as a DrawLayer, and that enum name becomes the sorting
                // layer name.
                effect.Canvas.sortingLayerName = ((DrawLayer)param.layer).ToString();
                effect.Canvas.sortingOrder = 0;
                Transform targetRoot = EffectRoot.Instance.transform;
                Transform parent = effect.transform.parent;
                effect.transform.SetParent(targetRoot, false);
                if (targetRoot == parent)
                    effect.transform.localScale = Vector3.one;
                effect.transform.position = Vector3.zero;
                effect.transform.rotation = Quaternion.identity;
                effect.Play();
                ActivateEffects.Add(effect);
                effects.Remove(effect);

                param?.onFinishCallback?.Invoke(effect);
                return;
            }
        }
        else
        {
            // A new path gets an empty list, so the instances it later frees and later lookups
            // find one.
            FreeCache.Add(param.assetPath.GetHashCode(), new CapList<Effect>());
        }

        //instantiate effect
        LoaderMgr.LoadAsync(param.assetPath, AssetFrom.Resource, LoaderMgr.Channel.Effect, param.priority, false, (code, prefab) =>
        {
            GameObject gameObject = prefab == null ? null : prefab.InstanceSync() as GameObject;
            // When instantiation fails the error is logged and the request's callback is not
            // called.
            if (gameObject == null)
            {
                Debug.LogError("you can't catch me no more:" + param.assetPath + " priority: " + param.priority);
                return;
            }
            gameObject.layer = param.layer;
            Effect effect = gameObject.GetOrAddComponent<Effect>();
            effect.pathCode = param.assetPath.GetHashCode();
            Transform effectTransform = effect.transform;
            Transform parent = effectTransform.parent;
            effectTransform.SetParent(EffectRoot.Instance.transform, false);
            effect.Init(param.cache, param.autoFree, param.doFilter, param.autoStop);
            // Only requests with autoStop set are shown, sorted and listed as active at once. The
            // rest are left inactive and handed to the callback.
            if (param.autoStop)
            {
                // OnStart makes sure a Canvas exists before its sorting layer is set.
                effect.OnStart();
                effect.Canvas.sortingLayerName = ((DrawLayer)param.layer).ToString();
                effect.Canvas.sortingOrder = 0;
                Transform targetRoot = EffectRoot.Instance.transform;
                effectTransform.SetParent(targetRoot, false);
                if (targetRoot == parent)
                    effectTransform.localScale = Vector3.one;
                effectTransform.position = Vector3.zero;
                effectTransform.rotation = Quaternion.identity;
                effect.Play();
                ActivateEffects.Add(effect);
            }
            else
            {
                effect.gameObject.SetActive(false);//预加载，需要隐藏起来
            }

            param?.onFinishCallback?.Invoke(effect);
        });
    }
    #endregion
}
