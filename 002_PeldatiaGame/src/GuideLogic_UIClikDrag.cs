/*
 * Runs one tutorial step that highlights a UI element inside a view and makes the player click or
 * drag it before the step ends. InitGuideLogicComponents runs after BindComponent. It places this
 * overlay on the view, finds the target EventAdaptor and lays a raycast rect over it. It then
 * loads the mask texture and creates the hint effects in parallel. Input on the raycast rect is
 * passed on to the target. A click count, a drop point inside a circle, or a matching
 * GuideLogicConditionEvent sets RetCode to Success and calls Free. Free undoes every subscription,
 * tween and effect the step set up.
 */
using System.Collections.Generic;
using DG.Tweening;
using Peldatia;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldatia.Game
{
    /// <summary>
    /// ui上点击或者拖拽
    /// </summary>    
    public class GuideLogic_UIClikDrag : GuideLogic_Base
    {
        /// <summary>
        /// Created effects, kept sorted by their index in effectIdArray no matter which load
        /// finishes first, so Effectes[i] pairs with effectPosArray[i].
        /// </summary>
        protected List<Effect> Effectes { get; } = new List<Effect>();

        protected Canvas SelfCanvas { get; private set; }
        protected GameObject MaskRoot { get; set; }

        protected EventAdaptor MaskEventAdaptor { get; set; }
        protected Image VisualMask { get; set; }
        protected RectTransform Masker { get; set; }

        protected RawImage MaskerImg { get; set; }

        protected EventAdaptor SkipButton { get; set; }

        protected RectTransform EffectRoot { get; set; }

        /// <summary>
        /// Set from GuideGroupEventData.ViewStatus during init and not read again in this class.
        /// </summary>
        private SomeViewStatusChange EventData { get; set; }
        private View AssginView { get; set; }
        /// <summary>
        /// The real UI component that receives the forwarded pointer and drag events; cleared to
        /// null in Free.
        /// </summary>
        private EventAdaptor TargetUICom { get; set; }

        /// <summary>
        /// Invisible hit area placed over the target (or over the whole screen) that catches the
        /// player's input before it reaches the target.
        /// </summary>
        private EventAdaptor RaycastAdaptor { get; set; }

        //用于拖拽的动画
        private Effect DragEffectTips { get; set; }

        /// <summary>
        /// Last GuideLogicConditionEvent whose type matched uiDragCondition; null means no answer
        /// yet for the current drag.
        /// </summary>
        private GuideLogicConditionEvent _conditionResult;
        private int _clickTimes = 0;
        /// <summary>
        /// Effect indexes that run in step with Effectes; used only to find the sorted insertion
        /// point for each newly loaded effect.
        /// </summary>
        private readonly List<int> _effectIndexes = new List<int>();


        /// <summary>
        /// Looks up the prefab's child nodes by path or type. It must run before
        /// InitGuideLogicComponents, which uses every one of them. It adds a Canvas to the root if
        /// it has none, so the sorting order can be set later.
        /// </summary>
        public override void BindComponent(GameObject root)
        {
            base.BindComponent(root);
            MaskRoot = GameObject.FindByPath("MaskRoot");
            MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
            VisualMask = MaskRoot.FindByType<Image>("VisualMask");
            Masker = GameObject.FindByType<RectTransform>("Masker");
            MaskerImg = Masker.GetComponent<RawImage>();
            SkipButton = GameObject.FindByType<EventAdaptor>("SkipButton");
            EffectRoot = GameObject.FindByType<RectTransform>("EffectRoot");
            RaycastAdaptor = GameObject.FindByType<EventAdaptor>("RaycastAdaptor");
            SelfCanvas = GameObject.GetOrAddComponent<Canvas>();
        }

        /// <summary>
        /// If the group's trigger event is not complete, the step ends at once with
        /// ConditionNotMeet. If the view is missing, or the target cannot be found, it returns
        /// early and leaves the step without input wiring.
        /// </summary>
        public override void InitGuideLogicComponents()
        {
            base.InitGuideLogicComponents();
            if (GuideGroupEventData.EventIsComplete() == false)
            {
                RetCode = (int)eGuideRetCode.ConditionNotMeet;
                Free();
                return;
            }

            EventData = GuideGroupEventData.ViewStatus;
            AssginView = UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId);
            if (AssginView == null || !AssginView.ViewRoot)
            {
                return;
            }

            // With keepEvent OpenUINode and maskStatus 2, the overlay is parented under the kept
            // node instead of the view root. ignoreLayout stops any layout group on that node from
            // moving or resizing it.
            if (GuideGroupEventData.TableData.keepEvent == GuideEvent.OpenUINode && CurLogicData.maskStatus == 2)
            {
                GameObject.transform.Attach(AssginView.ViewRoot.FindByPath(GuideGroupEventData.TableData.keepUINode).transform);
                GameObject.GetOrAddComponent<LayoutElement>().ignoreLayout = true;
            }
            else
            {
                GameObject.transform.Attach(AssginView.ViewRoot.transform);
            }

            // Last sibling plus a canvas order two above the view's layer canvas draws the overlay
            // over the view; a layer order of 100 gives 102.
            GameObject.transform.SetAsLastSibling();
            SelfCanvas.sortingOrder = UIManager.UILayerRoot[AssginView.LayerType].GetComponent<Canvas>().sortingOrder + 2;

            // maskStatus 0 shows the dark mask image, 2 hides the whole mask root, and any other
            // value keeps the mask root active with its image turned off.
            VisualMask.enabled = CurLogicData.maskStatus == 0;
            MaskRoot.gameObject.SetActivate(CurLogicData.maskStatus != 2);
            // Clicks on the mask outside the hole go to CancelTMPTween; ClearEvent in Free drops
            // this handler.
            MaskEventAdaptor.onPointerClick += (x, y) =>
            {
                CancelTMPTween();
            };
            // Existing handlers are cleared before OnSkip is added, so OnSkip is the only click
            // handler left on the button.
            SkipButton.ClearEvent();
            SkipButton.onPointerClick += OnSkip;
            SkipButton.gameObject.SetActivate(GuideGroupEventData.TableData.allowSkip);

            GameObject changedUINode = AssginView.ViewRoot;
            // A UI-node status change event can name the node that changed; the target path is
            // then looked up under that node instead of the whole view.
            if (GuideGroupEventData.Event is GuiLogicUINodeStatusChangeEvent uiChangEvent)
            {
                if (uiChangEvent.changedUINode)
                    changedUINode = uiChangEvent.changedUINode;
            }

            var path = CurLogicData.uiComPath;

            TargetUICom = changedUINode.FindByType<EventAdaptor>(path);

            // Falls back to searching the whole UI root when the path is not found under the
            // chosen node.
            if (!TargetUICom)
            {
                TargetUICom = UINode.UiRoot.gameObject.FindByType<EventAdaptor>(CurLogicData.uiComPath);
            }

            if (!TargetUICom)
            {
                ULogger.Error(ULogModule.None,
                    "@策划 GuideGroup:{0}.{1} UICom Notfound. viewRoot:{2},findNode: {3} ,uiComPath: {4} ",
                    GuideGroupEventData.TableData.id, CurLogicData.id, AssginView.ViewRoot.transform.GetTransformPath(),
                    changedUINode.transform.GetTransformPath(AssginView.ViewRoot.transform), CurLogicData.uiComPath);
                return;
            }

            // Must run before DoGuideMaskAnim, which copies the raycast rect's layout onto the
            // mask hole.
            SetRaycastArgs();

            // The mask hole and its texture are used only when the dark mask is visible and
            // uiClikCondition is 0.
            if (VisualMask.enabled && CurLogicData.uiClikCondition == 0)
            {
                Masker.gameObject.SetActive(true);
                LoaderMgr.LoadAsync(CurLogicData.maskImg, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
                    LoaderMgr.Priority.HIGHT_PRIORITY, true, (int code, Object asset) =>
                    {
                        if (code != (int)eGuideRetCode.Success)
                        {
                            ULogger.Error(ULogModule.None, "{0} Texture {1} loadFaild", "MaskerImg", CurLogicData.maskImg);
                            return;
                        }

                        MaskerImg.texture = asset as Texture2D;
                    });
                DoGuideMaskAnim();
            }


            if (CurLogicData.effectIdArray != null &&
                CurLogicData.effectIdArray.Length > 0) //处理引导特效，可以有多个，但是不一定的。
            {
                int count = CurLogicData.effectIdArray.Length;
                // Each entry starts one effect load and reports a result code through its
                // callback; AsyncHelper.Parallel is given the whole list with OnEffectCreated as
                // the completion handler.
                var list = CapacitiblePool<CapList<System.Action<System.Action<int>>>>.Alloc(count);
                for (int i = 0; i < count; i++)
                {
                    // Copied into a local so each lambda keeps its own index rather than the
                    // shared loop variable.
                    int effectIndex = i;
                    list.Add((cb) =>
                    {
                        EffectManager.CreateEffect(
                            Table<Tables.tEffectRes>.FindItemByID(CurLogicData.effectIdArray[effectIndex]).path,
                            LayerDefine.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false, false, (effect) =>
                            {
                                if (effectIndex >= CurLogicData.effectIdArray.Length)
                                {
                                    cb((int)eGuideRetCode.ConditionNotMeet);
                                    return;
                                }

                                effect.Canvas = UIManager.GetUILayerParent(eUILayerType.Guide).GetComponent<Canvas>();
                                effect.transform.Attach(EffectRoot, false);
                                if (CurLogicData.delay > 0)
                                {
                                    // With a delay, the effect is parked at local x -2000 until
                                    // the timer in OnEffectCreated moves every effect to its
                                    // configured position.
                                    effect.transform.localPosition = new Vector3(-2000, 0);
                                }
                                else
                                {
                                    effect.transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[effectIndex],
                                    CurLogicData.effectPosType[effectIndex]);
                                }
                                // Sorted insert by effect index. Example: loads that finish in the
                                // order 2, 0, 1 give _effectIndexes [2], then [0,2], then [0,1,2],
                                // and Effectes follows the same order.
                                var pos = 0;
                                while (pos < _effectIndexes.Count && _effectIndexes[pos] < effectIndex)
                                    pos++;
                                _effectIndexes.Insert(pos, effectIndex);
                                Effectes.Insert(pos, effect);
                                cb((int)eGuideRetCode.Success);
                            });
                    });
                }

                AsyncHelper.Parallel(list, OnEffectCreated, true);
            }
            else
            {
                // With no effects configured, any children left under EffectRoot are removed.
                EffectRoot.clearChild();
            }


            // A target that can move or hide needs the raycast rect, effects and overlay
            // visibility re-synced every frame; Free removes this handler.
            if (CurLogicData.followTarget)
            {
                GlobalAdaptor.Instance.monoAdaptor.update += OnUpdatePosition;
            }
        }

        private void CancelTMPTween()
        {
            OnClickBubble();
        }

        /// <summary>
        /// Converts a configured position into EffectRoot's local space. World treats source as a
        /// world point. TargetLocalRelatived uses it unchanged. SelfLocalRelatived treats it as
        /// local to the raycast rect. Any other type goes through AdjustScreenPos.
        /// </summary>
        private Vector2 GetEffectLocalPos(Vector2 source, uint type)
        {
            Vector2 v;
            switch (type)
            {
                case GuideEffectPosType.World:
                    v = EffectRoot.InverseTransformPoint(source);
                    break;
                case GuideEffectPosType.TargetLocalRelatived:
                    v = source;
                    break;
                case GuideEffectPosType.SelfLocalRelatived:
                    var tmp = RaycastAdaptor.GetComponent<RectTransform>().TransformPoint(source);
                    v = EffectRoot.InverseTransformPoint(tmp);
                    break;
                default:
                    v = source.AdjustScreenPos();
                    break;
            }

            return v;
        }

        /// <summary>
        /// TargetRect copies the target's pivot, anchors and world position onto the raycast rect.
        /// Size comes from the target's rect when auto-size is on. Otherwise it is a square of
        /// maskRadius when maskType is 0 (120 gives 120x120), or maskSizeW by maskSizeH. Screen
        /// centers the rect and sizes it to ScreenArea.
        /// </summary>
        private void SetRaycastArgs()
        {
            var targetUIComRect = TargetUICom.GetComponent<RectTransform>();
            var raycastRect = RaycastAdaptor.GetComponent<RectTransform>();
            if (CurLogicData.uiClikCondition == GuideClickCond.TargetRect)
            {
                raycastRect.pivot = targetUIComRect.pivot;
                raycastRect.anchorMax = targetUIComRect.anchorMax;
                raycastRect.anchorMin = targetUIComRect.anchorMin;
                raycastRect.position = targetUIComRect.position;

                //处理遮罩大小
                if (CurLogicData.maskAutoSize == GuideMaskAutoSize.Yes)
                {
                    raycastRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetUIComRect.rect.width);
                    raycastRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetUIComRect.rect.height);
                }
                else
                {
                    if (CurLogicData.maskType == 0)
                        raycastRect.sizeDelta = new Vector2(CurLogicData.maskRadius, CurLogicData.maskRadius);
                    else
                        raycastRect.sizeDelta = new Vector2(CurLogicData.maskSizeW, CurLogicData.maskSizeH);
                }
            }
            else if (CurLogicData.uiClikCondition == GuideClickCond.Screen)
            {
                raycastRect.pivot = Vector2.one / 2;
                raycastRect.anchorMax = Vector2.one / 2;
                raycastRect.anchorMin = Vector2.one / 2;
                raycastRect.anchoredPosition3D = Vector3.zero;
                raycastRect.sizeDelta = ScreenExtensions.ScreenArea;
            }

            // These handlers are added with += and are removed only by RaycastAdaptor.ClearEvent
            // in Free.
            RaycastAdaptor.onPointerClick += OnTargetComponentClik;
            RaycastAdaptor.onBeginDrag += OnDUIComBeginDrag;
            RaycastAdaptor.onDrag += OnUIComDraging;
            RaycastAdaptor.onEndDrag += OnUIComEndDrag;
        }

        /// <summary>
        /// The hole copies the raycast rect's layout and starts at scale 5. It then tweens to scale
        /// 1 over 0.5 seconds, so it closes in on the target.
        /// </summary>
        private void DoGuideMaskAnim()
        {
            var raycastAdaptorRect = RaycastAdaptor.GetComponent<RectTransform>();
            Masker.pivot = raycastAdaptorRect.pivot;
            Masker.anchorMax = raycastAdaptorRect.anchorMax;
            Masker.anchorMin = raycastAdaptorRect.anchorMin;
            Masker.anchoredPosition = raycastAdaptorRect.anchoredPosition;
            Masker.sizeDelta = raycastAdaptorRect.sizeDelta;
            Masker.localScale = new Vector3(5, 5, 5);
            Masker.DOScale(Vector3.one, 0.5f);
        }

        private Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform,
                world, canvas.GetComponent<Camera>(), out Vector2 tmpWordPos);
            return tmpWordPos;
        }

        /// <summary>
        /// Acts only in click steps. Each click is passed to the target as a pointer down and up.
        /// The step ends once the count reaches clickTimes, or on the first click when clickTimes
        /// is 0. With clickTimes 3, the third click ends it.
        /// </summary>
        private void OnTargetComponentClik(EventAdaptor adaptor, PointerEventData data)
        {
            if (CanNotTouch)
                return;
            if (CurLogicData.funcType != GuideFunc.UIComponentClik)
            {
                return;
            }

            _clickTimes++;

            var srcAdaptor = TargetUICom;
            srcAdaptor.OnPointerDown(data);
            srcAdaptor.OnPointerUp(data);
            if (_clickTimes >= CurLogicData.clickTimes || CurLogicData.clickTimes == 0)
            {
                RetCode = (int)eGuideRetCode.Success;
                Free();
            }
        }

        /// <summary>
        /// Starts the real drag on the target. It stops the hint effect, kills its tweens and puts
        /// it back at its start position. For condition-based drags it clears the old result and
        /// starts listening for condition events.
        /// </summary>
        private void OnDUIComBeginDrag(EventAdaptor adaptor, PointerEventData data)
        {
            if (CanNotTouch)
                return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
                return;

            TargetUICom.OnPointerDown(data);
            TargetUICom.OnBeginDrag(data);

            if (DragEffectTips != null)
            {
                DragEffectTips.Stop();
                DOTween.Kill(DragEffectTips.transform, false);
                DragEffectTips.transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex], CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
            }

            if (CurLogicData.uiDragCondition >= GuideDragCond.SecondOne)
            {
                _conditionResult = null;
                EventEmitter.Register(typeof(GuideLogicConditionEvent), OnConditionEventBack);
            }
        }

        private void OnUIComDraging(EventAdaptor adaptor, PointerEventData data)
        {
            if (CanNotTouch)
                return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
                return;
            TargetUICom.OnDrag(data);
        }

        /// <summary>
        /// The target gets its up and end-drag events first; the result is then judged in a
        /// coroutine so that condition-based drags can wait for an answer.
        /// </summary>
        private void OnUIComEndDrag(EventAdaptor adaptor, PointerEventData data)
        {
            if (CanNotTouch)
                return;
            if (CurLogicData.funcType != GuideFunc.UIComponentDrag)
                return;

            TargetUICom.OnPointerUp(data);
            TargetUICom.OnEndDrag(data);
            CoroutineManager.Instance.StartCoroutine(OnDragComEndDragByCoroutine(data));
        }

        private System.Collections.IEnumerator OnDragComEndDragByCoroutine(PointerEventData data)
        {
            // OneOne maps the release point from screen to world through the UI camera, then into
            // UiRoot's local space. It passes only if that point lies in a circle of radius
            // uiDragTargetRect around the adjusted target point.
            if (CurLogicData.uiDragCondition == GuideDragCond.OneOne)
            {
                var dragWordPos = UINode.UiCamera.ScreenToWorldPoint(data.position);
                if (MathExtensions.PointInCircle(UINode.UiRoot.InverseTransformPoint(dragWordPos),
                        CurLogicData.uiDragTargetPoint.AdjustScreenPos(), CurLogicData.uiDragTargetRect))
                {
                    RetCode = (int)eGuideRetCode.Success;
                    Free();
                    yield break;
                }
            }
            else if (CurLogicData.uiDragCondition >= GuideDragCond.SecondOne)
            {
                // Waits in real time until a matching condition event arrives or 0.3 seconds pass,
                // then stops listening either way; a missing result counts as failure.
                float startWaitTime = TimerMgr.RealtimeSinceStartup;
                yield return new WaitUntil(() =>
                {
                    return _conditionResult != null || TimerMgr.RealtimeSinceStartup - startWaitTime > 0.3f;
                });
                EventEmitter.Unregister(typeof(GuideLogicConditionEvent), OnConditionEventBack);

                if (_conditionResult?.condition ?? false)
                {
                    RetCode = (int)eGuideRetCode.Success;
                    Free();
                    yield break;
                }
            }

            //上面的全部没有生效，播放提示动画
            DragEffectTips?.Play();
            // A failed drag restarts the hint animation loop and shows the dark mask again.
            DragEffectTips?.PlayAnimation(GuideDragEffectAnimState.Start, 1);
            VisualMask.enabled = true;
        }

        /// <summary>
        /// Unsubscribes before Free so a second click on the skip button cannot run Free again. A
        /// skip counts as Success.
        /// </summary>
        private void OnSkip(EventAdaptor adaptor, PointerEventData data)
        {
            SkipButton.onPointerClick -= OnSkip;
            RetCode = (int)eGuideRetCode.Success;
            Free();
        }

        /// <summary>
        /// If no effects exist or uiDragEffectIndex is out of range, it returns at once. That also
        /// skips the delayed placement of parked effects. Otherwise the effect at uiDragEffectIndex
        /// becomes the drag hint and its animation events drive the hint loop.
        /// </summary>
        private void OnEffectCreated(int code)
        {
            if (Effectes == null || Effectes.Count <= 0 || CurLogicData.uiDragEffectIndex >= Effectes.Count)
                return;

            if (CurLogicData.delay > 0)
            {
                TimerMgr.StartTimeTick(CurLogicData.delay, (a) =>
                {
                    if (Effectes == null || Effectes.Count <= 0) return;
                    // Effects are indexed in their order in Effectes, which the load callback keeps
                    // in effectIdArray order however the parallel loads finish.
                    for (int i = 0, n = Effectes.Count; i < n; i++)
                    {
                        Effectes[i].transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[i],
                            CurLogicData.effectPosType[i]);
                    }
                });
            }

            DragEffectTips = Effectes[CurLogicData.uiDragEffectIndex];
            DragEffectTips.onAnimationEvent += OnAnimationEvent;
        }

        /// <summary>
        /// Hint loop: Start finishing tweens the effect to the drag target over uiDragDuration. The
        /// end of that move plays End. End finishing plays Start again from the effect's start
        /// position.
        /// </summary>
        private void OnAnimationEvent(WorldEventAdaptor adaptor, AnimationEvent ev)
        {
            if (ev.stringParameter == GuideDragEffectAnimState.StartFinish)
            {
                Vector2 dragPos = GetEffectLocalPos(CurLogicData.uiDragTargetPoint, CurLogicData.uiDragTargetPosType);
                DragEffectTips.transform.DOLocalMove(dragPos, CurLogicData.uiDragDuration).OnComplete(MoveEffectCompleted);
            }

            if (ev.stringParameter == GuideDragEffectAnimState.EndFinish && DragEffectTips != null)
            {
                DragEffectTips.PlayAnimation(GuideDragEffectAnimState.Start, 1);
                DragEffectTips.transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex], CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
            }
        }

        private void MoveEffectCompleted()
        {
            DragEffectTips?.PlayAnimation(GuideDragEffectAnimState.End, 1);
        }

        /// <summary>
        /// Keeps only condition events whose type, as an int, equals uiDragCondition; others are
        /// ignored.
        /// </summary>
        private void OnConditionEventBack(Event @event)
        {
            if (@event is GuideLogicConditionEvent logicEvent)
            {
                if ((int)logicEvent.type == CurLogicData.uiDragCondition)
                {
                    _conditionResult = logicEvent;
                }
            }
        }

        /// <summary>
        /// Runs every frame while followTarget is set. It repeats the raycast layout, places every
        /// effect at its configured position, and turns the overlay on or off to match whether the
        /// target is active in the hierarchy.
        /// </summary>
        private void OnUpdatePosition(MonoAdaptor monoAdaptor)
        {
            var targetUIComRect = TargetUICom.GetComponent<RectTransform>();
            var raycastRect = RaycastAdaptor.GetComponent<RectTransform>();
            if (CurLogicData.uiClikCondition == GuideClickCond.TargetRect)
            {
                raycastRect.pivot = targetUIComRect.pivot;
                raycastRect.anchorMax = targetUIComRect.anchorMax;
                raycastRect.anchorMin = targetUIComRect.anchorMin;
                raycastRect.position = targetUIComRect.position;
                raycastRect.sizeDelta = targetUIComRect.sizeDelta;

                //处理遮罩大小
                if (CurLogicData.maskAutoSize == GuideMaskAutoSize.Yes)
                {
                    raycastRect.sizeDelta = targetUIComRect.sizeDelta;
                }
                else
                {
                    if (CurLogicData.maskType == 0)
                        raycastRect.sizeDelta = new Vector2(CurLogicData.maskRadius, CurLogicData.maskRadius);
                    else
                        raycastRect.sizeDelta = new Vector2(CurLogicData.maskSizeW, CurLogicData.maskSizeH);
                }
            }
            else if (CurLogicData.uiClikCondition == GuideClickCond.Screen)
            {
                raycastRect.pivot = Vector2.one / 2;
                raycastRect.anchorMax = Vector2.one / 2;
                raycastRect.anchorMin = Vector2.one / 2;
                raycastRect.anchoredPosition3D = Vector3.zero;
                raycastRect.sizeDelta = ScreenExtensions.ScreenArea;
            }

            for (int i = 0; i < Effectes.Count; i++)
            {
                Effectes[i].transform.localPosition =
                    GetEffectLocalPos(CurLogicData.effectPosArray[i], CurLogicData.effectPosType[i]);
            }

            if (TargetUICom.gameObject.activeInHierarchy != GameObject.activeSelf)
            {
                GameObject.SetActivate(TargetUICom.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Tears the step down in reverse. It unhooks the update handler, frees and clears the
        /// effects and kills the mask tweens. It resets the mask and hole and clears the input
        /// handlers. It returns the drag hint to its start position before dropping it, then hands
        /// over to the base Free.
        /// </summary>
        public override void Free()
        {
            if (CurLogicData.followTarget)
                GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdatePosition;

            _clickTimes = 0;

            for (var i = 0; i < Effectes.Count; i++)
            {
                Effectes[i].Free();
            }

            Effectes.Clear();
            _effectIndexes.Clear();

            DOTween.Kill(VisualMask.material);
            MaskEventAdaptor.ClearEvent();
            VisualMask.enabled = true;
            Masker.gameObject.SetActive(false);
            MaskerImg.texture = null;
            CancelTMPTween();
            _conditionResult = null;
            TargetUICom = null;
            RaycastAdaptor.ClearEvent();

            if (DragEffectTips != null)
            {
                DOTween.Kill(DragEffectTips.transform, false);
                DragEffectTips.onAnimationEvent -= OnAnimationEvent;
                DragEffectTips.transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex], CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
                DragEffectTips = null;
            }

            base.Free();
        }
    }
}
