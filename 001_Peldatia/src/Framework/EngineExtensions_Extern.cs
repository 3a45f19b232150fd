namespace Peldatia.Framework
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using AssetPack;
    using FirmWare;
    using Rendering.Universal;
    using UnityEngine;
    using UnityEngine.Rendering.Universal;
    using UnityEngine.UI;
    using UnityObject = UnityEngine.Object;

    /// <summary>
    /// U3d 向 Framework 提供的扩展方法
    /// </summary>
    public static partial class EngineExtensions
    {
        /// <summary>
        /// Shared static result list; a FindAll result may be reused between calls.
        /// </summary>
        static readonly List<Transform> findAllRes;

        static extern EngineExtensions();

        public static extern void SetSprite(this Image image, Sprite sprite);
        public static extern bool IsPointerOverGameObject();
        public static extern bool IsPointerOverGameObjectSkipRayUIOnly();
        public static extern void Render(this Camera camera, bool shieldRenderCanvases = false);
        public static extern void ClipBySceneArch(this RawImage img, Camera cam, int cutWidth, int cutHeight, float leftArchX,
            float rightArchX, Vector3 archPoint, float archProp, RectTransform.Axis axis = RectTransform.Axis.Vertical);
        public static extern void Culling(this Camera cam, int layer, bool mask);
        public static extern void Scroll(this RawImage image, Vector2 delta);
        public static extern void ToGrey(this RawImage image, bool isColours);
        public static extern void ToGrey(this Image image, bool isColours);
        public static extern void ToXFlip(this Image image, bool isXFlip);
        public static extern void ToYFlip(this Image image, bool isYFlip);
        public static extern void ToYellow(this Image image, bool isColours);
        public static extern void ChangeDefaultShader(this Graphic graphic, string shaderName);
        public static extern Texture2D ToTexture2D(this RenderTexture renderTexture);

        internal static extern void CopyFrom(this Material self, Material other);
        internal static extern void RefreshMaterialQuality(this Renderer self, MatQuality quality, bool shared);
        static extern void RefreshMaterialProperty(this Material mat, MatQuality quality);
        public static extern void AppendMaterial(this Renderer self, Material[] append);
        public static extern void AppendMaterial(this Renderer self, Material material);
        public static extern void RemoveMaterial(this Renderer self, string shaderName);
        /// <summary>
        /// The copy is attached under the same parent as the source. Returns null when T is not on
        /// the root object.
        /// </summary>
        public static T Clone<T>(this GameObject source)
        {
            GameObject temp = UnityObject.Instantiate(source) as GameObject;
            // Without this the instance would be created at the scene root, not next to the
            // source.
            temp.transform.Attach(source.transform.parent);
            return temp.GetComponent<T>();
        }

        public static extern void InitLocal(this Transform source);
        public static extern GameObject Clone(this GameObject source);
        public static extern void Attach(this Transform source, Transform parent, bool keepWorldDir);
        public static extern void Attach(this Transform source, Transform parent, bool keepWorldDir, bool scaleOne);
        public static extern void Attach(this Transform source, Transform parent);
        public static extern void SetLocal(this Transform source, Vector3[] localTransform);
        public static extern void SetLocal(this Transform source, List<Vector3> localTransform);
        public static extern void SetActivate(this GameObject go, bool active);

        public static extern bool GetActivate(this GameObject obj);

        public static extern List<Transform> FindAll(this Transform trans, string startName, bool recursive = false,
            bool isFrist = true);

        public static extern GameObject FindByPath(this GameObject gameObj, string path);
        /// <summary>
        /// 必须保证同一深度中有且只包含一个匹配
        /// </summary>
        public static extern GameObject FindByName(this GameObject gameObj, string childrenName);

        /// <summary>
        /// Returns default if the path is not found, instead of throwing.
        /// </summary>
        public static T FindByType<T>(this GameObject gameObj, string path)
        {
            GameObject result = gameObj.FindByPath(path);
            return result == null ? default : result.GetComponent<T>();
        }

        public static extern string GetTransformPath(this Transform child, Transform parent = null, int cullParentLevel = 0);
        public static extern Transform CreatePath(this Transform root, string path);
        internal static extern MeshRenderer MakeInstanceRendererBySkin(this GameObject go, SkinnedMeshRenderer src);
        public static extern void SetLayerRecursive(this GameObject root, int layer, Type abortOnChind = null);
        static extern void SetLayerRecursive(GameObject root, int layer, Type abortOnChind, int index);

        /// <summary>
        /// 删除self下所有子物体
        /// </summary>
        public static extern void clearChild(this GameObject self);

        /// <summary>
        /// 删除t下所有子物体
        /// </summary>
        public static extern void clearChild(this Transform t);

        static extern IEnumerator ClearChildByCorotine(Transform t);
        public static extern void SetLocalPosition(this Transform transform, float x, float y, float z);
        public static extern void SetLocalPositionX(this Transform transform, float value);
        public static extern void SetLocalPositionY(this Transform transform, float value);
        public static extern void SetLocalPositionZ(this Transform transform, float value);

        public static extern float Time(this AnimationCurve curve);

        /// <summary>
        /// Adds the component only when it is missing, so repeated calls never stack duplicates.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
        {
            var retValue = obj.GetComponent<T>();
            // Uses Unity's overloaded null check, so a destroyed component also counts as missing.
            if (retValue == null)
            {
                retValue = obj.AddComponent<T>();
            }

            return retValue;
        }

        /// <summary>
        /// Camera stacking helpers belong to the Universal Render Pipeline; overlay cameras go on a
        /// base camera's stack.
        /// </summary>
        public static extern void SetCameraRenderType(Camera camera, CameraRenderType renderType);
        public static extern void AddCameraToCameraStack(Camera baseCamera, Camera overlayCamera, int index = -1);
        public static extern void RemoveCameraFromCameraStack(Camera baseCamera, Camera overlayCamera);
    }
}
