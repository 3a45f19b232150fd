/*
 * Creates, tracks and drives the staff entities of the current scene, grouped by character type,
 * along with manager entities and their effects. OnStartup fetches the models, subscribes to game
 * events, spawns one entity per staff unit counted in StaffModel, and hooks a per-frame update
 * that ticks staff, rotates nurses onto guard patrol, hands queued patient events to free staff,
 * and feeds trash to a doctor. Entities load asynchronously, so the live lists in _staffs can lag
 * the counts held by StaffModel. Builders are split across buildings in two steps:
 * CheckRoomBuilding writes a per-building head count into StaffModel.numInBuilding, and
 * BuilderToWork reads it to send builders by list index. OnExited unsubscribes everything and
 * frees what was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class StaffController : Controller
    {
        /// <summary>
        /// Model references are null until OnStartup fills them; every handler below depends on
        /// them.
        /// </summary>
        StaffModel _staffModel;
        SceneModel _sceneModel;
        RoomModel _roomModel;
        PrisonModel _prisonModel;

        /// <summary>
        /// Live staff entities per character type; a staff is added only when its asynchronous load
        /// completes, and removed by FireStaff.
        /// </summary>
        private Dictionary<eCharacterType, List<EntityStaff>> _staffs =
            new Dictionary<eCharacterType, List<EntityStaff>>(4);

        /// <summary>
        /// Managers by id. The key is inserted with a null value before loading starts, so later
        /// CreateManager calls for the same id return early.
        /// </summary>
        private Dictionary<uint, Entity> _managers = new Dictionary<uint, Entity>(4);
        /// <summary>
        /// Manager effects keyed by the manager entity's ConfigId, with a null value while the
        /// effect is loading.
        /// </summary>
        private Dictionary<uint, Effect> _managerEffects = new Dictionary<uint, Effect>(4);

        /// <summary>
        /// Per character type, patient events that found no available staff; UpdatePatientEvent
        /// retries the head of each queue every frame.
        /// </summary>
        private Dictionary<eCharacterType, LiteEventHandle> _eventsPrisons =
            new Dictionary<eCharacterType, LiteEventHandle>(4);

        /// <summary>
        /// Per bound room type, the furniture type and character type recorded by the first staff
        /// created for that room type; FurUpgradeEvent uses it to place unbound staff when that
        /// furniture is upgraded.
        /// </summary>
        private Dictionary<eRoomType, KeyValuePair<uint, eCharacterType>> _focusFurBuild =
            new Dictionary<eRoomType, KeyValuePair<uint, eCharacterType>>(2);

        /// <summary>
        /// Offline timestamp read at startup; a value of zero or less makes CheckBuildingOffline do
        /// nothing.
        /// </summary>
        private long _offLineTime;
        /// <summary>
        /// Seconds gathered toward the scene's patrolTime; reset to zero each time it is reached.
        /// </summary>
        private float _patrolTimer;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        /// <summary>
        /// Models are fetched before RegisterEvent and InitStaff because both use them. Events are
        /// registered before staff are spawned, so the StaffCreateFinishEvent emitted by each load
        /// callback already has listeners.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            RegisterEvent();
            InitStaff();
            GlobalAdaptor.Instance.monoAdaptor.update += StaffControllerUpdate;
        }

        private void InitStaff()
        {
            // Read before any staff exist because CheckBuildingOffline only runs once the last
            // initial staff has loaded.
            _offLineTime = _sceneModel.GetCurSceneOfflineTime();
            //初始化员工
            foreach (var pair in _staffModel.GetStaffs())
            {
                // Takes the first table row whose type matches; indexing [0] assumes at least one
                // such row exists.
                var tNpc = Table<tCharacterType>.FinItemsByMatch("type", (long) pair.Key)[0];
                for (int i = 0; i < pair.Value; i++)
                {
                    // isInit=true makes the load callback run the one-time building setup after
                    // the last initial staff arrives.
                    CreatStaff(tNpc, true);
                }
            }

            //初始化经理
            foreach (var pair in _staffModel.PlayerStaffData.managers)
            {
                // Each manager id is created once, since CreateManager skips ids it already holds.
                foreach (var id in pair.Value)
                {
                    CreateManager(id);
                }
            }
        }

        /// <summary>
        /// Frees every entity this controller created and empties the three collections. Effects
        /// are freed before the managers they are attached to.
        /// </summary>
        private void ClearEntities()
        {
            foreach (var pair in _staffs)
            {
                foreach (var entityStaff in pair.Value.ToArray())
                {
                    entityStaff.Free();
                }
            }

            // A manager or effect still loading, or whose load returned nothing, holds a null placeholder.
            foreach (var pair in _managerEffects)
            {
                pair.Value?.Free();
            }

            foreach (var pair in _managers)
            {
                pair.Value?.Free();
            }

            _staffs.Clear();
            _managers.Clear();
            _managerEffects.Clear();
        }

        /// <summary>
        /// StaffFireEvent gets two handlers: NotifyFireStaff removes the entity and
        /// NotifyBuilderToWork reassigns builders. Every pair registered here must have a matching
        /// Unregister in UnReisterEvent.
        /// </summary>
        private void RegisterEvent()
        {
            EventEmitter.Register(typeof(StaffHireEvent), NotifyHireStaff);
            EventEmitter.Register(typeof(StaffFireEvent), NotifyFireStaff);
            EventEmitter.Register(typeof(PatientStaffEventEvent), OnReceivePatientEvent);
            EventEmitter.Register(typeof(RoomStateChangeEvent), NotifyAddBuilding);
            EventEmitter.Register(typeof(RegionStateChangeEvent), NotifyAddBuilding);
            EventEmitter.Register(typeof(BuildingModelChangeDoneEvent), NotifyBuilderToWork);
            EventEmitter.Register(typeof(StaffCreateFinishEvent), NotifyBuilderToWork);
            EventEmitter.Register(typeof(StaffFireEvent), NotifyBuilderToWork);
            EventEmitter.Register(typeof(HealingLowestHpStaffEvent), NotifyHealLowestHpNurse);
            EventEmitter.Register(typeof(FurUpgradedEvent), FurUpgradeEvent);
            EventEmitter.Register(typeof(NurseUpgradedEvent), NotifyNurseUpgraded);

            EventEmitter.Register(typeof(RiotTypeChangeEvent), OnRiotStatusChange);
            EventEmitter.Register(typeof(AddManagerEvent), NotifyCreateManagerEvent);
        }

        /// <summary>
        /// Mirrors RegisterEvent pair for pair; a pair left out would keep calling into this
        /// controller after it exits.
        /// </summary>
        private void UnReisterEvent()
        {
            EventEmitter.Unregister(typeof(StaffHireEvent), NotifyHireStaff);
            EventEmitter.Unregister(typeof(StaffFireEvent), NotifyFireStaff);
            EventEmitter.Unregister(typeof(PatientStaffEventEvent), OnReceivePatientEvent);
            EventEmitter.Unregister(typeof(RoomStateChangeEvent), NotifyAddBuilding);
            EventEmitter.Unregister(typeof(RegionStateChangeEvent), NotifyAddBuilding);
            EventEmitter.Unregister(typeof(BuildingModelChangeDoneEvent), NotifyBuilderToWork);
            EventEmitter.Unregister(typeof(StaffCreateFinishEvent), NotifyBuilderToWork);
            EventEmitter.Unregister(typeof(StaffFireEvent), NotifyBuilderToWork);
            EventEmitter.Unregister(typeof(HealingLowestHpStaffEvent), NotifyHealLowestHpNurse);
            EventEmitter.Unregister(typeof(FurUpgradedEvent), FurUpgradeEvent);
            EventEmitter.Unregister(typeof(NurseUpgradedEvent), NotifyNurseUpgraded);
            EventEmitter.Unregister(typeof(RiotTypeChangeEvent), OnRiotStatusChange);
            EventEmitter.Unregister(typeof(AddManagerEvent), NotifyCreateManagerEvent);
        }

        //雇人
        private void NotifyHireStaff(Event @event)
        {
            // Spawns num entities of the hired type. Each one loads asynchronously, so none of
            // them is in _staffs when this method returns.
            if (@event is not StaffHireEvent staffHire) return;
            var staffData = Table<tCharacterType>.FindItemByID(staffHire.npcId);
            for (int i = 0; i < staffHire.num; i++)
            {
                CreatStaff(staffData);
            }

            // staff_amount comes from the model's count rather than from _staffs, because the new
            // entities are still loading at this point.
            GameAnalytics.NewBusinessEvent("staff_invitation",
                string.Format("{{\"type_id\":{0},\"sceneid\":{1},\"staff_amount\":{2},\"onlineTimes\":{3}}}",
                    (int) staffData.type, _sceneModel.CurSceneData.sceneId,
                    _staffModel.GetStaffNum(staffData.type),
                    GamePlayer.GetModel<CommonModel>().BaseData.onlineTime));
        }

        /// <summary>
        /// Picks a room for the new staff (if its type binds to a room type), then loads the
        /// entity. The callback registers the entity and announces it, and after the last initial
        /// load it runs the builder and offline setup.
        /// </summary>
        private void CreatStaff(tCharacterType tnpc, bool isInit = false)
        {
            var staffConf = _staffModel.BaseStaffConfig[tnpc.type].Item2;
            var roomType = _staffModel.BaseStaffConfig[tnpc.type].Item1.bindingRoomType;
            uint bindRoomId = 0;
            if (roomType != eRoomType.None)
            {
                if (!_focusFurBuild.ContainsKey(roomType))
                {
                    // Only the first staff of a room type records the focus pair; later ones of
                    // the same room type leave it unchanged.
                    _focusFurBuild.Add(roomType, new KeyValuePair<uint, eCharacterType>(tnpc.bindingFurType, tnpc.type));
                }

                var roomList = EntityManager.GetEntitysRoomByType(roomType, BuildStates.Open);
                // GetMinStaffRoom sorts roomList in place and returns null when no open room has
                // more opening furniture than bound staff; in that case bindRoomId stays 0
                // (unbound).
                var room = GetMinStaffRoom(roomList, tnpc.bindingFurType);
                if (room != null)
                {
                    // The room's bound count is raised now, before the entity loads, so the next
                    // CreatStaff in the same hire loop sees the updated count and spreads staff
                    // across rooms.
                    room.AddBindingStaff();
                    bindRoomId = room.ConfigId;
                }
            }

            EntityManager.CreatEntity(Entity.EntityType.Staff, staffConf.prefab, staffConf.id,
                (code, entity) =>
                {
                    var staff = entity as EntityStaff;
                    // Start receives 0 when no room was chosen; FurUpgradeEvent later binds staff
                    // left at 0.
                    staff.Start(bindRoomId);
                    if (!_staffs.ContainsKey(tnpc.type))
                    {
                        _staffs.Add(tnpc.type, new List<EntityStaff>());
                    }

                    _staffs[tnpc.type].Add(staff);
                    // EventCollection holds one shared event instance; its fields are overwritten
                    // right before each Emit.
                    EventCollection.StaffCreateFinishEvent.npcId = tnpc.id;
                    EventCollection.StaffCreateFinishEvent.isInit = isInit;
                    EventCollection.StaffCreateFinishEvent.entityStaff = staff;
                    EventEmitter.Emit(EventCollection.StaffCreateFinishEvent);
                    // Cleared after dispatch so the shared event object no longer points at this
                    // staff.
                    EventCollection.StaffCreateFinishEvent.entityStaff = null;

                    // Runs once, when the live total reaches the model total. For example, with 3
                    // builders and 2 nurses in the model, the fifth callback triggers it. Managers
                    // are not counted.
                    if (isInit && GetStaffNum() == _staffModel.GetAllStaffNum())
                    {
                        //如果所有的员工初始化完毕再进行下列步骤
                        CheckRoomBuilding();
                        // Must follow CheckRoomBuilding, which fills the numInBuilding plan that
                        // BuilderToWork reads.
                        BuilderToWork();
                        // Runs last because it reads builder counts per building from the plan
                        // built just above.
                        CheckBuildingOffline();
                    }
                });
        }

        //解雇人
        private void NotifyFireStaff(Event @event)
        {
            if (@event is not StaffFireEvent staffFire) return;
            var staffData = Table<tCharacterType>.FindItemByID(staffFire.npcId);
            // Looks the type up by id and fires at most one entity of it.
            FireStaff(staffData);
        }

        //解雇人
        private void FireStaff(tCharacterType tNpc)
        {
            eCharacterType ctype = tNpc.type;
            eState[] fireOrder = tNpc.fire_order;
            //eState[]更改为字典方便管理.将员工的解雇下标对应员工的下标
            Dictionary<int, EntityStaff> listKValue = new Dictionary<int, EntityStaff>(_staffs[ctype].Count);
            int num = 0;
            foreach (var entity in _staffs[ctype])
            {
                listKValue.Add(num, entity);
                num += 1;
            }

            //对可以解雇的员工进行排序
            listKValue = listKValue.OrderBy(x => Array.IndexOf(fireOrder, x.Value.GetCurState())).ToDictionary(
                x => x.Key, x => x.Value);
            // An empty list means no entity of this type exists, so text 1018 is shown and nothing
            // changes.
            if (listKValue.Count == 0)
            {
                Tips.ShowTips(LanguageUtility.ToWords(1018));
                return;
            }

            bool fireFlag = false;
            // Sorted so staff whose current state comes earlier in fire_order are tried first.
            // Array.IndexOf returns -1 for a state missing from fire_order, so such staff sort
            // ahead of every listed state.
            foreach (var oKv in listKValue)
            {
                var index = oKv.Key;
                var staff = oKv.Value;
                // States in tNpc.eState protect a staff from firing. The first unprotected staff
                // in sorted order is fired.
                if (!tNpc.eState.Contains(staff.GetCurState()))
                {
                    var entityStaff = staff;
                    // Removing by the original position is valid because exactly one entry is
                    // removed before the loop breaks.
                    _staffs[ctype].RemoveAt(index);
                    RemoveStaff(entityStaff);
                    fireFlag = true;
                    // staff_amount is counted after the removal.
                    GameAnalytics.NewBusinessEvent("staff_fired",
                        string.Format("{{\"type_id\":{0},\"sceneid\":{1},\"staff_amount\":{2},\"onlineTimes\":{3}}}",
                            (int) ctype, _sceneModel.CurSceneData.sceneId,
                            _staffs[ctype].Count,
                            GamePlayer.GetModel<CommonModel>().BaseData.onlineTime));
                    break;
                }
            }

            // The model count is lowered only when an entity was actually removed; otherwise tip
            // 1018 is shown and the model is untouched.
            if (fireFlag)
            {
                // A fired doctor changes who is washing, so the wash schedule is re-applied to the
                // remaining doctors.
                if (tNpc.type == eCharacterType.Doctor)
                    ReSendDoctorTimeTable();
                _staffModel.RealFire(tNpc.id);
            }
            else
                Tips.ShowTips(LanguageUtility.ToWords(1018));
        }

        //销毁员工
        private void RemoveStaff(EntityStaff entityStaff)
        {
            // Undoes the AddBindingStaff made when the staff was bound, keeping the room's count
            // equal to its bound live staff. A nonzero id is expected to resolve to an EntityRoom.
            if (entityStaff.BindingRoomId != 0)
            {
                var roomEntity = EntityManager.GetEntityByConfigId(entityStaff.BindingRoomId) as EntityRoom;
                roomEntity.SubBindingStaff();
            }

            entityStaff.Free();
        }

        //升级会把空闲的员工自动划进去
        protected void FurUpgradeEvent(Event @event)
        {
            // When the focus furniture of a room type is upgraded, each unbound staff of the
            // matching character type is bound to the room with the most free capacity at that
            // moment.
            if (@event is not FurUpgradedEvent e) return;
            var room = Table<tRoom>.FindItemByID(e.roomId);
            if (_focusFurBuild.ContainsKey(room.roomtype))
            {
                if (e.furTypeId == _focusFurBuild[room.roomtype].Key)
                {
                    var list = _staffs[_focusFurBuild[room.roomtype].Value];
                    var roomList = EntityManager.GetEntitysRoomByType(room.roomtype, BuildStates.Open);
                    foreach (var staff in list)
                    {
                        if (staff.BindingRoomId == 0) //未分配房间的员工
                        {
                            // Called once per staff, so each AddBindingStaff below changes the
                            // counts that the next pick sees.
                            EntityRoom minStaffRoom = GetMinStaffRoom(roomList, _focusFurBuild[room.roomtype].Key);
                            if (minStaffRoom != null)
                            {
                                minStaffRoom.AddBindingStaff();
                                staff.RebindWorkingRoom(minStaffRoom.ConfigId);
                            }
                        }
                    }
                }
            }

            // One specific laundry furniture reaching level 1 re-applies the doctor wash schedule.
            if (room.roomtype == eRoomType.Laundry && e.furTypeId == 104128u && e.curLv == 1)
            {
                ReSendDoctorTimeTable();
            }
        }

        /// <summary>
        /// When the doctor timetable's current event carries the StaffWashClothes state, every
        /// doctor not already washing is switched into it. Other timetable events leave doctors
        /// untouched.
        /// </summary>
        private void ReSendDoctorTimeTable()
        {
            var e = Table<tEvent>.FindItemByID(TimeTable.GetBehavior(eCharacterType.Doctor).events);
            if (e.eState == eState.StaffWashClothes)
            {
                //减排洗衣逻辑，把已经开启洗衣的状态反向再切一遍
                var list = _staffs[eCharacterType.Doctor];
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].GetCurState() != eState.StaffWashClothes)
                    {
                        list[i].ChangeToState(eState.StaffWashClothes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the room with the fewest bound staff among rooms whose opening furniture of
        /// furType outnumbers their bound staff, or null if none qualifies. The caller's list is
        /// sorted in place.
        /// </summary>
        protected EntityRoom GetMinStaffRoom(List<EntityRoom> list, uint furType)
        {
            if (list == null)
            {
                return null;
            }

            // Sorts by descending ConfigId (the comparer returns 1 whenever a is not greater than
            // b).
            list.Sort((a, b) => a.ConfigId <= b.ConfigId ? 1 : -1);
            var index = -1;
            var climate = 999;
            for (var i = 0; i < list.Count; i++)
            {
                var buildingNum = list[i].GetOpeningFurCount(furType);
                var staffNum = list[i].BindingStaffCount;
                // The <= makes a later entry win ties, so the smallest ConfigId among the
                // least-staffed rooms is chosen. Example, sorted ids [5,3], both with 1 furniture
                // and 0 staff: room 5 sets climate 0, then room 3 also passes and is returned. The
                // starting climate of 999 excludes rooms with more than 999 staff.
                if (staffNum <= climate && buildingNum > staffNum)
                {
                    index = i;
                    climate = staffNum;
                }
            }

            if (index == -1)
            {
                return null;
            }
            else
            {
                return list[index];
            }
        }

        /// <summary>
        /// Counts loaded entities only, unlike the StaffModel counts used elsewhere.
        /// </summary>
        private int GetStaffNum()
        {
            var num = 0;
            foreach (var pair in _staffs)
            {
                num += pair.Value.Count;
            }

            return num;
        }

        private void NotifyHealLowestHpNurse(Event @event)
        {
            if (@event is not HealingLowestHpStaffEvent healingMsg) return;

            // Heals one staff of the event's type and, when the ids are nonzero, attaches an
            // effect to it and plays a sound.
            var nurse = GetLowestHpStaff(healingMsg.characterType);
            if (nurse != null)
            {
                HealStaff(nurse, healingMsg.healingPercent);
                if (healingMsg.effectId != 0)
                    EffectT.CreateEffect(healingMsg.effectId, LayerDefine.Effect, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false, false, x =>
                    {
                        x.transform.Attach(nurse.GameObject.transform);
                    });
                if (healingMsg.soundId != 0)
                    AudioT.PlayGeneralAudio(healingMsg.soundId, AudioChannel.Npc);
            }
        }

        private void HealStaff(EntityStaff staff, float percent)
        {
            // Item2 of the health property is scaled by percent and truncated toward zero, then
            // passed to SetProperty. For example, Item2 200 and percent 0.25 give 50.
            var addHp = (long) (staff.GetProperty(Attributes.Health).Item2 * percent);
            staff.SetProperty(Attributes.Health, addHp);
        }

        /// <summary>
        /// 获取血量最低的角色
        /// </summary>
        /// <param name="characterType"></param>
        /// <returns></returns>
        private EntityStaff GetLowestHpStaff(eCharacterType characterType)
        {
            // Returns the staff with the smallest positive Item1 health. Staff at zero or below
            // are skipped; if all are, null is returned. On a tie the earlier staff in the list
            // wins.
            if (!_staffs.ContainsKey(characterType))
            {
                return null;
            }

            var minHealth = long.MaxValue;
            EntityStaff targetStaff = null;
            foreach (var staff in _staffs[characterType])
            {
                var prop = staff.GetProperty(Attributes.Health);
                if (prop.Item1 < minHealth && prop.Item1 > 0)
                {
                    minHealth = prop.Item1;
                    targetStaff = staff;
                }
            }

            return targetStaff;
        }

        private EntityStaff GetInDefaultStateStaff(eCharacterType characterType,
            PatientStaffEventEvent staffEventEvent)
        {
            // Only nurses are ranked by state; any other type returns the first staff in list
            // order whose state can be exited. The doctor caller passes a null event, which is
            // only read on the nurse branch.
            if (_staffs.ContainsKey(characterType))
            {
                if (characterType == eCharacterType.Nurse)
                {
                    // Works on a pooled copy so sorting does not reorder _staffs.
                    var capList = CapacitiblePool<CapList<EntityStaff>>.Alloc(64);
                    if (_staffs[characterType].Count == 0)
                    {
                        return null;
                    }
                    capList.AddRange(_staffs[characterType]);
                    //这里需要排序，保证护工优先执行任务
                    capList.Sort((a, b) =>
                    {
                        int curState_a = GetStateIndex(a.GetCurState());
                        int curState_b = GetStateIndex(b.GetCurState());
                        if (curState_a > curState_b)
                        {
                            return -1;
                        }
                        else if (curState_a == curState_b)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    });
                    // Rank depends on the event kind. For an alarm, idle nurses rank 9999 and
                    // room-checking nurses 9; for other events these two are swapped. Following
                    // nurses rank 999, and every other state ranks 0. Example alarm with states
                    // [CheckRoom, Idle, NurseFollow] gives ranks 9, 9999, 999, so the idle nurse
                    // is picked.
                    int GetStateIndex(eState state)
                    {
                        int index = 0;
                        switch (state)
                        {
                            case eState.StaffIdle:
                                if (staffEventEvent.staffEventType == eStaffEventType.Alarm)
                                {
                                    index = 9999;
                                }
                                else
                                {
                                    index = 9;
                                }

                                break;
                            case eState.NurseFollow:
                                index = 999;
                                break;
                            case eState.CheckRoom:
                                if (staffEventEvent.staffEventType == eStaffEventType.Alarm)
                                {
                                    index = 9;
                                }
                                else
                                {
                                    index = 9999;
                                }

                                break;
                        }

                        return index;
                    }

                    var listStaff = capList[0];
                    if (listStaff.CurrentStateCanExit())
                    {
                        return listStaff;
                    }

                    listStaff = null;
                    CapacitiblePool<CapList<EntityStaff>>.Free(capList);
                }
                else
                {
                    foreach (var staff in _staffs[characterType])
                    {
                        if (staff.CurrentStateCanExit())
                        {
                            return staff;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Called every frame through monoAdaptor.update from OnStartup. It ticks every staff
        /// entity, then runs patrol rotation, the patient-event queues and trash assignment, in
        /// that order.
        /// </summary>
        protected void StaffControllerUpdate(MonoAdaptor mono)
        {
            foreach (var pairs in _staffs)
            {
                if (pairs.Key == eCharacterType.Nurse)
                {
                    //注意，这里是遍历的镇压人员
                    bool riot = _prisonModel.GerRiotState() == RiotState.Riot;
                    //是否开始镇压
                    foreach (var staff in pairs.Value)
                    {
                        staff.Update(Time.deltaTime);
                        // While the prison is in riot, each nurse not checking the prison,
                        // graduating, dead or already rioting is switched to GuardRiot every
                        // frame. OnRiotStatusChange brings them back once the riot ends.
                        if (riot
                            && staff.GetCurState() != eState.GuardCheckPrison
                            && staff.GetCurState() != eState.GuardGraduate
                            && staff.GetCurState() != eState.Death
                            && staff.GetCurState() != eState.GuardRiot
                        )
                        {
                            staff.ChangeToState(eState.GuardRiot);
                        }
                    }
                }
                else
                {
                    foreach (var staff in pairs.Value)
                    {
                        staff.Update(Time.deltaTime);
                    }
                }
            }

            UpdateGuardIdle();
            UpdatePatientEvent();
            SendCleanerToTrash();
        }

        /// <summary>
        /// 执行清洁的时候将目前的清洁垃圾推送给执行的对象
        /// </summary>
        private void SendCleanerToTrash()
        {
            // Takes the first doctor in list order whose current state can be exited, and hands it
            // the waiting trash unless the doctor timetable is on either of the two listed events.
            var doctor = GetInDefaultStateStaff(eCharacterType.Doctor, null);
            if (doctor != null
                && TimeTable.GetBehavior(eCharacterType.Doctor).events != 30216
                && TimeTable.GetBehavior(eCharacterType.Doctor).events != 30217)
            {
                _roomModel.SetTrashWaitClean(doctor);
            }
        }

        private void UpdateGuardIdle()
        {
            // Each time patrolTime is reached, exactly one nurse is switched to GuardIdle and the
            // timer restarts at zero, dropping any overshoot.
            _patrolTimer += Time.deltaTime;
            if (_patrolTimer >= _sceneModel.CurSceneCfg.patrolTime)
            {
                _patrolTimer = 0;
                if (!_staffs.ContainsKey(eCharacterType.Nurse))
                {
                    return;
                }

                var staffs = _staffs[eCharacterType.Nurse];
                var idleIndex = -1;
                var workIndex = -1;
                // The loop stops at the first idle nurse, so an idle nurse always wins. Without
                // one, workIndex ends on the last nurse found WorkingInRoom.
                for (int i = 0; i < staffs.Count; i++)
                {
                    if (staffs[i].GetCurState() == eState.StaffIdle)
                    {
                        idleIndex = i;
                        break;
                    }

                    if (staffs[i].GetCurState() == eState.WorkingInRoom)
                    {
                        workIndex = i;
                    }
                }

                EntityStaff changeStaff = null;
                if (idleIndex != -1)
                {
                    changeStaff = staffs[idleIndex];
                }
                else if (workIndex != -1)
                {
                    changeStaff = staffs[workIndex];
                }

                if (changeStaff != null)
                {
                    changeStaff.ChangeToState(eState.GuardIdle);
                }
            }
        }

        // 监听骚乱状态改变，判断是否要修改员工状态
        private void OnRiotStatusChange(Event @event)
        {
            if (@event is RiotTypeChangeEvent typeChangeEvent)
            {
                // True when the new riot state is anything but Riot; then every nurse in GuardRiot
                // leaves the riot.
                var preRiotState = typeChangeEvent.riotState != RiotState.Riot;
                if (preRiotState && _staffs.ContainsKey(eCharacterType.Nurse))
                {
                    foreach (var staff in _staffs[eCharacterType.Nurse])
                    {
                        if (staff.GetCurState() == eState.GuardRiot)
                        {
                            staff.LeaveRiot();
                        }
                    }
                }
            }
        }

        private void OnRoomStateChange(Event @event)
        {
            if (@event is not BuildingModelChangeDoneEvent stateChangeEvent) return;
            if (stateChangeEvent.entityType != Entity.EntityType.Room) return;
            if (stateChangeEvent.state != BuildStates.Open) return;
            var roomData = Table<tRoom>.FindItemByID(stateChangeEvent.buildingId);
            if (roomData.residentStaff != null && roomData.residentStaff.Length == 2)
            {
                var staff = Table<tStaff>.FinItemsByMatch("type", roomData.residentStaff[0])[0];
                var charTemp = Table<tCharacterType>.FinItemsByMatch("type", (long) staff.type)[0];
                if (charTemp.dummy == 0) //非虚拟员工
                {
                    _staffModel.HireStaffs(charTemp.type, roomData.residentStaff[1]);
                }
            }
        }

        private void OnReceivePatientEvent(Event @event)
        {
            var patientEvent = @event as PatientStaffEventEvent;
            // Types whose table row has dummy == 1 have no entities and get no events.
            var charTemp = Table<tCharacterType>.FinItemsByMatch("type", (long)patientEvent.characterType)[0];
            if(charTemp.dummy == 1) //虚拟员工
            {
                return;
            }
            var staff = GetInDefaultStateStaff(patientEvent.characterType, patientEvent);
            // With no available staff, the event is queued for this type and retried each frame by
            // UpdatePatientEvent. An alarm that finds no one also emits AlarmNoNurseEvent.
            if (staff == null)
            {
                if (!_eventsPrisons.ContainsKey(patientEvent.characterType))
                {
                    _eventsPrisons.Add(patientEvent.characterType, new LiteEventHandle());
                }
                
                _eventsPrisons[patientEvent.characterType].Enqueue(patientEvent);
                if(patientEvent.staffEventType == eStaffEventType.Alarm)
                    //医生全部不在位置，警报声响起
                    EventEmitter.Emit(EventCollection.AlarmNoNurseEvent);
            }
            else
            {
                staff.GetterPatientEvent(patientEvent);
            }
        }

        /// <summary>
        /// Each frame, only the head of each type's queue is examined: an out-of-date head is
        /// dropped, otherwise it is handed over if a staff is free. So at most one event per type
        /// is resolved per frame, and a waiting head holds back the events behind it.
        /// </summary>
        private void UpdatePatientEvent()
        {
            if (_eventsPrisons.Count > 0)
            {
                foreach (var pair in _eventsPrisons)
                {
                    if (pair.Value.EventCount > 0)
                    {
                        if(!pair.Value.Peek().outofdate)
                        {
                            var staff = GetInDefaultStateStaff(pair.Key, pair.Value.Peek());
                        if (staff != null)
                        {
                            staff.GetterPatientEvent(pair.Value.Dequeue());
                        }
                        }
                        else
                        {
                            pair.Value.Dequeue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A room or region entering Building or Open only recomputes the builder plan. Builders
        /// move when the later BuildingModelChangeDoneEvent reaches NotifyBuilderToWork.
        /// </summary>
        private void NotifyAddBuilding(Event @event)
        {
            if (@event is RoomStateChangeEvent roomEvent)
            {
                if (roomEvent.state != BuildStates.Building && roomEvent.state != BuildStates.Open) return;
                CheckRoomBuilding();
            }

            if (@event is RegionStateChangeEvent regionEvent)
            {
                if (regionEvent.state != BuildStates.Building && regionEvent.state != BuildStates.Open) return;
                CheckRoomBuilding();
            }
        }

        /// <summary>
        /// Model-change events move builders using the existing plan. Builder creation outside init
        /// and builder firing first rebuild the plan, then move builders. Initial creations are
        /// skipped because CreatStaff's last init callback does both steps itself.
        /// </summary>
        private void NotifyBuilderToWork(Event @event)
        {
            if (@event is BuildingModelChangeDoneEvent stateChangeEvent)
            {
                var state = stateChangeEvent.state;
                if (state != BuildStates.Building && state != BuildStates.Open) return;
                BuilderToWork();
            }

            if (@event is StaffCreateFinishEvent createFinishEvent &&
                !createFinishEvent.isInit &&
                Table<tCharacterType>.FindItemByID(createFinishEvent.npcId).type == eCharacterType.Builder)
            {
                CheckRoomBuilding();
                BuilderToWork();
            }

            // ChangeBuilderState indexes the live builder list by counts read from StaffModel, so
            // the model count and _staffs must agree whenever this runs.
            if (@event is StaffFireEvent fireEvent &&
                Table<tCharacterType>.FindItemByID(fireEvent.npcId).type == eCharacterType.Builder)
            {
                CheckRoomBuilding();
                BuilderToWork();
            }
        }

        /// <summary>
        /// 检测离线产出
        /// </summary>
        private void CheckBuildingOffline()
        {
            // Credits construction progress for the time spent offline, scaled by the builders
            // assigned to each building.
            if (_offLineTime <= 0)
            {
                return;
            }

            float leaveTime = DateTimeExtensions.NowSeconds() - _offLineTime;
            foreach (var id in _sceneModel.BuildingEntities)
            {
                int builderNum = _staffModel.GetNumInBuilding(id);
                // Each builder beyond the first adds 20%. For example, 3 builders give 1 + 2 × 0.2
                // = 1.4, so 600 offline seconds become 840. With 0 builders the factor would be
                // 0.8, so the next line forces the time to 0 instead.
                float reduce = 1 + (builderNum - 1) * 0.2f;
                float buildTime = leaveTime * reduce;
                buildTime = builderNum > 0 ? buildTime : 0;
                var entity = EntityManager.GetEntityByConfigId(id);
                if (entity != null)
                {
                    if (entity is EntityRoom)
                    {
                        var data = _sceneModel.GetRoomData(id);
                        _sceneModel.UpdateRoomBuildTimer(data, buildTime);
                    }

                    if (entity is EntityRegion)
                    {
                        var data = _sceneModel.GetRegionData(id);
                        _sceneModel.UpdateRegionBuildTimer(data, buildTime);
                    }
                }
            }
        }

        /// <summary>
        /// 计算每个房间需要增派多少员工
        /// </summary>
        private void CheckRoomBuilding()
        {
            // Rebuilds numInBuilding from scratch: every builder is first sent to room 0 (no
            // building), then the builder count is split across the buildings under construction.
            void AddBuilderToBuilding(Entity entity)
            {
                _staffModel.numInBuilding.TryAdd(entity.ConfigId, 0);
                _staffModel.numInBuilding[entity.ConfigId]++;
            }

            _staffModel.numInBuilding.Clear();
            for (int i = 0; i < _staffModel.GetStaffNum(eCharacterType.Builder); i++)
            {
                ChangeBuilderState(i, 0, 0);
            }

            var roomNum = _sceneModel.BuildingEntities.Count;
            if (roomNum == 0)
                return;
            if (_staffModel.GetStaffNum(eCharacterType.Builder) <= 0)
                return;
            int averageNum = _staffModel.GetStaffNum(eCharacterType.Builder) / roomNum;
            // Fewer builders than buildings: the first buildings in BuildingEntities order get one
            // builder each. For example, 2 builders and 5 buildings give 1,1,0,0,0.
            if (averageNum < 1) //每个房间都没被分到工人
            {
                var count = 0;
                foreach (var id in _sceneModel.BuildingEntities)
                {
                    var entity = EntityManager.GetEntityByConfigId(id);
                    AddBuilderToBuilding(entity);
                    count++;
                    if (count >= _staffModel.GetStaffNum(eCharacterType.Builder))
                    {
                        break;
                    }
                }
            }
            else //补充工人到每个房间
            {
                // Every building gets averageNum builders, then the leftover goes one each from
                // the start. For example, 7 builders and 3 buildings give average 2, with 1 left
                // over, for a split of 3,2,2.
                var remainder = _staffModel.GetStaffNum(eCharacterType.Builder);
                var builderCount = 0;
                foreach (var id in _sceneModel.BuildingEntities)
                {
                    var num = Math.Min(averageNum, remainder);
                    for (int j = 0; j < num; j++)
                    {
                        var entity = EntityManager.GetEntityByConfigId(id);
                        AddBuilderToBuilding(entity);
                        builderCount++;
                    }

                    remainder -= num;
                }

                if (remainder > 0)
                {
                    foreach (var id in _sceneModel.BuildingEntities)
                    {
                        if (remainder > 0)
                        {
                            var entity = EntityManager.GetEntityByConfigId(id);
                            AddBuilderToBuilding(entity);
                            builderCount++;
                            remainder--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据计算结果，把每个人安排到正确的位置上
        /// </summary>
        private void BuilderToWork()
        {
            // Gives builders consecutive list indexes in plan order, restarting posIndex at 0 for
            // each building. Plan {A:3, B:2} sends builders 0–2 to A at positions 0–2 and builders
            // 3–4 to B at positions 0–1. Builders beyond the planned total keep the room-0
            // assignment from CheckRoomBuilding.
            var index = 0;
            foreach (var kv in _staffModel.numInBuilding)
            {
                var roomId = kv.Key;
                var num = kv.Value;
                var posIndex = 0;
                for (int i = 0; i < num; i++)
                {
                    ChangeBuilderState(index, roomId, posIndex);
                    index++;
                    posIndex++;
                }
            }
        }

        /// <summary>
        /// 修改快递员的状态，跑到房间去装修
        /// </summary>
        /// <param name="index"></param>
        /// <param name="roomId"></param>
        /// <param name="posIndex"></param>
        private void ChangeBuilderState(int index, uint roomId, int posIndex)
        {
            // roomId 0 with posIndex 0 is the unassigned value written by CheckRoomBuilding. The
            // index must be within the live builder list.
            var entity = _staffs[eCharacterType.Builder][index];
            entity.GetterBuildEvent(roomId, posIndex);
        }

        private void NotifyNurseUpgraded(Event @event)
        {
            if (@event is not NurseUpgradedEvent upgraded) return;
            // The attribute dictionary is consumed here: once every nurse has it, the dictionary
            // is emptied and detached from the event.
            UpgradeNurse(upgraded.attributes);
            upgraded.attributes.Clear();
            upgraded.attributes = null;
        }

        private void UpgradeNurse(Dictionary<Attributes, long> attributes)
        {
            if (!_staffs.ContainsKey(eCharacterType.Nurse))
            {
                return;
            }

            // Only nurses that exist at this moment receive the upgrade.
            foreach (var staff in _staffs[eCharacterType.Nurse])
            {
                foreach (var pair in attributes)
                {
                    staff.UpgradeNpcProperties(pair.Key, pair.Value);
                }
            }
        }

        public void CreateManager(uint managerId)
        {
            if (_managers.ContainsKey(managerId))
            {
                return;
            }

            // The null placeholder blocks repeat requests while loading. If the load returns null,
            // the placeholder stays, so this id is never created again.
            _managers.Add(managerId, null);
            var managerConf = Table<tShopEmployee>.FindItemByID(managerId);
            // A manager with no prefab falls back to this fixed nurse model.
            var avatar = string.IsNullOrEmpty(managerConf.prefab)
                ? "Model/Character/Prefabs/role_nurse002.prefab"
                : managerConf.prefab;
            EntityManager.CreatEntity(Entity.EntityType.Base, avatar,
                managerId,
                (code, entity) =>
                {
                    if (entity != null)
                    {
                        _managers[managerId] = entity;
                        var point =
                            SceneMgr.CurSceneRoot.gameObject.FindByType<Transform>(managerConf.point);
                        entity.GameObject.transform.Attach(point);
                        // An effect entry already present, even one still loading, blocks creating
                        // a second effect for this manager.
                        if (_managerEffects.ContainsKey(entity.ConfigId))
                            return;
                        if (managerConf.effect != 0)
                        {
                            _managerEffects.Add(entity.ConfigId, null);
                            EffectT.CreateEffect(managerConf.effect, LayerDefine.Effect, LoaderMgr.Priority.LOW_PRIORITY, false, false, false, false,
                                effect =>
                                {
                                    if (effect != null)
                                    {
                                        effect.transform.Attach(entity.GameObject.transform);
                                        _managerEffects[entity.ConfigId] = effect;
                                    }
                                });
                        }
                    }
                });
        }

        private void NotifyCreateManagerEvent(Event @event)
        {
            if (@event is not AddManagerEvent addManagerEvent) return;
            CreateManager(addManagerEvent.managerId);
        }

        public override void OnLogicPause(bool isPause)
        {
            base.OnLogicPause(isPause);
            // Pauses every Staff-type entity known to EntityManager, not just those in _staffs.
            var list = EntityManager.GetEntitiesByType(Entity.EntityType.Staff);
            
            if(list == null)
            {
                return;
            }
            // 重要
            foreach (var entity in list)
            {
                (entity as EntityNPC).Pause(isPause, false);
            }
        }

        public override void OnExited()
        {
            // Handlers and the update hook are removed first so nothing runs against the
            // collections while they are being cleared and freed.
            UnReisterEvent();
            GlobalAdaptor.Instance.monoAdaptor.update -= StaffControllerUpdate;
            foreach (var pair in _eventsPrisons)
            {
                pair.Value.Clear();
            }

            _eventsPrisons.Clear();
            _focusFurBuild.Clear();
            ClearEntities();
            // The base exit runs last, after every entity of this controller is freed.
            base.OnExited();
        }
    }
}
