/*
 * Downloads an AssetBundle from a URL in a coroutine on EntryPoint and reports the HTTP response
 * code and the bundle to a callback. A network or HTTP error leads to a new request, up to five
 * requests in all. The callback runs once, after the first success or after the fifth failure.
 */
using System.Collections;
using UnityEngine.Networking;
using System;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static class TiktokAssetDownload
    {
        private const int DefaultDownloadRetryCount = 5;
        private static int DownloadRetryCount => DefaultDownloadRetryCount;
        // 一次热更可请求多个资源，这个标记表示若下载失败将会中断整个热更流程
        private static readonly int hotUpdateRequestIdBegin = -1000;

        /// <summary>
        /// Returns at once; the callback runs later, from the coroutine on the main thread.
        /// </summary>
        public static void DownloadFile(string url, Action<int, AssetBundle> callback)
        {
            EntryPoint.GetInstance.StartCoroutine(DownloadFileForEnumerator(url, callback));
        }

        // 以协程的方式下载
        private static IEnumerator DownloadFileForEnumerator(string assetUrl, Action<int, AssetBundle> callback)
        {
            Debug.Log("request: " + assetUrl);
            // 已重试次数
            int retryCount = 0;

            UnityWebRequest webRequest = null;
            while (retryCount < DownloadRetryCount)
            {
                Debug.Log($"The download url is {assetUrl}");
                // 使用AssetBundle
                webRequest = UnityWebRequestAssetBundle.GetAssetBundle(assetUrl);

                yield return webRequest.SendWebRequest();
                Debug.Log($"The responseCode is {webRequest.responseCode}");

                bool error = false;
                // 请求response判断
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.LogWarning($"Error {webRequest.error} After request {assetUrl} responseCode {webRequest.responseCode}");
                    error = true;
                }

                // 不存在error || 不需要重试时跳出
                if (!error || retryCount + 1 >= DownloadRetryCount)
                {
                    // On the fifth failed request (retryCount 4) the callback still runs, with
                    // that request's response code and a null bundle; a success passes the bundle
                    // taken from the download handler.
                    callback((int)webRequest.responseCode, error ? null : DownloadHandlerAssetBundle.GetContent(webRequest));
                    retryCount = 0;
                    break;
                }

                retryCount++;
            }
        }
    }
}
