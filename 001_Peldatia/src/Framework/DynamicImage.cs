/*
 * An Image that loads its sprite by asset path through LoaderMgr one frame after the request, then
 * stops taking raycasts. A repeat request for the path already loading is ignored. When a load
 * finishes, it is unloaded instead of shown if play mode has ended, or if a sprite is already set
 * and the stored path has changed. In every case the callback gets 0 and the loading flag clears.
 */
using System;
using System.Collections;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Framework;

public class DynamicImage : Image, IDynamicTextureHolder
{
    public new Sprite sprite
    {
        get => base.sprite;
        set => base.sprite = value;
    }

    private string path;
    private bool loadingFlag = false;

    public void LoadTexture(string assetPath, Action<int> callBack)
    {
        // A call for the path already pending is dropped, not queued, and its callback never runs.
        if (loadingFlag && assetPath == path)
            return;
        loadingFlag = true;
        path = assetPath;

        StartCoroutine(DelayLoading(assetPath, callBack));
    }

    IEnumerator DelayLoading(string assetPath, Action<int> callBack)
    {
        // Waiting one frame means the load uses the path field as it stands then, not this call's
        // assetPath. A later request made within that frame therefore decides what is loaded.
        yield return null;
        gameObject.SetActive(true);

        LoaderMgr
            .LoadAsync(path, Base.LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI, false,
                (_, o) =>
                {
                    if (sprite != null && !path.Equals(assetPath) || !Application.isPlaying)
                    {
                        Resources.UnloadAsset((Sprite)o);
                    }
                    else
                    {
                        sprite = (Sprite)o;
                        raycastTarget = false;
                    }

                    callBack?.Invoke(0);
                    loadingFlag = false;
                });
    }

    protected override void OnDestroy()
    {
        Release();

        base.OnDestroy();
    }

    void Release()
    {
        path = null;
    }
}
