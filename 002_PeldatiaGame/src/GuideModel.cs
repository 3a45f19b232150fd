/*
 * Tracks tutorial guide groups as they move through the accepted, running and finished sets kept
 * in GuideData, and starts a group once the game events it waits for have arrived. AddGuideGroup
 * turns a group's table row into a list of event types. It keeps a reference count of emitter
 * subscriptions for each type and creates a GuideGroupEventRecord for the group.
 * OnGuideEventTrigger feeds each incoming event into the records of the groups listening to its
 * type. When a record is complete, the group moves to running and StartNewGuideGroupEvent is
 * emitted with OnGuideGroupFinish as its callback; that callback releases the counted
 * subscriptions and accepts the next group. LoadGuideData creates the three lookup dictionaries,
 * so it has to run before any group is added or any event is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class GuideModel : Model
    {
        /// <summary>
        /// Static, so it is shared by every GuideModel. The constructor sets it while the group
        /// read from global table entry 40005 is unfinished, and OnGuideGroupFinish clears it when
        /// that group reports back.
        /// </summary>
        public static bool DisAbleSceneClick { get; private set; } = false;
        public GuideData GuideData { get; private set; }
        
        /// <summary>
        /// Maps each event type to the number of accepted groups that need it. OnGuideEventTrigger
        /// is subscribed to a type only while its count is above zero. AddGuideGroup increments the
        /// count and OnGuideGroupFinish decrements it.
        /// </summary>
        private Dictionary<Type, uint> RegisteredEvents { get; set; }
        /// <summary>
        /// Maps each event type to the ids of the groups whose records are checked when an event of
        /// that type fires.
        /// </summary>
        private Dictionary<Type, HashSet<uint>> EventWithGuideGroupIds { get; set; }
        /// <summary>
        /// Maps each group id to its event record. ResetGroupEvents creates a record lazily;
        /// records are reset but never removed.
        /// </summary>
        private Dictionary<uint, GuideGroupEventRecord> GuideGroupIdWithEvenRecords { get; set; }
        public GuideModel(GamePlayer player) : base(player)
        {
            GuideData = player.playerID.GetData<GuideData>();
            if (GuideData == null)return;
            if (SystemSetting.Instance.UseGuide && 
                !GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40005).intValue))
            {
                // Saving stays suspended and scene clicks stay blocked until OnGuideGroupFinish
                // sees that same group id. That check runs before the switch, so any return code
                // lifts both.
                DBLiteMgr.SetDontSave(true);
                DisAbleSceneClick = true;
            }
        }


        /// <summary>
        /// Rebuilds in-memory listener state from saved data. First, running groups whose
        /// breakRestartType is 2 are marked finished and dropped from the running, logic-record and
        /// accepted sets. Then every previously accepted group is accepted again, which recreates
        /// its subscriptions and records.
        /// </summary>
        public void LoadGuideData()
        {
            var dataChanged = false;
            //如果断线时正在执行引导，直接跳过。
            if (GuideData.runningGuideGroupIds.Count > 0)
            {
                // The loop below removes ids from runningGuideGroupIds, so it walks a snapshot
                // array rather than the set itself.
                var idArr = new uint[GuideData.runningGuideGroupIds.Count];
                GuideData.runningGuideGroupIds.CopyTo(idArr);
                for (int i = 0; i < idArr.Length; i++)
                {
                    var gt = Table<tGuideGroup>.FindItemByID(idArr[i]);
                    // Only restart type 2 is finished here. A running group with any other type
                    // stays in the running set. For example, with groups 5 (type 2) and 6 (type 1)
                    // running, 5 becomes finished and 6 keeps running.
                    if (gt.breakRestartType == 2)
                    {
                        dataChanged = true;
                        var gid = gt.id;
                        // Each call in this block passes false, and dataChanged leads to one
                        // SaveData call after the loop.
                        GuideData.AddFinishGuideGroup(gid, false);
                        if (GuideData.runningGuideGroupIds.Contains(gid))
                        {
                            GuideData.RemoveRuningGuideGroup(gid, false);
                        }

                        if (GuideData.runningGuideLogicRecord.ContainsKey(gid))
                        {
                            GuideData.RemoveRunningGuideLogicRecord(gid, false);
                        }
                        if(GuideData.acceptedGuideGroupIds.Contains(gid))
                            GuideData.RemoveAcceptGuideGroup(gid, false);
                    }
                }
            }

            // The dictionaries are built here rather than in the constructor, so AddGuideGroup and
            // the event handlers depend on this method having run.
            RegisteredEvents = new Dictionary<Type, uint>(16);
            EventWithGuideGroupIds = new Dictionary<Type, HashSet<uint>>(16);
            GuideGroupIdWithEvenRecords = new Dictionary<uint, GuideGroupEventRecord>(16);
            // AddGuideGroup returns early for an id already in acceptedGuideGroupIds. The ids are
            // therefore copied and the set cleared, so the re-add loop below really rebuilds each
            // group.
            var gids = GuideData.acceptedGuideGroupIds.ToArray();
            if (gids != null && gids.Length != 0)
            {
                dataChanged = true;
                GuideData.acceptedGuideGroupIds.Clear();
            }
            // The cleared state is saved before re-adding; each AddGuideGroup call then saves on
            // its own.
            if(dataChanged)
                GuideData.SaveData();
            
            foreach (var gid in gids)
            {
                AddGuideGroup(gid,true);
            }

            // These three listeners are permanent and sit outside the RegisteredEvents counting.
            // They accept groups on level change or building move, and break running groups when
            // their view is destroyed.
            EventEmitter.Register(typeof(ParkLevelChangeEvent),OnPlayerLevelChanged);
            EventEmitter.Register(typeof(MoveBuildingEvent),OnBuildingIdChange);
            EventEmitter.Register(typeof(SomeViewStatusChange),OnSomeViewChange);
        }

        /// <summary>
        /// Removing the id from the finished set lets a later AddGuideGroup accept the group again.
        /// Data is saved only when the id was present.
        /// </summary>
        public void ResetGuideGroup(uint gid)
        {
            if (GuideData.finishedGuideGroupIds.Contains(gid))
            {
                GuideData.finishedGuideGroupIds.Remove(gid);
                GuideData.SaveData();
            }
             
        }
        /// <summary>
        /// Empties only the running set; event records, listener counts and the accepted set are
        /// left as they are.
        /// </summary>
        public void ClearRuningGuideGroup(bool save = true)
        {
            GuideData.runningGuideGroupIds.Clear();
            GuideData.SaveData();
        }
        /// <summary>
        /// Accepts a group unless it is already accepted, running or finished, so repeated triggers
        /// from level or building events have no effect. The group's event types are counted, their
        /// subscriptions are added, and the group id is listed under each type. If the group's view
        /// is already on screen, a Showed event is built and passed through OnGuideEventTrigger, so
        /// the group can start without waiting for the view to open again.
        /// </summary>
        public void AddGuideGroup(uint gid, bool save = true)
        {
            if (GuideData.acceptedGuideGroupIds.Contains(gid) ||
                GuideData.runningGuideGroupIds.Contains(gid) ||
                GuideData.finishedGuideGroupIds.Contains(gid)) return;
            
            var tgg = Table<tGuideGroup>.FindItemByID(gid);
            var keepEvent = GetGuideGroupKeepEvent(tgg);
            GuideData.acceptedGuideGroupIds.Add(gid);
            // The record is created or cleared before any event for this group can reach
            // OnGuideEventTrigger.
            ResetGroupEvents(gid);
            
            ULogger.Dbg(ULogModule.None,"add guideGroup {0}",gid);
            // Pooled list of the Showed events to replay; it is returned to the pool at the end of
            // this method.
            var list = CapacitiblePool<CapList<SomeViewStatusChange>>.Alloc(2);
            for (int i = 0,imax = keepEvent.Length; i < imax; i++)
            {
                var eventType = keepEvent[i];
                if (!EventWithGuideGroupIds.TryGetValue(eventType, out var gids))
                {
                    gids = new HashSet<uint>();
                    EventWithGuideGroupIds.Add(eventType,gids);
                }
                gids.Add(gid);
                // For example, if two groups both wait on GuiLogicUINodeStatusChangeEvent, the
                // first registers the handler with count 1 and the second only raises the count to
                // 2. The handler is subscribed once, so each event is handled once.
                if (RegisteredEvents.ContainsKey(eventType))
                {
                    RegisteredEvents[eventType]++;
                }
                else
                {
                    RegisteredEvents.Add(eventType,1);
                    EventEmitter.Register(eventType,OnGuideEventTrigger);
                }
                ULogger.Dbg(ULogModule.None,"guideGroup: {0} KeepEvent {1} {2} +1,Count :{3}",gid,tgg.keepEvent,eventType.Name,RegisteredEvents[eventType]);

                // This check sits inside the type loop, so a ready view queues one Showed event
                // per event type. Once the first replay starts the group, the later ones are
                // skipped because the group is already running.
                if (tgg.viewId > 0)
                {
                    var tmpId = (eVIEW_ID)(int)tgg.viewId;
                    var tmpView = UIManager.GetView(tmpId);
                    // A view that is already ready has emitted its Showed event in the past, so a
                    // fresh one is built from its id and Uuid.
                    if (tmpView != null && tmpView.IsReady)
                    {
                        var tmpEb = new SomeViewStatusChange();
                        tmpEb.Set(tmpId,tmpView.Uuid,SomeViewStatusChange.Status.Showed);
                        list.Add(tmpEb);
                    }
                }
                
            }

            // Events are replayed only after the loop, so every type of this group is registered
            // and listed before OnGuideEventTrigger looks them up.
            for (int i = 0,imax = list.Count; i < imax; i++)
            {
                OnGuideEventTrigger(list[i]);
            }

            CapacitiblePool< CapList<SomeViewStatusChange>>.Free(list);
            GuideData.SaveData();
        }

        

        /// <summary>
        /// Receives every counted event type. Each group listed under the event's type that is not
        /// yet running is tested. The first group whose record becomes complete is started: its
        /// completedIdOnStart ids are marked finished, it moves from accepted to running, item
        /// minimums are topped up, and StartNewGuideGroupEvent carries its record and the finish
        /// callback.
        /// </summary>
        private void OnGuideEventTrigger(Event @event)
        {
            // With guides switched off, events are ignored and nothing is recorded.
            if (!SystemSetting.Instance.UseGuide) return;
            // An event type whose group list has already been removed logs an error and changes
            // nothing.
            if (!EventWithGuideGroupIds.TryGetValue(@event.GetType(),out var runGuideIds))
            {
                ULogger.Error(ULogModule.None,"OnGuideEventTrigger {0} is Notfound In {1}",@event.GetType(),nameof(EventWithGuideGroupIds));
                return;
            }

            for (int i = 0, imax = runGuideIds.Count; i < imax; i++)
            {
                // The HashSet is read by position with ElementAt, which walks the set from its
                // start on each pass.
                var gid = runGuideIds.ElementAt(i);
                if (!GuideData.runningGuideGroupIds.Contains(gid))
                {
                    var tgg = Table<tGuideGroup>.FindItemByID(gid);
                    if (OnGuideEventTriggerLogic(tgg,@event))
                    {
                        GuideData.BatchAddFinishGuideGroup(tgg.completedIdOnStart);
                        GuideData.RemoveAcceptGuideGroup(gid);
                        GuideData.AddRuningGuideGroup(gid);
                        CheckPlayerItemNum(tgg.itemLimit);
                        ULogger.Dbg(ULogModule.None,"guide run :{0}",gid);
                        
                        EventEmitter.Emit(new StartNewGuideGroupEvent()
                        {
                            EventRecord = GuideGroupIdWithEvenRecords[tgg.id],
                            FinishCallback = OnGuideGroupFinish
                        });
                        
                    }
                }
                
            }
        }

        
        /// <summary>
        /// itemLimit is a flat list of pairs: item id, then required count. Integer division drops
        /// a trailing odd element. For example, [1001, 5, 2002, 3] gives two checks: item 1001
        /// needs 5 and item 2002 needs 3.
        /// </summary>
        private void CheckPlayerItemNum(long[] itemLimit)
        {
            if(itemLimit==null||itemLimit.Length == 0) return;
            var count = itemLimit.Length / 2;
            for (int i = 0; i < count; i++)
            {
                var itemIndex = i * 2;
                var numIndex = i * 2 + 1;
                var have = BagController.IsEnough((uint)itemLimit[itemIndex], itemLimit[numIndex]);
                if (!have)
                {
                    // Only the shortfall is added. If the bag holds 2 of item 1001 and 5 are
                    // required, 3 are added with the GuideLimit reason.
                    GamePlayer.MainPlayer.GetBagModel().AddItem(ItemChangeWay.GuideLimit, (uint)itemLimit[itemIndex],
                        itemLimit[numIndex] - BagController.GetItemCount((uint)itemLimit[itemIndex])); 
                }
            }
        }
        /// <summary>
        /// Returns true at once if the record is already complete. Otherwise it matches the event
        /// against the group's table row, stores the event in the record when it matches, and
        /// returns whether the record now holds every kind of event the group needs. A running
        /// group always returns false.
        /// </summary>
        private bool OnGuideEventTriggerLogic(tGuideGroup tgg, Event @event)
        {
            if (GuideData.runningGuideGroupIds.Contains(tgg.id))
            {
                return false;
            }

            var logic = GuideGroupIdWithEvenRecords[tgg.id];
            if (logic.EventIsComplete())return true;
            var flag = false;
            switch (@event)
            {
                case SomeViewStatusChange vStatus:
                    // View events count only for the group's own view.
                    if (tgg.viewId != (uint)vStatus.ViewId)break;
                    if (tgg.keepEvent == GuideEvent.OnOpenView)
                    {
                        if(vStatus.status == SomeViewStatusChange.Status.Showed)
                            flag = true;
                    }
                    else if (tgg.keepEvent == GuideEvent.OnCloseView)
                    {
                        if(vStatus.status == SomeViewStatusChange.Status.Hided)
                            flag = true;
                    }
                    else
                    {
                        // Any other keepEvent on a group that has a viewId counts the view being
                        // shown. For an OpenUINode group with a viewId, that means both the view
                        // being shown and the node opening are needed.
                        if(vStatus.status == SomeViewStatusChange.Status.Showed)
                            flag = true;
                    }
                    break;
                case GuiLogicUINodeStatusChangeEvent changeEvent:
                    if (tgg.viewId != (uint)changeEvent.viewId)break;
                    var view = UIManager.GetView((eVIEW_ID)tgg.viewId);
                    // The node event counts only while the group's view exists and is showing, and
                    // only for the node named in keepUINode.
                    if (view == null || !view.IsShowed || tgg.keepUINode!= changeEvent.changedUINode.name)break;
                    // EnoughMoneyToMove uses the same condition as OpenUINode: the node changing
                    // to open.
                    if ((tgg.keepEvent == GuideEvent.OpenUINode || tgg.keepEvent == GuideEvent.EnoughMoneyToMove) && changeEvent.status)
                        flag = true;
                    else if (tgg.keepEvent == GuideEvent.CloseUINode && !changeEvent.status)
                        flag = true;
                    break;
                case GuideSceneStartEvent startEvent:
                    if (tgg.sceneEventType != startEvent.sceneEventType) break;
                    flag = true;
                    break;
                case RoomStateChangeEvent roomStateChangeEvent:
                    // roomId is a shared table field. Here it is a room id, then a scene id, and
                    // further down a minimum graduate count.
                    if (tgg.roomId != roomStateChangeEvent.roomId || roomStateChangeEvent.state != BuildStates.Open) break;
                    flag = true;
                    break;
                case SceneEnterEvent sceneEnterEvent:
                    if (tgg.roomId != sceneEnterEvent.sceneId) break;
                    flag = true;
                    break;
                // These two event types need no field match; any event of the type counts.
                case SpPatientCheckInEvent:
                    flag = true;
                    break;
                case EnoughToBuild:
                    flag = true;
                    break;
                case PrisonGraduateCountChangeEvent prisonGraduateCountChangeEvent:
                    // roomId serves as a threshold here. With roomId 10, a total of 10 or more
                    // matches.
                    if (prisonGraduateCountChangeEvent.total >= tgg.roomId)
                        flag = true;
                    break;
            }
            
            // An event that does not match leaves the record unchanged.
            if(flag) logic.SetEvent(@event);
            return logic.EventIsComplete();
        }

        /// <summary>
        /// Undoes a started group. Ids finished by completedIdOnStart are unmarked, the guide logic
        /// for the group is broken, its record is cleared, and the group leaves the running set.
        /// Listener counts and the group's entry under each event type stay in place, so the same
        /// events can start it again.
        /// </summary>
        void BreakGuideGroup(uint gid)
        {
            var tgg = Table<tGuideGroup>.FindItemByID(gid);
            if (tgg.completedIdOnStart is {Length: > 0})
            {
                for (int i = 0,imax = tgg.completedIdOnStart.Length; i < imax; i++)
                {
                    GuideData.RemoveFinishGuideGroup(tgg.completedIdOnStart[i]);
                }
            }

            GuideLogicFactory.BreakGroup(tgg.id);
            ResetGroupEvents(gid);
            GuideData.RemoveRuningGuideGroup(gid, true);
        }
        /// <summary>
        /// Success or an already finished group moves the group to finished, queues nextId and releases its
        /// event listeners. Any other code leaves the group in the running set.
        /// </summary>
        void OnGuideGroupFinish(uint gid,int code)
        {
            if (gid == Table<tGlobal>.FindItemByID(40005).intValue)
            {
                DBLiteMgr.SetDontSave(false);
                DisAbleSceneClick = false;
            }
            ULogger.Dbg(ULogModule.None,"GuideGroup {0} Finish Code :{1}",gid,(LocalCode)code);
            switch (code)
            {
                case (int)eGuideRetCode.Success:
                case (int)eGuideRetCode.AlreadyDone:
                {
                    var tgg = Table<tGuideGroup>.FindItemByID(gid);
                    // The next group is accepted before this group leaves the running set.
                    // AddGuideGroup's guard checks only nextId itself.
                    if (tgg.nextId> 0)
                    {
                        AddGuideGroup(tgg.nextId);
                    }

                    // The types are recomputed from the same table row through
                    // GetGuideGroupKeepEvent, so the decrements below match the increments made in
                    // AddGuideGroup.
                    var keepEvent = GetGuideGroupKeepEvent(tgg);
                    GuideData.RemoveRuningGuideGroup(gid);
                    GuideData.AddFinishGuideGroup(gid);
                    GuideData.BatchAddFinishGuideGroup(tgg.completedIdOnFinish);
                
                    ResetGroupEvents(gid);
                    for (int i = 0,imax = keepEvent.Length; i < imax; i++)
                    {
                        var eventType = keepEvent[i];
                        RegisteredEvents[eventType]--;
                        ULogger.Dbg(ULogModule.None,"guideGroup: {0} KeepEvent {1} {2} -1,Count :{3}",gid,tgg.keepEvent,eventType.Name,RegisteredEvents[eventType]);
                        // When the last group needing a type finishes, the count entry is removed
                        // and OnGuideEventTrigger is unsubscribed from that type.
                        if (RegisteredEvents[eventType] <= 0)
                        {
                            RegisteredEvents.Remove(eventType);
                            EventEmitter.Unregister(eventType,OnGuideEventTrigger);
                        }
                        // The group is dropped from the type's id list, and an empty list is
                        // removed, so later events of that type log an error in
                        // OnGuideEventTrigger.
                        if (EventWithGuideGroupIds.TryGetValue(eventType, out var gids))
                        {
                            if (gids.Contains(gid))
                            {
                                gids.Remove(gid);
                                if (gids.Count <= 0)
                                    EventWithGuideGroupIds.Remove(eventType);
                            }
                        }
                    
                    }

                    // Each configured value is cast to SystemEntry, and that system is exited once
                    // the guide is done.
                    foreach (var systemEntry in tgg.hideModuleOnComplete)
                    {
                        ControllerManager.ExitSystem((SystemEntry)systemEntry);
                    }
                    // A shared event instance is reused; guideId is overwritten before every emit.
                    EventCollection.GuideGroupFinishEvent.guideId = gid;
                    EventEmitter.Emit(EventCollection.GuideGroupFinishEvent);
                }
                    break;
            }
        }


        /// <summary>
        /// Gets the group's event record, creating it from the table row and the group's event
        /// types on first use, then clears any events it has stored.
        /// </summary>
        void ResetGroupEvents(uint gid)
        {
            var tgg = Table<tGuideGroup>.FindItemByID(gid);
            var keepEvent = GetGuideGroupKeepEvent(tgg);
            if (!GuideGroupIdWithEvenRecords.TryGetValue(gid, out var val))
            {
                val = GuideGroupIdWithEvenRecords[gid] = new GuideGroupEventRecord(tgg,keepEvent);
            }
            val.Reset();
        }

        /// <summary>
        /// Unlike ResetGuideGroup, this neither checks membership nor calls SaveData here.
        /// </summary>
        public void ResetFinishGuideGroup(uint gid)
        {
            GuideData.RemoveFinishGuideGroup(gid);
        }
        
        /// <summary>
        /// Maps keepEvent to at most one event type and adds SomeViewStatusChange when the group
        /// has a viewId, giving zero to two types. OnOpenView, OnCloseView and unlisted values add
        /// nothing. A group of one of those kinds without a viewId therefore gets an empty array:
        /// no subscriptions, and a record that never completes.
        /// </summary>
        Type[] GetGuideGroupKeepEvent(tGuideGroup tgg)
        {
            using (var types = CapacitiblePool<CapList<Type>>.Alloc(2))
            {
                switch (tgg.keepEvent)
                {
                    case GuideEvent.OpenUINode:
                    case GuideEvent.CloseUINode:
                        types.Add(typeof(GuiLogicUINodeStatusChangeEvent));
                        break;
                    case GuideEvent.SceneEvent:
                        types.Add(typeof(GuideSceneStartEvent));
                        break;
                    case GuideEvent.BuildFinish:
                        types.Add(typeof(RoomStateChangeEvent));
                        break;
                    case GuideEvent.EnterScene:
                        types.Add(typeof(SceneEnterEvent));
                        break;
                    case GuideEvent.SpecailPatient:
                        types.Add(typeof(SpPatientCheckInEvent));
                        break;
                    case GuideEvent.GraduatePatientCount:
                        types.Add(typeof(PrisonGraduateCountChangeEvent));
                        break;
                    case GuideEvent.EnoughMoneyToBuild:
                        types.Add(typeof(EnoughToBuild));
                        break;
                    case GuideEvent.EnoughMoneyToMove:
                        types.Add(typeof(GuiLogicUINodeStatusChangeEvent));
                        break;
                    case GuideEvent.OnOpenView:
                    case GuideEvent.OnCloseView:
                        break;
                }

                if (tgg.viewId > 0)
                {
                    types.Add(typeof(SomeViewStatusChange));
                }

                // The array is taken inside the using block, before the pooled list is released.
                return types.ToArray();
            }
        }

        /// <summary>
        /// Accepts groups whose formLevel equals the new park level and whose formBuilding is 0;
        /// AddGuideGroup skips groups that are already known.
        /// </summary>
        void OnPlayerLevelChanged(Event @event)
        {
            var tEvent = @event as ParkLevelChangeEvent;
            var tggs = Table<tGuideGroup>.FinItemsByMatch("formLevel", tEvent.CurrentLevel);
            if (tggs.Length == 0) return;
            for (int i = 0,imax = tggs.Length; i < imax; i++)
            {
                if(tggs[i].formBuilding == 0)
                    AddGuideGroup(tggs[i].id);
            }
            
        }
        /// <summary>
        /// Accepts every group whose formBuilding matches the moved building, whatever its level.
        /// </summary>
        void OnBuildingIdChange(Event @event)
        {
            var tEvent = @event as MoveBuildingEvent;
            var tggs = Table<tGuideGroup>.FinItemsByMatch("formBuilding", tEvent.buildingId);
            if (tggs.Length == 0) return;
            for (int i = 0,imax = tggs.Length; i < imax; i++)
            {
                AddGuideGroup(tggs[i].id);
            }
        }
        /// <summary>
        /// When a view is destroyed, every running group tied to that view is broken.
        /// </summary>
        void OnSomeViewChange(Event @event)
        {
            var tEvent = @event as SomeViewStatusChange;
            if (tEvent == null) return;
            if (tEvent.status != SomeViewStatusChange.Status.Destory) return;
            using (var list = CapacitiblePool<CapList<uint>>.Alloc(8))
            {
                // Ids are collected first, because BreakGuideGroup removes entries from
                // runningGuideGroupIds.
                for (int i = 0,imax = GuideData.runningGuideGroupIds.Count; i < imax; i++)
                {
                    var tmpG = Table<tGuideGroup>.FindItemByID(GuideData.runningGuideGroupIds.ElementAt(i));
                    if (tmpG.viewId == (uint)tEvent.ViewId)
                    {
                        list.Add(tmpG.id);
                    }
                }

                for (int i = 0,imax = list.Count; i < imax; i++)
                {
                    BreakGuideGroup(list[i]);
                }
            }
        }

        //一些跳过引导的逻辑
        public void SkipFixGuide()
        {
            SkipGuideGroup(1018);
        }

        /// <summary>
        /// Breaks the group if it is running, then marks it finished with save set to true if it is
        /// not finished already.
        /// </summary>
        public void SkipGuideGroup(uint ggid)
        {
            if (GuideData.runningGuideGroupIds.Contains(ggid))
            {
                BreakGuideGroup(ggid);
            }
            if (!GuideData.finishedGuideGroupIds.Contains(ggid))
            {
                GuideData.AddFinishGuideGroup(ggid, true);
            }
        }
    }

    /// <summary>
    /// Holds the latest matched events for one guide group. A view status and a general event are
    /// kept apart, and completion depends on which of the two kinds the group's event types
    /// include.
    /// </summary>
    public class GuideGroupEventRecord
    {
        public tGuideGroup TableData { get; private set; }
        public Event Event { get; private set; }
        public SomeViewStatusChange ViewStatus { get; private set; }

        /// <summary>
        /// Set only by the constructor from the event type list. When both flags stay false,
        /// EventIsComplete never returns true.
        /// </summary>
        private readonly bool _needEvent = false;
        private readonly bool _needViewStatus = false;

        public void SetEvent(Event @event)
        {
            ULogger.Dbg(ULogModule.None,"guideGroup :{0} setEvent :{1}",TableData.id,@event);
            switch (@event)
            {
                case SomeViewStatusChange viewStatus:
                    // The view status is kept as a new object filled from the incoming event's
                    // fields, not as the incoming event itself.
                    ViewStatus = new SomeViewStatusChange();
                    ViewStatus.Set(viewStatus.ViewId,viewStatus.viewUUid,viewStatus.status);
                    break;
                default:
                    // Any other event type replaces the previously stored event, so only the
                    // latest match is kept.
                    Event = @event;
                    break;
            }
        }

        /// <summary>
        /// Needing both kinds requires both to be stored; needing one kind requires only that one.
        /// For example, an OpenUINode group with a viewId needs a view status and a node event.
        /// With no types at all, the result stays false.
        /// </summary>
        public bool EventIsComplete()
        {
            var tmp = false;
            if (_needEvent && _needViewStatus)
            {
                tmp = ViewStatus != null && Event != null;
            }
            else if (_needViewStatus && !_needEvent)
            {
                tmp = ViewStatus != null;
            }
            else if (_needEvent && !_needViewStatus)
            {
                tmp = Event != null;
            }

            return tmp;
        }

        public void Reset()
        {
            Event = null;
            ViewStatus = null;
            ULogger.Dbg(ULogModule.None,"guideGroup :{0} Reset EventRecord",TableData.id);
        }

        public GuideGroupEventRecord(tGuideGroup t,IReadOnlyList<Type> eventTypes)
        {
            TableData = t;
            for (int i = 0,imax = eventTypes.Count; i < imax; i++)
            {
                // SomeViewStatusChange sets the view flag; any other type sets the event flag.
                if (eventTypes[i] == typeof(SomeViewStatusChange))
                {
                    _needViewStatus = true;
                }
                else
                {
                    _needEvent = true;
                }
            }
        }
         
    }
}
