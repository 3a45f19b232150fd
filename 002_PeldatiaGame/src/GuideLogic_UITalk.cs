/*
 * Runs a dialogue guide step shown on the guide UI layer. BindComponent finds the masks, masker,
 * skip button and a canvas in the prefab. InitGuideLogicComponents checks the group event, then
 * lifts the step above the guide layer. It also configures masks from maskStatus, enlarges a
 * highlighted view element and can move the camera to an entity. A click on the mask, or the skip
 * button, ends the step with Success through Free, which restores the element and clears handlers.
 */
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    /// <summary>
    /// 引导逻辑-UI-对话-节点
    /// </summary>
    public class GuideLogic_UITalk : GuideLogic_Base
    {
        /// <summary>
        /// Holds a matching condition event when its type equals uiDragCondition; reset in Free.
        /// </summary>
        private GuideLogicConditionEvent _conditionResult = null;
        protected Canvas SelfCanvas { get; private set; }

        protected GameObject MaskRoot { get; set; }
        protected RectTransform Masker { get; set; }
        protected RawImage MaskerImg { get; set; }
        protected EventAdaptor MaskEventAdaptor { get; set; }

        protected Image VisualMask { get; set; }
        protected EventAdaptor SkipButton { get; set; }

        private SomeViewStatusChange EventData { get; set; }

        public override void BindComponent(GameObject root)
        {
            base.BindComponent(root);
            MaskRoot = GameObject.FindByPath("MaskRoot");
            Masker = GameObject.FindByType<RectTransform>("Masker");
            MaskerImg = Masker.GetComponent<RawImage>();
            MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
            VisualMask = MaskRoot.FindByType<Image>("VisualMask");
            SkipButton = GameObject.FindByType<EventAdaptor>("SkipButton");
            // GetOrAddComponent guarantees a Canvas whose sortingOrder can be raised in
            // InitGuideLogicComponents.
            SelfCanvas = GameObject.GetOrAddComponent<Canvas>();
        }

        public override void InitGuideLogicComponents()
        {
            base.InitGuideLogicComponents();
            // An incomplete group event ends the step at once with ConditionNotMeet, before any UI
            // is set up.
            if (!GuideGroupEventData.EventIsComplete())
            {

                RetCode = (int)eGuideRetCode.ConditionNotMeet;
                Free();
                return;
            }

            EventData = GuideGroupEventData.ViewStatus;

            // Parent must be set before SetAsLastSibling so the step draws last within the guide
            // layer.
            GameObject.transform.Attach(UIManager.GetUILayerParent(eUILayerType.Guide));

            // **提高Canvas层级， 提高Guide层 UI 显示覆盖.**
            GameObject.transform.SetAsLastSibling();
            // 提高 Canvas 覆盖. 
            SelfCanvas.sortingOrder = UIManager.GetUILayerParent(eUILayerType.Guide).GetComponent<Canvas>().sortingOrder+2;

            // maskStatus 0 shows both the visual mask and the full-screen mask, 1 only the
            // transparent full-screen mask, 2 neither.
            VisualMask.gameObject.SetActivate(CurLogicData.maskStatus == 0);// 0 半透明遮罩。
            MaskRoot.gameObject.SetActivate(CurLogicData.maskStatus != 2);// 全屏透明遮罩
            // Added on every init of a pooled instance; the ClearEvent in Free keeps handlers from
            // piling up.
            MaskEventAdaptor.onPointerClick += (x, y) => OnClick();

            // Cleared first so a reused instance holds only one skip handler.
            SkipButton.ClearEvent();
            SkipButton.onPointerClick += OnSkip;
            SkipButton.gameObject.SetActivate(GuideGroupEventData.TableData.allowSkip);

            // With maskStatus 0 and a component path, that element in the view guideViewId grows
            // to 1.3 times over 0.4 s; in every other case the masker is hidden.
            if (CurLogicData.maskStatus == 0 && !string.IsNullOrEmpty(CurLogicData.uiComPath))
            {
                var uicom = UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId).ViewRoot.FindByType<EventAdaptor>(CurLogicData.uiComPath);
                if (uicom != null)
                    uicom.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.4f);
            }
            else
            {
                Masker.gameObject.SetActive(false);
            }

            // A nonzero roomAregionId emits a normal zoom toward that entity's position, keeping
            // the camera offset.
            if (CurLogicData.roomAregionId != 0u)
            {
                Entity watchEntity = EntityManager.GetEntityByConfigId(CurLogicData.roomAregionId);
                EventCollection.CameraZoomTargetEvent.targetPos = watchEntity.GameObject.transform.position;
                EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
                EventCollection.CameraZoomTargetEvent.keepOffset = true;
                EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
            }
        }

        /// <summary>
        /// Fits the masker to the element's pivot, position and rect size, starts it at 5 times
        /// scale and shrinks it to 1 over 0.5 s. A 100×40 element starts covering 500×200.
        /// </summary>
        private void DoGuideMaskAnim()
        {
            Masker.gameObject.SetActive(true);
            var uicom = UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId).ViewRoot.FindByType<EventAdaptor>(CurLogicData.uiComPath);
            if (uicom == null)
            {
                // Logs the view path and component path, then returns with the masker still active
                // but not placed.
                ULogger.Error(0, "@策划 GuideGroup:{0}.{1} UICom Notfound. viewRoot:{2} ,uiComPath: {3} ", GuideGroupEventData.TableData.id, CurLogicData.id
                    , UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId).ViewRoot.transform.GetTransformPath(), CurLogicData.uiComPath);
                return;
            }
            var vt = uicom.GetComponent<RectTransform>();
            Masker.pivot = vt.pivot;
            Masker.position = vt.position;
            Masker.sizeDelta = new Vector2(vt.rect.width, vt.rect.height);
            Masker.localScale = new Vector3(5, 5, 5);
            Masker.DOScale(Vector3.one, .5f);
        }

        /// <summary>
        /// Clicks are ignored during a bubble animation; the step completes only when OnClickBubble
        /// returns false.
        /// </summary>
        private void OnClick()
        {
            if (OnBubbleAnimation)
                return;
            if (!OnClickBubble())
            {
                RetCode = (int)eGuideRetCode.Success;
                Free();
            }
        }

        private void OnSkip(EventAdaptor adaptor, UnityEngine.EventSystems.PointerEventData data)
        {
            // Unsubscribed first so further clicks cannot run Free again.
            SkipButton.onPointerClick -= OnSkip;
            RetCode = (int)eGuideRetCode.Success;
            Free();
        }

        private void OnConditionEventBack(Event @event)
        {
            GuideLogicConditionEvent e = @event as GuideLogicConditionEvent;
            if (e != null && (int)e.type == CurLogicData.uiDragCondition)
            {
                _conditionResult = e;
            }
        }

        /// <summary>
        /// Undoes the highlight under the same condition as InitGuideLogicComponents, scaling the
        /// element back to 1 over 0.2 s.
        /// </summary>
        public override void Free()
        {
            // 将不透明遮罩降低透贴恢复
            if (CurLogicData.maskStatus == 0 && !string.IsNullOrEmpty(CurLogicData.uiComPath))
            {
                var uicom = UIManager.GetView((eVIEW_ID)GuideGroupEventData.TableData.guideViewId).ViewRoot.FindByType<EventAdaptor>(CurLogicData.uiComPath);
                if (uicom != null)
                {
                    uicom.DOKill();
                    uicom.transform.DOScale(Vector3.one, 0.2f);
                }
            }
            // Removes the mask click handler added during init, since this instance goes back to
            // the pool.
            MaskEventAdaptor.ClearEvent();
            VisualMask.enabled = true;
            _conditionResult = null;
            base.Free();
        }
    }
}
