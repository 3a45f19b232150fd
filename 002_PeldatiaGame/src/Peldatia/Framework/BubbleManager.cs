/*
 * Manages pooled staff bubble objects that are drawn inside one shared bubble view. Init first
 * warms a pool of eight bubble prefabs. It then creates and shows the bubble view, stores its root
 * as the parent for new bubbles, and hooks update and late-update handlers onto the global
 * adaptor. Alloc takes a bubble from the pool, fills it and parents it, while Free and FreeAll
 * hand bubbles back to the pool. A static list shared by allocation, the frame handlers and
 * freeing decides which bubbles are ticked each frame.
 */
using System;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Game;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Framework
{
    public class BubbleManager
    {
        /// <summary>
        /// Becomes true only after the pool has loaded and the bubble view has been created, shown
        /// and hooked into the frame loop; viewRoot and bubbleRoot are usable from then on.
        /// </summary>
        public static bool IsBubbleInitFinish { get; private set; } = false;
        private static string _bubblePath = "UI/Unit/Tip/StaffBubble.prefab";
        
        public const string Name = "BubbleManager";
        public static Transform viewRoot;
        public static RectTransform bubbleRoot;
        /// <summary>
        /// Bubbles ticked by the update and late-update handlers; the initial capacity of 36 avoids
        /// early regrowth.
        /// </summary>
        private static List<BubbleMsg> _bubbleMsgList = new List<BubbleMsg>(36);
        private static UIStaffBubbleView _uiStaffBubbleView;
        
        public static void Init(Action<int> callBack)
        {
            // The view reference doubles as the initialised flag: once it is set, later calls skip
            // pool and view creation and report success at once.
            if (_uiStaffBubbleView == null)
            {
                //对象池初始化一个BubbleMsg
                GameObjectPool.InitPool(_bubblePath,
                    8,
                    LoadingSetting.Instance.GetLoadEffect,
                    LoaderMgr.Priority.UI,
                    LoaderMgr.Channel.UI,
                    GameObjectPoolInflationType.Increment,
                    OnLoadFinish);
            }
            else
            {
                callBack.Invoke((int)LocalCode.SUCCESS);
            }

            //跑到这个方法的回调时，初始化状态为 初始化
            void OnLoadFinish(int code)
            {
                // Runs as the pool's load callback, so the view is created only after the prefab
                // pool exists, and the caller's callback fires only after the view is shown and
                // the frame handlers are attached.
                UIManager.CreateView(eVIEW_ID.STAFFBUBBLE_VIEW, view =>
                {
                    _uiStaffBubbleView = view as UIStaffBubbleView;
                    UIManager.ShowView(_uiStaffBubbleView.Uuid);
                    viewRoot = _uiStaffBubbleView.root;
                    bubbleRoot = viewRoot.GetComponent<RectTransform>();
                    IsBubbleInitFinish = true;
                    // The handlers are attached here, so listed bubbles are ticked only once
                    // initialisation has finished.
                    SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnBubbleUpdate;
                    SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.lateUpdate += OnBubbleLateUpdate;

                    callBack.Invoke((int)LocalCode.SUCCESS);
                });
            }
            
            
        }

        /// <summary>
        /// （从对象池拿出一个BubbleMsg）默认情况下的创建Bubble，提供锚点、背景氛围、文本
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="bubblePos"></param>
        /// <param name="sprite"></param>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static BubbleMsg Alloc(Transform trans, BubblePos bubblePos, Sprite sprite, string txt = null)
        {
            // Relies on Init having finished, since viewRoot is only assigned in its view
            // callback.
            var bubbleMsg = GameObjectPool.Allocate(_bubblePath).GetOrAddComponent<BubbleMsg>();
            //将文字、氛围、BubblePos暂存、trans id
            bubbleMsg.SetData(trans, (uint)bubblePos, sprite, txt);
            bubbleMsg.transform.Attach(viewRoot);

            return bubbleMsg;
        }

        /// <summary>
        /// （从对象池拿出一个BubbleMsg）指定节点下（一般是指定节点下某个UI）的创建Bubble
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static BubbleMsg Alloc(Transform trans, Transform parentNode = null)
        {
            var bubbleMsg = GameObjectPool.Allocate(_bubblePath).GetOrAddComponent<BubbleMsg>();
            // Registered so the frame handlers tick this bubble and FreeAll can return it.
            _bubbleMsgList.Add(bubbleMsg);
            bubbleMsg.SetData(trans);

            if (parentNode == null)
            {
                bubbleMsg.transform.Attach(viewRoot);
            }
            else
            {
                bubbleMsg.transform.Attach(parentNode);
            }

            // Reset after reparenting so the bubble sits at the origin of whichever parent was
            // chosen rather than where the pooled object last was.
            bubbleMsg.transform.localPosition = Vector3.zero;

            return bubbleMsg;
        }

        public static void SetClickEvent(BubbleMsg bubble, Action<EventAdaptor, PointerEventData> action)
        {
        }

        /// <summary>
        /// Ticks each listed bubble with both scaled and unscaled frame time; the list must not
        /// change during this loop, because List enumeration throws when it is modified.
        /// </summary>
        private static void OnBubbleUpdate(MonoAdaptor adaptor)
        {
            foreach (var bubbleMsg in _bubbleMsgList)
            {
                bubbleMsg.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        private static void OnBubbleLateUpdate(MonoAdaptor adaptor)
        {
            foreach (var bubbleMsg in _bubbleMsgList)
            {
                bubbleMsg.OnLateUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        public static void Free(BubbleMsg bubble)
        {
            // Removed from the ticked list before recycling, so the frame handlers do not reach an
            // object the pool has taken back.
            _bubbleMsgList.Remove(bubble);
            bubble.FreeBubble();
            GameObjectPool.Recycle(bubble.gameObject);
        }

        public static void FreeAll()
        {
            // Free is not called here because it removes from the list being enumerated; the list
            // is cleared once after the loop instead.
            foreach (var bubble in _bubbleMsgList)
            {
                bubble.FreeBubble();
                GameObjectPool.Recycle(bubble.gameObject);
            }
            _bubbleMsgList.Clear();
        }
    }
}
