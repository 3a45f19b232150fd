/*
 * Pools UIRenderObject rigs under one root that persists across scenes. CreateUIRenderObject
 * builds the root on first use, takes a pooled rig or builds a new one, and places it at its own x
 * offset. RecoveryUIRenderObject frees a rig and pushes it back for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    public static class UIRenderObjectManager
    {
        private static GameObject RenderObjectRoot;

        public static void Init()
        {
            RenderObjectRoot = new GameObject("#RenderObjectRoot");
            // The root is placed away from the world origin, at (500, -500, -500).
            RenderObjectRoot.transform.localPosition = new Vector3(500.0f, -500.0f, -500.0f);
            RenderObjectRoot.transform.localRotation = Quaternion.identity;
            RenderObjectRoot.transform.localScale = Vector3.one;
            // DontDestroyOnLoad keeps the root and every rig under it alive across scene loads.
            Object.DontDestroyOnLoad(RenderObjectRoot);
        }

        private static Stack<UIRenderObject> CachePool = new Stack<UIRenderObject>(16);

        private static int ObjectID = 0;

        public static UIRenderObject CreateUIRenderObject(int width, int height)
        {
            if (RenderObjectRoot == null)
            {
                Init();
            }
            UIRenderObject uiObject;
            if (CachePool.Count <= 0)
            {
                uiObject = new UIRenderObject();
            }
            else
            {
                uiObject = CachePool.Pop();
            }
            // ObjectID keeps growing and is not reset, so the third rig created sits at x = 60, 30
            // units from its neighbours.
            Vector3 localPosition = new Vector3(ObjectID++ * 30, 0, 0);
            uiObject.Setup(width, height, RenderObjectRoot.transform, localPosition);
            return uiObject;
        }

        public static void RecoveryUIRenderObject(UIRenderObject renderObject)
        {
            renderObject.Free();
            // Free runs before the push, so a pooled rig has no texture or target until its next
            // Setup.
            CachePool.Push(renderObject);
        }
    }
}
