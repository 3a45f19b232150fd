/*
 * Guide step that keeps the camera on a scene target until a matching end event arrives.
 * BindComponent subscribes to GuideSceneEndEvent and finds the mask parts.
 * InitGuideLogicComponents takes the target from the group's GuideSceneStartEvent and emits a
 * camera follow event on each update of the global MonoAdaptor. It also plays the row's timed NPC
 * talk lines one after another. Free removes these subscriptions and clears the camera target
 * before the base cleanup reports the result.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldatia.Game
{
    /// <summary>
    /// 关卡内引导用的 Follow目标 直到目标结束
    /// </summary>  
    public class GuideLogic_Follow : GuideLogic_Base
    {
        private SomeViewStatusChange EventData { get; set; }
        protected Canvas SelfCanvas { get; private set; }
        protected GameObject MaskRoot { get; set; }
        protected EventAdaptor MaskEventAdaptor { get; set; }
        protected Image VisualMask { get; set; }
        
        Entity _target;
        private Tables.SceneEventType _sceneEvent;

        private int _carzyTalkIndex;
        TimeTickInfo _timeTickInfo; 

        public override void BindComponent(GameObject root)
        {
            base.BindComponent(root);
            EventEmitter.Register(typeof(GuideSceneEndEvent), EndByEvent);
            SelfCanvas = GameObject.GetOrAddComponent<Canvas>();

            MaskRoot = GameObject.FindByPath("MaskRoot");
            MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
            VisualMask = MaskRoot.FindByType<Image>("VisualMask");
        }

        public override void InitGuideLogicComponents()
        {
            base.InitGuideLogicComponents();
            GameObject.transform.Attach(UIManager.GetUILayerParent(eUILayerType.Guide));
            GameObject.transform.SetAsLastSibling();
            // Places this canvas two sorting orders above the guide layer's canvas so it draws
            // over that layer.
            SelfCanvas.sortingOrder = UIManager.GetUILayerParent(eUILayerType.Guide).GetComponent<Canvas>().sortingOrder + 2;
            
            // maskStatus 1 shows the dark mask, and 2 deactivates the whole mask root. Any other
            // value keeps the root catching clicks with no visible mask; for example, 0 gives an
            // invisible click catcher.
            VisualMask.gameObject.SetActivate(CurLogicData.maskStatus == 1);
            MaskRoot.gameObject.SetActivate(CurLogicData.maskStatus != 2);
            MaskEventAdaptor.onPointerClick += (x, y) => OnClickBubble();


            if (VisualMask.gameObject.activeSelf)
            {
                // With animation 1, the mask starts opaque black and fades to transparent over one
                // second after a 0.9 second delay.
                if (CurLogicData.animation == 1)
                {
                    VisualMask.color = new Color(0, 0, 0, 1);
                    VisualMask.DOFade(0, 1f).SetDelay(0.9f).SetEase(Ease.OutSine);
                }
                else
                {
                    VisualMask.color = new Color(0, 0, 0, 0);
                }
            }
            _target = (GuideGroupEventData.Event as GuideSceneStartEvent).target;
            _sceneEvent = (GuideGroupEventData.Event as GuideSceneStartEvent).sceneEventType;
            // Called once directly so the camera targets the entity before the first update
            // callback.
            OnUpdate(null);
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdate;

            _carzyTalkIndex = 0;
            StartCrazyTalk();
        }

        void StartCrazyTalk()
        {
            if (CurLogicData.CrazyTalk != null)
            {
                // Each entry holds two times in milliseconds, divided by 1000 for the timer (1500
                // becomes 1.5 seconds), and a talk id in config[2]. The first callback shows that
                // talk on the target if it is an NPC. The second hides it and starts the next
                // entry until the array runs out.
                uint[] config = CurLogicData.CrazyTalk[_carzyTalkIndex];
                _timeTickInfo = TimerMgr.StartTimeTick(config[0] / 1000f, (x) =>
                {
                    EntityNPC entityNpc = _target as EntityNPC;
                    if (entityNpc != null)
                    {
                        entityNpc.ShowTalk(true, config[2]);
                    }
                }, (x) =>
                {
                    EntityNPC entityNpc = _target as EntityNPC;
                    if (entityNpc != null)
                    {
                        entityNpc.ShowTalk(false, config[2]);
                    }

                    _carzyTalkIndex++;
                    if (_carzyTalkIndex < CurLogicData.CrazyTalk.Length)
                    {
                        StartCrazyTalk();
                    }
                }, null, 1, config[1]/1000f, false, false);
            }
        }

        void OnUpdate(MonoAdaptor monoAdaptor)
        {
            if (_target != null)
            {
                EventCollection.CameraFollowTargetEvent.target = _target.GameObject.transform;
                EventCollection.CameraFollowTargetEvent.offset = new Vector2(5f,-5f);
                EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
            }

        }

        void EndByEvent(Event @event = null)
        {
            bool isOk = false;
            // Other end events are ignored, so the step keeps running until one arrives whose
            // sceneEventType equals the row's endEvent.
            if ((@event as GuideSceneEndEvent).sceneEventType == CurLogicData.endEvent)
            {
                isOk = true;
            }

            if (isOk)
            {
                GuideLogicFinish();
            }
        }

        void GuideLogicFinish()
        {
            RetCode = 0;
            Free();
        }

        void OnSkip(EventAdaptor adaptor, PointerEventData data)
        {
            GuideLogicFinish();
        }

        public override void Free()
        {
            // Unhooks the mask clicks, talk timer, update hook and end-event subscription before
            // base.Free, which invokes the finish callback and pools this instance. The camera
            // event is emitted once more with a null target and unResumeZoom false.
            MaskEventAdaptor.ClearEvent();
            if (_timeTickInfo != null)
            {
                TimerMgr.CancelTicker(_timeTickInfo.TickId);
            }
            EventCollection.CameraFollowTargetEvent.target = null;
            EventCollection.CameraFollowTargetEvent.unResumeZoom = false;
            EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdate;
            EventEmitter.Unregister(typeof(GuideSceneEndEvent), EndByEvent);
            _target = null;
            base.Free();
            
        }
    }
}
