using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Peldatia.FirmWare
{
    /// <summary>
    /// Version and size state for one patch run. Batch and total download sizes are tracked
    /// separately.
    /// </summary>
    internal class VersionBrief
    {
        /// <summary>
        /// 表示整体下载中，已下载的大小。和下载是否容错无关。
        /// 容错的话，会重新统计数值。
        /// </summary>
        private int _DownSize_;
        private uint curVersion;
        private string latestVersionName;
        private uint latestVersion;
        private string curVersionName;
        private bool force;
        private Dictionary<string, PatchAssetInfo> patchingDiff;
        private VersionInfo patchingInfo;

        private bool restart;
        /// <summary>
        /// 包体的体积，含两部分：当前包、热补丁要新下载的差分数据（可从diff中计算）
        /// </summary>
        private uint patcherSize;
        private string expandField;
        /// <summary>
        /// Each entry reports the live byte count of one download. batchDownLoadedSize sums them on
        /// every read, so it costs one call per registered download.
        /// </summary>
        private readonly List<Func<int>> downloadSizes = new List<Func<int>>(512);

        /// <summary>
        /// Base package version the patch needs, and the versions the patch run compares: the base
        /// package's, the installed and the latest on the server.
        /// </summary>
        public int patchFrom;
        public int buildIn;
        public int version;
        public int latest;
        /// <summary>
        /// Download root of the patch files.
        /// </summary>
        public string downRoot;
        public bool forceUpdate;
        /// <summary>
        /// 0 normal; LocalCode.NEED_RESTART (65549) and LocalCode.NO_PATCHER_VALID (65550) end the
        /// patch run.
        /// </summary>
        public int errcode;

        /// <summary>  
        /// 热更包体的当前大版本
        /// </summary>
        public uint CurVersion
        {
            get => curVersion;
            set => curVersion = value;
        }
        /// <summary> 
        /// 热更包体的当前大版本名字，如：1.0.0
        /// </summary>
        public string CurVersionName
        {
            get => curVersionName;
            set => curVersionName = value;
        }
        /// <summary> 
        /// 热更包体的最新大版本
        /// </summary>
        public uint LatestVersion
        {
            get => latestVersion;
            set => latestVersion = value;
        }
        /// <summary> 
        /// 热更包体的最新大版本名字，如：1.0.0
        /// </summary>
        public string LatestVersionName
        {
            get => latestVersionName;
            set => latestVersionName = value;
        }
        /// <summary> 
        ///  是否强制热更，当为true时，不提供版本回退接口
        /// </summary>
        public bool Force
        {
            get => force;
            set => force = value;
        }

        /// <summary>
        /// diff集合，用于热补丁差分，步长为1，依次记录当前版本与最新版本差分的所有结果
        /// </summary>
        public Dictionary<string, PatchAssetInfo> PatchingDiff
        {
            get => patchingDiff;
            set => patchingDiff = value;
        }
        /// <summary> 
        /// 当前最终补丁，如100->103；
        /// 中间差分可以从diff中推算出来102->103，101->103
        /// </summary>
        public VersionInfo PatchingInfo
        {
            get => patchingInfo;
            set => patchingInfo = value;
        }
        /// <summary>
        /// 标识热更使用了需强更文件，需要重新打开app，以加载到对应的原生库文件.so
        /// </summary>
        public bool Restart
        {
            get => restart;
            set => restart = value;
        }
        /// <summary>
        /// 包体的体积，含两部分：当前包、热补丁要新下载的差分数据（可从diff中计算）
        /// </summary>
        public uint PatcherSize
        {
            get => patcherSize;
            set => patcherSize = value;
        }
        /// <summary>
        /// 扩展字段
        /// </summary>
        public string ExpandField
        {
            get => expandField;
            set => expandField = value;
        }
        /// <summary>
        /// 下载大小的容器
        /// </summary>
        public List<Func<int>> singleDownloadSizes => downloadSizes;
        /// <summary>
        /// 当前批次的下载量，和整体下载大小是分开的
        /// </summary>
        public int batchDownLoadedSize
        {
            get
            {
                int i = 0;
                foreach (var one in downloadSizes)
                    i += one.Invoke();
                return i;
            }
        }
        /// <summary>
        /// 整体下载的量，容错状态下是统计的数值，并非所有下载的事实，因为是强更过滤的
        /// 不是真实值，而是预期的量。
        /// </summary>
        public int DownSize => _DownSize_;
        /// <summary>
        /// Adds finished bytes to the running total. The total only grows; nothing in this class
        /// resets it.
        /// </summary>
        public void FinishDown(int one)
        {
            _DownSize_ += one;
        }
    }
}
