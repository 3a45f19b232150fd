/*
 * Holds per-build package options as a ScriptableObject asset: the AB test channel, a CDN address,
 * switches for the patcher, HybridCLR and splash steps, and version, repository, size-threshold
 * and account IDs. Instance loads it from Resources by class name and caches it.
 */
using UnityEngine;

namespace Peldatia.Base
{
    /// <summary>
    /// 每次游戏启动的时候资源如何加载
    /// </summary>
    public class PackageSetting : ScriptableObject
    {
        /// <summary>
        /// Loaded from the shipped asset on the first read of Instance.
        /// </summary>
        static PackageSetting _instance;

        [Header("AB测试渠道名（编辑器）")]
        public ABTestChannel ABTestChannel;

        [Header("服务器信息")]
        public string CDNAddress;
         

        [Header("是否走更新流程")]
        public bool DoPatcher;

        [Header("是否启用ILRuntime")]
        public bool RunWithHybridCLR;

        [Header("是否走闪屏播放流程")]
        public bool DoSplash;

        [Header("当前版本名称")]
        public string CurrentVersionName;

        [Header("底包版本号")]
        public uint PkgVersionCode;

        [Header("客户端版本库ID")]
        public uint VersionRepositoryID;
         
        [Header("数据流量热更新大小限制")]
        public uint PatcherSizeThreshold;
        

        /// <summary>
        /// HideInInspector only hides this field in the Inspector; it is still serialized with the
        /// asset.
        /// </summary>
        [Header("抖音cdn路径")]
        [HideInInspector]
        public string BytegameCDN;

        [Header("账号相关-母包唯一ID")]
        public uint BaseVersionID;

        [Header("账号相关-平台ID")]
        public uint PlatformID;
          
        /// <summary>
        /// A missing or destroyed cached asset counts as false here, so the next read calls
        /// Resources.Load again.
        /// </summary>
        public static PackageSetting Instance
        {
            get { return _instance ? _instance : _instance = Resources.Load<PackageSetting>(nameof(PackageSetting)); }
        }
    }
}
