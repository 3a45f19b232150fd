/*
 * Finds or creates the main UI objects once, on first access, and exposes them as static
 * properties. The static constructor takes the first root object of the active scene whose name
 * contains "Root", and reads its Canvas and that canvas's worldCamera. It then looks for the
 * direct children "UIRoot", "EventSystem" and "PoolRoot", creating any that is absent.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Peldatia.Framework;

namespace Peldatia.FirmWare
{
    public static class UINode
    {
        public static Camera UiCamera { get; private set; }
        public static RectTransform UiRoot { get; private set; }
        public static Canvas MainCanvas { get; private set; }
        public static EventSystem EventSystem { get; private set; }
        public static RectTransform PoolRoot { get; private set; }

        static UINode()
        {
            Scene scene = SceneManager.GetActiveScene();
            GameObject[] rootGos = scene.GetRootGameObjects();
            GameObject root = null;
            foreach (var go in rootGos)
            {
                // A substring match, so the first root in scene order with "Root" anywhere in its
                // name wins.
                if (go.name.Contains("Root"))
                {
                    root = go;
                    break;
                }
            }
            Assert.IsTrue(root != null, "can not find main canvas root");
            MainCanvas = root.GetComponent<Canvas>();
            UiCamera = UINode.MainCanvas.worldCamera;
            Transform nodeTransform = root.transform.Find("UIRoot");
            if (nodeTransform == null)
            {
                var uiGo = new GameObject("UIRoot");
                uiGo.layer = LayerDefine.UI;
                UiRoot = uiGo.AddComponent<RectTransform>();
                // Parented without keeping world position, then anchored to both corners with zero
                // size so it stretches over the canvas.
                UiRoot.SetParent(root.transform, false);
                UiRoot.anchorMin = Vector2.zero;
                UiRoot.anchorMax = Vector2.one;
                UiRoot.sizeDelta = Vector2.zero;
            }
            else UiRoot = nodeTransform.gameObject.GetComponent<RectTransform>();
            Transform eventSystemTransform = root.transform.Find("EventSystem");
            if (eventSystemTransform == null)
            {
                var eventGo = new GameObject("EventSystem");
                EventSystem = eventGo.AddComponent<EventSystem>();
                // The input module lets the new EventSystem turn input into UI events.
                eventGo.AddComponent<StandaloneInputModule>();
                eventGo.transform.SetParent(root.transform);
            }
            else EventSystem = eventSystemTransform.gameObject.GetComponent<EventSystem>();
            Transform poolRootTransform = root.transform.Find("PoolRoot");
            if (poolRootTransform == null)
            {
                var poolRootGo = new GameObject("PoolRoot");
                PoolRoot = poolRootGo.AddComponent<RectTransform>();
                PoolRoot.SetParent(root.transform);
                // Placed at z -5000 and kept inactive, so objects parked under it are neither
                // drawn nor updated.
                PoolRoot.localPosition = new Vector3(0, 0, -5000);
                PoolRoot.gameObject.SetActive(false);
            }
            else PoolRoot = poolRootTransform.gameObject.GetComponent<RectTransform>();
            return;
        }
    }
}
