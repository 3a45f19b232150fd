using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Peldatia.Base;
using UnityEngine.Networking;

namespace Peldatia.FirmWare
{
    public static partial class OnlineAssetMgr
    {
        /// <summary>
        /// Bytes downloaded so far.
        /// </summary>
        private static long _downloadedSize;

        /// <summary>
        /// Downloads the file that belongs at fullPath in the download cache from the CDN
        /// (PackageSetting.CDNAddress, same relative path). onDone gets the bytes and a hash of
        /// them; onFail runs on any error.
        /// </summary>
        internal static void DownloadMinigameFile(string fullPath, Action<byte[], uint> onDone, Action onFail)
        {
            string url = PackageSetting.Instance.CDNAddress + "/" + Path.GetRelativePath(CacheFolder, fullPath).Replace('\\', '/');
            EngineCoroutine.StartCo(DownloadFile(url, onDone, onFail));
        }

        private static IEnumerator DownloadFile(string url, Action<byte[], uint> onDone, Action onFail)
        {
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                onFail();
                yield break;
            }
            byte[] data = request.downloadHandler.data;
            _downloadedSize += data.Length;
            onDone(data, BitConverter.ToUInt32(MD5.HashData(data), 0));
        }

        /// <summary>
        /// Bytes downloaded while the game was in the foreground; clear starts the count again.
        /// </summary>
        internal static long GetFgSize(bool clear)
        {
            long size = _downloadedSize;
            if (clear) _downloadedSize = 0;
            return size;
        }

        /// <summary>
        /// Downloads run only while the game is in the foreground, so none are counted here.
        /// </summary>
        internal static long GetBgSize(bool clear)
        {
            return 0;
        }
    }
}
