/*
 * Drives one step of a guide group and holds what every concrete step shares: its table row, bound
 * UI object, finish callback and return code. SetLogicData must come before
 * InitGuideLogicComponents, which reads the row and starts a finish ticker, an input lock, an
 * optional speech bubble, and time scale and scene time changes. Free undoes these, returns the
 * object to the pool and reports RetCode. Free is reached from BreakLogic, from WaitFinish once
 * the group is recorded as finished, or from a subclass.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public abstract class GuideLogic_Base
    {
        /// <summary>
        /// Uses Unity's object-to-bool conversion, so this is false before BindComponent and also
        /// after the bound object has been destroyed.
        /// </summary>
        public bool IsInit => (bool)GameObject;
        protected MonoAdaptor MonoAdaptor { get; private set; }
        protected GuideGroupEventRecord GuideGroupEventData { get; private set; }
        protected Tables.tGuideLogic CurLogicData { get; private set; }
        protected GuideModel GuideModel { get; private set; }
        public GameObject GameObject { get; private set; }
        
        protected Action<int> OnGuideFinish { get; set; }
        protected List<ulong> AudioPlayIds { get; set; } = new();
        /// <summary>
        /// Free passes this to OnGuideFinish. It holds its default unless something sets it:
        /// WaitFinish sets 0 and BreakLogic sets its own value. Free restores the default after
        /// reporting.
        /// </summary>
        protected int RetCode
        {
            get;
            set;
        } = 65536;

        private long _waitFinishTick;
        /// <summary>
        /// True from SetLogicData until the false-click delay ends, so subclasses can use it to
        /// ignore early taps.
        /// </summary>
        protected bool CanNotTouch;
        protected bool OnBubbleAnimation;
        private GuideBubble _guideBubble;
        
        protected GuideLogic_Base()
        {
            GuideModel = (GamePlayer.MainPlayer.GetModel(typeof(GuideModel)) as GuideModel);
        }

        public void SetLogicData(GuideGroupEventRecord eventRecord, Tables.tGuideLogic logicCfg, Action<int> onGuideFinishCallback)
        {
            CurLogicData      = logicCfg;
            GuideGroupEventData = eventRecord;
            OnGuideFinish     = onGuideFinishCallback;
            CanNotTouch       = true;
        }

        public virtual void BindComponent(GameObject instance)
        {
            GameObject = instance;
            MonoAdaptor = GameObject.GetOrAddComponent<MonoAdaptor>();
        }

        public virtual void InitGuideLogicComponents()
        {
            // Starts the ticker that runs WaitFinish, so the step can end by itself once the group
            // is marked finished elsewhere. The id is kept for Free.
            _waitFinishTick = TimerMgr.StartTimeTick(0.5f, WaitFinish, (x) => WaitFinish(x),null,1,0.5f,false,true).TickId;
            
            // Delays of 0.1 seconds or less release input at once. For example, 0.05 unlocks
            // immediately, while 0.8 keeps CanNotTouch true for 0.8 seconds.
            if (CurLogicData.avoidFalseClickTime > 0.1f)
            {
                TimerMgr.StartTimeTick(CurLogicData.avoidFalseClickTime,(x) => CanNotTouch = false );
            }
            else
            {
                CanNotTouch = false;
            }
            
            LoadAndShowBubble();

            if (CurLogicData.accelerate != 0)
            {
                Time.timeScale = CurLogicData.accelerate;
            }
            if (CurLogicData.startTime != null && CurLogicData.startTime.Length == 2)
            {
                GameTimerManager.Instance.SetCustomSceneTime(CurLogicData.startTime[0], CurLogicData.startTime[1]);
            }

            EventCollection.HomepageStateChangeEvent.state = CurLogicData.mainUi;
            EventEmitter.Emit(EventCollection.HomepageStateChangeEvent);
        }

        protected void LoadAndShowBubble()
        {
            OnBubbleAnimation = false;
            // bubbleType 0 means no bubble. Any other value picks the prefab; for example, 3 loads
            // UI/Unit/Guide/BubbleTextBg3.prefab.
            if (CurLogicData.bubbleType != 0)
            {
                OnBubbleAnimation = true;
                LoaderMgr.LoadAsync( $"UI/Unit/Guide/BubbleTextBg{(int)CurLogicData.bubbleType}.prefab", LoadingSetting.Instance.GetLoadUi,LoaderMgr.Channel.UI,LoaderMgr.Priority.UI,false, (x,y) =>
                {
                    // A first callback argument of 0 is treated as a successful load. The bubble
                    // is attached under the step's object, so BindComponent must already have run.
                    if (x == 0)
                    {
                        GameObject bubbleGo = LoaderMgr.InstanceSync(y) as GameObject;
                        _guideBubble = new GuideBubble();
                        bubbleGo.transform.Attach(GameObject.transform);
                        _guideBubble.BindCompoment(bubbleGo);
                        _guideBubble.InitCompoment(CurLogicData);
                        // With animation 1, the bubble's height grows from 0 over 0.15 seconds
                        // while it fades in over 0.3 seconds, starting after CurLogicData.delay.
                        // OnBubbleAnimation clears when the sequence completes.
                        if (CurLogicData.animation == 1)
                        {
                            _guideBubble.GameObject.transform.localScale = new Vector3(1,0,1);
                            CanvasGroup canvasGroup = _guideBubble.GameObject.GetComponent<CanvasGroup>();
                            canvasGroup.alpha = 0;
                            Sequence tweenSequence = DOTween.Sequence();
                            tweenSequence.Append(DOTween.To(() => _guideBubble.GameObject.transform.localScale, (value) =>
                                {
                                    _guideBubble.GameObject.transform.localScale = value;
                                }, Vector3.one, 0.15f))
                                .Join(canvasGroup.DOFade(1f,0.3f));
                            tweenSequence.OnComplete(() => OnBubbleAnimation = false).SetAutoKill().SetDelay(CurLogicData.delay);
                        }
                        else
                        {
                            OnBubbleAnimation = false;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns true when the bubble used the click, either to finish the current typing tween
        /// or to move to the next text. Returns false when there is no bubble or all text has been
        /// shown, so the caller can then act on the click itself.
        /// </summary>
        protected bool OnClickBubble()
        {
            if (_guideBubble != null)
            {
                if (_guideBubble.BubbleTweening())
                {
                    _guideBubble.SkipOneTMPTween();
                    return true;
                }
                // 全部打字完成
                if (_guideBubble.IsAllTextFinish())
                {
                    return false;
                }
                _guideBubble.PlayNext();

                return true;
            }

            return false;
        }
        
        public void BreakLogic()
        {
            RetCode = 65562;
            Free();
        }

        public virtual void Free()
        {
            if (CurLogicData.accelerate != 0)
            {
                Time.timeScale = 1;
            }
            
            if (CurLogicData.endTime != null && CurLogicData.endTime.Length == 2)
            {
                GameTimerManager.Instance.SetCustomSceneTime(CurLogicData.endTime[0], CurLogicData.endTime[1]);
            }
            
            if (_guideBubble != null)
            {
                _guideBubble.Free();
                _guideBubble = null;
            }
            
            TickInfoBase ticker = TimerMgr.GetTicker(_waitFinishTick);
            _waitFinishTick = 0;
            if (ticker != null)
            {
                TimerMgr.UnlockTicker(ticker.TickId);
                TimerMgr.CancelTicker(ticker.TickId);
            }
            
            // Only sounds that are still playing are stopped. The list is then set to null, so a
            // repeated Free skips this block through the null check.
            if (AudioPlayIds?.Count > 0)
            {
                for (int i = 0, iMax = AudioPlayIds.Count; i < iMax; ++i)
                {
                    if (AudioManager.SoundIsPlaying(AudioPlayIds[i]))
                    {
                        AudioManager.Stop(AudioPlayIds[i]);
                    }
                }

                AudioPlayIds = null;
            }

            // Moves the object under the pool root and hands this instance back to
            // GuideLogicFactory under its funcType. OnGuideFinish then receives RetCode before it
            // is reset.
            GameObject.transform.Attach(UINode.PoolRoot);
            GuideLogicFactory.FreeGuideLogic(CurLogicData.funcType, this);
            OnGuideFinish?.Invoke(RetCode);
            RetCode = 65536;
        }
        
        private void WaitFinish(TickInfoBase tickInfoBase)
        {
            if (GuideModel.GuideData.finishedGuideGroupIds.Contains(GuideGroupEventData.TableData.id))
            {
                RetCode = 0;
                Free();
            }
        }
    }
}
