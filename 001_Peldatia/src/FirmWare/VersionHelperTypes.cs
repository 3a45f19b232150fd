using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Peldatia.Base;
using UnityEngine.Networking;

// The patch protocol of VersionHelper: the client posts the asset versions it holds (PostInData)
// to the patch server and gets the latest version's assets back (NetPatchVersion). Patch files
// live under <persistent data>/files/patching.
namespace Peldatia.FirmWare
{
    public static class BuildPayload
    {
        /// <summary>
        /// Root URL of the patch server: the package's CDN address.
        /// </summary>
        public static string PayloadUrl => PackageSetting.Instance.CDNAddress;

        public static string PersistentPath => PersistentDataPath.GetRootPath();

        /// <summary>
        /// False: the package is built in split mode (分包), one bundle per asset group.
        /// </summary>
        public static readonly bool FAllInAssetBundle = false;
    }

    public static class PatchConfig
    {
        public const string LastStage = "last";
        public const string DEFAULT_MODE = "default";
        public const string VERSION_FILENAME = "version.txt";
        public const string CACHE = "cache";
        public const string PATCH = "patch";
        public const string MOVE = "move";
    }

    public enum ComLoadState
    {
        Error = 1,
        NoManifest
    }

    public static class FirmWareUtils
    {
        public static string PatchCacheDir => BuildPayload.PersistentPath + "/files/patching";
        public static string PathingCacheDir => PatchCacheDir + "/patching";
        public static string MoveCacheDir => PatchCacheDir + "/move";
        public static string UnZipCacheDir => PatchCacheDir + "/unzip";

        /// <summary>
        /// The package's own version file, in the platform folder of StreamingAssets.
        /// </summary>
        private static VersionInfo PkgVersionInfo()
        {
            string path = Path.Combine(ABundlePath.StreammingFolder, ABundlePath.StreamingFolderNameInPlatform, PatchConfig.VERSION_FILENAME);
            return File.Exists(path) ? JsonConvert.DeserializeObject<VersionInfo>(File.ReadAllText(path)) : null;
        }

        public static Dictionary<string, PatchAssetInfo> PkgAssetInfo()
        {
            return PkgVersionInfo()?.assets ?? new Dictionary<string, PatchAssetInfo>();
        }

        /// <summary>
        /// The brief of the package as built: its version is both the built-in and the current one.
        /// </summary>
        internal static void ParseVersionBrief(Action<VersionBrief> onParsed)
        {
            int version = (int)(PkgVersionInfo()?.verCode ?? 0);
            onParsed(new VersionBrief { CurVersion = (uint)version, buildIn = version, version = version, latest = version });
        }

        /// <summary>
        /// Writes a mark file holding content; a relative mark path is under PatchCacheDir.
        /// </summary>
        public static void WriteMarkFile(string markPath, string content)
        {
            string path = Path.Combine(PatchCacheDir, markPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }

    public static class LocalDataUtils
    {
        public static string DownPath => FirmWareUtils.PatchCacheDir + "/download";

        private static string LocalDataFile => DownPath + "/local_data.json";

        /// <summary>
        /// The PostInData last saved, as JSON; empty before the first save.
        /// </summary>
        public static string GetLocalDataVersion()
        {
            return File.Exists(LocalDataFile) ? File.ReadAllText(LocalDataFile) : "";
        }

        /// <summary>
        /// Saves the asset versions now held, so the next request starts from them.
        /// </summary>
        public static void SaveVersionBuild()
        {
            Directory.CreateDirectory(DownPath);
            File.WriteAllText(LocalDataFile, JsonConvert.SerializeObject(new PostInData(VersionHelper.AssetVersionInfo, PatchConfig.LastStage)));
        }
    }

    public class LocalStage
    {
        public string name;
        public PatchAssetInfo info;

        public LocalStage()
        {
        }

        public LocalStage(string name, PatchAssetInfo info)
        {
            this.name = name;
            this.info = info;
        }
    }

    public class PostInData
    {
        public string host;
        public string stage;
        public List<LocalStage> localStages;

        public PostInData()
        {
        }

        public PostInData(Dictionary<string, PatchAssetInfo> assets, string stage)
        {
            host = BuildPayload.PayloadUrl;
            this.stage = stage;
            localStages = (assets ?? new Dictionary<string, PatchAssetInfo>()).Select(kv => new LocalStage(kv.Key, kv.Value)).ToList();
        }
    }

    public class NetPatchInfo
    {
        public int verCode;
        public string[] loadSequence;
        public Dictionary<string, PatchAssetInfo> assets;
    }

    public class NetPatchVersion
    {
        public LocalStage stages;
        public NetPatchInfo data;
    }

    public static class WebGLLoadManager
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts body as JSON to url; onResult gets the response text on the main thread, or the
        /// HTTP status code ("404"…, "0" when unreachable) on failure.
        /// </summary>
        public static void fetchJson(string url, string body, Action<string> onResult)
        {
            EngineCoroutine.StartCo(Fetch(url, body, onResult));
        }

        private static IEnumerator Fetch(string url, string body, Action<string> onResult)
        {
            Task<HttpResponseMessage> post = Client.PostAsync(url, new StringContent(body ?? "", Encoding.UTF8, "application/json"));
            while (!post.IsCompleted) yield return null;
            if (!post.IsCompletedSuccessfully)
            {
                onResult("0");
                yield break;
            }
            HttpResponseMessage response = post.Result;
            if (!response.IsSuccessStatusCode)
            {
                onResult(((int)response.StatusCode).ToString());
                yield break;
            }
            Task<string> read = response.Content.ReadAsStringAsync();
            while (!read.IsCompleted) yield return null;
            onResult(read.IsCompletedSuccessfully ? read.Result : "0");
        }
    }

    /// <summary>
    /// Writes a download straight into a file.
    /// </summary>
    public class DownloadFileHandler : DownloadHandlerScript
    {
        private readonly FileStream _stream;

        public DownloadFileHandler(FileStream stream)
        {
            _stream = stream;
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            _stream.Write(data, 0, dataLength);
            return true;
        }

        protected override void CompleteContent()
        {
            _stream.Dispose();
        }
    }

    public static class ZipUtils
    {
        public static void UnZip(string zipPath, string destDir)
        {
            ZipFile.ExtractToDirectory(zipPath, destDir, true);
        }
    }

    public static class FileUtils
    {
        /// <summary>
        /// Files under dir, at any depth, whose names end with tail.
        /// </summary>
        public static IEnumerable<string> GetFilesByTail(string dir, string tail)
        {
            return Directory.GetFiles(dir, "*" + tail, SearchOption.AllDirectories);
        }
    }
}
