/*
 * Ties a region entity to its scene object. It routes mouse down, drag and up events through a
 * WorldEventAdaptor so that only a press and release without drag, and not over UI, calls the
 * stored click callback. It holds its rooms keyed by their ConfigId. It allocates a build-progress
 * bubble in BindObject when the region's state lies between Lock and Open, and shows it in
 * AttachTo only while the state is Building. The behavior-change listener registered in OnInit is
 * removed in OnFree, which also frees the bubble and clears all bindings.
 */
using UnityEngine;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using System;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class EntityRegion : Entity
    {
        private Dictionary<uint, EntityRoom> _rooms = new Dictionary<uint, EntityRoom>();
        private WorldEventAdaptor _entityAdaptor;
        private Action _clickCallback;
        public Transform[] RegionIdlePoints { get; private set; }

        private Vector3 _clickVector;
        private bool _isDrag;

        private Transform _parent;

        public int WorkingStaffs { get; set; } = 0;

        private BubbleMsg _bubbleMsg;

        protected override void OnInit()
        {
            base.OnInit();
            EventEmitter.Register(typeof(BehaviorChangeEvent),OnTimebehaviorChange);
        }

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            // Clears any handlers left on a reused adaptor so each mouse callback is subscribed
            // once.
            _entityAdaptor = go.GetOrAddComponent<WorldEventAdaptor>();
            _entityAdaptor.ClearEvent();

            _entityAdaptor.onMouseUp += OnClickEntityRoomUp;
            _entityAdaptor.onMouseDown += OnClickEntityRoomDown;
            _entityAdaptor.onMouseDrag += OnDragEntityRoom;

            GameObject idlePointsGo = go.FindByPath("IdlePoints");
            if (idlePointsGo != null)
            {
                // GetComponentsInChildren also returns the IdlePoints transform itself as the
                // first element, not only its children.
                RegionIdlePoints = idlePointsGo.GetComponentsInChildren<Transform>();
            }
            SetRoomBubble();

        }

        public override void PreChangeGameObject()
        {
            base.PreChangeGameObject();
            // Frees the bubble before the object is swapped, so the next BindObject can allocate a
            // new one for the new transform.
            if (_bubbleMsg != null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg = null;
            }
        }

        public void AttachTo(Transform parent)
        {
            if (parent != null)
            {
                GameObject.transform.Attach(parent);
                GameObject.transform.localPosition = Vector3.zero;
                _parent = parent;
            }
            // Runs even when parent is null, so the bubble state is still refreshed without
            // reparenting.
            ShowBubble();
        }


        private void SetRoomBubble()
        {
            RegionData regionData = GamePlayer.GetModel<SceneModel>().GetRegionData(ConfigId);
            if (regionData != null)
            {
                BuildStates bs = regionData.state;
                // Only states strictly between Lock and Open get a bubble.
                if (bs > BuildStates.Lock && bs < BuildStates.Open)
                {
                    _bubbleMsg = BubbleManager.Alloc(GameObject.transform);
                }
            }
        }

        private void ShowBubble()
        {
            if (_bubbleMsg == null)
            {
                return;
            }
            RegionData regionData = GamePlayer.GetModel<SceneModel>().GetRegionData(ConfigId);
            if (regionData.state == BuildStates.Building)
            {
                ShowRegionBuildingBubble(true, regionData);
            }
        }

        public void AddRoom(EntityRoom room)
        {
            // Dictionary.Add throws if two rooms share a ConfigId.
            _rooms.Add(room.ConfigId, room);
        }

        public List<EntityRoom> GetRooms()
        {
            // Returns a copy, so callers can change the list without touching the region's own
            // rooms.
            return new List<EntityRoom>(_rooms.Values);
        }

        public void SetClickCallback(Action clickCallback)
        {
            _clickCallback = clickCallback;
        }

        private void OnClickEntityRoomDown(WorldEventAdaptor worldEventAdaptor)
        {
            if (Input.GetMouseButtonDown(0) && !EngineExtensions.IsPointerOverGameObject())
            {
                // Stores the press position so the drag handler can measure how far the pointer
                // has moved.
                _clickVector = Input.mousePosition;
                _isDrag = false;
            }
        }

        private void OnDragEntityRoom(WorldEventAdaptor worldEventAdaptor)
        {
            // Movement of more than 10 screen pixels from the press point counts as a drag, which
            // suppresses the click on release.
            if (Input.GetMouseButton(0) && Vector3.Distance(_clickVector, Input.mousePosition) > 10f && !EngineExtensions.IsPointerOverGameObject())
            {
                _isDrag = true;
            }
        }

        private void OnClickEntityRoomUp(WorldEventAdaptor worldEventAdaptor)
        {
            if (Input.GetMouseButtonUp(0)&&!_isDrag && !EngineExtensions.IsPointerOverGameObject())
            {
                _clickCallback?.Invoke();
            }
        }

        public override void OnClick()
        {
            base.OnClick();
            // Calls the callback directly, skipping the press, drag and UI checks used by the
            // mouse handlers.
            _clickCallback?.Invoke();
        }

        public void ShowRegionBuildingBubble(bool isShow, RegionData regionData)
        {
            _bubbleMsg.SetRegionBuildProgress(isShow, regionData);
        }

        private void OnTimebehaviorChange(Event @event)
        {
            BehaviorChangeEvent behaviorChangeEvent = (@event as BehaviorChangeEvent);
            // Resets the count when a nurse leaves a behavior whose event state is CheckRoom. The
            // event is not checked against this region, so every registered region resets.
            if (behaviorChangeEvent.npc == eCharacterType.Nurse && behaviorChangeEvent.pre != null && Table<tEvent>.FindItemByID(behaviorChangeEvent.pre.events).eState == eState.CheckRoom)
            {
                WorkingStaffs = 0;
            }
        }

        public override void Free()
        {
            base.Free();
        }

        public override void OnFree()
        {
            base.OnFree();
            // Pairs with the registration in OnInit so a freed region no longer gets behavior
            // events.
            EventEmitter.Unregister(typeof(BehaviorChangeEvent), OnTimebehaviorChange);
            if (_bubbleMsg != null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg = null;
            }
            _rooms.Clear();
            _entityAdaptor.ClearEvent();
            _entityAdaptor = null;
            _clickCallback = null;
            _parent = null;
            RegionIdlePoints = null;
            
        }
    }
}
