/*
 * Fetches the server's patch manifest for a WebGL build and works out which asset stages must be
 * fetched. Initial sets DownRoot and Brief, so it must run before the request methods. Those
 * methods post the package's asset info, or the locally saved PostInData record, as JSON to
 * DownRoot. Their response callbacks set the version numbers and store the per-stage difference in
 * _assetVersionInfo. DownLoadDiffFiles walks that dictionary one entry at a time, downloading,
 * unzipping and chaining to the next index, and shares the fullSize, fullProgress and downIndx
 * counters with CalDiffVersionInfo, which resets them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Peldatia.Framework;

namespace Peldatia.FirmWare
{
    public static partial class VersionHelper
    {
        /// <summary>
        /// Cache behind AssetVersionInfo. The response callbacks of GetAssetVersionInfo and
        /// RequestPHPHasPatcher also write it directly, so it holds the most recent server diff
        /// whichever request produced it.
        /// </summary>
        static Dictionary<string, PatchAssetInfo> _assetVersionInfo = null;
        public static Dictionary<string, PatchAssetInfo> AssetVersionInfo
        {
            get
            {
                // Computed on first read. GetAssetVersionInfo returns null on a build-mode
                // mismatch, so the ?? makes the next read try again instead of caching the
                // failure.
                _assetVersionInfo = _assetVersionInfo ?? GetAssetVersionInfo();
                return _assetVersionInfo;
            }
        }

        public static uint CurVersionNumber { get; private set; }//当前游戏版本
        public static uint LatestVersionNumber { get; private set; }//服务器最新版本
        public static string CurVersionName { get; private set; }//当前游戏名称
        internal static uint PkgVersionCode = 0;//包内版本
        internal static string DownRoot { get; private set; }//老更新根目录
        internal static string PkgVersionName => Brief.version.ToString();//包内更新名称
        internal static VersionBrief Brief { get; private set; } = null;//应用信息
        static string EntryUrl { get; set; }
        static StringBuilder SBuilder { get; } = new StringBuilder();
        /// <summary>
        /// Set from cur.launcher[0] by CalDiffVersionInfo.
        /// </summary>
        static string fullToken;//整包下载标识
        /// <summary>
        /// Byte total: CalDiffVersionInfo sets it from AllFileSize, then DownFile adds the size of
        /// each file it actually requests.
        /// </summary>
        static uint fullSize;//需下载的总大小
        static float fullProgress;//下载进度
        /// <summary>
        /// Count of entries DownFile has finished, whether found cached or unzipped;
        /// CalDiffVersionInfo resets it to 0.
        /// </summary>
        static int downIndx;//已处理的文件数

        internal static void Initial()
        {
            // A value already in EntryUrl wins; only an empty one falls back to
            // BuildPayload.PayloadUrl.
            if (string.IsNullOrEmpty(EntryUrl)) { EntryUrl = BuildPayload.PayloadUrl; Debug.Log($"从代码中获取根地址:{EntryUrl}"); }
            else { Debug.Log($"从native中获取根地址:{EntryUrl}"); }
            Debug.Log($".{DateTime.UtcNow.ToLongDateString()}需要线上的网络地址:{EntryUrl}");
            // SBuilder is shared scratch space, so Clear before each Append chain keeps the first
            // URL out of the second.
            string url = SBuilder.Clear().Append(EntryUrl).Append("/index.php/Load").ToString();
            string hotUrl = SBuilder.Clear().Append(EntryUrl).Append("/index.php/Load/download").ToString();
            // Brief is cleared before parsing so a stale value cannot survive. The last log reads
            // Brief.version, which relies on ParseVersionBrief having run its callback before it
            // returns.
            Brief = null;
            FirmWareUtils.ParseVersionBrief((s) => Brief = s);
            // DownRoot is the endpoint every later fetchJson posts to, and the base URL that
            // DownLoadDiffFiles appends file hashes to.
            DownRoot = hotUrl;
            Debug.Log($"{url}下:服务器热更：{DownRoot}");
            Debug.Log($"{url}下最新版本：{Brief.version}");
        }

        static Dictionary<string, PatchAssetInfo> GetAssetVersionInfo()
        {
            // Starts from the package's asset info and the last stage; a saved local record that
            // deserializes replaces it.
            var serverInfo = FirmWareUtils.PkgAssetInfo();
            PostInData data = new PostInData(serverInfo, PatchConfig.LastStage);
            if (JsonConvert.DeserializeObject(LocalDataUtils.GetLocalDataVersion(), typeof(PostInData)) is PostInData last)
            {
                data = last;//已经有记录数据
                // ToList turns the record's stages into a List, so the Clear and Add calls below
                // can rebuild them.
                data.localStages = data.localStages.ToList();
                Debug.Log($"当前本地使用的是:{"单一"}构建模式:{BuildPayload.FAllInAssetBundle}");
                // The package's asset info must agree with the build mode. In single-bundle mode
                // it must contain a DEFAULT_MODE entry, which becomes the only local stage; in
                // split mode such an entry is a mismatch. Either mismatch logs the available keys
                // and returns null before any request is sent.
                if (BuildPayload.FAllInAssetBundle)
                {//单一模式
                    if (serverInfo.TryGetValue(PatchConfig.DEFAULT_MODE, out var pai) && pai != null)
                    {
                        Debug.Log($"当前包内资源库是:{"单一"}构建模式");
                        data.localStages.Clear();
                        data.localStages.Add(new LocalStage(PatchConfig.DEFAULT_MODE, pai));
                    }
                    else
                    {
                        Debug.LogError($"当前包内资源库不匹配:{"分包"}构建模式");
                        foreach (var ai in serverInfo) Debug.LogError($"{ai.Key}");
                        return null;
                    }
                }
                else
                {//分离模式
                    if (serverInfo.TryGetValue(PatchConfig.DEFAULT_MODE, out var pai) && pai != null)
                    {
                        Debug.LogError($"当前包内资源库不匹配:{"单一"}构建模式");
                        foreach (var ai in serverInfo) Debug.LogError($"{ai.Key}");
                        return null;
                    }
                    else
                    {
                        Debug.Log($"当前包内资源库是:{"分包"}构建模式");
                    }
                }
            }
            Debug.LogWarning($"嘿!NT嘿!Guy!数据是:{data.host}\n{JsonConvert.SerializeObject(data)}");
            string commit = JsonConvert.SerializeObject(data);
            // Versions are reset to 0 before the request, so callers read 0 until a response
            // parses.
            CurVersionNumber = 0;
            LatestVersionNumber = 0;
            CurVersionName = "CurVersionName";
            // The server receives the serialized record and answers with NetPatchVersion JSON,
            // handed to the callback.
            WebGLLoadManager.fetchJson(
                DownRoot
                , commit
                , resStr =>
                {
                    NetPatchVersion resBind = null;
                    try { resBind = JsonConvert.DeserializeObject<NetPatchVersion>(resStr) as NetPatchVersion; }
                    catch (JsonException e) { Debug.LogError(e.Message); }
                    // An unparsable response leaves the version numbers at 0 and _assetVersionInfo
                    // untouched. Only JsonException is caught.
                    if (resBind == null) return;
                    // commit was serialized before the request, so appending the server's stages
                    // changes only the in-memory record, not what was sent.
                    data.localStages.Add(resBind.stages);
                    //第一层存储的是计算完毕的包内数据与本地缓存数据的交集

                    //第二层是从服务器请求的热更数据
                    var rd = resBind.data;

                    // Current and latest version both come from the same verCode.
                    CurVersionNumber = (uint)rd.verCode;
                    LatestVersionNumber = (uint)rd.verCode;
                    var loadSequence = rd.loadSequence;

                    // Keys follow loadSequence order. An entry is kept when the package's
                    // serverInfo has it and rd.assets lacks it or holds a different value; the
                    // stored value is the one from serverInfo.
                    _assetVersionInfo = VersionHelper.GetDifferenceInStage(rd.assets, serverInfo, loadSequence);
                });

            // Returns whatever _assetVersionInfo holds when fetchJson returns; the callback
            // overwrites the field whenever it runs.
            return _assetVersionInfo;
        }

        #region 包内更新

        internal static void CheckPatcher(Action<int, VersionBrief> callback)
        {
            // The code passed on is -1 when the manifest parsed and a ComLoadState value
            // otherwise; Brief is whatever Initial parsed.
            RequestPHPHasPatcher((code) =>
            {
                Debug.Log($"CheckPatcher({code})");
                callback?.Invoke(code, Brief);
            });
        }

        /// <summary>
        /// 向服务器请求资源数据
        /// </summary>
        /// <param name="callback"></param>
        static void RequestPHPHasPatcher(Action<int> callback)
        {
            var serverInfo = FirmWareUtils.PkgAssetInfo();

            PostInData data = new PostInData(serverInfo, PatchConfig.LastStage);

            // Unlike GetAssetVersionInfo, a saved record is sent as stored, with no build-mode
            // check and no rebuild of localStages.
            if (JsonConvert.DeserializeObject(LocalDataUtils.GetLocalDataVersion(), typeof(PostInData)) is PostInData last)
            {
                data = last;//已经有记录数据
            }
            string commit = JsonConvert.SerializeObject(data);
            CurVersionName = "CurVersionName";
            Debug.Log($"103010{commit}漂亮饭101010");
            WebGLLoadManager.fetchJson(
                DownRoot
                , commit
                , resStr =>
                {
                    NetPatchVersion info = null;
                    // Only JsonException is swallowed; a null result or failed parse goes to the
                    // else branch.
                    try { info = JsonConvert.DeserializeObject(resStr, typeof(NetPatchVersion)) as NetPatchVersion; }
                    catch (JsonException) { }
                    if (info != null)
                    {
                        NetPatchInfo rd = info.data;
                        CurVersionNumber = (uint)rd.verCode;
                        LatestVersionNumber = (uint)rd.verCode;
                        var loadSequence = rd.loadSequence;
                        Debug.LogError($"经验与我看{loadSequence.Length}");
                        // Same diff as in GetAssetVersionInfo; the -1 that follows tells the
                        // caller _assetVersionInfo has just been assigned.
                        _assetVersionInfo = VersionHelper.GetDifferenceInStage(rd.assets, serverInfo, loadSequence);
                        callback?.Invoke(-1);
                    }
                    else
                    {
                        // A response body of exactly "404" maps to Error; any other unparsable
                        // body maps to NoManifest.
                        if(resStr == "404")
                        {
                            Debug.LogError($"经验与我看500了");
                            callback?.Invoke((int)ComLoadState.Error);
                        }
                        else
                        {
                            Debug.LogError($"经验与我看返回null");
                            callback?.Invoke((int)ComLoadState.NoManifest);
                        }
                    }

                });
        }

        internal static void Patch(Action<int> callback)
        {
            FinishPatch(PatchConfig.VERSION_FILENAME, new FileInfo(Path.Combine(LocalDataUtils.DownPath, PatchConfig.VERSION_FILENAME)));
        }

        private static void FinishPatch(string patchingFileName, FileInfo curVerFile)
        {
            // The mark is keyed by CACHE/ plus the file name and records curVerFile's full path;
            // FirmWareUtils.WriteMarkFile decides where it is stored.
            string patchMark = SBuilder.Clear().Append(PatchConfig.CACHE).Append("/").Append(patchingFileName).ToString();
            FirmWareUtils.WriteMarkFile(patchMark, curVerFile.FullName);
        }

        private static void DownLoadDiffFiles(List<string> excludeFiles, Action<int> callback)
        {
            // The zip cache and the patching directory are wiped on every run, so a partial zip
            // from an earlier run is never reused. Files already unzipped into DownPath are kept,
            // and IsExit detects them.
            var patchCache = $"{FirmWareUtils.PatchCacheDir}/{PatchConfig.CACHE}";
            var patchingVersionDir = FirmWareUtils.PathingCacheDir;
            var directory = new DirectoryInfo(BuildPayload.PersistentPath);
            // Without the persistent path nothing can be written, so the run fails with Error
            // before any directory is touched.
            if (!directory.Exists)
            {
                Debug.LogError("代码错误。.ccess");
                callback((int)ComLoadState.Error);
                return;
            }

            if (Directory.Exists(patchCache))
            {
                IO.DeleteFolder(patchCache, null);
            }

            if (Directory.Exists(patchingVersionDir))
            {
                Directory.Delete(patchingVersionDir, true);
            }
            Directory.CreateDirectory(patchCache);

            // True when fileName is excluded, or when DownPath/fileName is a text marker holding
            // exactly hashName and DownPath/hashName exists. A stale or missing marker forces a
            // download.
            bool IsExit(string fileName, string hashName)
            {
                if (excludeFiles.Contains(fileName)) return true;
                string cacheFilePath = $"{LocalDataUtils.DownPath}/{fileName}";
                if (File.Exists(cacheFilePath))
                {
                    string needFixName = File.ReadAllText(cacheFilePath);
                    if (needFixName == hashName)
                    {
                        string unZipFilePath = $"{LocalDataUtils.DownPath}/{needFixName}";
                        return File.Exists(unZipFilePath);
                    }
                    else
                    {
                        Debug.Log($"缓存:{needFixName}非最新文件");
                        return false;
                    }
                }
                Debug.LogError($"没有缓存:{fileName}");
                return false;
            }


            // Work follows this dictionary's key order. DownFile re-reads the keys by index each
            // time, so the dictionary must not change while the chain runs.
            Dictionary<string, PatchAssetInfo> patchingDiff = _assetVersionInfo;
            var patchNeedFilesCount = patchingDiff.Count;
            // With no entries, callback(0) fires here, DownFile never starts, and the final else
            // saves the version build.
            if (patchNeedFilesCount <= 0) callback(0);
            Debug.Log($"演示演示:{patchNeedFilesCount}");
            // Handles entry index on a worker thread, then starts index + 1 from the result
            // handler, so files are processed strictly one after another. The worker returns -1
            // for a name that would leave its directory, 1 when IsExit finds it cached, 2 after a
            // successful download and 0 on failure.
            void DownFile(string url, int index, int retry = 2)
            {
                WorkerThreadWrapper.Creat(keepFrameCount: 30).Work(() =>
                {
                    var hashPareNm = new List<string>(patchingDiff.Keys)[index];
                    var hashCompleteNm = patchingDiff[hashPareNm].hash;

                    // The hash and the key are both used to build paths, so each must resolve
                    // strictly inside its directory before any file is touched.
                    if (!IsInsideDir(FirmWareUtils.UnZipCacheDir, hashCompleteNm)
                        || !IsInsideDir(LocalDataUtils.DownPath, hashCompleteNm)
                        || !IsInsideDir(LocalDataUtils.DownPath, hashPareNm))
                    {
                        Debug.LogError($"资源名称不合法:{hashPareNm}");
                        return -1;
                    }

                    if (IsExit(hashPareNm, hashCompleteNm))
                    {
                        return 1;//已经存在缓存
                    }

                    string fileUrl = $"{url}/{hashCompleteNm}";
                    // With DownRoot D and hash h, the request goes to D/h.txt and the body is
                    // written to UnZipCacheDir/h without the .txt.
                    fileUrl = $"{fileUrl}.txt";// 此时下载文件隐藏为.txt文件

                    string zipFilePath = $"{FirmWareUtils.UnZipCacheDir}/{hashCompleteNm}";//解压缩资源存储的内容
                    fullSize += patchingDiff[hashPareNm].size;
                    if (patchingDiff[hashPareNm].size > 0) Debug.LogWarning($"下载文件:{fileUrl}");

                    UnityWebRequest webRequest = UnityWebRequest.Get(fileUrl);
                    // DownloadFileHandler writes into fs as data arrives. The 20 second timeout
                    // bounds each attempt, and the worker thread polls isDone every 10 ms.
                    FileStream fs = new FileStream(zipFilePath, FileMode.Create);//文件的写入对象
                    webRequest.downloadHandler = new DownloadFileHandler(fs);
                    webRequest.timeout = 20;
                    webRequest.SendWebRequest();
                    while (!webRequest.isDone) System.Threading.Thread.Sleep(10);//在工作线程上等待下载完成
                    return webRequest.result == UnityWebRequest.Result.Success ? 2 : 0;//下载失败则重试
                },
                async result =>
                {
                    // Cached entries count as done and move straight on. After the last index, the
                    // version build is saved and callback(0) reports success.
                    if (result == 1)
                    {
                        downIndx += 1;
                        if (index + 1 < patchNeedFilesCount) DownFile(url, index + 1);
                        else { LocalDataUtils.SaveVersionBuild(); callback(0); }
                    }
                    else if (result == 2)
                    {
                        // Extraction runs on a thread-pool task, and the next DownFile starts from
                        // inside that task once extraction finishes.
                        await Task.Run(() =>
                        {
                            try
                            {
                                var hashParNm = new List<string>(patchingDiff.Keys)[index];//此时得到上级目录
                                var hashCompleteNm = patchingDiff[hashParNm].hash;
                                var zipFilePath = $"{FirmWareUtils.UnZipCacheDir}/{hashCompleteNm}";
                                var destFileDir = $"{LocalDataUtils.DownPath}";

                                var unZipFilePath = Path.Combine(destFileDir, hashCompleteNm);//解压之后的文件存放位置

                                Debug.LogWarning($"{zipFilePath}下载成功，准备解压至{unZipFilePath}");

                                if(hashParNm == "DyncFirst/AssetBase/data.zip") Debug.LogError($"demo地址:{destFileDir}");
                                try
                                {
                                    // The archive is extracted into DownPath itself, not into a
                                    // per-hash folder.
                                    ZipUtils.UnZip(zipFilePath, destFileDir);
                                    Debug.Log($"{zipFilePath}解压缩完成 {destFileDir}");
                                    try
                                    {
                                        // Only when the hash parses as a Guid is the same-named
                                        // file in DownPath deleted after extraction.
                                        if (System.Guid.TryParse(hashCompleteNm, out var guid))
                                        {
                                            Debug.LogError($"删除缓存的文件{destFileDir}/{hashCompleteNm}的原文件");
                                            File.Delete($"{destFileDir}/{hashCompleteNm}");// 删除掉打包时为了避免部分系统上传平台把文件当做是禁止文件而被忽略和系统自动检测需求而将文件后缀设为txt的包内文件 
                                        }

                                        if(hashParNm.Contains("data.zip")) Debug.LogError($"Apng:{destFileDir}/{hashCompleteNm}是否存在:{File.Exists($"{destFileDir}/{hashCompleteNm}")}");

                                        foreach (var it in FileUtils.GetFilesByTail(destFileDir, ""))
                                        {
                                            if(it.Contains("data.zip")) Debug.Log($"扫描到了data.zip");
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError("解压缩文件不存在，删除错误:" + hashParNm + "   t" + e.Message);
                                    }
                                }
                                catch (Exception)
                                {
                                    Debug.Log($"data.zip下文件:{Path.Combine(destFileDir, hashParNm)} 是否存在:{File.Exists(Path.Combine(destFileDir, hashCompleteNm))}");
                                    // A failed extraction ends the whole chain with Error, and
                                    // later entries are not attempted.
                                    callback((int)ComLoadState.Error);
                                    return;
                                }
                                fullProgress = downIndx / patchNeedFilesCount;
                                downIndx += 1;

                                if (index + 1 < patchNeedFilesCount)
                                {
                                    Debug.LogWarning($"{downIndx}/{patchNeedFilesCount},{index + 1}/{patchNeedFilesCount}下一目录继续");
                                    DownFile(url, index + 1);
                                }
                                else { LocalDataUtils.SaveVersionBuild(); callback(0); }
                            }
                            catch (Exception e)
                            {
                                Debug.Log(e.Message);
                            }
                        });
                    }
                    else if (result == 0)
                    {
                        // retry counts down from 2. Failures at retry 2, 1 and 0 each start
                        // another attempt, and a failure at -1 reports Error, so one entry gets at
                        // most four downloads.
                        if (retry >= 0)
                        {
                            DownFile(url, index, retry - 1);
                        }
                        else callback((int)ComLoadState.Error);
                    }
                    else
                    {
                        // Any other code, such as -1 for an illegal name, stops the chain with
                        // Error.
                        callback((int)ComLoadState.Error);
                    }

                });
            }

            // The chain starts at index 0 against DownRoot.
            if (patchNeedFilesCount > 0) DownFile(DownRoot, 0);
            else LocalDataUtils.SaveVersionBuild();
        }



        private static void MoveCache2Patch()
        {
            DirectoryInfo cacheDir = new DirectoryInfo(LocalDataUtils.DownPath);
            // With no DownPath there is nothing to move, and no mark is written.
            if (cacheDir.Exists == false) return;

            string patchMark = $"{FirmWareUtils.PatchCacheDir}/{PatchConfig.CACHE}/{PatchConfig.PATCH}";
            // Two marks are written: one in the patch cache pointing at DownPath, one in the move
            // cache pointing at DownPath's parent.
            FirmWareUtils.WriteMarkFile(patchMark, cacheDir.FullName);

            string moveMark = $"{FirmWareUtils.MoveCacheDir}/{PatchConfig.MOVE}";
            FirmWareUtils.WriteMarkFile(moveMark, cacheDir.Parent.FullName);// 清除缓存目录，如果有
        }

        private static int CalDiffVersionInfo(List<string> excludeFiles, VersionInfo cur, VersionInfo latest)
        {
            var patchingDiff = GetDifferenceInStage(cur.assets, latest.assets, latest.loadSequence);
            // cur.launcher must have at least one element.
            fullToken = cur.launcher[0];
            // The size total skips excluded keys, while the returned count still includes them.
            fullSize = AllFileSize(patchingDiff, excludeFiles);
            fullProgress = 0;
            downIndx = 0;
            return patchingDiff.Count;
        }

        private static uint AllFileSize(Dictionary<string, PatchAssetInfo> patchingDiff,List<string> excludeFiles)
        {
            uint sum = 0;
            foreach (KeyValuePair<string,PatchAssetInfo> kvp in patchingDiff)
            {
                if (excludeFiles.Contains(kvp.Key)) continue;
                // sum is a uint, so in the default unchecked context a total past uint.MaxValue
                // wraps around.
                sum += kvp.Value.size;
            }
            return sum;
        }
        #endregion

        #region Help
        private static Dictionary<string, PatchAssetInfo> GetDifferenceInStage(Dictionary<string, PatchAssetInfo> from, Dictionary<string, PatchAssetInfo> to, string[] stage)
        {
            var result = new Dictionary<string, PatchAssetInfo>();
            GetDifferenceInStage(from, to, stage, result);
            return result;
        }

        private static void GetDifferenceInStage(Dictionary<string, PatchAssetInfo> from, Dictionary<string, PatchAssetInfo> to, string[] stage, Dictionary<string, PatchAssetInfo> result)
        {
            // Example: stage [a, b, c]; to holds a and b; from holds an equal a and a different b.
            // a is skipped as equal and c as absent from to, so result is {b: to[b]}. Entries of
            // from or to that stage does not list are ignored.
            for (int i = 0; i < stage.Length; ++i)
            {
                string key = stage[i];
                if (!to.TryGetValue(key, out var toValue)) continue;

                // A key missing from from counts as changed; equality is whatever == means for
                // PatchAssetInfo.
                if (from.TryGetValue(key, out var fromValue) && fromValue == toValue) continue;

                // Dictionary.Add throws if stage lists the same changed key twice.
                result.Add(key, to[key]);
            }
        }

        private static bool IsInsideDir(string baseDir, string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // The trailing slash on root stops a sibling such as a directory named baseDir plus a
            // suffix from passing the prefix test. Example: baseDir /d with name ../e gives /e,
            // which does not start with /d/, so false. Name f gives /d/f, longer than /d/ and
            // prefixed by it, so true.
            string root = Path.GetFullPath($"{baseDir}/");
            string full = Path.GetFullPath($"{baseDir}/{name}");
            return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
        }

        public static string SizeFormat(ulong size)
        {
            // Decimal units with flooring: 999 gives 999byte, 1500 gives 1k, 2500000 gives 2m.
            if (size < 1000) return $"{size}byte";
            if (size < 1000000) return $"{Mathf.FloorToInt(size / 1000f)}k";
            if (size < 1000000000) return $"{Mathf.FloorToInt(size / 1000000f)}m";
            return $"{Mathf.FloorToInt(size / 1000000000f)}g";
        }
        #endregion
    }
}
