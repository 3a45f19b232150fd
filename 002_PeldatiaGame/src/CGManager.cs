/*
 * Keeps a static table of cutscenes by asset name and controls their life. StartCG records a
 * CgInfo, loads and instantiates the asset, and initialises its CGController. It then either plays
 * the cutscene at once or, when input is locked, hides it and asks the mask controller to play it.
 * When the director stops, through SkipCG or by reaching its end, the stopped hook runs OnCGEnd,
 * which destroys the object, calls the end callback and removes the entry. A locked cutscene in
 * progress blocks new starts, and a name still marked playing is not restarted.
 */
using System;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace Peldatia.Game
{
    public class CGManager
    {
        public static bool IsPlaying { get; private set; } = false;

        /// <summary>
        /// The entry is added before loading finishes, so the name already counts as playing during
        /// the load.
        /// </summary>
        public static Dictionary<string, CgInfo> cgDict = new Dictionary<string, CgInfo>();

        private static void OnCGEnd(string cgAssetName)
        {
            if (cgDict.TryGetValue(cgAssetName, out var cgInfo))
            {
                cgInfo.isPlaying = false;
                LoaderMgr.DestorySync(cgInfo.cgController.gameObject);
                cgInfo.endCallback?.Invoke();
                // The end callback may start a new cutscene under the same name, which replaces
                // the entry. The identity check removes only the entry that just ended.
                if (cgDict.TryGetValue(cgAssetName, out var current) && current == cgInfo)
                    cgDict.Remove(cgAssetName);
            }
        }
        
        /// <summary>
        /// 播放CG资源
        /// </summary>
        /// <param name="cgAssetName"></param>
        /// <param name="playPos">播放起点</param>
        /// <param name="lockInput">播放CG时是否阻断输入</param>
        /// <param name="startCallback">开始播放回调</param>
        /// <param name="endCallback">结束播放回调</param>
        /// <param name="notifyCallback">自定义事件回调</param>
        public static void StartCG(string cgAssetName, Vector3 playPos, bool lockInput,
            Action startCallback = null,
            Action endCallback = null,
            Action<int, INotification> notifyCallback = null)
        {
            // A playing locked cutscene blocks every new start, locked or not; the same name
            // blocks a restart while it is still marked playing.
            if (HasLockInputPlaying()) return;
            if (CgIsPlaying(cgAssetName)) return;

            var cgInfo = new CgInfo();
            {
                cgInfo.isPlaying = true;
                cgInfo.endCallback = endCallback;
                cgInfo.lockInput = lockInput;
            }
            // Indexer assignment replaces any finished entry left under this name.
            cgDict[cgAssetName] = cgInfo;

            LoaderMgr.LoadAsync($"{cgAssetName}", LoadingSetting.Instance.GetLoadAppearence,
                LoaderMgr.Channel.Generic, LoaderMgr.Priority.SCENE_DATA, false,
                (code, assetsObject) =>
                {
                    var cg = GameObject.Instantiate(assetsObject) as GameObject;
                    cg.name = cgAssetName;
                    cg.transform.position = playPos;

                    cgInfo.cgController = cg.GetComponent<CGController>();
                    // The end hook is bound by name, so OnCGEnd looks the entry up when the
                    // cutscene stops; the stored endCallback runs from there.
                    cgInfo.cgController.Init(cgInfo, startCallback, ()=>OnCGEnd(cgAssetName), notifyCallback, cgInfo.lockInput);
                    if (!lockInput)
                    {
                        cgInfo.cgController.Play();
                    }
                    else
                    {
                        // Locked cutscenes start inactive. The mask controller activates and plays
                        // them using the CgInfo and end callback carried on the shared event.
                        cgInfo.cgController.gameObject.SetActivate(false);
                        EventCollection.ShowCgMaskEvent.cgInfo = cgInfo;
                        EventCollection.ShowCgMaskEvent.endCallback = endCallback;
                        EventEmitter.Emit(EventCollection.ShowCgMaskEvent);
                    }
                });
        }
        
        public static void SkipCG(CgInfo cgInfo, bool triggerEndCallback = true)
        {
            // Returns early once the entry is no longer playing, so a second skip does nothing.
            if (!cgInfo.isPlaying) return;
            IsPlaying = false;
            // With triggerEndCallback false the stored callback is cleared first, so OnCGEnd still
            // destroys the object but calls nothing.
            if (cgInfo.endCallback != null && !triggerEndCallback)
                cgInfo.endCallback = null;
            // Stopping raises the director's stopped event, which leads to OnCGEnd and removal of
            // the entry.
            cgInfo.cgController.Stop();
        }
        
        private static bool HasLockInputPlaying()
        {
            if (cgDict == null || cgDict.Count == 0) return false;
            foreach (var kv in cgDict)
            {
                if (kv.Value.lockInput && kv.Value.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching entry in dictionary enumeration order, or null when there is
        /// none.
        /// </summary>
        public static CgInfo GetPlayingLockInputCg()
        {
            if (cgDict == null || cgDict.Count == 0) return null;
            foreach (var kv in cgDict)
            {
                if (kv.Value.lockInput && kv.Value.isPlaying)
                {
                    return kv.Value;
                }
            }
            return null;
        }
        
        private static bool CgIsPlaying(string cgAssetName)
        {
            if (cgDict == null || cgDict.Count == 0) return false;
            if (cgDict.TryGetValue(cgAssetName, out var cgInfo))
            {
                return cgInfo.isPlaying;
            }
            return false;
        }

        public static CgInfo GetCgInfo(string cgAssetName)
        {
            if (cgDict == null || cgDict.Count == 0) return null;
            if (cgDict.TryGetValue(cgAssetName, out var cgInfo))
            {
                return cgInfo;
            }
            return null;
        }
        
        /// <summary>
        /// Destroys every loaded object without running end callbacks. Entries still loading have
        /// no controller yet and are only removed from the table.
        /// </summary>
        public static void ClearCg()
        {
            if (cgDict == null || cgDict.Count == 0) return;
            foreach (var cgInfoKv in cgDict)
            {
                var cgInfo = cgInfoKv.Value;
                if (cgInfo.cgController != null)
                {
                    LoaderMgr.DestorySync(cgInfo.cgController.gameObject);
                }
            }
            cgDict.Clear();
        }
    }
    
    /// <summary>
    /// Per-cutscene state shared by CGManager, CGController and the mask controller; cgController
    /// is null until the asset has loaded.
    /// </summary>
    public class CgInfo
    {
        public bool lockInput;
        public CGController cgController;
        public bool isPlaying;
        public Action endCallback;
    }
}
