using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Peldatia.FirmWare
{
    public static class WechatABDownload
    {
        static int DownloadRetryCount { get; } = 10;
        public static void DownloadFile(MinigameOnlineAssetMgr.MinigameForestallReq req, Action<int, AssetBundle> callback)
        {
#if UNITY_WEBGL && WEIXINMINIGAME
            U3DInterfaceImp._sCoroutineExtend.StartCoroutineEx(DownloadFileForEnumerator(req, callback));
#endif
        }

        static IEnumerator DownloadFileForEnumerator(MinigameOnlineAssetMgr.MinigameForestallReq req, Action<int, AssetBundle> callback)
        {
#if UNITY_WEBGL && WEIXINMINIGAME
            int retryCount = 0;
            while (retryCount <= DownloadRetryCount)
            {
                UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(req.url);
                DownloadHandlerAssetBundle handler = request.downloadHandler as DownloadHandlerAssetBundle;
                yield return handler.LoadandWaitFlag;
                if (request.isNetworkError || request.isHttpError)
                {
                }
                else
                {
                    var assetBundle = handler.assetBundle;
                    if (assetBundle != null)
                    {
                        callback(0, assetBundle);
                        yield break;
                    }
                }

                if (retryCount >= DownloadRetryCount) callback(-1, null);
                ++retryCount;

                yield return new WaitForSeconds(0.5f);
            }
#endif
            yield break;
        }
    }
}
