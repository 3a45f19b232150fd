/*
 * Answers Unity's late-binding sprite atlas requests. The requested tag is loaded as an asset path
 * on the UI layer, and its texture is read from the loader's cache. SpriteAtlasAdaptor.ParseAtlas
 * turns the texture into a SpriteAtlas, which is passed back through Unity's callback.
 */
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.U2D;

namespace Peldatia.Framework
{
    public class SimpleDisplayAdapter : MonoBehaviour
    {
        void Awake()
        {
            SpriteAtlasManager.atlasRequested += (path,action) =>
            {
                Texture2D texture = null;
                LoaderMgr.LoadAssetAsyn(path, LayerDefine.UI, LoaderMgr.Priority.HIGHT_PRIORITY, true, 
                    () =>
                {
                    texture= LoaderMgr.LoadAssetFromCache<Texture2D>(path);
                },(obj)=>
                    {
                        
                        var atlas=SpriteAtlasAdaptor.ParseAtlas(texture,path);
                        action(atlas);
                        texture= null;
                    }
                    );
            };
        }

    }
}
