/*
 * Runs single guide steps as an overlay placed over game UI. Each class is bound to its overlay
 * prefab through BindComponent, set up by InitGuideLogicComponents, and ends by setting RetCode
 * and calling Free. GuideLogic_FreeSelect finds a target UI component inside a view and shapes a
 * hit area over it. It replays clicks that land on the target's child adaptors and finishes on the
 * first match. Its drag handlers forward drag input to the target and check the drop against a
 * point or a condition event. GuideLogic_SceneCg covers the screen with a blocking mask and
 * finishes once a configured number of seconds has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    /// <summary>
    /// Guide step that waits for the player to press one of the child adaptors under a configured
    /// target, while a mask and a hit area cover the rest of the view.
    /// </summary>
    public class GuideLogic_FreeSelect : GuideLogic_Base
    {
        /// <summary>
        /// Filled by OnConditionEventBack when a condition event of the matching type arrives. Null
        /// means no answer has come yet, and the end-drag coroutine polls it for that reason.
        /// </summary>
        private GuideLogicConditionEvent _conditionResult;
        protected Canvas SelfCanvas { get; private set; }
        protected GameObject MaskRoot { get; set; }
        protected EventAdaptor MaskEventAdaptor { get; set; }
        protected UnityEngine.UI.Image VisualMask { get; set; }
        protected RectTransform Masker { get; set; }
        protected UnityEngine.UI.RawImage MaskerImg { get; set; }
        /// <summary>
        /// Holds each EventAdaptor object beneath the target, not counting the target itself. A
        /// raycast hit counts only if it lands on one of these objects. Free empties the set.
        /// </summary>
        private HashSet<GameObject> TargetUIComs { get; set; } = new HashSet<GameObject>(16);
        protected EventAdaptor SkipButton { get; set; }
        protected RectTransform EffectRoot { get; set; }
        protected List<Effect> Effectes { get; } = new List<Effect>();

        private SomeViewStatusChange EventData { get; set; }
  
        private View AssginView { get; set; }
  
        /// <summary>
        /// The target adaptor found through uiComPath. Its rect is the shape that the hit area
        /// copies.
        /// </summary>
        private EventAdaptor TargetMaskerUICom { get; set; }
        /// <summary>
        /// The area that actually receives guide clicks. SetRaycastArgs sizes it, and
        /// GetEffectLocalPos uses it as the reference space for "Target" positions.
        /// </summary>
        private EventAdaptor RaycastAdaptor { get; set; }

        /// <summary>
        /// The effect at uiDragEffectIndex in Effectes. It loops through a move hint until Free
        /// detaches it.
        /// </summary>
        private Effect DragEffectTips { get; set; }

        /// <summary>
        /// Resolves the overlay's child parts by path and name. It must run before
        /// InitGuideLogicComponents and Free, because both use these members without null checks.
        /// </summary>
        public override void BindComponent(GameObject root)
        {
            base.BindComponent(root);
            MaskRoot = GameObject.FindByPath("MaskRoot");
            MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
            VisualMask = MaskRoot.FindByType<UnityEngine.UI.Image>("VisualMask");
            Masker = GameObject.FindByType<RectTransform>("Masker");
            MaskerImg = Masker.GetComponent<UnityEngine.UI.RawImage>();
            SkipButton = GameObject.FindByType<EventAdaptor>("SkipButton");
            EffectRoot = GameObject.FindByType<RectTransform>("EffectRoot");
            RaycastAdaptor = GameObject.FindByType<EventAdaptor>("RaycastAdaptor");
            // Gives the overlay its own canvas, so its sortingOrder can be raised above the view's
            // layer without touching the view.
            SelfCanvas = GameObject.GetOrAddComponent<Canvas>();
        }

        public override void InitGuideLogicComponents()
        {
            base.InitGuideLogicComponents();
            
            //引导不完成，不需要初始化View
            if (!GuideGroupEventData.EventIsComplete())
            {
                // A nonzero RetCode marks the step as not finished normally, and Free then tears
                // it down right away.
                RetCode = 65561;
                Free();
                return;
            }

            EventData = GuideGroupEventData.ViewStatus;

            AssginView = UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId);

            // If the view is missing or its root has been destroyed, setup stops before anything
            // is attached.
            if (AssginView == null || !AssginView.ViewRoot)
            {
                return;
            }

            //如果是UI开启引导 并且指引层不是UI上层，则挂到keepUINode节点下
            if (GuideGroupEventData.TableData.keepEvent == GuideEvent.OpenUINode && CurLogicData.maskStatus != 0)
            {
                // When the guide is tied to opening a UI node and the mask is not in mode 0, the
                // overlay goes under keepUINode inside the view. In every other case it goes under
                // the view root.
                GameObject.transform.Attach(
                    AssginView.ViewRoot.FindByPath(GuideGroupEventData.TableData.keepUINode)
                        .transform);
            }
            else
            {
                GameObject.transform.Attach(AssginView.ViewRoot.transform);
            }

            GameObject.transform.SetAsLastSibling();
            // The last sibling slot plus two sorting steps puts the overlay above the view. For
            // example, a layer canvas at order 100 gives the overlay 102.
            SelfCanvas.sortingOrder = UIManager.UILayerRoot[AssginView.LayerType].GetComponent<Canvas>().sortingOrder + 2;
            // maskStatus 0 shows both the mask root and the visual mask. A value of 1 keeps the
            // mask root but hides the visual mask, and 2 hides the whole mask root.
            VisualMask.gameObject.SetActivate(CurLogicData.maskStatus == 0);
            MaskRoot.gameObject.SetActivate(CurLogicData.maskStatus != 2);
            // The handler is added without clearing the old ones first. Free calls ClearEvent on
            // MaskEventAdaptor, so reusing the overlay does not pile up handlers.
            MaskEventAdaptor.onPointerClick += (_, _) => { OnClickBubble(); };
            //跳过按钮
            SkipButton.ClearEvent();
            SkipButton.onPointerClick += OnSkip;
            SkipButton.gameObject.SetActivate(GuideGroupEventData.TableData.allowSkip);

            //目标UI组件赋值
            var startFindNodePoint = AssginView.ViewRoot;
            // When the triggering event names a changed UI node, the search for the target starts
            // there. If nothing is found, it falls back to the whole UI root.
            var eventData = GuideGroupEventData.Event as GuiLogicUINodeStatusChangeEvent;
            if (eventData != null && eventData.changedUINode)
            {
                startFindNodePoint = eventData.changedUINode;
            }

            TargetMaskerUICom = startFindNodePoint.FindByType<EventAdaptor>(CurLogicData.uiComPath);
            if (!TargetMaskerUICom)
            {
                TargetMaskerUICom = UINode.UiRoot.gameObject.FindByType<EventAdaptor>(CurLogicData.uiComPath);
            }

            // A missing target is logged and setup stops here, before the loop below reads
            // TargetMaskerUICom.gameObject.
            if (!TargetMaskerUICom)
            {
                ULogger.Error(0,
                    "@策划 GuideGroup:{0}.{1} UICom Notfound. viewRoot:{2},findNode: {3} ,uiComPath: {4} ",
                    GuideGroupEventData.TableData.id,
                    CurLogicData.id, 
                    AssginView.ViewRoot.transform.GetTransformPath(),
                    startFindNodePoint.transform.GetTransformPath(AssginView.ViewRoot.transform), 
                    CurLogicData.uiComPath);
                return;
            }

            // GetComponentsInChildren also returns the target itself, so the comparison leaves it
            // out. The HashSet ignores duplicates.
            foreach (var uiCompotent in TargetMaskerUICom.gameObject.GetComponentsInChildren<EventAdaptor>())
            {
                if (uiCompotent.gameObject != TargetMaskerUICom.gameObject)
                {
                    TargetUIComs.Add(uiCompotent.gameObject);
                }
            }

            //引导区域设置
            SetRaycastArgs();

            if (VisualMask.gameObject.activeSelf)
            {
                //可视遮罩
                if (CurLogicData.uiClikCondition == 0)
                {
                    // The cut-out is shown and starts animating at once. The texture arrives later
                    // through the callback, and a failed load is only logged, leaving the image
                    // without a texture.
                    Masker.gameObject.SetActive(true);
                    //遮罩贴图加载
                    LoaderMgr.LoadAsync(CurLogicData.maskImg, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
                        LoaderMgr.Priority.UI, true,
                        (code, asset) =>
                        {
                            if (code != 0)
                            {
                                ULogger.Error(0,"{0} Texture {1} loadFaild",
                                    nameof(MaskerImg),CurLogicData.maskImg);
                                return;
                            }
                            MaskerImg.texture = asset as Texture2D;
                        });
                    DoGuideMaskAnim();
                }
            }

            // With no effects configured, EffectRoot is emptied and setup ends here.
            if (CurLogicData.effectIdArray == null || CurLogicData.effectIdArray.Length <= 0)
            {
                EffectRoot.clearChild();
                return;
            }

            var effectCount = CurLogicData.effectIdArray.Length;

            CapList<Action<Action<int>>> funcs = CapacitiblePool<CapList<Action<Action<int>>>>.Alloc(effectCount);

            for (var effectIndex = 0; effectIndex < effectCount; effectIndex++)
            {
                var index = effectIndex;
                funcs.Add(cb =>
                {
                    var effectId = CurLogicData.effectIdArray[index];
                });
            }

            AsyncHelper.Parallel(funcs, OnEffectCreated);
        }

        /// <summary>
        /// Maps a configured position into EffectRoot local space. Type 0 reads source as a world
        /// point, and type 1 uses it as is. Type 2 reads source as local to RaycastAdaptor. Any
        /// other type goes through AdjustScreenPos. For example, type 2 with (0,0) gives the hit
        /// area's pivot, expressed in EffectRoot space.
        /// </summary>
        private Vector2 GetEffectLocalPos(Vector2 source, uint type)
        {
            switch (type)
            {
                case 0: //World
                    return EffectRoot.InverseTransformPoint(source);
                case 1: //Base
                    return source;
                case 2: //Target
                    var worldPoint = RaycastAdaptor.GetComponent<RectTransform>().TransformPoint(source);
                    return EffectRoot.InverseTransformPoint(worldPoint);
                default: //Screen
                    return source.AdjustScreenPos();
            }
        }

        /// <summary>
        /// Shapes RaycastAdaptor from uiClikCondition. A value of 0 follows the target and 1 covers
        /// the screen. Other values leave the rect as it is, but the click handler is still
        /// attached.
        /// </summary>
        private void SetRaycastArgs()
        {
            var uiComRect = TargetMaskerUICom.GetComponent<RectTransform>();
            var raycastAdaptorRect = RaycastAdaptor.GetComponent<RectTransform>();
            if (CurLogicData.uiClikCondition == 0)
            {
                raycastAdaptorRect.pivot = uiComRect.pivot;
                raycastAdaptorRect.anchorMax = uiComRect.anchorMax;
                raycastAdaptorRect.anchorMin = uiComRect.anchorMin;
                // The world position is copied after the pivot and anchors, so the hit area sits
                // on the target even when the two have different parents.
                raycastAdaptorRect.position = uiComRect.position;
                raycastAdaptorRect.sizeDelta = uiComRect.sizeDelta;
                // maskAutoSize takes priority. A 200x80 target becomes 207x85. Otherwise maskType
                // 0 gives a square that is maskRadius on each side, and any other maskType uses
                // maskSizeW by maskSizeH.
                if (CurLogicData.maskAutoSize == 1)
                {
                    raycastAdaptorRect.sizeDelta = uiComRect.sizeDelta + new Vector2(7f, 5f);
                }
                else if (CurLogicData.maskType == 0)
                {
                    raycastAdaptorRect.sizeDelta =
                        new Vector2(CurLogicData.maskRadius, CurLogicData.maskRadius);
                }
                else
                {
                    raycastAdaptorRect.sizeDelta =
                        new Vector2(CurLogicData.maskSizeW, CurLogicData.maskSizeH);
                }
            }
            else if (CurLogicData.uiClikCondition == 1)
            {
                //全屏大小
                raycastAdaptorRect.pivot = Vector2.one / 2;
                raycastAdaptorRect.anchorMax = Vector2.one / 2;
                raycastAdaptorRect.anchorMin = Vector2.one / 2;
                raycastAdaptorRect.anchoredPosition3D = Vector3.zero;
                raycastAdaptorRect.sizeDelta = ScreenExtensions.ScreenArea;
            }
            
            // Added on every call. Free clears RaycastAdaptor's events, so the handler does not
            // stack across runs.
            RaycastAdaptor.onPointerClick += OnTargetComponentClik;
        }

        /// <summary>
        /// Matches Masker to the hit area, which SetRaycastArgs must already have shaped. It then
        /// tweens the scale from 5 down to 1 over half a second, so the cut-out closes in on the
        /// target.
        /// </summary>
        private void DoGuideMaskAnim()
        {
            var uiComRect = RaycastAdaptor.GetComponent<RectTransform>();
            Masker.pivot = uiComRect.pivot;
            Masker.anchorMax = uiComRect.anchorMax;
            Masker.anchorMin = uiComRect.anchorMin;
            Masker.anchoredPosition = uiComRect.anchoredPosition;
            Masker.sizeDelta = uiComRect.sizeDelta;
            Masker.localScale = new Vector3(5, 5, 5);
            Masker.DOScale(Vector3.one, 0.5f);
        }

        private Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
        {
            Vector2 position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world,
                canvas.GetComponent<Camera>(), out position);
            return position;
        }

        #region 事件处理

        /// <summary>
        /// 响应目标组件自身事件
        /// </summary>
        private void OnTargetComponentClik(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            if(CanNotTouch) return;
            // The hit area is shared by both step types, so clicks are ignored unless this is a
            // FreeSelect step.
            if (CurLogicData.funcType != GuideFunc.FreeSelect)
            {
                return;
            }
            List<UnityEngine.EventSystems.RaycastResult> raycastResults = 
                new List<UnityEngine.EventSystems.RaycastResult>(16);
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(data,raycastResults);
            foreach (var result in raycastResults)
            {
                if (TargetUIComs.Contains(result.gameObject))
                {
                    var targetAdapter = result.gameObject.GetComponent<EventAdaptor>();
                    targetAdapter.OnPointerDown(data);
                    targetAdapter.OnPointerUp(data);
                    RetCode = 0; 
                    Free();
                    break;
                }
            }
        }

        /// <summary>
        /// Passes the drag start on to the target and moves the hint effect back to its start
        /// position. For condition-based drags, it clears any earlier answer and starts listening,
        /// so a result can arrive before the drag ends.
        /// </summary>
        private void OnDUIComBeginDrag(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            if(CanNotTouch) return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
            {
                return;
            }
            TargetMaskerUICom.OnPointerDown(data);
            TargetMaskerUICom.OnBeginDrag(data);
            if (DragEffectTips != null)
            {
                DragEffectTips.Stop();
                DOTween.Kill(DragEffectTips.transform);
                DragEffectTips.transform.localPosition = GetEffectLocalPos(
                    CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex],
                    CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
            }

            if (CurLogicData.uiDragCondition >= 1)
            {
                _conditionResult = null;
                EventEmitter.Register(typeof(GuideLogicConditionEvent), OnConditionEventBack);
            }

        }

        /// <summary>
        /// Sends every drag move straight on to the target while a UIComponentDrag step is active.
        /// </summary>
        private void OnUIComDraging(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            if(CanNotTouch) return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
            {
                return;
            }

            TargetMaskerUICom.OnDrag(data);
        }

        private void OnUIComEndDrag(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            if(CanNotTouch) return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
            {
                return;
            }

            TargetMaskerUICom.OnPointerUp(data);
            TargetMaskerUICom.OnEndDrag(data);
            // Runs as a coroutine, so the condition check can wait across frames.
            CoroutineManager.Instance.StartCoroutine(OnDragComEndDragByCoroutine(data));
        }

        private System.Collections.IEnumerator OnDragComEndDragByCoroutine(UnityEngine.EventSystems.PointerEventData data)
        {
            // Mode 0 turns the drop point into UI root local space. It then tests that point
            // against the circle check built from the screen-adjusted uiDragTargetPoint and
            // uiDragTargetRect.
            if (CurLogicData.uiDragCondition == 0)
            {
                var screenPoint2WordPoint = UINode.UiCamera.ScreenToWorldPoint(data.position);
                if (MathExtensions.PointInCircle(UINode.UiRoot.InverseTransformPoint(screenPoint2WordPoint),
                    CurLogicData.uiDragTargetPoint.AdjustScreenPos(),
                    CurLogicData.uiDragTargetRect))
                {
                    RetCode = 0; 
                    Free();
                    yield break;
                }
            }
            else if (CurLogicData.uiDragCondition >= 1)
            {
                // Waits, in real time, for a condition answer for up to 0.3 seconds, then stops
                // listening whatever happened. If a true answer comes at 0.1 seconds, the step
                // finishes. If no answer comes by 0.3 seconds, or the answer is false, the hint
                // replays.
                var startWaitTime = TimerMgr.RealtimeSinceStartup;
                
                yield return new WaitUntil(()=>_conditionResult != null || TimerMgr.RealtimeSinceStartup - startWaitTime > 0.3f);
                EventEmitter.Unregister(typeof(GuideLogicConditionEvent),OnConditionEventBack);
                if (_conditionResult?.condition??false)
                {
                    RetCode = 0; 
                    Free();
                    yield break;
                }
            }
            // Failure path. The hint animation restarts and the visual mask is turned back on, so
            // the player can try again.
            DragEffectTips?.Play();
            DragEffectTips?.PlayAnimation("Start");
            VisualMask.enabled = true;
        }

        private void OnSkip(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            SkipButton.onPointerClick -= OnSkip;
            RetCode = 0; 
            Free();
        }

        /// <summary>
        /// The code argument is ignored. The tip is chosen only if uiDragEffectIndex falls inside
        /// Effectes. For example, with 2 effects an index of 2 selects nothing.
        /// </summary>
        private void OnEffectCreated(int code)
        {
            if (Effectes == null || Effectes.Count <= 0 ||
                CurLogicData.uiDragEffectIndex >= Effectes.Count)
            {
                return;
            }
            
            DragEffectTips = Effectes[CurLogicData.uiDragEffectIndex];
            DragEffectTips.onAnimationEvent += OnAnimationEvent;
        }
        
        /// <summary>
        /// Drives the hint loop. "StartFinish" tweens the tip to the drag target over
        /// uiDragDuration, and when the tween completes it plays "End". "EndFinish" snaps the tip
        /// back and plays "Start" again. The loop repeats until Free detaches the handler.
        /// </summary>
        private void OnAnimationEvent(WorldEventAdaptor adaptor, AnimationEvent ev)
        {
            if (ev.stringParameter == "StartFinish")
            {
                var localPos = GetEffectLocalPos(CurLogicData.uiDragTargetPoint,
                    CurLogicData.uiDragTargetPosType);
                DragEffectTips.transform.DOLocalMove(localPos,CurLogicData.uiDragDuration)
                    .OnComplete(MoveEffectCompleted);
            }

            if (ev.stringParameter == "EndFinish")
            {
                if (DragEffectTips != null)
                {
                    DragEffectTips.PlayAnimation("Start");
                    DragEffectTips.transform.localPosition = GetEffectLocalPos(
                        CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex],
                        CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
                }   
            }
        }
        
        private void MoveEffectCompleted()
        {
            DragEffectTips?.PlayAnimation("End");
        }

        /// <summary>
        /// Accepts only events whose type number equals uiDragCondition. If several arrive before
        /// the coroutine checks, the last one is used.
        /// </summary>
        private void OnConditionEventBack(Event @event)
        {
            var logicEvent = @event as GuideLogicConditionEvent;
            if (logicEvent == null||(int)logicEvent.type != CurLogicData.uiDragCondition)
            {
                return;
            }

            _conditionResult = logicEvent;
        }

        #endregion

        /// <summary>
        /// Releases the effects, then removes tweens and handlers and resets the mask visuals. The
        /// tip is moved back to its start position so the overlay can be reused, and base.Free runs
        /// last.
        /// </summary>
        public override void Free()
        {
            foreach (var effect in Effectes)
            {
                effect.Free();
            }
            Effectes.Clear();
            TargetUIComs.Clear();
            DOTween.Kill(VisualMask.material);
            MaskEventAdaptor.ClearEvent();
            VisualMask.enabled = true;
            Masker.gameObject.SetActive(false);
            MaskerImg.texture = null;
            _conditionResult = null;
            TargetMaskerUICom = null; 
            RaycastAdaptor.ClearEvent();
            if (DragEffectTips != null)
            {
                DOTween.Kill(DragEffectTips.transform);
                DragEffectTips.onAnimationEvent -= OnAnimationEvent;
                DragEffectTips.transform.localPosition = GetEffectLocalPos(
                    CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex], 
                    CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
                DragEffectTips = null;
            }

            base.Free();
        }
    }

    /// <summary>
    /// Guide step that adds no behaviour of its own to GuideLogic_Base.
    /// </summary>
    public class GuideLogic_NavGuide : GuideLogic_Base
    {
        public GuideLogic_NavGuide()
        {
            
        }
    }

    /// <summary>
    /// Guide step that puts a full blocking mask on the Guide layer and finishes after a set time.
    /// </summary>
    public class GuideLogic_SceneCg : GuideLogic_Base
    {
        protected Canvas SelfCanvas { get; private set; }
        
        private SomeViewStatusChange EventData { get; set; }
        protected GameObject MaskRoot { get; set; }
        protected EventAdaptor MaskEventAdaptor { get; set; }
        protected UnityEngine.UI.Empty4Raycast EmptyMask { get; set; }
        
        /// <summary>
        /// Seconds elapsed since InitGuideLogicComponents, advanced once per frame in OnUpdate.
        /// </summary>
        protected float timer;
        
        public override void BindComponent(GameObject root)
        {
            base.BindComponent(root);
            SelfCanvas = GameObject.GetOrAddComponent<Canvas>();
            MaskRoot = GameObject.FindByPath("MaskRoot");
            MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
            EmptyMask = MaskRoot.FindByType<UnityEngine.UI.Empty4Raycast>("EmptyMask");
        }

        public override void InitGuideLogicComponents()
        {
            base.InitGuideLogicComponents();
            
            // Attaches to the shared Guide layer instead of a particular view, two sorting steps
            // above that layer's canvas.
            GameObject.transform.Attach(UIManager.GetUILayerParent(eUILayerType.Guide));
            GameObject.transform.SetAsLastSibling();
            SelfCanvas.sortingOrder = UIManager.GetUILayerParent(eUILayerType.Guide).GetComponent<Canvas>().sortingOrder + 2;
            EmptyMask.gameObject.SetActivate(true);
            MaskRoot.gameObject.SetActivate(true);
            timer = 0;
            // Free removes this subscription, so the step stops ticking once it has finished.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;
        }

        private void OnUpdate(MonoAdaptor monoAdaptor)
        {
            timer += Time.deltaTime;
            // cgId is read as a duration in seconds. With a value of 3, the step finishes on the
            // first frame where timer reaches 3. Because Time.deltaTime is scaled, the countdown
            // stops while timeScale is 0.
            if (timer >= CurLogicData.cgId)
            {
                GuideLogicFinish();
            }
        }

        private void GuideLogicFinish()
        {
            RetCode = 0; 
            Free();
        }
        
        private void OnSkip(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            GuideLogicFinish();
        }

        public override void Free()
        {
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdate;
            base.Free();
        }
    }
}
