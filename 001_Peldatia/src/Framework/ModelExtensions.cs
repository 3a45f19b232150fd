/*
 * Loads a display model and its texture through LoaderMgr on the ModelShow layer, then hands the
 * prepared GameObject to the caller. The texture load and the model load start together and finish
 * independently. The model's callback uses whatever texture has arrived by then, and otherwise
 * falls back to the resource named by the NoTexture config entry. DestoryModel undoes a load using
 * the name set here.
 */
using System;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Framework
{
    public static class ModelExtensions
    {
        public static void LoadOriginModel(string path, string modelTex, Action<GameObject> OnLoaded)
        {
            Texture2D texture = null;
            // 加载贴图
            LoaderMgr.LoadAssetAsyn(modelTex, LayerDefine.ModelShow, LoaderMgr.Priority.HIGHT_PRIORITY, false, ()=>
            {
                texture = LoaderMgr.LoadAssetFromCache<Texture2D>(modelTex);
            }, (obj) =>
            {
                // Sets up sharper sampling for close viewing: trilinear filtering, anisotropy
                // level 8 and a negative mip bias, which favours finer mip levels.
                if (texture != null)
                {
                    texture.filterMode = FilterMode.Trilinear;
                    texture.anisoLevel = 8;
                    texture.mipMapBias = -1;
                    texture.filterMode = FilterMode.Trilinear;
                }
            });
            
            LoaderMgr.LoadAssetAsyn(path, LayerDefine.ModelShow, LoaderMgr.Priority.HIGHT_PRIORITY, false, () =>
            {
                var name = System.IO.Path.GetFileName(path);
                name = name.Substring(0, name.LastIndexOf("."));

                GameObject asset = LoaderMgr.LoadAssetFromCache<GameObject>(path);
                asset.name = name;
                asset.transform.position = Vector3.zero;
                asset.layer = LayerDefine.ModelShow;
                LoaderMgr.RemoveDependParent(path);
                // 调整透光
                asset.transform.Find("LOD_0").GetComponentInChildren<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                                                                                            
                // 挂贴图
                if (texture != null)
                {
                    // Renderer.material gives each renderer its own material instance, so setting
                    // mainTexture here does not change the shared material asset.
                    foreach (var renderer in asset.GetComponentsInChildren<Renderer>())
                    {
                        renderer.material.mainTexture = texture;
                    }
                    asset.transform.tag = "NeedActive";
                    OnLoaded?.Invoke(asset);
                }
                else
                {
                    texture = Resources.Load<Texture2D>(ConfigMgr.GetConfig("NoTexture")["path"].ToString());
                    foreach (var renderer in asset.GetComponentsInChildren<Renderer>())
                    {
                        renderer.material.mainTexture = texture;
                    }
                    asset.transform.tag = "NeedActive";
                    OnLoaded?.Invoke(asset);
                }
            }); 
        }

        public static void DestoryModel(GameObject model)
        {
            LoaderMgr.RemoveAsset(model.name);
            GameObject.Destroy(model);
        }
    }
}
