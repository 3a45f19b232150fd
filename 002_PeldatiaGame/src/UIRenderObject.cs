/*
 * Offscreen render rig for showing a 3D object in UI. Root holds a camera that clears to
 * transparent black and draws into a temporary RenderTexture. Setup attaches Root to a parent and
 * allocates the texture. SetTarget moves a model under Root, remembering its old parent. Free
 * returns or destroys the model, releases the texture and hides Root so the rig can be set up
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class UIRenderObject
    {
        private Camera RenderCamera;
        public RenderTexture RenderTexture { get; private set; }

        public GameObject Root { get; private set; }

        public GameObject RenderTarget { get; private set; }

        private Transform TargetOriginalParent { get; set; }

        public UIRenderObject()
        {
            // Root and its camera are built once per instance and kept through Free, so a pooled
            // object reuses them.
            Root = new GameObject("RenderObject");
            GameObject go = new GameObject("RenderCamera");
            go.transform.Attach(Root.transform);
            RenderCamera = go.AddComponent<Camera>();

            RenderCamera.clearFlags = CameraClearFlags.SolidColor;
            // The alpha is zero so the texture is transparent wherever the target is not drawn.
            RenderCamera.backgroundColor = new Color(0, 0, 0, 0);
            RenderCamera.fieldOfView = 15;
        }

        static Stack<UIRenderObject> CachePool = new Stack<UIRenderObject>(16);

        public void Free()
        {
            // The target is only touched while it still sits under Root; if other code has already
            // moved it, it is left alone.
            if (RenderTarget != null && RenderTarget.transform.parent == Root.transform)
            {
                if (TargetOriginalParent != null)
                {
                    // The target goes back to the parent it had before SetTarget.
                    RenderTarget.transform.Attach(TargetOriginalParent);
                }
                else
                {
                    // A target that had no parent is destroyed through LoaderMgr.
                    LoaderMgr.DestorySync(RenderTarget);
                }
            }
            RenderTarget = null;
            TargetOriginalParent = null;
            RenderCamera.targetTexture = null;
            // Each GetTemporary in Setup is matched by this release.
            RenderTexture.ReleaseTemporary(RenderTexture);
            RenderTexture = null;
            // Root is hidden rather than destroyed, so the same object can go through Setup again.
            Root.SetActivate(false);
        }

        public void Setup(int width, int height, Transform parent, Vector3 localPosition)
        {
            Root.transform.Attach(parent);
            Root.transform.localScale = Vector3.one;
            Root.transform.localRotation = Quaternion.identity;
            Root.transform.localPosition = localPosition;
            Root.SetActivate(true);
            // The 24-bit depth buffer lets the camera depth-sort the target's meshes.
            RenderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default);
            RenderCamera.targetTexture = RenderTexture;
            RenderCamera.fieldOfView = 15f;
            RenderCamera.farClipPlane = 40f;
        }

        public void SetTarget(GameObject target)
        {
            RenderTarget = target;
            if (target != null)
            {
                Transform tf = RenderTarget.transform;
                // The old parent is saved so that Free can put the target back.
                TargetOriginalParent = tf.parent;
                // The target is moved to Root's origin with identity rotation and unit scale, so
                // SetPos and the camera settings decide how it is framed.
                tf.Attach(Root.transform);
                tf.localRotation = Quaternion.identity;
                tf.localPosition = Vector3.zero;
                tf.localScale = Vector3.one;
            }
        }
        /// <summary>设置截屏相机的位置</summary>
        /// <param name="pos"></param>
        /// <param name="fov"></param>
        /// <param name="far"></param>
        public void SetPos(Transform pos, float fov, float far)
        {
            // Root, and therefore both the camera and the target, is moved to match pos in world
            // space.
            Root.transform.position = pos.position;
            Root.transform.rotation = pos.rotation;
            RenderCamera.fieldOfView = fov;
            RenderCamera.farClipPlane = far;
        }

        /// <summary>设置视域参数</summary>
        /// <param name="fov"></param>
        public void SetFieldOfView(float fov)
        {
            RenderCamera.fieldOfView = fov;
        }
        public Camera GetCamera()
        {
            return RenderCamera;
        }
    }
}
