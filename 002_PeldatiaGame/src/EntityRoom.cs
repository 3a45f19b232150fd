/*
 * Represents one room in the scene as an entity. It turns mouse input on its GameObject into a
 * click callback, finds the room's marker children when attached to a parent, and allocates a
 * status bubble according to the room's build state. It also hands out furniture interaction
 * points to NPCs: furniture registered through SetEntityFurniture is grouped by type id, and the
 * reservation methods mark points Taking with the reserving NPC so later lookups can find them.
 * Handlers registered in OnInit keep the bubble's item, patient and food display in step with
 * model events. When an open room's config lists resident staff, the room spawns them and drives
 * their updates itself.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using static Peldatia.FirmWare.LoaderMgr;
using static UnityEngine.EventSystems.EventTrigger;

namespace Peldatia.Game
{
	public class EntityRoom : Entity
	{
		private WorldEventAdaptor _entityAdaptor = null;
		/// <summary>
		/// Furniture lists keyed by the type id passed to SetEntityFurniture. A type with nothing
		/// registered has no key, and every lookup below checks ContainsKey first.
		/// </summary>
		private Dictionary<uint, List<EntityFurniture>> _furnitureDic = new Dictionary<uint, List<EntityFurniture>>(4);
		/// <summary>
		/// Filled by AttachTo from the room's child objects and cleared by PreChangeGameObject and
		/// Free.
		/// </summary>
		public Dictionary<eRoomPoint, Transform> RoomPoints { get; private set; } = new Dictionary<eRoomPoint, Transform>(4);
		public EntityPointsQueue RoomIdlePoints { get; private set; } = null;
		public EntityPointsQueue RoomFollowPoints { get; private set; } = null;
		public int BindingStaffCount { get; private set; } = 0;
		public int IdleingStaffCount { get; private set; } = 0;
		/// <summary>
		/// Reset to uncheck by OnTimebehaviorChange when a nurse leaves an event whose state is
		/// CheckRoom.
		/// </summary>
		public eRoomCheckState RoomCheckState { get; set; } = eRoomCheckState.uncheck;
		public RoomData RoomData { get; private set; } = null;
		System.Action _clickCallback = null;
		/// <summary>
		/// Mouse position at press time. OnDragEntityRoom compares against it to decide whether the
		/// gesture became a drag.
		/// </summary>
		private Vector3 _clickVector;
		private bool _isDrag;
		public Transform transform;
		private Transform _parent;
		public override void BindObject(GameObject go)
		{
			base.BindObject(go);
			transform = go.transform;
			// GetOrAddComponent may return an adaptor already on the GameObject, so ClearEvent
			// runs before the three mouse handlers are added.
			_entityAdaptor = go.GetOrAddComponent<WorldEventAdaptor>();
			_entityAdaptor.ClearEvent();
			_entityAdaptor.onMouseUp += OnClickEntityRoomUp;
			_entityAdaptor.onMouseDown += OnClickEntityRoomDown;
			_entityAdaptor.onMouseDrag += OnDragEntityRoom;
		}
		protected override void OnInit()
		{
			base.OnInit();
			// RoomData is looked up once by ConfigId here. The four subscriptions are removed
			// again in Free.
			RoomData = GamePlayer.GetModel<SceneModel>().GetRoomData(ConfigId);
			EventEmitter.Register(typeof(RoomItemChangeEvent), UpdateItemBubble);
			EventEmitter.Register(typeof(RoomStateChangeEvent), UpdateItemBubble);
			EventEmitter.Register(typeof(EntryBlackRoomEvent), UpdatePatientBubble);
			EventEmitter.Register(typeof(BehaviorChangeEvent), OnTimebehaviorChange);
		}
		//初始化泡泡
		private void SetRoomBubble(RoomData roomData)
		{
			// A null roomData allocates nothing. Building and UnBuilt rooms put the bubble on the
			// room itself. Open rooms put it on the consume point when consumables are on, or on
			// the room when it is a BlackHouse.
			if (roomData != null)
			{
				// Building and unbuilt rooms show the bubble on the room itself. Open rooms with
				// consumables show it on a separate consume point entity.
				if (roomData.state == BuildStates.Building || roomData.state == BuildStates.UnBuilt)
				{
					_bubbleMsg = BubbleManager.Alloc(GameObject.transform, null);
				}
				else if (roomData.state == BuildStates.Open)
				{
					if (roomData.RoomConfig().consumablesOn == 1)
					{
						// Requires RoomPoints[ConsumePoint], which AttachTo fills before calling
						// this method.
						_consumePoint = EntityManager.CreatQueueWithoutLoad(RoomPoints[eRoomPoint.ConsumePoint].gameObject, EntityType.Point);
						_bubbleMsg = BubbleManager.Alloc(_consumePoint.GameObject.transform, null);
					}
					if (roomData.RoomConfig().roomtype == eRoomType.BlackHouse)
					{
						_bubbleMsg = BubbleManager.Alloc(GameObject.transform, null);
					}
				}
			}
		}
		protected BubbleMsg _bubbleMsg = null;
		EntityLineQueue _queue = null;
		Entity _consumePoint = null;
		private void ShowBubble()
		{
			// Rooms that got no bubble from SetRoomBubble show nothing.
			if (_bubbleMsg == null)
			{
				return;
			}

			// Reads the room data fresh from SceneModel rather than the RoomData cached in OnInit.
			RoomData roomData = GamePlayer.GetModel<SceneModel>().GetRoomData(ConfigId);
			if (roomData.state == BuildStates.Building)
			{
				long nowTimestamp = DateTimeExtensions.NowSeconds();
				bool isBuilder = nowTimestamp < roomData.buildTimer;
				ShowRoomBuildingBubble(true, roomData);
			}
			else if (roomData.state == BuildStates.Open)
			{
				if (roomData.RoomConfig().consumablesOn == 1)
				{
					_bubbleMsg.SetFoodBubbleShow(true, AtlasMgr.GetSprite(roomData.RoomConfig().consumablesIcon));
					UpdateItemBubble();
				}
			}
		}

		/// <summary>
		/// Shared handler for RoomItemChangeEvent and RoomStateChangeEvent. Item events for other
		/// rooms are ignored and use the counts carried by the event.
		/// </summary>
		private void UpdateItemBubble(Event iEvent)
		{
			if (iEvent is RoomItemChangeEvent roomItemChangeEvent)
			{
				if (roomItemChangeEvent.roomId != ConfigId)
				{
					return;
				}
				if (_bubbleMsg != null)
				{
					_bubbleMsg.SetItemCount(roomItemChangeEvent.curCount, roomItemChangeEvent.max);
				}
			}
			if (iEvent is RoomStateChangeEvent roomStateChangeEvent)
			{
				// State changes are not filtered by room; the counts are re-read from RoomModel
				// for this room.
				UpdateItemBubble();
			}
		}
		private void UpdateItemBubble()
		{
			if (_bubbleMsg != null)
			{
				_bubbleMsg.SetItemCount(GamePlayer.GetModel<RoomModel>().GetRoomAllItem(ConfigId), GamePlayer.GetModel<RoomModel>().GetRoomItemMax(ConfigId));
			}
		}
		int _blackHouseCount = 0;
		private void UpdatePatientBubble(Event iEvent)
		{
			if (iEvent is EntryBlackRoomEvent entryBlackRoomEvent)
			{
				if (entryBlackRoomEvent.roomId != ConfigId)
				{
					return;
				}
				// Keeps a running total, e.g. a count of 2 and an event with changeNum 1 gives 3.
				// Free resets it to 0.
				_blackHouseCount += entryBlackRoomEvent.changeNum;
				bool haveUnlockTransfer = true;
				// The transfer option is shown as unlocked unless guides are enabled and the guide
				// group stored in global table entry 40009 is not yet finished.
				if (SystemSetting.Instance.UseGuide && !GamePlayer.GetModel<GuideModel>().GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40009).intValue))
				{
					haveUnlockTransfer = false;
				}
				// Needs a bubble; SetRoomBubble allocates one on a BlackHouse room once it is
				// Open.
				_bubbleMsg.SetPatientCount(_blackHouseCount, haveUnlockTransfer);
			}
		}

		public void SetRegion(uint id)
		{
			// Adds this room to the region entity whose config id is given.
			EntityRegion entityRegion = EntityManager.GetEntityByConfigId(id) as EntityRegion;
			entityRegion.AddRoom(this);
		}

		/// <summary>
		/// Releases the pooled queues, bubble, consume point and marker lookups tied to the current
		/// GameObject's children; AttachTo rebuilds them. Event subscriptions and registered
		/// furniture are kept.
		/// </summary>
		public override void PreChangeGameObject()
		{
			base.PreChangeGameObject();
			if (_queue != null)
			{
				_queue.Free();
				_queue = null;
			}
			if (RoomIdlePoints != null)
			{
				RoomIdlePoints.Free();
				RoomIdlePoints = null;
			}
			if (RoomFollowPoints != null)
			{
				RoomFollowPoints.Free();
				RoomFollowPoints = null;
			}
			if (_bubbleMsg != null)
			{
				BubbleManager.Free(_bubbleMsg);
				_bubbleMsg = null;
			}
			if (_consumePoint != null)
			{
				_consumePoint.Free();
				_consumePoint = null;
			}
			RoomPoints.Clear();
		}

		public void AttachTo(Transform parent)
		{
			if (parent != null)
			{
				// Parents the room and puts it at the parent's origin before the marker children
				// are searched.
				transform.Attach(parent);
				transform.localPosition = Vector3.zero;
				_parent = parent;
				// The Bezier line queue is created only once and is kept across repeated attaches
				// until PreChangeGameObject or Free releases it.
				if (_queue == null)
				{
					//path
					GameObject pathObj = transform.gameObject.FindByPath("BezierQueue");
					if (pathObj != null)
					{
						_queue = EntityManager.CreatQueueWithoutLoad(pathObj, EntityType.LineQueue) as EntityLineQueue;
					}
				}
				GameObject go = transform.gameObject.FindByPath("IdlePoints");
				if (go == null)
				{
					ULogger.Error(ULogModule.None, $"房间{ConfigId}找不到闲逛点位");
				}
				RoomIdlePoints = EntityManager.CreatQueueWithoutLoad(go, EntityType.PointsQueue) as EntityPointsQueue;
				RoomIdlePoints.EntityRoom = this;

				// The doctor idle points are optional, so RoomFollowPoints stays null for rooms
				// without that child.
				go = transform.gameObject.FindByPath("DoctorIdlePoints");
				if (go != null)
				{
					RoomFollowPoints = EntityManager.CreatQueueWithoutLoad(go, EntityType.PointsQueue) as EntityPointsQueue;
					RoomFollowPoints.EntityRoom = this;
				}
				RoomPoints[eRoomPoint.EntryPoint] = transform.gameObject.FindByPath(eRoomPoint.EntryPoint.ToString()).transform;
				RoomPoints[eRoomPoint.EndPoint] = transform.gameObject.FindByPath(eRoomPoint.EndPoint.ToString()).transform;
				// Uses Transform.Find, which looks only among direct children, unlike FindByPath
				// used for the other points.
				RoomPoints[eRoomPoint.ConsumePoint] = transform.Find(eRoomPoint.ConsumePoint.ToString());

				// The check point is optional and has no dictionary entry when it is absent.
				GameObject checkPointObj = transform.gameObject.FindByPath(eRoomPoint.CheckPoint.ToString());
				if (checkPointObj != null)
				{
					RoomPoints[eRoomPoint.CheckPoint] = checkPointObj.transform;
				}
			}
			// The bubble and resident staff steps run even when parent is null.
			RoomData data = GamePlayer.GetModel<SceneModel>().GetRoomData(ConfigId);
			SetRoomBubble(data);
			ShowBubble();
			// Resident staff are spawned only for rooms that are already Open.
			if (RoomData.state == BuildStates.Open)
            {
				OnRoomOpen();
            }
		}

		public void SetClickCallback(System.Action clickCallback)
		{
			_clickCallback = clickCallback;
		}


		#region 按钮事件
		/// <summary>
		/// A press over UI does not record a start point, so that press can never count as a room
		/// click.
		/// </summary>
		private void OnClickEntityRoomDown(WorldEventAdaptor worldEventAdaptor)
		{
			if (Input.GetMouseButtonDown(0) && !EngineExtensions.IsPointerOverGameObject())
			{
				_clickVector = Input.mousePosition;
				_isDrag = false;
			}
		}

		private void OnDragEntityRoom(WorldEventAdaptor worldEventAdaptor)
		{
			// Movement of more than 10 pixels from the press position turns the gesture into a
			// drag. For example, a press at (100,100) dragged to (106,108) is exactly 10 away and
			// still counts as a click.
			if (Input.GetMouseButton(0) && Vector3.Distance(_clickVector, Input.mousePosition) > 10f)
			{
				if (!EngineExtensions.IsPointerOverGameObject())
				{
					_isDrag = true;
				}
			}
		}

		private void OnClickEntityRoomUp(WorldEventAdaptor worldEventAdaptor)
		{
			// The callback fires only for a left-button release that was not a drag, was not over
			// UI, and happened while the guide allows scene clicks.
			if (Input.GetMouseButtonUp(0) && !_isDrag && !EngineExtensions.IsPointerOverGameObject() && !GuideModel.DisAbleSceneClick)
			{
				_clickCallback?.Invoke();
			}
		}
		#endregion
		/// <summary>
		/// A way of 1 selects the Bezier line queue; any other value gives the idle points queue.
		/// </summary>
		public EntityQueue GetQueue(int way)
		{
			if (way == 1)
			{
				return _queue;
			}
			return RoomIdlePoints;
		}

		public override void OnClick()
		{
			base.OnClick();
			_clickCallback?.Invoke();
		}
		public int GetOpeningFurCount(uint furType)
		{
			if (_furnitureDic.ContainsKey(furType))
			{
				return _furnitureDic[furType].Count;
			}
			return 0;
		}

		public EntityFurniture GetFurEntityByTypeIndex(uint furType, int furIndex)
		{
			if (_furnitureDic.ContainsKey(furType))
			{
				foreach (EntityFurniture furniture in _furnitureDic[furType])
				{
					if (furniture.furIndex == furIndex)
					{
						return furniture;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true as soon as any point on any registered furniture is Idle. Staff points are
		/// not checked.
		/// </summary>
		public bool HasIdleInteractPoint()
		{
			foreach (List<EntityFurniture> furList in _furnitureDic.Values)
			{
				foreach (EntityFurniture furniture in furList)
				{
					foreach (FurInteractPoint point in furniture.InteractPointStates)
					{
						if (point.pointStates == FurInteractPointStates.Idle)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		//占用
		internal static void TakePosition(FurInteractPoint point, EntityNPC entity, ref FurInteractPoint takePoint)
		{
			point.pointStates = FurInteractPointStates.Taking;
			point.entity = entity;
			takePoint = point;
		}

		/// <summary>
		/// Scans the given furniture types for a patient point to reserve for entity. For each
		/// furniture it first re-takes a point this entity already holds as Taking, then looks for
		/// an Idle one. With Need_Inqueue, the staff point at the same index must be InUse. Returns
		/// false with takePoint null when nothing fits.
		/// </summary>
		public bool HasIdleInteractPoint(EntityNPC entity, uint[] furType, int select, ref FurInteractPoint takePoint, eNeedStaff staff = eNeedStaff.NotNeed)
		{
			takePoint = null;
			// With select 2 the scan starts at a random type and wraps, otherwise it starts at 0.
			// For example, with 3 types and a start of 2, the order is 2, 0, 1, so each type is
			// still visited once.
			int i = select == 2 ? UnityEngine.Random.Range(0, furType.Length) : 0;
			for (int j = 0; j < furType.Length; j++)
			{
				uint furtype = furType[i];
				i++;
				if (i >= furType.Length)
				{
					i = 0;
				}
				if (_furnitureDic.ContainsKey(furtype))
				{
					// The same random-start-and-wrap order is used over the furniture of one type
					// when select is 2.
					int it = select == 2 ? UnityEngine.Random.Range(0, _furnitureDic[furtype].Count) : 0;
					for (int k = 0; k < _furnitureDic[furtype].Count; k++)
					{
						List<EntityFurniture> entityFurnitures = _furnitureDic[furtype];
						// Select 3 treats entity as an EntityPrison and reserves by its bed index
						// without checking the point's state. With several beds, the index picks
						// the furniture and its first point. With one furniture, the index picks a
						// point on it.
						if (select == 3)
						{
							EntityPrison entityPrison = entity as EntityPrison;
							if (entityFurnitures.Count > 1)
							{
								TakePosition(entityFurnitures[entityPrison.PatientBedIndex].InteractPointStates[0], entity, ref takePoint);
							}
							else
							{
								TakePosition(entityFurnitures[0].InteractPointStates[entityPrison.PatientBedIndex], entity, ref takePoint);
							}
							return true;
						}
						EntityFurniture furniture = entityFurnitures[it];
						it++;
						if (it >= entityFurnitures.Count)
						{
							it = 0;
						}
						int count = furniture.InteractPointStates.Count;
						int m = 0;
						// Each pass over a furniture's points starts at a random index and wraps,
						// so NPCs do not all pile onto the first point.
						int n = UnityEngine.Random.Range(0, count);
						for (; m < count; m++)
						{
							FurInteractPoint point = furniture.InteractPointStates[n];
							if (point.pointStates == FurInteractPointStates.Taking && point.entity == entity)
							{
								switch (staff)
								{
									case eNeedStaff.NotNeed:
									case eNeedStaff.Need_Wait:
										TakePosition(point, entity, ref takePoint);
										return true;
									case eNeedStaff.Need_Inqueue:
										if (furniture.StaffInteractPointStates[n].pointStates == FurInteractPointStates.InUse)
										{
											TakePosition(point, entity, ref takePoint);
											return true;
										}
										break;
								}
							}
							n++;
							if (n >= count)
							{
								n = 0;
							}
						}
						// Second pass: only reached when this entity holds no Taking point on this
						// furniture.
						int o = 0;
						int p = UnityEngine.Random.Range(0, count);
						for (; o < count; o++)
						{
							FurInteractPoint point = furniture.InteractPointStates[p];
							if (point.pointStates == FurInteractPointStates.Idle)
							{
								switch (staff)
								{
									case eNeedStaff.NotNeed:
									case eNeedStaff.Need_Wait:
										TakePosition(point, entity, ref takePoint);
										return true;
									case eNeedStaff.Need_Inqueue:
										if (furniture.StaffInteractPointStates[p].pointStates == FurInteractPointStates.InUse)
										{
											TakePosition(point, entity, ref takePoint);
											return true;
										}
										break;
								}
							}
							p++;
							if (p >= count)
							{
								p = 0;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Finds the first patient point held as Taking by entity, in furType order, and reports
		/// its furniture and index. On false the ref arguments are left unchanged.
		/// </summary>
		public bool GetTakingInteractPoint(EntityNPC entity, uint[] furType, ref EntityFurniture furniture, ref int index)
		{
			foreach (uint ft in furType)
			{
				if (_furnitureDic.ContainsKey(ft))
				{
					for (int j = 0; j < _furnitureDic[ft].Count; j++)
					{
						List<EntityFurniture> entityFurnitures = _furnitureDic[ft];
						for (int k = 0; k < entityFurnitures[j].InteractPointStates.Count; k++)
						{
							FurInteractPoint point = entityFurnitures[j].InteractPointStates[k];
							if (point.pointStates == FurInteractPointStates.Taking && point.entity == entity)
							{
								furniture = entityFurnitures[j];
								index = k;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// A null furniture or an out-of-range index changes nothing. Passing no entity clears the
		/// point's occupant.
		/// </summary>
		public void SetInteractStatus(EntityFurniture furniture, int index, FurInteractPointStates pointStates, EntityNPC entity = null)
		{
			if (furniture == null)
			{
				return;
			}
			if (furniture.InteractPointStates.Count > index)
			{
				furniture.InteractPointStates[index].pointStates = pointStates;
				furniture.InteractPointStates[index].entity = entity;
			}
		}

		/// <summary>
		/// Reserves the first Idle staff point among the given furniture types for entity, but does
		/// not report which point it took. GetStaffTakingInteractPoint finds it again. The local
		/// TakePosition hides the static one and has no out parameter.
		/// </summary>
		public bool HasStaffIdleInteractPoint(EntityNPC entity, uint[] furType, int select)
		{
			void TakePosition(FurInteractPoint point, EntityNPC p)
			{
				point.pointStates = FurInteractPointStates.Taking;
				point.entity = p;
			}
			int i = select == 2 ? UnityEngine.Random.Range(0, furType.Length) : 0;
			// With select 4, entity must be an EntityStaff. A staff point is taken only when the
			// patient point at the same index is occupied by that staff's BingdingPrison.
			bool isMyPatientPrison = select == 4 ? true : false;
			for (int j = 0; j < furType.Length; j++)
			{
				uint furtype = furType[i];
				i++;
				if (i >= furType.Length)
				{
					i = 0;
				}
				if (_furnitureDic.ContainsKey(furtype))
				{
					for (int k = 0; k < _furnitureDic[furtype].Count; k++)
					{
						List<EntityFurniture> entityFurnitures = _furnitureDic[furtype];
						for (int l = 0; l < entityFurnitures[k].StaffInteractPointStates.Count; l++)
						{
							FurInteractPoint point = entityFurnitures[k].StaffInteractPointStates[l];
							if (point.pointStates == FurInteractPointStates.Idle)
							{
								if (!isMyPatientPrison)
								{
									TakePosition(point, entity);
									return true;
								}
								if (entityFurnitures[k].InteractPointStates[l].entity == (entity as EntityStaff).BingdingPrison)
								{
									TakePosition(point, entity);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Staff-side counterpart of GetTakingInteractPoint, searching StaffInteractPointStates. On
		/// false the ref arguments are left unchanged.
		/// </summary>
		public bool GetStaffTakingInteractPoint(EntityNPC entity, uint[] furType, ref EntityFurniture furniture, ref int index)
		{
			foreach (uint ft in furType)
			{
				if (_furnitureDic.ContainsKey(ft))
				{
					for (int j = 0; j < _furnitureDic[ft].Count; j++)
					{
						List<EntityFurniture> entityFurnitures = _furnitureDic[ft];
						for (int k = 0; k < entityFurnitures[j].StaffInteractPointStates.Count; k++)
						{
							FurInteractPoint point = entityFurnitures[j].StaffInteractPointStates[k];
							if (point.pointStates == FurInteractPointStates.Taking && point.entity == entity)
							{
								furniture = entityFurnitures[j];
								index = k;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Same as SetInteractStatus but for the staff point list.
		/// </summary>
		public void SetStaffInteractStatus(EntityFurniture furniture, int index, FurInteractPointStates pointStates, EntityNPC entity = null)
		{
			if (furniture == null)
			{
				return;
			}
			if (furniture.StaffInteractPointStates.Count > index)
			{
				furniture.StaffInteractPointStates[index].pointStates = pointStates;
				furniture.StaffInteractPointStates[index].entity = entity;
			}
		}
		/// <summary>
		/// Appends without checking for duplicates, so registering the same furniture twice makes
		/// it count twice in GetOpeningFurCount.
		/// </summary>
		public void SetEntityFurniture(uint entityTypeId, EntityFurniture furniture)
		{
			if (furniture == null)
			{
				return;
			}
			if (!_furnitureDic.ContainsKey(entityTypeId))
			{
				_furnitureDic.Add(entityTypeId, new List<EntityFurniture>());
			}
			_furnitureDic[entityTypeId].Add(furniture);
		}

		/// <summary>
		/// Turns a point local to the furniture into world space using only position and rotation,
		/// not scale. For example, furniture at (10,0,0) rotated 90 degrees about Y maps (1,0,0) to
		/// (10,0,-1).
		/// </summary>
		public Vector3 InteractPointToWorldPostion(EntityFurniture entityFurniture, Vector3 interactPoint)
		{
			Transform target = entityFurniture.GameObject.transform;
			Vector3 pos = target.position;
			Quaternion rot = target.rotation;

			return pos + rot * interactPoint;
		}

		/// <summary>
		/// Places the entity at the furniture-local point as InteractPointToWorldPostion does. The
		/// furniture's rotation is applied before the local Euler rotation, so the facing stays
		/// relative to the furniture.
		/// </summary>
		public void SetPersonPosAndRotationInRoom(Entity entity, EntityFurniture entityFurniture, Vector3 interactPoint, Vector3 interactRotation)
		{
			Vector3 pos = entityFurniture.GameObject.transform.position;
			Quaternion rot = entityFurniture.GameObject.transform.rotation;
			Vector3 worldPos = rot * interactPoint + pos;
			Quaternion desired = Quaternion.Euler(interactRotation);
			Quaternion world = rot * desired;

			entity.GameObject.transform.position = worldPos;
			entity.GameObject.transform.rotation = world;
		}
		public int BlackHouseCount { get { return _blackHouseCount; } }
		public void AddBindingStaff()
		{
			BindingStaffCount++;
		}

		/// <summary>
		/// Never goes below zero.
		/// </summary>
		public void SubBindingStaff()
		{
			if (BindingStaffCount > 0)
			{
				BindingStaffCount--;
			}
		}
		public void ResetBindingStaff()
		{
			BindingStaffCount = 0;
		}
		public void AddIdleingStaff()
		{
			IdleingStaffCount++;
		}

		public void SubIdleingStaff()
		{
			IdleingStaffCount--;
		}

		/// <summary>
		/// Requires a bubble; SetRoomBubble allocates one for rooms in the Building state.
		/// </summary>
		public void ShowRoomBuildingBubble(bool isShow, RoomData roomData)
		{
			_bubbleMsg.SetRoomBuildProgress(isShow, roomData);
		}

		private void OnTimebehaviorChange(Event iEvent)
        {
			// A nurse leaving an event whose state is CheckRoom marks the room unchecked again.
			BehaviorChangeEvent behaviorChangeEvent = iEvent as BehaviorChangeEvent;
			if (behaviorChangeEvent.npc == eCharacterType.Nurse)
            {
				if (behaviorChangeEvent.pre != null && Table<tEvent>.FindItemByID(behaviorChangeEvent.pre.events).eState == eState.CheckRoom)
				{
					RoomCheckState = eRoomCheckState.uncheck;
				}
			}
			// For the room's consuming character in an Open room, the food bubble is shown only
			// while that character's new event state is one of the config's consumEvent states.
			if (behaviorChangeEvent.npc == RoomData.RoomConfig().consumCharacter && RoomData.state == BuildStates.Open && _bubbleMsg != null)
            {
				bool haveEvent = false;
				for (int i = 0; i < RoomData.RoomConfig().consumEvent.Length; i++)
                {
					if (RoomData.RoomConfig().consumEvent[i] == Table<tEvent>.FindItemByID(behaviorChangeEvent.now.events).eState)
                    {
						haveEvent = true;
						break;
					}
                }
				if (haveEvent)
                {
					_bubbleMsg.SetFoodBubbleShow(true, AtlasMgr.GetSprite(RoomData.RoomConfig().consumablesIcon));
					UpdateItemBubble();
                }
				else
                {
					_bubbleMsg.SetFoodBubbleShow(false, null);
				}
            }
        }

		/// <summary>
		/// Unsubscribes first so no handler runs on a half-released room. Then it releases the
		/// resident staff, queues, bubble, points and red light, and resets the counters before
		/// base.Free.
		/// </summary>
		public override void Free()
		{
			EventEmitter.Unregister(typeof(RoomItemChangeEvent), UpdateItemBubble);
			EventEmitter.Unregister(typeof(RoomStateChangeEvent), UpdateItemBubble);
			EventEmitter.Unregister(typeof(EntryBlackRoomEvent), UpdatePatientBubble);
			EventEmitter.Unregister(typeof(BehaviorChangeEvent), OnTimebehaviorChange);
			FreeResidentStaff();
			if (_queue != null)
			{
				_queue.Free();
				_queue = null;
			}
			if (_bubbleMsg != null)
			{
				BubbleManager.Free(_bubbleMsg);
				_bubbleMsg = null;
			}
			if (RoomIdlePoints != null)
			{
				RoomIdlePoints.Free();
				RoomIdlePoints = null;
			}
			if (RoomFollowPoints != null)
			{
				RoomFollowPoints.Free();
				RoomFollowPoints = null;
			}
			RoomPoints.Clear();
			BindingStaffCount = 0;
			IdleingStaffCount = 0;
			RoomCheckState = eRoomCheckState.uncheck;
			RoomData = null;
			if (_consumePoint != null)
			{
				_consumePoint.Free();
				_consumePoint = null;
			}
			_clickCallback = null;
			_entityAdaptor = null;
			_furnitureDic.Clear();
			if (_redLightEffect != null)
			{
				_redLightEffect.Free();
				_redLightEffect = null;
			}
			_redLightState = 0;
			base.Free();
			_blackHouseCount = 0;
		}

		/// <summary>
		/// Reference count of AddRedLight calls not yet matched by SubRedLight; the effect exists
		/// only while it is above zero.
		/// </summary>
		int _redLightState = 0;
		Effect _redLightEffect = null;
		public void AddRedLight()
        {
			// Only the first caller starts loading effect 19. Later calls just raise the count;
			// for example Add, Add, Sub leaves a count of 1 and the effect stays.
			if (_redLightState == 0)
            {
				EffectT.CreateEffect(19, 0, Priority.EFFECT, true, false, false, false, x => {
					// The effect loads asynchronously. If the count has dropped back to 0 before
					// it arrives, it is freed instead of attached.
					if (_redLightState == 0)
                    {
						x.Free();
						return;
					}
					_redLightEffect = x;
					x.transform.Attach(GameObject.transform);
				});
            }
			_redLightState++;
        }
		public void SubRedLight()
        {
			_redLightState--;
			// Clamps the count at 0 so extra calls cannot push it negative, and frees the effect
			// when the count reaches 0.
			if (_redLightState <= 0)
            {
				_redLightState = 0;
				if (_redLightEffect != null)
                {
					_redLightEffect.Free();
					_redLightEffect = null;
                }
            }
		}
		//驻留小人
		EntityStaff[] _residentStaffs;
		/// <summary>
		/// Reads the config's residentStaff as a staff type and a count, frees any earlier
		/// residents, and asynchronously creates that many staff at the room's position. A config
		/// whose residentStaff does not have exactly two entries spawns none.
		/// </summary>
		protected void OnRoomOpen()
        {
			FreeResidentStaff();
			if (RoomData.RoomConfig().residentStaff != null && RoomData.RoomConfig().residentStaff.Length == 2)
            {
				tStaff staff = Table<tStaff>.FinItemsByMatch("type", RoomData.RoomConfig().residentStaff[0])[0];
				_residentStaffs = new EntityStaff[RoomData.RoomConfig().residentStaff[1]];
				// The callback keeps this local reference. If FreeResidentStaff or another
				// OnRoomOpen replaced the array before loading finished, the late staff is freed
				// rather than stored.
				EntityStaff[] staffs = _residentStaffs;
				for (int i = 0; i < RoomData.RoomConfig().residentStaff[1]; i++)
				{
					int index = i;
					EntityManager.CreatEntity(EntityType.Staff, staff.prefab, staff.id, (code, entity) =>
					{
						var sc = entity as EntityStaff;
						if (staffs != _residentStaffs)
						{
							sc.Free();
							return;
						}
						sc.GameObject.transform.position = transform.position;
						sc.Start(RoomData.roomId);
						_residentStaffs[index] = sc;
						// Update and event hooks are attached once every slot has been filled,
						// whatever order the callbacks finish in.
						if (Array.IndexOf(_residentStaffs, null) < 0)
						{
							SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += OnUpdateResidentStaff;
							EventEmitter.Register(typeof(PatientStaffEventEvent), OnReceivePatientEvent);
						}
					});
				}
			}
		}
		private void OnUpdateResidentStaff(MonoAdaptor adaptor)
        {
            // Ticks every resident staff with the frame's delta time; registered only once all of
            // them exist.
            for (int i = 0; i < _residentStaffs.Length; i++)
            {
				_residentStaffs[i].Update(Time.deltaTime);
			}
		}

		private void OnReceivePatientEvent(Event iEvent)
        {
			PatientStaffEventEvent patientStaffEventEvent = iEvent as PatientStaffEventEvent;
            // Ignores events for other rooms or for a character type other than the resident one.
            if (patientStaffEventEvent.roomId != RoomData.roomId || (int)patientStaffEventEvent.characterType != RoomData.RoomConfig().residentStaff[0])
            {
				return;
            }
            for (int i = 0; i < _residentStaffs.Length; i++)
            {
				// Hands the event to the first resident whose current state equals its default act
				// state. If none is in that state, the event is dropped.
				if (_residentStaffs[i].GetCurState() == Table<tEvent>.FindItemByID(_residentStaffs[i].TCharacterType.act_default).eState)
                {
					_residentStaffs[i].GetterPatientEvent(patientStaffEventEvent);
					return;
				}
            }
		}

		protected void FreeResidentStaff()
        {
			if (_residentStaffs != null)
			{
				// Unregisters before freeing so no update or event reaches a freed staff. Slots
				// still loading are null and skipped, and nulling the array makes their later
				// callbacks free themselves.
				EventEmitter.Unregister(typeof(PatientStaffEventEvent), OnReceivePatientEvent);
				SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= OnUpdateResidentStaff;
				for (int i = 0; i < _residentStaffs.Length; i++)
				{
					_residentStaffs[i]?.Free();
					_residentStaffs[i] = null;
				}
				_residentStaffs = null;
			}
        }
	}

}
