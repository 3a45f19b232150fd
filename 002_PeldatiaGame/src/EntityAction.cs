/*
 * Runs one configured step of an NPC event as a pooled action object. Alloc looks up the step row,
 * takes an instance from the pool for that step's behavior (or creates the registered type) and
 * calls Init to bind the step, actor, event and state. Enter starts the step, subclasses drive it
 * through OnUpdate, and Free ends it, clears the bindings and pushes the instance back to the same
 * pool. The Room property finds and caches the step's room by the configured takeway, and the
 * target, timing, interact-point and animation helpers all build on that room and the step row.
 * Some takeways change counters on rooms, regions or staff; of these, Free only undoes the
 * idle-staff count.
 */
using System;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public abstract class EntityAction
    {
        /// <summary>
        /// Cached room for this step. Null means no room has been found yet, so every read of Room
        /// runs the lookup again until one sticks.
        /// </summary>
        private EntityRoom _room;
        /// <summary>
        /// Position in the room list used by the HoldingPropertyRoom takeway. Each failed lookup
        /// moves it on by one, and Enter sets it back to 0.
        /// </summary>
        private int _roomTakeIndex;
        public eActionCode EActionCode { get; protected set; }
        public eAction EAction { get; protected set; }

        public EntityNPC Actor { get; protected set; }

        public EntityRoom Room
        {
            get
            {
                // Returns the first bedroom of the region that is still unchecked and whose build
                // state is Open, or null if there is none.
                EntityRoom GetRegionUncheckRoom(EntityRegion targetRegion)
                {
                    foreach (var candidate in EntityManager.GetEntityRoomsByType(eRoomType.BedRoom, targetRegion.ConfigId))
                    {
                        if (candidate.RoomCheckState == eRoomCheckState.uncheck && candidate.RoomData.state == BuildStates.Open)
                        {
                            return candidate;
                        }
                    }

                    return null;
                }

                // Picks the room with the fewest idle staff, and on a tie the earliest one. For
                // counts [2, 0, 0] it picks index 1. It returns null when that count has already
                // reached the room's activeStaffLimit, so a full room is never handed out.
                EntityRoom GetMinStaffRoom(List<EntityRoom> list)
                {
                    if (list == null || list.Count == 0) return null;
                    var minIndex = 0;
                    var minCount = list[minIndex].IdleingStaffCount;
                    for (int i = 1, count = list.Count; i < count; i++)
                    {
                        if (list[i].IdleingStaffCount < minCount)
                        {
                            minIndex = i;
                            minCount = list[i].IdleingStaffCount;
                        }
                    }

                    if (list[minIndex].IdleingStaffCount >= Table<tRoom>.FindItemByID(list[minIndex].ConfigId).activeStaffLimit) return null;
                    return list[minIndex];
                }

                // Once a room is cached the takeway is not run again, so counters the lookup
                // changes are changed only once per cached room.
                if (_room != null) return _room;
                // A room_type of 0 means the step uses no room.
                if (EventStepConfig.room_type == 0) return null;
                switch ((uint)EventStepConfig.room_takeway)
                {
                    // The OwnedRegion, BindingBedRoom and MinStaffRegion takeways read region or
                    // bedroom ids from the actor, so they expect the actor to be an EntityPrison.
                    case (uint) eRoomTakeway.OwnedRegion:
                    {
                        var region = Actor as EntityPrison;
                        _room = EntityManager.GetEntityRoomByType(EventStepConfig.room_type, region.PatientRegion);
                        break;
                    }
                    case (uint) eRoomTakeway.All:
                        _room = EntityManager.GetEntityRoomByType(EventStepConfig.room_type);
                        break;
                    case (uint) eRoomTakeway.BindingBedRoom:
                    {
                        var region = Actor as EntityPrison;
                        _room = EntityManager.GetEntityByConfigId(region.PatientBedRoom) as EntityRoom;
                        break;
                    }
                    case (uint) eRoomTakeway.MinStaffRegion:
                    {
                        var region = Actor as EntityPrison;
                        _room = EntityManager.GetEntityRoomByType(EventStepConfig.room_type, region.PatientMinRegion);
                        break;
                    }
                    // Uses the room bound to the staff actor. A BindingRoomId of 0 means no bound
                    // room, and the result is null.
                    case (uint) eRoomTakeway.BelongingStaffProperty:
                    {
                        var staff = Actor as EntityStaff;
                        var roomId = staff.BindingRoomId;
                        _room = roomId == 0 ? null : EntityManager.GetEntityByConfigId(roomId) as EntityRoom;
                        break;
                    }
                    // Sends a staff actor to an unchecked bedroom. It first tries the region
                    // stored in CheckRoomRegion. If that id is 0 or the region has no unchecked
                    // open bedroom, FindInRegion picks a new region.
                    case (uint) eRoomTakeway.ReCheckStaffProperty:
                    {
                        EntityRegion region = null;
                        var staff = Actor as EntityStaff;
                        EntityRoom room = null;
                        if (staff.CheckRoomRegion != 0)
                        {
                            region = EntityManager.GetEntityByConfigId(staff.CheckRoomRegion) as EntityRegion;
                            room = GetRegionUncheckRoom(region);
                            if (room != null)
                            {
                                _room = room;
                                // Marking the room as checked makes GetRegionUncheckRoom skip it
                                // for later lookups. StepRoomId records on the actor which room it
                                // took.
                                room.RoomCheckState = eRoomCheckState.check;
                                Actor.StepRoomId = _room.ConfigId;
                            }
                            else
                            {
                                FindInRegion();
                            }
                        }
                        else
                        {
                            FindInRegion();
                        }

                        // Collects every open CabinArea region and claims the first one whose
                        // WorkingStaffs is below its nurseCheckAmoumt. If every region is full,
                        // region stays null, nothing is changed and the room stays null.
                        void FindInRegion()
                        {
                            //选择区域增加一个值，并设置在staff身上
                            region = null;
                            var regionList = EntityManager.GetEntitiesByType(Entity.EntityType.Region);
                            var scene = GamePlayer.MainPlayer.GetModel(typeof(SceneModel)) as SceneModel;
                            List<EntityRegion> nurseRegionList = new List<EntityRegion>(4);
                            // The list is filled by walking the entity list backwards, so when
                            // several regions have space, the one later in the entity list is
                            // claimed first.
                            for (int i = regionList.Count - 1; i >= 0; i--)
                            {
                                var regionTmp = regionList[i] as EntityRegion;
                                var regionLogicData = Table<tRegion>.FindItemByID(regionTmp.ConfigId);
                                if(regionLogicData.type != SubRegionFunc.CabinArea) continue;
                                var regionData = scene.GetRegionData(regionTmp.ConfigId);
                                if(regionData.state != BuildStates.Open) continue;
                                nurseRegionList.Add(regionTmp);
                            }
                            
                            for (var i = 0; i < nurseRegionList.Count; i++)
                            {
                                if (nurseRegionList[i].WorkingStaffs <
                                    Table<tRegion>.FindItemByID(nurseRegionList[i].ConfigId).nurseCheckAmoumt)
                                {
                                    region = nurseRegionList[i];
                                    break;
                                }
                            }

                            if (region == null) return;
                            // Counts this staff against the region's limit and stores the region
                            // on the staff, so the next lookup goes straight to it without
                            // claiming again. The claim holds even if no unchecked bedroom is
                            // found.
                            region.WorkingStaffs++;
                            staff.CheckRoomRegion = region.ConfigId;
                            room = GetRegionUncheckRoom(region);
                            if (room != null)
                            {
                                _room = room;
                                room.RoomCheckState = eRoomCheckState.check;
                                Actor.StepRoomId = _room.ConfigId;
                            }
                        }

                        break;
                    }
                    // Looks up the room type from the actor's timetable behavior and takes the
                    // room of that type with the fewest idle staff. A type of None returns null at
                    // once, without caching.
                    case (uint) eRoomTakeway.MinIdleingStaffProperty:
                    {
                        var findRoomtype = TimeTable.GetBehavior(Actor.TCharacterType.type).roomtype;
                        if (findRoomtype == eRoomType.None) return null;
                        var rooms = EntityManager.GetEntitysRoomByType(findRoomtype);
                        _room = GetMinStaffRoom(rooms);
                        if (_room != null && _room.RoomData.state == BuildStates.Open)
                        {
                            // Counts this actor as idle staff only when the room is open. Free
                            // calls SubIdleingStaff for this takeway whenever a room is cached,
                            // and the closed-room check below clears any room that was not
                            // counted.
                            _room.AddIdleingStaff();
                        }

                        break;
                    }
                    // Uses the room whose config id the actor's ItemToRoom holds. If no room
                    // entity has that id, _room stays null.
                    case (uint) eRoomTakeway.HoldingItemRoom:
                        var roomModel = EntityManager.GetEntityByConfigId(Actor.ItemToRoom) as EntityRoom;
                        if (roomModel != null)
                        {
                            _room = roomModel;
                        }
                        break;
                    // Walks the rooms of the step's type one read at a time. With three rooms, the
                    // first read tries index 0; if that room is closed, the final check clears it
                    // and the next read tries index 1. Once the index passes the last room, every
                    // read returns null until Enter resets it.
                    case (uint)eRoomTakeway.HoldingPropertyRoom:
                        var rooms2 = EntityManager.GetEntitysRoomByType(EventStepConfig.room_type);
                        if (rooms2 != null)
                        {
                            if (_roomTakeIndex < rooms2.Count)
                            {
                                _room = rooms2[_roomTakeIndex];
                            }
                        }

                        _roomTakeIndex++;
                        break;
                    // Takes the room chosen by the owning state.
                    case (uint) eRoomTakeway.StateContextRoom:
                    {
                        _room = State.ContextRoom;
                        break;
                    }
                    default:
                        Peldatia.FirmWare.ULogger.Error(1, string.Format("未支持的房间查找方式{0}",EventStepConfig.room_takeway));
                        break;
                }

                // Applies to every takeway. A room that is not Open is dropped and not cached, so
                // the next read of Room looks again.
                if (_room != null && _room.RoomData.state != BuildStates.Open)
                {
                    _room = null;
                }

                return _room;
            }

            // Free uses this to clear the cache before the instance goes back to the pool.
            protected set { _room = value; }
        }

        /// <summary>
        /// Reused match key for tFurnitureAnimation lookups. GetFurnitureAnimation overwrites all
        /// four entries on every call, so the dictionary only ever holds the values from the latest
        /// call.
        /// </summary>
        private static Dictionary<string, long> _keyValues = new Dictionary<string, long>
        {
            {"tFurnitureTypeId", 0},
            {"capacityIndex", 0},
            {"npcType", 0},
            {"actType", 0},
        };

        public Peldatia.Game.Tables.tEvent EventConfig { get; protected set; }
        public Peldatia.Game.Tables.tEventStep EventStepConfig { get; protected set; }

        public BaseState State { get; protected set; }

        /// <summary>
        /// Starts the step. It resets the room walk, marks the action Running and calls OnEnter
        /// before showing bubbles, so a subclass's OnEnter can still change EActionCode. The action
        /// bubble is shown only when the step row names an icon.
        /// </summary>
        public void Enter(int param = 0)
        {
            _roomTakeIndex = 0;
            EActionCode = eActionCode.Running;
            OnEnter(param);
            Actor.ShowPrisonBubble(EventStepConfig.colorbubbleOn == 1, Actor.GetLowestProperty());
            if (!string.IsNullOrEmpty(EventStepConfig.icon))
                Actor.ShowActionBubble(true, AtlasMgr.GetSprite(EventStepConfig.icon));
        }

        /// <summary>
        /// Binds the step row, actor, event and owning state. Alloc calls this on both new and
        /// reused instances, so any values left over from an earlier use must be reset in Enter or
        /// OnEnter. When the step id matches the global setting 40008, it also fires the guide
        /// start event for this actor.
        /// </summary>
        public void Init(Peldatia.Game.Tables.tEventStep eventStep, EntityNPC actor, Peldatia.Game.Tables.tEvent tEvent,
            BaseState state)
        {
            EventStepConfig = eventStep;
            Actor = actor;
            EventConfig = tEvent;
            State = state;
            if (EventStepConfig.id == Table<tGlobal>.FindItemByID(40008).intValue)
            {
                //更新新手引导步骤
                EventCollection.GuideSceneStartEvent.target = Actor;
                EventCollection.GuideSceneStartEvent.sceneEventType = SceneEventType.PatientStartQueue;
                EventEmitter.Emit(EventCollection.GuideSceneStartEvent);
            }
        }

        protected virtual void OnEnter(int param)
        {
        }

        public virtual eActionCode OnUpdate(float dt)
        {
            return EActionCode;
        }

        protected virtual void OnExit()
        {
        }

        /// <summary>
        /// Ends the step and returns the instance to its pool. The order matters: bubbles are
        /// hidden and OnExit runs while Actor and Room are still bound, and the idle-staff count
        /// taken in the Room getter is released before the references are cleared.
        /// </summary>
        public void Free()
        {
            EActionCode = eActionCode.Null;
            Actor.ShowPrisonBubble(false, 0);

            if (!string.IsNullOrEmpty(EventStepConfig.icon)) Actor.ShowActionBubble(false, null);
            OnExit();
            // Undoes the AddIdleingStaff done in the Room getter for the MinIdleingStaffProperty
            // takeway.
            if (EventStepConfig.room_type != 0 && EventStepConfig.room_takeway == (uint) eRoomTakeway.MinIdleingStaffProperty && _room != null)
            {
                _room.SubIdleingStaff();
            }

            //更新新手引导步骤
            if (EventStepConfig.id == Table<tGlobal>.FindItemByID(40007).intValue)//步骤id
            {
                EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.PatientReachNursingRoom;
                EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
            }
            
            // The step ids taken from global settings 40007 and 40002 each fire a guide end event
            // with their own end type.
            if (EventStepConfig.id == Table<tGlobal>.FindItemByID(40002).intValue)
            {
                
                EventCollection.GuideSceneEndEvent.sceneEventType = SceneEventEndType.PatientReachJail;
                EventEmitter.Emit(EventCollection.GuideSceneEndEvent);
            }
            
            // EventStepConfig is kept on purpose, because the pool index just below is read from
            // its behavior.
            Actor = null;
            Room = null;
            EventConfig = null;
            State = null;
            try
            {
                // Each behavior value has its own stack, the same one Alloc pops from. If the push
                // fails, the error is logged with this instance and rethrown, and OnFree is not
                // called.
                _actionPools[(uint) EventStepConfig.behavior].Push(this);
            }
            catch (Exception)
            {
                Peldatia.FirmWare.ULogger.DbgWithColor(2, Color.red, string.Format("EntityAction {0} Free Error", this));
                throw;
            }
            
            // OnFree runs after the instance is already in the pool, with Actor, Room, EventConfig
            // and State already null.
            OnFree();
        }

        protected virtual void OnFree()
        {
        }

        /// <summary>
        /// Works out where the actor should go for this step, depending on target_type. suc becomes
        /// false only when a room target finds no room; then the position is Vector3.zero. angle
        /// stays zero unless a room point or idle point gives a facing. Unlisted target types
        /// return zero with suc still true.
        /// </summary>
        public Vector3 GetTargetPos(out bool suc, out Vector3 angle)
        {
            var targetPos = Vector3.zero;
            angle = Vector3.zero;
            suc = true;
            switch (EventStepConfig.target_type)
            {
                case eTargetType.None:
                {
                    targetPos = Actor.GameObject.transform.position;
                    break;
                }
                case eTargetType.Room:
                {
                    var room = Room;
                    if (null == room)
                    {
                        Peldatia.FirmWare.ULogger.Warn(1, string.Format("查找房间失败tEventStepConfig.room_takeway{0}.room_type{1}", (uint) EventStepConfig.room_takeway, EventStepConfig.room_type));
                        suc = false;
                        break;
                    }
                    // roomPoint indexes the room's point list. A null entry leaves the position at
                    // zero while suc stays true.
                    var tf = room.RoomPoints[EventStepConfig.roomPoint];
                    if (tf != null)
                    {
                        targetPos = tf.position;
                        angle = tf.forward;
                    }
                    
                    
                    break;
                }
                case eTargetType.Character:
                {
                    targetPos = Actor.GetAttachNpcPos();
                    break;
                }
                case eTargetType.FollowPatient:
                {
                    var staff = Actor as EntityStaff;
                    targetPos = staff.GetAttachNpcTargetPos();
                    break;
                }
                case eTargetType.RoomIdle:
                {
                    var room = Room;
                    if (null == room)
                    {
                        Peldatia.FirmWare.ULogger.Error(1, string.Format("查找房间失败tEventStepConfig.room_takeway{0}.room_type{1}", (uint) EventStepConfig.room_takeway, EventStepConfig.room_type));
                        suc = false;
                        break;
                    }
                    // The idle point set hands out the next point and its facing, so actors sent
                    // to the same room can get different spots.
                    targetPos = room.RoomIdlePoints.GetNextPoint(out angle);
                    break;
                }
                case eTargetType.PoliceCar:
                    // PoliceCar and Bus use the first entity of that type, so at least one must
                    // exist.
                    targetPos = EntityManager.GetEntitiesByType(Entity.EntityType.PoliceCar)[0].GameObject.transform.position;
                    break;
                case eTargetType.Bus:
                {
                    targetPos = EntityManager.GetEntitiesByType(Entity.EntityType.Bus)[0].GameObject.transform.position;
                    break;
                }
            }

            return targetPos;
        }

        /// <summary>
        /// Gives the room point object for Room targets. It returns null with suc true for every
        /// other target type, or when the point entry is null. It returns null with suc false when
        /// no room is found.
        /// </summary>
        public GameObject GetTargetObj(out bool suc)
        {
            GameObject tfObj = null;
            suc = true;
            if (EventStepConfig.target_type == eTargetType.Room)
            {
                var room = Room;
                if (null == room)
                {
                    Peldatia.FirmWare.ULogger.Warn(1, string.Format("查找房间失败tEventStepConfig.room_takeway{0}.room_type{1}", (uint) EventStepConfig.room_takeway, EventStepConfig.room_type));
                    suc = false;
                }
                else
                {
                    var tf = room.RoomPoints[EventStepConfig.roomPoint];
                    if (tf != null)
                    {
                        tfObj = tf.gameObject;
                        suc = true;
                    }
                }
            }

            return tfObj;
        }

        /// <summary>
        /// Gives how long the interaction lasts, in the units of the step row and attribute table.
        /// It starts from a default of 3, which is returned for unknown sources (after logging an
        /// error) and when the furniture has no UseTime attribute.
        /// </summary>
        public float GetInteractTime(int furIndex = 0)
        {
            float time = 3;
            switch ((uint)EventStepConfig.time_source)
            {
                case (uint) eInteractTimeSource.Furniture:
                {
                    // Reads the UseTime attribute of the furniture at furIndex in the step's room,
                    // through the table's conversion. It needs Room to be resolved.
                    if (GamePlayer.GetModel<SceneModel>().GetFurniture(Room.ConfigId, furIndex).Attributes.TryGetValue(Attributes.UseTime, out var value))
                    {
                        time = tAttribute.GetAttributeCovertedValue(Attributes.UseTime, value);
                    }
                    break;
                }
                case (uint) eInteractTimeSource.StaffClearSpeedAttr:
                {
                    time = tAttribute.GetAttributeCovertedValue(Attributes.CleanTime,
                        (Actor as EntityStaff).StaffConfig.clean_speed);
                    break;
                }
                case (uint) eInteractTimeSource.Infinite:
                    // A very large fixed time that stands for an interaction with no time limit.
                    time = 99999;
                    break;
                case (uint)eInteractTimeSource.Const:
                    time = EventStepConfig.interactTime;
                    break;
                default:
                    Peldatia.FirmWare.ULogger.Error(1, string.Format("不支持的取交互时长方式配置，值为{0}", EventStepConfig.time_source));
                    break;
            }

            return time;
        }

        /// <summary>
        /// Patients and other NPCs use separate interact-point checks on the room. The patient
        /// variant may also write the chosen point into the actor's furInteractPoint.
        /// </summary>
        protected bool CheckFurInteractCondition(tEventStep eventStep)
        {
            if (Actor.TCharacterType.type == eCharacterType.Patient)
            {
                return Room.HasIdleInteractPoint(Actor, eventStep.furType, eventStep.select, ref Actor.furInteractPoint, eventStep.staff);
            }
            
            return Room.HasStaffIdleInteractPoint(Actor, eventStep.furType, eventStep.select);
        }

        /// <summary>
        /// Hands back, through the ref parameters, the furniture and point index the actor has
        /// taken, using the patient or staff variant by character type.
        /// </summary>
        protected bool GetTakingInteractPoint(ref EntityFurniture furniture, ref int index)
        {
            if (Actor.TCharacterType.type == eCharacterType.Patient)
            {
                return Room.GetTakingInteractPoint(Actor, EventStepConfig.furType, ref furniture, ref index);
            }
            
            return Room.GetStaffTakingInteractPoint(Actor, EventStepConfig.furType, ref furniture, ref index);
        }

        /// <summary>
        /// Sets a point's status through the patient or staff variant, matching the two methods
        /// above.
        /// </summary>
        protected void SetInteractPointStatus(EntityFurniture furniture, int index, FurInteractPointStates pointStates, EntityNPC entity = null)
        {
            if (Actor.TCharacterType.type == eCharacterType.Patient)
            {
                Room.SetInteractStatus(furniture, index, pointStates, entity);
            }
            else
            {
                Room.SetStaffInteractStatus(furniture, index, pointStates, entity);
            }
        }
        
        /// <summary>
        /// Builds the match key from furniture type, capacity index, character type and act type,
        /// then picks one matching animation row at random. Patients get the Special act when
        /// crazy. Other characters get it only when tActType is 1. If no row matches, it logs an
        /// error and returns null.
        /// </summary>
        protected tFurnitureAnimation GetFurnitureAnimation(uint furTypeId, int index, int tActType)
        {
            _keyValues["tFurnitureTypeId"] = furTypeId;
            _keyValues["capacityIndex"] = index;
            _keyValues["npcType"] = (int)Actor.TCharacterType.type;
            eActType actType = eActType.Normal;
            if (Actor.TCharacterType.type == eCharacterType.Patient)
            {
                actType = Actor.IsCrazy ? eActType.Special : eActType.Normal;
            }
            else
            {
                actType = tActType == 1 ? eActType.Special : eActType.Normal;
            }
            _keyValues["actType"] = (int)actType;
            var actCfg = Table<tFurnitureAnimation>.FinItemsByMatch(_keyValues);
            if (null == actCfg || actCfg.Length == 0)
            {
                Peldatia.FirmWare.ULogger.Error(1, string.Format("没有找到匹配的动作资源, 家具类型id {0}，容量 {1}，角色类型 {2}，是否疯的{3}",furTypeId, index, (int)Actor.TCharacterType.type, Actor.IsCrazy? 1: 0));
                return null;
            }
            // Random.Range with ints excludes the upper bound, so with 3 matches the index is 0, 1
            // or 2.
            return actCfg[UnityEngine.Random.Range(0, actCfg.Length)];
        }

        /// <summary>
        /// By default only plays the actor's simple exit-from-crazy animation. Subclasses can
        /// override it.
        /// </summary>
        public virtual void OnExitCrazy()
        {
            Actor.SimpleAniExitCrazy();
        }

        /// <summary>
        /// Maps each step behavior to the class Alloc creates when that behavior's pool is empty. A
        /// behavior missing from this map makes Alloc throw.
        /// </summary>
        private static Dictionary<eActionType, System.Type> EntityLogicTypes { get; } =
     new Dictionary<eActionType, System.Type>
        {
            {eActionType.Base, typeof(EntityAction)},
            {eActionType.MoveTo, typeof(EntityAction_ToPos)},
            {eActionType.Queue, typeof(EntityAction_Queue)},
            {eActionType.Interact, typeof(EntityAction_Interact)},
            {eActionType.Idle, typeof(EntityAction_Idle)},
            {eActionType.Consume, typeof(EntityAction_Consume)},
            {eActionType.CleanTrash, typeof(EntityAction_InteractCleanTrash)},
            {eActionType.PlayAni, typeof(EntityAction_PlayAni)},
            {eActionType.Attack, typeof(EntityAction_Attack)},
            {eActionType.ClamDown, typeof(EntityAction_ClamDown)},
        };
        
        /// <summary>
        /// One stack per behavior, indexed by the behavior's numeric value, so that value must be
        /// below 10. Each stack is created the first time its behavior is allocated.
        /// </summary>
        private static readonly Stack<EntityAction>[] _actionPools = new Stack<EntityAction>[10];

        /// <summary>
        /// Creates or reuses the action for a step id. The step row decides both the pool and the
        /// class, then Init binds the call's actor, event and state. The caller is expected to call
        /// Enter next and Free when done.
        /// </summary>
        public static EntityAction Alloc(uint actionId, EntityNPC actor, tEvent tEvent, BaseState state)
        {
            var stepCfg = Table<tEventStep>.FindItemByID(actionId);
            var stack = _actionPools[(uint)stepCfg.behavior];
            if (null == stack)
            {
                _actionPools[(uint)stepCfg.behavior] = stack = new Stack<EntityAction>(64);
            }

            // Reuses a pooled instance when one is there; otherwise it creates the registered type
            // through its parameterless constructor.
            var instance = (stack.Count > 0 ? stack.Pop() : Activator.CreateInstance(EntityLogicTypes[stepCfg.behavior]) as EntityAction);
            instance.Init(stepCfg, actor, tEvent, state);
            return instance;
        }
        
    }
}
