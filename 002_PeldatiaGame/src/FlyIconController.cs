/*
 * Plays currency fly-icon animations in response to DisplayFlyIconEvent. The handler locks input
 * and opens the FlyRes system; if the view does not exist yet, it queues the animation as a
 * closure and creates the view only once, then runs the queue when creation finishes. Each
 * animation takes an inactive FlyItemGroup from the diamond or icon pool, cloning a new one when
 * none is free. It turns screen points into view-local points and runs a DOTween sequence over the
 * start, mid and end effects. When the sequence completes, the group is hidden and a bag-change
 * event for cash or diamonds is emitted.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    public class FlyIconController : Controller
    {
        /// <summary>
        /// Animations waiting for the view to be created. They run in order and are then cleared.
        /// </summary>
        private List<Action> _listFlyIconWait = new List<Action>(4);
        private readonly string _effectPath = "Effect/Prefabs/effect_taskmoney";
        private UIFlyIconView _uIFlyIconView;
        /// <summary>
        /// Set once view creation has begun, so events that arrive while it is pending only add to
        /// the queue.
        /// </summary>
        private bool _isCreateFlyIconView;
        /// <summary>
        /// Holds only the most recent sequence; each new animation overwrites it.
        /// </summary>
        private Sequence _sequence;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(DisplayFlyIconEvent), OnDisplayFlyIconEvent);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
        }
        
        public override void OnExited()
        {
            base.OnExited();
        }

        private void DisplayFlyIcon(uint sourceId, Vector3 startPos, Vector3 endPos)
        {
            FlyItemGroup go = CommonGetFlyIcon(sourceId);

            Vector2 startInBigAnimatorPosition = Vector3.zero;
            // A zero start point means "start at the view's local origin".
            if (startPos!= Vector3.zero)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_uIFlyIconView.RectTrans, startPos, UINode.UiCamera, out startInBigAnimatorPosition);
            }
            else
            {
                startInBigAnimatorPosition = Vector3.zero;
            }
            Vector2 endInBigAnimatorPosition = Vector3.zero;
            if (endPos != Vector3.zero)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_uIFlyIconView.RectTrans, endPos, UINode.UiCamera, out endInBigAnimatorPosition);
            }
            else
            {
                // A zero end point means "fly to the home page's money or diamond label",
                // converted into the home page root's space. Any other source keeps an end of
                // zero.
                var follower = UIManager.GetView<UIHomePageView>(0);
                var rectTs = follower.ViewRoot.GetComponent<RectTransform>();
                if (sourceId == BagController.GetCashSourceId())
                {
                    Vector2 pos = UINode.UiCamera.WorldToScreenPoint(follower.tx_money.transform.position);
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTs, pos, UINode.UiCamera, out endInBigAnimatorPosition);
                }
                else if (sourceId == BagController.GetDiamondSourceId())
                {
                    var screenPos = RectTransformUtility.WorldToScreenPoint(UINode.UiCamera, follower.tx_diamond.transform.position);
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTs, screenPos, UINode.UiCamera, out endInBigAnimatorPosition);
                }
            }

            go.ResetPosition(startInBigAnimatorPosition, endInBigAnimatorPosition);
            go.startEffect.SetActivate(true);
            // Timeline: the start effect shows at once; at 0.2s the mid effect appears and moves
            // to the end over 1s; at 1.2s the end effect appears; the trailing 0.5s interval makes
            // completion fire at 1.7s.
            _sequence = DOTween.Sequence();
            _sequence.AppendInterval(0.2f);
            _sequence.InsertCallback(0.2f, delegate
            {
                go.midEffect.SetActivate(true);
            });
            _sequence.Insert(0.2f, go.midEffect.transform.DOLocalMove(endInBigAnimatorPosition, 1));
            _sequence.InsertCallback(1.2f, delegate
            {
                go.endEffect.SetActivate(true);
            });
            _sequence.AppendInterval(0.5f);
            _sequence.OnComplete(delegate
            {
                go.root.SetActive(false);
                go.startEffect.SetActivate(false);
                go.midEffect.SetActivate(false);
                go.endEffect.SetActivate(false);
                // The group is identified by its root's hash code.
                FinishAni(go.root.GetHashCode());
            });
            go.root.SetActive(true);
            _sequence.Play().SetAutoKill();
        }

        private FlyItemGroup CommonGetFlyIcon(uint sourceId)
        {
            FlyItemGroup go = null;
            if (sourceId == BagController.GetDiamondSourceId())
            {
                go = GetFlyItemFromPool(_uIFlyIconView.ListDiamondItems);
                if (go == null)
                {
                    go = new FlyItemGroup(_uIFlyIconView.DiamondItem.Clone());
                    _uIFlyIconView.ListDiamondItems.Add(go);
                }
            }
            else
            {
                go = GetFlyItemFromPool(_uIFlyIconView.ListIconItems);
                if (go == null)
                {
                    go = new FlyItemGroup(_uIFlyIconView.IconItem.Clone());
                    _uIFlyIconView.ListIconItems.Add(go);
                }
            }
            return go;
        }

        private void FinishAni(int hashCode)
        {
            if (_uIFlyIconView != null)
            {
                // The icon pool is searched first, and a match there always reports cash, since
                // every non-diamond source is drawn from this pool.
                for (int i = 0, length = _uIFlyIconView.ListIconItems.Count; i < length; i++)
                {
                    if (_uIFlyIconView.ListIconItems[i].root.GetHashCode() == hashCode)
                    {
                        _uIFlyIconView.ListIconItems[i].root.SetActive(false);

                        EventCollection.BagItemNumChangeEvent.UpdateEventData(BagController.GetCashSourceId(), BagController.GetCashNum(), BagController.oldCashNum);
                        EventEmitter.Emit(EventCollection.BagItemNumChangeEvent);
                        return;
                    }
                }
                for (int i = 0, length = _uIFlyIconView.ListDiamondItems.Count; i < length; i++)
                {
                    if (_uIFlyIconView.ListDiamondItems[i].root.GetHashCode() == hashCode)
                    {
                        _uIFlyIconView.ListDiamondItems[i].root.SetActive(false);

                        EventCollection.BagItemNumChangeEvent.UpdateEventData(BagController.GetDiamondSourceId(), BagController.GetDiamondNum(), BagController.oldDiamondNum);
                        EventEmitter.Emit(EventCollection.BagItemNumChangeEvent);
                        return;
                    }
                }
            }
        }

        private void LoadEffect(Vector3 pos)
        {
            // Loads the effect prefab asynchronously; if it loads, it is parented under the view
            // root at pos with unit scale.
            EffectManager.CreateEffect(_effectPath, LayerDefine.UI, LoaderMgr.Priority.EFFECT, true, true, false, true, effect =>
            {
                if (effect != null)
                {
                    effect.transform.SetParent(_uIFlyIconView.ViewRoot.transform);
                    effect.transform.localPosition = pos;
                    effect.transform.localScale = Vector3.one * 1f;
                }
            });
        }

        /// <summary>
        /// Returns the first group whose root is inactive, or null when all are in flight. The
        /// caller then clones a new one, so the pool grows with the number of animations running at
        /// the same time.
        /// </summary>
        private FlyItemGroup GetFlyItemFromPool(List<FlyItemGroup> tempList)
        {
            FlyItemGroup item = null;
            for (int i = 0, length = tempList.Count; i < length; i++)
            {
                if (!tempList[i].root.activeSelf)
                {
                    item = tempList[i];
                    break;
                }
            }
            return item;
        }

        private void OnDisplayFlyIconEvent(Event @event)
        {
            var playFlyIconEvent = @event as DisplayFlyIconEvent;
            // Input stays locked until ShowView unlocks it, either at once or when view creation
            // finishes.
            UIManager.LockInput(null, true);
            uint sourceId = playFlyIconEvent.sourceId;
            Vector2 startPos = playFlyIconEvent.startPos;
            // The Vector2 points become Vector3 with z = 0 when they reach DisplayFlyIcon.
            Vector2 endPos = playFlyIconEvent.endPos;
            if (!ControllerManager.SystemIsOpened(SystemEntry.FlyRes))
            {
                ControllerManager.OpenSystem(SystemEntry.FlyRes);
            } 
            ShowView(sourceId, startPos, endPos);
        }

        private void ShowView(uint sourceId, Vector2 startPos, Vector2 endPos)
        {
            if (_uIFlyIconView == null)
            {
                _listFlyIconWait.Add(() =>
                {
                    DisplayFlyIcon(sourceId, startPos, endPos);
                });
                if (!_isCreateFlyIconView)
                {
                    _isCreateFlyIconView = true;
                    UIManager.CreateView(eVIEW_ID.FLYICON_VIEW, (view) =>
                    {
                        _uIFlyIconView = view as UIFlyIconView;
                        UIManager.ShowView(_uIFlyIconView.Uuid);
                        UIManager.UnlockInput();
                        // Runs in the order events arrived. Each entry is nulled after it runs,
                        // and then the list is cleared.
                        for (int i = 0, length = _listFlyIconWait.Count; i < length; i++)
                        {
                            if (_listFlyIconWait[i] != null)
                            {
                                _listFlyIconWait[i]();
                                _listFlyIconWait[i] = null;
                            }
                        }
                        _listFlyIconWait.Clear();
                    });
                }
            }
            else
            {
                UIManager.UnlockInput();
                DisplayFlyIcon(sourceId, startPos, endPos);
            }
        }

        private void OnFlyIconMoveEvent(Event @event)
        {
        }

        private void OnFlyIconFinishEvent(Event @event)
        {
        }
    }
}
