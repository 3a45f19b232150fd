namespace Peldatia.Framework
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using FirmWare;
    using UnityEngine;
    using UnityEngine.Rendering.Universal;
    using UnityEngine.EventSystems;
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

        static EngineExtensions()
        {
            findAllRes = new List<Transform>();
            _audioChannelStatus = new Queue<bool>();
        }

        public static void SetSprite(this Image image, Sprite sprite) => image.sprite = sprite;
        /// <summary>
        /// True while the mouse or a touch is over a UI object.
        /// </summary>
        public static bool IsPointerOverGameObject()
        {
            return EventSystem.current != null && PointerRaycast().Count > 0;
        }
        /// <summary>
        /// Like IsPointerOverGameObject, but graphics that only catch raycasts (Empty4Raycast)
        /// do not count.
        /// </summary>
        public static bool IsPointerOverGameObjectSkipRayUIOnly()
        {
            return EventSystem.current != null && PointerRaycast().Exists(x => x.gameObject.GetComponent<Empty4Raycast>() == null);
        }

        static List<RaycastResult> PointerRaycast()
        {
            var eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results;
        }
        /// <summary>
        /// Renders the camera once; with shieldRenderCanvases the UI layer is culled for that
        /// render, and the culling mask is restored after it.
        /// </summary>
        public static void Render(this Camera camera, bool shieldRenderCanvases = false)
        {
            int cullingMask = camera.cullingMask;
            if (shieldRenderCanvases)
                camera.Culling(LayerDefine.UI, false);
            camera.Render();
            camera.cullingMask = cullingMask;
        }

        /// <summary>
        /// Shows the part of a cutWidth x cutHeight render between leftArchX and rightArchX (pixels)
        /// across the axis, and archProp of it along the axis, starting where the arch point falls
        /// on the camera's screen.
        /// </summary>
        public static void ClipBySceneArch(this RawImage img, Camera cam, int cutWidth, int cutHeight, float leftArchX,
            float rightArchX, Vector3 archPoint, float archProp, RectTransform.Axis axis = RectTransform.Axis.Vertical)
        {
            Vector3 screen = cam.WorldToScreenPoint(archPoint);
            img.uvRect = axis == RectTransform.Axis.Vertical
                ? new Rect(leftArchX / cutWidth, screen.y / cutHeight, (rightArchX - leftArchX) / cutWidth, archProp)
                : new Rect(screen.x / cutWidth, leftArchX / cutHeight, archProp, (rightArchX - leftArchX) / cutHeight);
        }
        /// <summary>
        /// mask true lets the camera draw the layer, false culls it.
        /// </summary>
        public static void Culling(this Camera cam, int layer, bool mask)
        {
            cam.cullingMask = mask ? cam.cullingMask | (1 << layer) : cam.cullingMask & ~(1 << layer);
        }
        public static void Scroll(this RawImage image, Vector2 delta)
        {
            var rect = image.uvRect;
            rect.position += delta;
            image.uvRect = rect;
        }
        /// <summary>
        /// isColours true shows the normal colours, false draws the graphic grey.
        /// </summary>
        public static void ToGrey(this RawImage image, bool isColours) => image.material = isColours ? null : ShareMaterials.Get("UI/Grey");
        public static void ToGrey(this Image image, bool isColours) => image.material = isColours ? null : ShareMaterials.Get("UI/Grey");
        /// <summary>
        /// Mirrors the image by the sign of its scale on that axis.
        /// </summary>
        public static void ToXFlip(this Image image, bool isXFlip)
        {
            var scale = image.rectTransform.localScale;
            scale.x = isXFlip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
            image.rectTransform.localScale = scale;
        }
        public static void ToYFlip(this Image image, bool isYFlip)
        {
            var scale = image.rectTransform.localScale;
            scale.y = isYFlip ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
            image.rectTransform.localScale = scale;
        }
        public static void ToYellow(this Image image, bool isColours) => image.material = isColours ? null : ShareMaterials.Get("UI/Yellow");
        public static void ChangeDefaultShader(this Graphic graphic, string shaderName) => graphic.material = ShareMaterials.Get(shaderName);
        public static Texture2D ToTexture2D(this RenderTexture renderTexture)
        {
            var texture = new Texture2D(renderTexture.width, renderTexture.height);
            var active = RenderTexture.active;
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = active;
            return texture;
        }

        internal static void CopyFrom(this Material self, Material other)
        {
            self.shader = other.shader;
            self.CopyPropertiesFromMaterial(other);
        }
        internal static void RefreshMaterialQuality(this Renderer self, MatQuality quality, bool shared)
        {
            foreach (var mat in shared ? self.sharedMaterials : self.materials)
                mat.RefreshMaterialProperty(quality);
        }
        /// <summary>
        /// Each quality has a shader keyword, QUALITY_LOW/MID/HI; only the given one is on.
        /// </summary>
        static void RefreshMaterialProperty(this Material mat, MatQuality quality)
        {
            foreach (MatQuality q in Enum.GetValues(typeof(MatQuality)))
                mat.DisableKeyword("QUALITY_" + q);
            mat.EnableKeyword("QUALITY_" + quality);
        }
        public static void AppendMaterial(this Renderer self, Material[] append)
        {
            var materials = new List<Material>(self.sharedMaterials);
            materials.AddRange(append);
            self.sharedMaterials = materials.ToArray();
        }
        public static void AppendMaterial(this Renderer self, Material material) => self.AppendMaterial(new[] { material });
        /// <summary>
        /// Drops every material that uses the named shader.
        /// </summary>
        public static void RemoveMaterial(this Renderer self, string shaderName)
        {
            var materials = new List<Material>(self.sharedMaterials);
            materials.RemoveAll(x => x != null && x.shader != null && x.shader.name == shaderName);
            self.sharedMaterials = materials.ToArray();
        }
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

        public static void InitLocal(this Transform source)
        {
            source.localPosition = Vector3.zero;
            source.localRotation = Quaternion.identity;
            source.localScale = Vector3.one;
        }
        public static GameObject Clone(this GameObject source)
        {
            GameObject temp = UnityObject.Instantiate(source);
            temp.transform.Attach(source.transform.parent);
            return temp;
        }
        public static void Attach(this Transform source, Transform parent, bool keepWorldDir) => source.Attach(parent, keepWorldDir, false);
        /// <summary>
        /// Puts source under parent at the parent's origin, facing the parent's way unless
        /// keepWorldDir keeps its world rotation; scaleOne resets its local scale.
        /// </summary>
        public static void Attach(this Transform source, Transform parent, bool keepWorldDir, bool scaleOne)
        {
            Quaternion rotation = source.rotation;
            source.SetParent(parent, false);
            source.localPosition = Vector3.zero;
            if (keepWorldDir)
                source.rotation = rotation;
            else
                source.localRotation = Quaternion.identity;
            if (scaleOne)
                source.localScale = Vector3.one;
        }
        public static void Attach(this Transform source, Transform parent) => source.Attach(parent, false, false);
        /// <summary>
        /// The values are local position, local euler angles and local scale, in that order.
        /// </summary>
        public static void SetLocal(this Transform source, Vector3[] localTransform)
        {
            source.localPosition = localTransform[0];
            source.localEulerAngles = localTransform[1];
            source.localScale = localTransform[2];
        }
        public static void SetLocal(this Transform source, List<Vector3> localTransform) => source.SetLocal(localTransform.ToArray());
        /// <summary>
        /// SetActive only when the state changes.
        /// </summary>
        public static void SetActivate(this GameObject go, bool active)
        {
            if (go.activeSelf != active)
                go.SetActive(active);
        }

        public static bool GetActivate(this GameObject obj) => obj.activeSelf;

        /// <summary>
        /// Children whose names start with startName, and with recursive their children too;
        /// isFrist empties the result list first, the inner calls add to it.
        /// </summary>
        public static List<Transform> FindAll(this Transform trans, string startName, bool recursive = false,
            bool isFrist = true)
        {
            if (isFrist)
                findAllRes.Clear();
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform child = trans.GetChild(i);
                if (child.name.StartsWith(startName))
                    findAllRes.Add(child);
                if (recursive)
                    child.FindAll(startName, true, false);
            }
            return findAllRes;
        }

        /// <summary>
        /// Null when the path is not found.
        /// </summary>
        public static GameObject FindByPath(this GameObject gameObj, string path)
        {
            Transform result = gameObj.transform.Find(path);
            return result == null ? null : result.gameObject;
        }
        /// <summary>
        /// 必须保证同一深度中有且只包含一个匹配
        /// </summary>
        public static GameObject FindByName(this GameObject gameObj, string childrenName)
        {
            // Breadth first, so the shallowest match wins.
            var queue = new Queue<Transform>();
            queue.Enqueue(gameObj.transform);
            while (queue.Count > 0)
            {
                Transform node = queue.Dequeue();
                for (int i = 0; i < node.childCount; i++)
                {
                    Transform child = node.GetChild(i);
                    if (child.name == childrenName)
                        return child.gameObject;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns default if the path is not found, instead of throwing.
        /// </summary>
        public static T FindByType<T>(this GameObject gameObj, string path)
        {
            GameObject result = gameObj.FindByPath(path);
            return result == null ? default : result.GetComponent<T>();
        }

        /// <summary>
        /// The names from below parent (or from the root) down to child, joined by '/', without
        /// the top cullParentLevel names.
        /// </summary>
        public static string GetTransformPath(this Transform child, Transform parent = null, int cullParentLevel = 0)
        {
            var names = new List<string>();
            for (Transform node = child; node != null && node != parent; node = node.parent)
                names.Insert(0, node.name);
            names.RemoveRange(0, Math.Min(cullParentLevel, names.Count));
            return string.Join("/", names);
        }
        /// <summary>
        /// Finds each '/'-separated node under root, creating the missing ones, and returns the
        /// last.
        /// </summary>
        public static Transform CreatePath(this Transform root, string path)
        {
            Transform node = root;
            foreach (var name in path.Split('/'))
            {
                if (name.Length == 0)
                    continue;
                Transform child = node.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(node, false);
                }
                node = child;
            }
            return node;
        }
        /// <summary>
        /// Gives go a static mesh renderer showing the skinned renderer's mesh and materials.
        /// </summary>
        internal static MeshRenderer MakeInstanceRendererBySkin(this GameObject go, SkinnedMeshRenderer src)
        {
            go.GetOrAddComponent<MeshFilter>().sharedMesh = src.sharedMesh;
            MeshRenderer renderer = go.GetOrAddComponent<MeshRenderer>();
            renderer.sharedMaterials = src.sharedMaterials;
            return renderer;
        }
        /// <summary>
        /// Sets the layer on root and its children; a child carrying an abortOnChind component
        /// keeps its layer, with everything under it.
        /// </summary>
        public static void SetLayerRecursive(this GameObject root, int layer, Type abortOnChind = null) => SetLayerRecursive(root, layer, abortOnChind, 0);
        static void SetLayerRecursive(GameObject root, int layer, Type abortOnChind, int index)
        {
            if (index > 0 && abortOnChind != null && root.GetComponent(abortOnChind) != null)
                return;
            root.layer = layer;
            for (int i = 0; i < root.transform.childCount; i++)
                SetLayerRecursive(root.transform.GetChild(i).gameObject, layer, abortOnChind, index + 1);
        }

        /// <summary>
        /// 删除self下所有子物体
        /// </summary>
        public static void clearChild(this GameObject self) => self.transform.clearChild();

        /// <summary>
        /// 删除t下所有子物体
        /// </summary>
        public static void clearChild(this Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; i--)
                UnityObject.Destroy(t.GetChild(i).gameObject);
        }

        /// <summary>
        /// Destroys the children one a frame, last first.
        /// </summary>
        static IEnumerator ClearChildByCorotine(Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                UnityObject.Destroy(t.GetChild(i).gameObject);
                yield return null;
            }
        }
        public static void SetLocalPosition(this Transform transform, float x, float y, float z) => transform.localPosition = new Vector3(x, y, z);
        public static void SetLocalPositionX(this Transform transform, float value)
        {
            var position = transform.localPosition;
            position.x = value;
            transform.localPosition = position;
        }
        public static void SetLocalPositionY(this Transform transform, float value)
        {
            var position = transform.localPosition;
            position.y = value;
            transform.localPosition = position;
        }
        public static void SetLocalPositionZ(this Transform transform, float value)
        {
            var position = transform.localPosition;
            position.z = value;
            transform.localPosition = position;
        }

        /// <summary>
        /// The curve's length in time: the time of its last key.
        /// </summary>
        public static float Time(this AnimationCurve curve)
        {
            Keyframe[] keys = curve.keys;
            return keys.Length == 0 ? 0f : keys[keys.Length - 1].time;
        }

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
        public static void SetCameraRenderType(this Camera camera, CameraRenderType renderType) => camera.GetUniversalAdditionalCameraData().renderType = renderType;
        /// <summary>
        /// Adds the overlay once; a negative or too large index puts it on top of the stack.
        /// </summary>
        public static void AddCameraToCameraStack(this Camera baseCamera, Camera overlayCamera, int index = -1)
        {
            List<Camera> stack = baseCamera.GetUniversalAdditionalCameraData().cameraStack;
            if (stack.Contains(overlayCamera))
                return;
            if (index < 0 || index > stack.Count)
                stack.Add(overlayCamera);
            else
                stack.Insert(index, overlayCamera);
        }
        public static void RemoveCameraFromCameraStack(Camera baseCamera, Camera overlayCamera) => baseCamera.GetUniversalAdditionalCameraData().cameraStack.Remove(overlayCamera);
    }
}
