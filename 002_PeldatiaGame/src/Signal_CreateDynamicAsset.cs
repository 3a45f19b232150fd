/*
 * Timeline signal data telling CGController which assets to load, where to parent each instance,
 * which tracks to bind it to, and whether to pause meanwhile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

namespace Peldatia.Game
{
    [System.Serializable]
    public class SignalDynamicAssetInfo
    {
        [Tooltip("资源路径")]
        public string assetPath;
        [Tooltip("实例创建后的父级节点")]
        public string parentPath;

        /// <summary>
        /// Names must match track stream names; names with no match are skipped.
        /// </summary>
        [Tooltip("需要赋值的轨道名称列表")]
        public List<string> bindings = new List<string>();
    }
    public class Signal_CreateDynamicAsset: SignalEmitter
    {
        [Tooltip("加载资源时暂停播放，尽量关闭")]
        public bool yield=false;
        [Tooltip("需要加载的资源信息列表")]
        public List<SignalDynamicAssetInfo> assetInfos = new List<SignalDynamicAssetInfo>();
    }
}
