using System.Collections.Generic;
using Newtonsoft.Json;
namespace Peldatia.FirmWare
{
    /// <summary>
    /// 待定
    /// </summary>
    public class VersionInfo
    {
        //整包更新次数,对于每个App包，其服务器上的名称都是不同的。如每次打包资源改动，但没有改动代码，整包更新次数不应该发生变化。这样可以避免玩家重复下载。
        public uint verCode;
        /// <summary>
        /// CalDiffVersionInfo reads launcher[0] of the current version, so this array must not be
        /// empty.
        /// </summary>
        public string[] launcher;
        /// <summary>
        /// 热更新信息
        /// </summary>
        public Dictionary<string, PatchAssetInfo> assets;//资源信息
        public string[] loadSequence;//加载排序 线性表
        /// <summary>
        /// Text of the update dialog: what the patch brings and its button; null for the default.
        /// </summary>
        public string description;
        public string button;

    }
}
