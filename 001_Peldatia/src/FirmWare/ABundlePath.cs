using Peldatia.Base;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Peldatia.AssetsManager;


namespace Peldatia.FirmWare
{
    public class ABundlePath
    {
        #region 目录结构

        /// <summary>
		/// 目录结构为：
		/// 资源存储目录
		///     - [StreammingFolder] 包内文件目录
		///         - [PatcherCacheFolder] 更新包内资源缓存目录
		///             - [EncryptedAndDelFolder] : 已经解密过的文件，或者已经存储在本地的文件
		///             - [DelFolder] : 允许被删除，或者需要进行清除的文件;
		///         - [Platform Name] 当前客户端平台名称
		///             - version.txt
		///             - [BundleAssets] 资源文件夹 
		///             - [Encrypted] 解密密钥
		///     - PatcherCDN 文件目录
		///         - [Platform Name] 当前客户端平台
		///             - version.txt
		///             - [BundleAssets] 资源文件夹 
		///             - [Encrypted] 解密密钥
		///     
		/// ps：
        /// 1. PatcherCacheFolder目录下的[EncryptedAndDelFolder] 和PatcherCDN，和包内的母包最新版资源目录相同，
        /// 
        /// 2. 只有DoPatcher 的话，AB包走PatcherCacheFolder里的，是母包的资源
        ///         所有的文件存放路径： PatcherCacheFolder + Platform  + "/BundleAssets"
        ///  
        /// 
        ///  3。 只有PatcherCDN，那么就走CDN上下载的，
        ///         所有的文件存放路径：PatcherCDN + Platform  + "/BundleAssets"
        /// </summary>
        /// 

        #endregion

        /// <summary>
        /// AB包根目录
        /// </summary> 
        static readonly string StreammingFolder_Field =
#if UNITY_EDITOR && !FORCE_STREAM_ASSETS
        Path.Combine(
            Application.dataPath,
            "AssetsPackage/ABs")
#else 

        CommonUtility.IsAndroid ? Application.streamingAssetsPath
        : Application.streamingAssetsPath

#endif
        ;

        /// <summary>
        /// 热更文件存放文件夹
        /// </summary> 
        static readonly string PatcherFolder_Field =
#if UNITY_EDITOR
    Path.Combine(Application.dataPath, "../HotUpdate/CDN")
#else
        Path.Combine(Application.persistentDataPath, "Resources")
#endif
        + Path.DirectorySeparatorChar;


        /// <summary>
        /// 文件存放文件夹 
        /// </summary> 
        static readonly string PatcherCacheFolder_Field =
#if UNITY_EDITOR
    Path.Combine(Application.dataPath, "../HotUpdate/CDN")
#else
        Path.Combine(Application.persistentDataPath, "Resources")

#endif
        + Path.DirectorySeparatorChar;

        private static readonly string StreammingFolderNameInPlatform_Field =
#if UNITY_ANDROID
            "Android"
#elif UNITY_IOS
            "iOS"
#elif UNITY_STANDALONE_OSX
            "OSX"
#else
            "Windows"
#endif
            ;

        private static readonly string PlatformString_Field =
#if UNITY_ANDROID
            "Android"
#elif UNITY_IOS
            "iOS"
#elif UNITY_STANDALONE_OSX
            "StandaloneOSX"
#else
            "Windows"
#endif
            ;

        public static string StreammingFolder { get { return StreammingFolder_Field; } }

        public static string PatcherFolder { get { return PatcherFolder_Field; } }

        public static string PatcherCacheFolder { get { return PatcherCacheFolder_Field; } }

        public static string StreamingFolderNameInPlatform
        {
            get
            {
                return StreammingFolderNameInPlatform_Field;
            }
        }

        public static string PlatformString
        {
            get
            {
                return PlatformString_Field;
            }
        }


        /// <summary>
        /// 包内文件
        /// 文件的相对路径
        /// </summary>
        static readonly HashSet<string> _allFilesInPkg = new HashSet<string>();
        public static HashSet<string> AllFilesInPkg { get { return _allFilesInPkg; } }

        /// <summary>
        /// 相对路径 = 子文件夹 + 文件名称
        /// 热更目录下文件存在记录
        /// </summary>
        static readonly HashSet<string> AllFilesInPatcher = new HashSet<string>();

        /// <summary>
        /// 在Resource下的id重定位表
        /// </summary>
        static readonly string _bundleRelativeRoot = "ArtAssets/Bundles";
        public static string BundleRelativeRoot { get { return _bundleRelativeRoot; } }

        /// <summary>
        /// 是否扫描完Patcher文件
        /// </summary>
        static bool PatcherFilesScanFinished = false;

        /// <summary>
        /// 判断是否存在包内文件
        /// </summary>
        /// <param name="relPath"></param>
        /// <param name="relParent"></param>
        /// <returns></returns>
        public static bool AssetExists(string relPath, string relParent = "")
        {
            if (string.IsNullOrEmpty(relPath)) return false;
            if (AllFilesInPkg.Count == 0)
            {
                Debug.LogError("fatal exception when detecting file = " + relPath);
                return false;
            }
            if(ABundleUrlMapping.Instance.mappings.TryGetValue(relPath, out var ab))
            {
                relPath = ab;
            }
            return AllFilesInPkg.Contains(relPath);
        }

        /// <summary>
        /// 获取资源绝对路径
        /// 路径是相对于包内包外资源目录的
        /// </summary>
        /// <param name="relPath"></param>
        /// <param name="relParent"></param>
        /// <returns></returns>
        public static string GetAbsoluteUrl(string relPath, string relParent = "")
        {
            if (ABundleUrlMapping.Instance.mappings.TryGetValue(relPath, out var ab))
            {
                relPath = ab;
            }
                            
            try
            {
                if (string.IsNullOrEmpty(relPath))
                {
                    return string.Empty;
                }

                var checkSample = relPath;
                var check = PatcherFolder + checkSample;

                bool requirePatcher = AllFilesInPatcher.Contains(checkSample);
                
                if (requirePatcher)               
                    return check;

                //包内AB没有Patcher中 == e包内直接加载
#if UNITY_ANDROID && !UNITY_EDITOR
                return "jar:file://" + StreammingFolder + "/" + StreamingFolderNameInPlatform + "/" + checkSample;
#else
                return StreammingFolder + "/" + StreamingFolderNameInPlatform + "/" + checkSample;
#endif
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// 根据Ab名称获取Bundle在包内的位置和长度
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public static ulong GetBundleOffset(string bundleName)
        {
            return 0;            
        }

        static ABundlePath()
        {
            if (!Directory.Exists(PatcherCacheFolder)) Directory.CreateDirectory(PatcherCacheFolder);
            if (!Directory.Exists(PatcherCacheFolder)) Directory.CreateDirectory(PatcherFolder);

            if (LoadingSetting.Instance.IsAllResources()) return;

            AllFilesInPkg.Add($"Assets/AssetsPackage/ABs/{StreamingFolderNameInPlatform}");
            AllFilesInPkg.Add($"{StreammingFolder}/{StreamingFolderNameInPlatform}/version.txt");
            AllFilesInPkg.Add($"{StreammingFolder}/{StreamingFolderNameInPlatform}");

            #region 添加一个和StreamingAssets路径更匹配的路径

            string key = $"{StreammingFolder}/{StreamingFolderNameInPlatform}";
            key = Path.GetRelativePath(Application.dataPath, key);
            key = key.Replace("\\", "/");
            AllFilesInPkg.Add(key);

            #endregion

            ABundleUrlMapping.Instance.LoadMappings();
        }

        public static void ClearPathcerCache()
        {
            IO.DeleteFolder(PatcherCacheFolder_Field, null);
            Directory.CreateDirectory(PatcherCacheFolder_Field);
            AllFilesInPatcher.Clear();
            PatcherFilesScanFinished = false;
        }

        public static System.Collections.IEnumerator ScanPatcherFiles()
        {
            if (PatcherFilesScanFinished) yield break;
            if (!Directory.Exists(PatcherFolder)) yield break;

            var filenames = Directory.EnumerateFiles(PatcherFolder, "*.ab", SearchOption.AllDirectories);
            foreach (var path in filenames)
            {
                AllFilesInPatcher.Add(path.Substring(PatcherFolder.Length).Replace("\\", "/"));
                yield return null;
            }
            PatcherFilesScanFinished = true;
        }    
    }
}
