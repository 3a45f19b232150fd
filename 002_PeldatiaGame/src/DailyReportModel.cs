/*
 * Builds a once-per-day report when game time reaches hour 7 on any day after day 0. It snapshots
 * the scene's average status attributes and diffs them against values stored at the previous
 * report. From those differences it chooses keywords and the top three attributes. It also counts
 * how often configured game events fired since the last report and picks one event and message.
 * Finally it counts patients ready for checkout and picks up to four mailbox messages. All results
 * go into a per-scene DailyReportData, and OpenDailyReportEvent is emitted for
 * DailyReportController to display. Event counting runs continuously: each tEvents row with a
 * condition subscribes to a runtime event type, and every match is re-emitted as
 * AddDailyReportEventCount and tallied in memory.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    //used for DailyReport
    public class DailyReportModel : Model
    {
        SceneModel _sceneModel;
        PrisonModel _prisonModel;
        InComeModel _inComeModel;
        //used to recode the daily report
        private DailyReportData _dailyReportData;
        /// <summary>
        /// Becomes true after the first DoRecord for this scene's data and stays true.
        /// </summary>
        public bool HasFirstRecord { get => _dailyReportData.hasFirstRecord; }

        /// <summary>
        /// Latest attribute snapshot. Entries are only overwritten, never removed, so a value from
        /// an earlier report is reused when a status is missing later.
        /// </summary>
        private Dictionary<Attributes, long> _attributesRecord = new Dictionary<Attributes, long>();
        /// <summary>
        /// Per-attribute change since the previous report. The AddCash entry holds total income
        /// instead of a difference.
        /// </summary>
        private Dictionary<Attributes, long> _attributesDifference = new Dictionary<Attributes, long>();
        /// <summary>
        /// In-memory event counts since the last report. They are persisted only when
        /// SaveTimesToLast copies them.
        /// </summary>
        private Dictionary<uint, long> _eventTimesRecord = new Dictionary<uint, long>();
        /// <summary>
        /// Ids of tEvents rows whose runtime event type is currently subscribed to
        /// OnEventAddCountEvent.
        /// </summary>
        private List<uint> _eventTimesRegister = new List<uint>();

        /// <summary>
        /// Game day of the last report in this session. -1 means none yet, and Start resets it.
        /// </summary>
        private long _lastRecordDay = -1;




        public DailyReportModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
            _prisonModel = player.GetModel(typeof(PrisonModel)) as PrisonModel;
            _inComeModel = player.GetModel(typeof(InComeModel)) as InComeModel;
            Start();
            RegisterEvents();
        }
        /// <summary>
        /// Public so it can be called again to reload report data for the current scene id and
        /// rebuild the event subscriptions. It also clears the same-day guard.
        /// </summary>
        public void Start()
        {
            _lastRecordDay = -1;
            _dailyReportData = player.playerID.GetData<DailyReportData>((int)_sceneModel.CurSceneData.sceneId);
            InitEventRecord();
        }



        private void RegisterEvents()
        {
            EventEmitter.Register(typeof(GameTimeHourChangeEvent), GameTimeChangedInDailyReport);
            EventEmitter.Register(typeof(SkipGameTimeEvent), GameTimeChangedInDailyReport);
            EventEmitter.Register(typeof(AddDailyReportEventCount), NotifyAddDailyReportEventCount);
        }

        private void DailyReportUpdate(float deltaTime, float unscaledDeltaTime)
        {

        }

        /// <summary>
        /// Both checks run independently. An hourly tick records at hour 7. A time skip within one
        /// day records only when it crosses from before 7 to 7 or later. A skip into a new day
        /// records if it lands at 7 or later. Examples: day 3 hour 5 to day 3 hour 9 records. Day 3
        /// hour 22 to day 4 hour 6 does not. DoRecord's day guard stops a second record on the same
        /// day.
        /// </summary>
        private void GameTimeChangedInDailyReport(Event @event)
        {
            if (@event is GameTimeHourChangeEvent changeEvent && changeEvent.hour == 7 && changeEvent.day!=0)
            {
                DoRecord();
                OpenDailyReport();
            }
            if (@event is SkipGameTimeEvent skipEvent)
            {
                if (skipEvent.currentDay == skipEvent.lastDay)
                {
                    if (skipEvent.lastHour < 7 && skipEvent.currentHour >= 7 && skipEvent.currentDay != 0)
                    {
                        DoRecord();
                        OpenDailyReport();
                    }
                }
                else
                {
                    if (skipEvent.currentHour >= 7 && skipEvent.currentDay != 0)
                    {
                        DoRecord();
                        OpenDailyReport();
                    }
                }
            }
        }

        /// <summary>
        /// Order matters. AttributeReport fills last4Keywords, which SetMailBox reads.
        /// SaveTimesToLast fills eventTimesLast, which SetEventShowInDailyReport and SetMailBox
        /// read. The event is chosen before its message.
        /// </summary>
        private void DoRecord()
        {
            if (_lastRecordDay == GameTimerManager.Instance.GetGameTime().day)
            {
                return;
            }
            // Snapshot, then differences, then keywords, then the top three, each step reading
            // what the previous one stored.
            AttributeReport();
            SetWaitingCheckoutCount();
            SaveTimesToLast();
            SetEventShowInDailyReport();
            SetEventMessageId();
            SetMailBox();
            _lastRecordDay = GameTimerManager.Instance.GetGameTime().day;
            if (!_dailyReportData.hasFirstRecord)
            {
                _dailyReportData.hasFirstRecord = true;
                _dailyReportData.SaveData(false);
            }

        }

        private void AttributeReport()
        {
            RecordAllAttributes();
            CalculateAttributeDifference();
            GetTop4AttributeDifferenceWithForce();
            GetTop3AttributeDifference();
        }

        private void OpenDailyReport()
        {
            EventCollection.OpenDailyReportEvent.open = true;
            EventEmitter.Emit(EventCollection.OpenDailyReportEvent);
        }

        private void RecordAttribute(Attributes attribute, long value)
        {
            _attributesRecord[attribute] = value;
        }

        private void RecordAllAttributes()
        {
            EventEmitter.Emit(EventCollection.OpenPatientInfoEvent);
            // Only attributes listed as status types are kept in the snapshot.
            Dictionary<Attributes, long> attributes = _prisonModel.GetSceneAverageAttribute();
            var status = Tables.tAttribute.GetStatusAttributeType();
            foreach (var item in attributes)
            {
                if (status.Contains(item.Key))
                {
                    RecordAttribute(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// An attribute never recorded is measured against 100000. Example: first report at 95000
        /// gives a difference of -5000.
        /// </summary>
        private long GetLastTimeAttributeRecord(Attributes attribute)
        {
            if (!_dailyReportData.lastAttributesRecord.ContainsKey(attribute))
            {
                return 100000;
            }
            return _dailyReportData.lastAttributesRecord[attribute];
        }
        private void SetLastTimeAttributeRecord(Attributes attribute, long value)
        {
            _dailyReportData.lastAttributesRecord[attribute] = value;
            _dailyReportData.SaveData(false);
        }

        /// <summary>
        /// First, status attributes missing from the snapshot are filled from the current averages,
        /// or else from the last record, which makes their difference 0. Then each difference is
        /// current minus last, and last is replaced by current. Example: last 80000, now 76000
        /// gives -4000 and stores 76000. AddCash skips this and takes total income directly.
        /// </summary>
        private void CalculateAttributeDifference()
        {
            var status = Tables.tAttribute.GetStatusAttributeType();
            Dictionary<Attributes, long> attributes = _prisonModel.GetSceneAverageAttribute();

            foreach (var statu in status)
            {
                if (!_attributesRecord.ContainsKey(statu))
                {
                    if (!attributes.TryGetValue(statu, out var attri))
                    {
                        _attributesRecord[statu] = GetLastTimeAttributeRecord(statu);
                    }
                    else
                    {
                        _attributesRecord[statu] = attri;
                    }
                }


            }
            foreach (var item in _attributesRecord)
            {
                long lastTime = GetLastTimeAttributeRecord(item.Key);
                long dif = item.Value - lastTime;
                _attributesDifference[item.Key] = dif;
                SetLastTimeAttributeRecord(item.Key, item.Value);
            }
            _attributesDifference[Attributes.AddCash] = _inComeModel.TotalInCome;
            SetLastTimeAttributeRecord(Attributes.AddCash, _inComeModel.TotalInCome);
            _dailyReportData.SaveData(false);
        }
        //重大事件中必须包含赚钱减钱的影响，指定根据分数高低取4个关键词，这里不要金钱
        public void GetTop4AttributeDifferenceWithForce()
        {
            // Stage one: each forced-display keyword claims its attribute if the change matches
            // its judgment. Judgment 0 needs a drop; judgment 1 needs zero or a rise. An attribute
            // with no difference counts as 0, so it matches only judgment 1. Once an attribute is
            // claimed, later forced keywords for it are skipped.
            _dailyReportData.last4Keywords.Clear();
            Dictionary<Attributes, long> attributesDifference2 = new Dictionary<Attributes, long>();
            var forcedDisplayList = tKeywords.GetForcedDisplay();
            foreach (var displayID in forcedDisplayList)
            {
                tKeywords keywords = Table<tKeywords>.FindItemByID(displayID);

                var attributeId = keywords.type;
                Attributes attributes = Table<tAttribute>.FindItemByID(attributeId).type;
                if (!attributesDifference2.ContainsKey(attributes))
                {
                    _attributesDifference.TryGetValue(attributes, out long dif);
                    //判断加减是否符合要求

                    int judgment = keywords.judgment;
                    switch (judgment)
                    {
                        case 0:
                            if (dif < 0)
                            {
                                attributesDifference2.Add(attributes, dif);
                                _dailyReportData.last4Keywords.Add(keywords.id);
                            }
                            break;

                        case 1:
                            if (dif >= 0)
                            {
                                attributesDifference2.Add(attributes, dif);
                                _dailyReportData.last4Keywords.Add(keywords.id);
                            }
                            break;

                        default:
                            break;
                    }
                }

            }

            //掉属性
            foreach (var item in _attributesDifference)
            {
                if (!attributesDifference2.ContainsKey(item.Key))
                {
                    if (item.Value < 0)
                    {
                        _dailyReportData.lastAttributesRecord.TryGetValue(item.Key, out long value);
                        if (value < 70000)
                        {
                            attributesDifference2.Add(item.Key, item.Value);
                        }
                    }
                }
            }



            // With four or more candidates, the four with the largest absolute change each get a
            // keyword for their direction, except AddCash. These are appended after the keywords
            // from stage one. Example: -9000, 7000, 3000, -500, -100 keeps the first four.
            if (attributesDifference2.Count >= 4)
            {
                var top4 = attributesDifference2.OrderByDescending(item => Math.Abs(item.Value)).Take(4);
                foreach (var item in top4)
                {
                    if (item.Key != Attributes.AddCash)
                    {
                        uint attributeType = Tables.tAttribute.GetByAttributeType(item.Key).id;
                        int judgMent;
                        if (item.Value < 0)
                        {
                            judgMent = 0;
                        }
                        else
                        {
                            judgMent = 1;
                        }
                        tKeywords getKeywords = tKeywords.GetTKeywords(attributeType, judgMent);
                        _dailyReportData.last4Keywords.Add(getKeywords.id);

                    }
                }
            }
            else
            {
                // With fewer than four candidates, the list is topped up from all differences by
                // absolute size, skipping already-claimed and non-status attributes. Example: one
                // forced keyword gives needadd 3, so up to three more are added.
                var attributesDifference = _attributesDifference.OrderByDescending(item => Math.Abs(item.Value));
                long needadd = 4 - attributesDifference2.Count;
                var attrData = Tables.tAttribute.GetStatusAttributeType();
                foreach (var item in attributesDifference)
                {
                    if (!attributesDifference2.ContainsKey(item.Key))
                    {
                        if (!attrData.Contains(item.Key))
                        {
                            continue;
                        }

                        attributesDifference2.Add(item.Key, item.Value);
                        uint attributeType = Tables.tAttribute.GetByAttributeType(item.Key).id;
                        int judgMent;
                        if (item.Value < 0)
                        {
                            judgMent = 0;
                        }
                        else
                        {
                            judgMent = 1;
                        }
                        tKeywords getKeywords = tKeywords.GetTKeywords(attributeType, judgMent);
                        _dailyReportData.last4Keywords.Add(getKeywords.id);
                        needadd--;
                        if (needadd == 0)
                        {
                            break;
                        }
                    }
                }

            }




            _dailyReportData.SaveData(false);
        }

        public IReadOnlyList<uint> GetLast4Keywords()
        {
            return _dailyReportData.last4Keywords;
        }


        /// <summary>
        /// Keeps up to three status attributes, excluding AddCash, with the largest absolute
        /// change, and persists them.
        /// </summary>
        public Dictionary<Attributes, long> GetTop3AttributeDifference()
        {
            _dailyReportData.last3Attributes.Clear();
            var attrData = Tables.tAttribute.GetStatusAttributeType();
            var attributesDifference = _attributesDifference.OrderByDescending(item => { return Math.Abs(item.Value); });
            long maxConunt = 3;

            foreach (var item in attributesDifference)
            {
                if (item.Key != Attributes.AddCash)
                {
                    if (!_dailyReportData.last3Attributes.ContainsKey(item.Key))
                    {
                        if (!attrData.Contains(item.Key))
                        {
                            continue;
                        }
                        _dailyReportData.last3Attributes.Add(item.Key, item.Value);
                        maxConunt--;
                        if (maxConunt == 0)
                        {
                            break;
                        }
                    }
                }
            }
            return _dailyReportData.last3Attributes;
        }

        public IReadOnlyDictionary<Attributes, long> GetTop3Attribute()
        {
            return _dailyReportData.last3Attributes;
        }

        /// <summary>
        /// Unsubscribes every id from a previous run, then subscribes each tEvents row that has a
        /// condition type. Duplicate ids are ignored by AddRecordEvent.
        /// </summary>
        private void InitEventRecord()
        {
            ClearEventRecord();
            var e = Tables.tEvents.TableValues;
            foreach (var item in e)
            {
                if (item.conditionType != eConditionType.None)
                {
                    AddRecordEvent(item.id);
                }
            }
        }
        private void ClearEventRecord()
        {
            foreach (var eventId in _eventTimesRegister)
            {
                EventEmitter.Unregister(GetEventType(eventId), OnEventAddCountEvent);
            }
            _eventTimesRegister.Clear();
        }

        private void AddRecordEvent(uint eventId)
        {

            if (_eventTimesRegister == null)
            {
                _eventTimesRegister = new List<uint>();
            }
            if (_eventTimesRegister.Contains(eventId))
            {
                return;
            }
            var type = GetEventType(eventId);
            _eventTimesRegister.Add(eventId);
            EventEmitter.Register(type, OnEventAddCountEvent);
        }

        /// <summary>
        /// One incoming event is tested against every registered id, and an
        /// AddDailyReportEventCount is emitted for each id it matches.
        /// </summary>
        private void OnEventAddCountEvent(Event @event)
        {
            int c = _eventTimesRegister.Count;
            if (c == 0)
            {
                return;
            }
            for (int i = 0; i < c; i++)
            {
                uint id = _eventTimesRegister[i];
                var eventCfg = Tables.tEvents.FindItemByID(id);
                if (CanEmitAddDailyReportEvent(eventCfg, @event))
                {
                    EventEmitter.Emit(new AddDailyReportEventCount() { eventsId = id });
                }
            }
        }

        /// <summary>
        /// Matching requires the event's runtime type to equal the row's mapped type. Riot rows
        /// match any such event. Item and staff rows compare the configured type field. Alarm rows
        /// compare alarmType, where -1 matches every alarm.
        /// </summary>
        private bool CanEmitAddDailyReportEvent(tEvents eventsCfg, Event @event)
        {
            if (_eventTimesRegister == null || !_eventTimesRegister.Contains(eventsCfg.id))
            {
                return false;
            }
            bool result = false;
            if (GetEventType(eventsCfg.id) != @event.GetType())
            {
                return false;
            }

            switch (@event)
            {
                case RiotOrAlarmEvent:
                    result = true;
                    break;
                case NoItemEvent nEvent:
                    result = nEvent.itemType == (EnumDefine.ItemType)eventsCfg.type;
                    break;
                case StaffWarningEvent wEvent:
                    result = wEvent.staffType == (eCharacterType)eventsCfg.type;
                    break;
                case AlarmStartEvent sEvent:
                    if (eventsCfg.alarmType == -1)
                    {
                        result = true;
                    }
                    else
                    {
                        result = sEvent.alarmType == (eAlarmType)eventsCfg.alarmType;
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        private void NotifyAddDailyReportEventCount(Event @event)
        {
            if (@event is AddDailyReportEventCount addEvent)
            {
                AddEventRecord(addEvent.eventsId);
            }
        }

        /// <summary>
        /// TryAdd inserts 1 for a new id; otherwise the existing count is incremented.
        /// </summary>
        private void AddEventRecord(uint id)
        {
            if (!_eventTimesRecord.TryAdd(id, 1))
            {
                _eventTimesRecord[id]++;
            }
        }

        /// <summary>
        /// Condition types without a mapping return null.
        /// </summary>
        private Type GetEventType(uint id)
        {
            var cg = Tables.tEvents.FindItemByID(id);
            Type type = null;
            switch (cg.conditionType)
            {
                case eConditionType.Riot:
                    type = typeof(RiotOrAlarmEvent);
                    break;
                case eConditionType.ItemWarning:
                    type = typeof(NoItemEvent);
                    break;
                case eConditionType.StaffWarning:
                    type = typeof(StaffWarningEvent);
                    break;
                case eConditionType.Alarm:
                    type = typeof(AlarmStartEvent);
                    break;
                default:
                    break;
            }
            return type;
        }

        /// <summary>
        /// 0 means no event was chosen, so the table's designated none-event id is shown instead.
        /// </summary>
        public uint GetEventShowInDailyReport()
        {
            if (_dailyReportData.lastTimeEventId != 0)
            {
                return _dailyReportData.lastTimeEventId;
            }
            return Tables.tEvents.GetNoneEventID();
        }

        /// <summary>
        /// No counts selects the none-event. A single entry is taken directly. Otherwise entries
        /// with at least one occurrence are grouped by priority in ascending order, and one id is
        /// picked at random from the group enumerated first. Example: A(priority 1, count 2),
        /// B(priority 1, count 0), C(priority 2, count 1) picks A.
        /// </summary>
        public void SetEventShowInDailyReport()
        {
            if (_dailyReportData.eventTimesLast == null || _dailyReportData.eventTimesLast.Count == 0)
            {
                _dailyReportData.lastTimeEventId = Tables.tEvents.GetNoneEventID();
                _dailyReportData.SaveData(false);
                return;
            }
            if (_dailyReportData.eventTimesLast.Count == 1)
            {
                _dailyReportData.lastTimeEventId = _dailyReportData.eventTimesLast.First().Key;
                _dailyReportData.SaveData(false);
                return;
            }
            var top = _dailyReportData.eventTimesLast.OrderBy(item => Table<tEvents>.FindItemByID(item.Key).priority).ToList();
            Dictionary<int, List<uint>> priorityEvent = new Dictionary<int, List<uint>>();
            foreach (var item in top)
            {
                if (item.Value >= 1)
                {
                    tEvents cfg = Table<tEvents>.FindItemByID(item.Key);
                    if (!priorityEvent.TryGetValue(cfg.priority, out var list))
                    {
                        list = new List<uint>();
                        priorityEvent.Add(cfg.priority, list);
                    }
                    list.Add(item.Key);
                }
            }
            if (priorityEvent.Count > 0)
            {
                foreach (var list in priorityEvent.Values)
                {
                    if (list.Count == 0) continue;
                    uint id = list[UnityEngine.Random.Range(0, list.Count)];
                    _dailyReportData.lastTimeEventId = id;
                    _dailyReportData.SaveData(false);
                    return;

                }
            }
            _dailyReportData.lastTimeEventId = Tables.tEvents.GetNoneEventID();
            _dailyReportData.SaveData(false);
        }
        /// <summary>
        /// The message id is picked at random once and stored, so the view shows the same text
        /// every time it opens until the next record.
        /// </summary>
        public void SetEventMessageId()
        {
            var item = Table<tEvents>.FindItemByID(GetEventShowInDailyReport());
            _dailyReportData.lastTimeEventMessage = Tables.tEvents.GetEventRandomString(item);
            _dailyReportData.SaveData(false);
        }
        public uint GetEventMessageId()
        {
            return _dailyReportData.lastTimeEventMessage;
        }

        public long GetEventRecordCount(uint eventId)
        {
            if (_dailyReportData.eventTimesLast == null || !_dailyReportData.eventTimesLast.TryGetValue(eventId, out long value))
            {
                return 0;
            }
            return value;
        }



        /// <summary>
        /// Copies the counts before clearing, so the stored report keeps them while counting for
        /// the next day starts from zero.
        /// </summary>
        private void SaveTimesToLast()
        {
            _dailyReportData.eventTimesLast = new Dictionary<uint, long>(_eventTimesRecord);
            ClearEventTimesRecord();

        }

        private void ClearEventTimesRecord()
        {
            _eventTimesRecord.Clear();
        }

        private void SetWaitingCheckoutCount()
        {
            long result = 0;
            var array = _prisonModel.GetPrisonDataArray();
            foreach (var item in array)
            {
                // A patient counts as ready once sleepDays reaches the table's out_time. Example:
                // out_time 5 with 5 days slept is counted.
                long canCheckOutTime = Tables.tPatient.FindItemByID(item.tPatientId).out_time;
                long sleepTime = item.sleepDays;
                if (canCheckOutTime - sleepTime <= 0)
                {
                    result++;
                }
            }
            _dailyReportData.waitingCheckoutCount = result;
            _dailyReportData.SaveData(false);
        }
        public long GetWaitingCheckoutCount()
        {
            return _dailyReportData.waitingCheckoutCount;
        }

        //信箱消息
        private void SetMailBox()
        {
            // Fills up to four mails, scanning rows by ascending priority. Type 1 needs the row's
            // keyword among last4Keywords. Type 2 needs its event counted above 0. Type 3 compares
            // the lowest level in furniture type select1[0] with select1[1], using at most when
            // selectType is 0 and at least otherwise.
            _dailyReportData.mailBoxesRecord.Clear();
            int remainCount = 4;
            List<tMailbox> list = tMailbox.TableValues.ToList();
            HashSet<uint> ids = new HashSet<uint>();
            foreach (var mail in list.OrderBy(item => { return item.priority; }))
            {
                bool meetCondition = false;
                switch (mail.judgmentType)
                {
                    case 1:
                        if (_dailyReportData.last4Keywords.Contains(mail.relationId))
                        {
                            meetCondition = true;
                        }
                        break;
                    case 2:
                        if (_dailyReportData.eventTimesLast.ContainsKey(mail.relationId) && _dailyReportData.eventTimesLast[mail.relationId] > 0)
                        {
                            meetCondition = true;
                        }
                        break;
                    case 3:
                        uint index = _sceneModel.GetMinLevelInFurnitureType((uint)mail.select1[0]);
                        if (mail.selectType == 0)
                        {
                            meetCondition = index <= mail.select1[1];
                        }
                        else
                        {
                            meetCondition = index >= mail.select1[1];
                        }

                        break;
                }
                if (meetCondition)
                {
                    bool isGood = tMailbox.IsGoodMail(mail);
                    MailBoxRecord record = new MailBoxRecord();
                    record.messageId = tMailbox.GetRandomMessage(mail);
                    record.isGood = isGood;
                    _dailyReportData.mailBoxesRecord.Add(record);
                    ids.Add(mail.id);
                    remainCount--;
                    if (remainCount <= 0)
                    {
                        break;
                    }
                }
            }
            // Short lists are padded by drawing another random message from rows that already
            // matched. Example: two matches give four records, and three matches give four. No
            // matches leaves the list empty.
            if (remainCount > 0)
            {
                foreach (var id in ids)
                {
                    var mail = Table<tMailbox>.FindItemByID(id);
                    bool isGood = tMailbox.IsGoodMail(mail);
                    MailBoxRecord record = new MailBoxRecord();
                    record.messageId = tMailbox.GetRandomMessage(mail);
                    record.isGood = isGood;
                    _dailyReportData.mailBoxesRecord.Add(record);
                    remainCount--;
                    if (remainCount <= 0)
                    {
                        break;
                    }
                }
            }

            _dailyReportData.SaveData(false);


        }




        /// <summary>
        /// Returns the stored list itself, so changes to it alter the persisted report data.
        /// </summary>
        public List<MailBoxRecord> GetMailBoxMessages()
        {
            return _dailyReportData.mailBoxesRecord;
        }


    }


}
