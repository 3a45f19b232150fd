/*
 * Makes a clickable world object that opens the daily report. BindObject hooks mouse down and up
 * through a WorldEventAdaptor. It also allocates a bubble showing a news icon, whose ad button
 * opens the same report. EffectActive switches the attached effect, the bubble and the clickable
 * flag together, loading the effect on first use.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class EntityDirector : Entity
    {
        private WorldEventAdaptor _entityAdaptor;
        private System.Action _clickCallback;
        private Vector3 _clickVector;
        
        private InComeModel _incomeModel;
        private Effect _effect;
        /// <summary>
        /// Starts false, since BindObject does not set it, so clicks are ignored until
        /// EffectActive(true).
        /// </summary>
        public bool clickable;
        private BubbleMsg _bubbleMsg;

        public bool IsVisible => GameObject.activeSelf;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            
            _incomeModel = GamePlayer.GetModel<InComeModel>();
            _entityAdaptor = go.GetOrAddComponent<WorldEventAdaptor>();
            _entityAdaptor.onMouseDown += OnClickEntityRoomDown;
            _entityAdaptor.onMouseUp += OnClickEntityRoomUp;
            // The same callback serves both the bubble button and a click on the object.
            _clickCallback = OpenDailyReport;
            _bubbleMsg = BubbleManager.Alloc(GameObject.transform);
            _bubbleMsg.ShowNewsBubble(true);
            _bubbleMsg.SetAdBtnAction(_clickCallback);
        }

        public void AttachTo(Transform parent)
        {
            GameObject.transform.Attach(parent);
            GameObject.transform.localPosition = Vector3.zero;
        }

        void OpenDailyReport() // 日报
        {
            // Skipped when the report is already open, so repeated clicks do not open it twice.
            if (!ControllerManager.SystemIsOpened(SystemEntry.DailyReportController))
                ControllerManager.OpenSystem(SystemEntry.DailyReportController, (int)SceneEventEndType.NewspaperClick);
        }

        public void EffectActive(bool active)
        {
            if (_effect == null)
            {
                // Loading is asynchronous. The active value captured here is applied once the
                // effect arrives, and a null result leaves _effect unset.
                EffectT.CreateEffect(7, LayerDefine.Effect, LoaderMgr.Priority.EFFECT, false, false, false, false, (cb) =>
                {
                    if (cb != null)
                    {
                        _effect = cb;
                        _effect.transform.SetParent(GameObject.transform);
                        _effect.transform.localPosition = Vector3.zero;
                        _effect.gameObject.SetActivate(active);
                    }
                });
            }
            else
            {
                _effect.gameObject.SetActivate(active);
            }
            clickable = active;
            _bubbleMsg.ShowNewsBubble(active);
        }

        void OnClickEntityRoomDown(WorldEventAdaptor worldEventAdaptor)
        {
            if (!clickable)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0)
                && !EngineExtensions.IsPointerOverGameObject())
            {
                // Remembers where the press started, unless the pointer was over UI.
                _clickVector = Input.mousePosition;
            }
        }

        void OnClickEntityRoomUp(WorldEventAdaptor worldEventAdaptor)
        {
            if (!clickable)
            {
                return;
            }
            // A click counts only when the release lands less than 10 pixels from the press and
            // not over UI. Example: a press at (100,200) and a release at (106,208) are exactly 10
            // apart, so nothing opens.
            if (Input.GetMouseButtonUp(0)
                && Vector3.Distance(_clickVector, Input.mousePosition) < 10f
                && !EngineExtensions.IsPointerOverGameObject())
            {
                _clickCallback?.Invoke();
            }
        }

        public override void Free()
        {
            // After the base release, the adaptor events are cleared, the bubble is returned to
            // BubbleManager and the effect is freed.
            base.Free();
            _entityAdaptor.ClearEvent();
            _clickCallback = null;
            BubbleManager.Free(_bubbleMsg);
            _bubbleMsg = null;
            if (_effect != null)
            {
                _effect.Free();
                _effect = null;
            }
        }
    }
}
