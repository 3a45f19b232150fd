/*
 * A car that brings an advertising NPC. When the car finishes its entry path, it reuses or creates
 * its owner NPC, places it at the car and walks it to a scene point named in the tAD row; a newly
 * created owner also gets a bubble whose button opens the ad view. OwnerMoveToCar hides the button
 * and walks the owner back. Update waits until IsOwnerInCar reports true, then frees the bubble
 * and owner and drives the car out. Free releases whatever is still held.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using SWS;
using PathManager = SWS.PathManager;

namespace Peldatia.Game
{
    public class EntityAdCar : EntityCar
    {
        private tAD _adConfig;
        private EntityNpcNoState _owner;
        private Transform _ownerPos;
        private bool _waitingOwner = false;
        BubbleMsg _bubbleMsg;
        public override void BindObject(GameObject go)
		{
            base.BindObject(go);
            _adConfig = Table<tAD>.FindItemByID(ConfigId);
            _carSpeed = 50;
            if (_adConfig == null)
            {
                ULogger.Error(2, "Can't find AD config with ID: " + ConfigId);
                return;
            }
        }
        protected override void GetPathManager()
        {
            base.GetPathManager();

            var config = Table<tAD>.FindItemByID(ConfigId);
            var pathMgr = Peldatia.Framework.SceneMgr.CurSceneRoot.gameObject.FindByPath("Map/Waypoint Manager");
            entryPath = pathMgr.FindByType<PathManager>(config.carEntryPath);
            exitPath = pathMgr.FindByType<PathManager>(config.carExitPath);
            // The owner's stand point is found by scene path from npcPos in the config row stored
            // by BindObject.
            _ownerPos = Peldatia.Framework.SceneMgr.CurSceneRoot.gameObject.FindByPath(_adConfig.npcPos).transform;
        }

        public override void Update(float delta)
        {
            base.Update(delta);
            // This flag is set by the owner's walk-complete callback, so the exit check starts
            // only after the owner has first reached its stand point.
            if (_waitingOwner)
            {
                if (IsOwnerInCar())
                {
                    ExitPath();
                    _waitingOwner = false;
                    BubbleManager.Free(_bubbleMsg);
                    _bubbleMsg = null;
                    _owner.Free();
                    _owner = null;
                }
            }
        }
        /// <summary>
        /// Both branches walk the owner to the stand point and then call InvokeCallBack. In the
        /// creation branch this happens asynchronously, and not at all if creation returns no
        /// object. Only a newly created owner gets an ad bubble.
        /// </summary>
        protected override void OnEntryFinish()
        {
            base.OnEntryFinish();
            if (IsOwnerValid())
            {
                _owner.GameObject.transform.position =  GameObject.transform.position;
                _owner.MoveTo(_ownerPos.position, MoveType.Walk, null, () =>
                {
                    _waitingOwner = true;
                });
                InvokeCallBack();
            }
            else
            {
                EntityManager.CreatEntity(Entity.EntityType.AdNpc, _adConfig.npcPrefab, 0, (code, obj) =>
				{
                    if (obj != null)
					{
                        obj.GameObject.transform.position = GameObject.transform.position;
                        _owner = obj as EntityNpcNoState;
                        _owner.MoveTo(_ownerPos.position, MoveType.Walk, null, () =>
                        {
                            _waitingOwner = true;
                        });
                        _bubbleMsg = BubbleManager.Alloc(_owner.GameObject.transform, null);
                        _bubbleMsg.ShowAd(true);
                        _bubbleMsg.SetAdBtnAction(OnClickOwner);
                        InvokeCallBack();
                    }
                });
            }
        }
        /// <summary>
        /// Hides the ad button first. A missing owner returns without moving, and an owner already
        /// at the car is not sent again.
        /// </summary>
        public void OwnerMoveToCar()
        {
            if (_bubbleMsg != null)
            {
                _bubbleMsg.ShowAd(false);
            }
            if (IsOwnerValid())
			{
                if(IsOwnerInCar() == false)
				{
                    _owner.MoveTo(GameObject.transform.position, MoveType.Walk);
                }
            }
            else
			{
                return;
            }
        }
        /// <summary>
        /// A missing or destroyed owner counts as in the car. Otherwise the owner must be within
        /// 0.02 units of the nav position NavHelper finds nearest the car.
        /// </summary>
        private bool IsOwnerInCar()
        {
            if(!IsOwnerValid())
			{
                return true;
			}
            if (Vector3.Distance(_owner.GameObject.transform.position, NavHelper.FindNearestNavPos(GameObject.transform.position)) < 0.02f)
            {
                return true;
            }
            return false;
        }
        private bool IsOwnerValid() => _owner != null && _owner.GameObject != null;
        private void OnClickOwner()
        {
            AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
            if (!ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
            {
                ControllerManager.OpenSystem(SystemEntry.AdViewController, (int)ConfigId);
            }

            // Doubled braces in the interpolated string become literal braces, so the payload is a
            // one-field JSON object holding the ad id.
            GameAnalytics.NewBusinessEvent("show_button", $"{{\"view_reason\":\"广告id：{this.ConfigId}\"}}");
        }
        /// <summary>
        /// Releases the bubble and owner before base.Free and clears the waiting flag, so a reused
        /// instance does not inherit a pending owner.
        /// </summary>
        public override void Free()
        {
            _adConfig = null;
            if (_bubbleMsg!=null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg =null;
            }
            if (_owner != null)
            {
                _owner.Free();
                _owner = null;
            }

            _ownerPos = null;
            _waitingOwner = false;
            base.Free();
        }
    }
}
