/*
 * Loads the single table root asset asynchronously and hands each table it contains to a Table<T>
 * instance. LoadScTable is the entry point. When the loader reports success, it casts the result
 * to tTableRoot, passes it to SetTableData, raises the three loaded flags, calls the caller's
 * callback and finally emits AllTableLoadFinishEvent. The flags and the event are set only on that
 * success path, so code that checks them or waits for the event sees them only after every table
 * has been handed over.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    public static class TableMgr
    {
        /// <summary>
        /// onLoaded may be null. It is invoked only after all tables have been filled, and never
        /// when loading fails.
        /// </summary>
        public static void LoadScTable(Action onLoaded)
        {
            // Logs realtime-since-startup here and again after loading, so the two debug lines
            // together give the load duration.
            ULogger.Dbg(0, $"开始加载表{TimerMgr.RealtimeSinceStartup}");
            // Requests the root asset through LoaderMgr on its data channel at high priority. The
            // callback receives a status code and the loaded object.
            LoaderMgr.LoadAsync("Table/tTableRoot.asset", Peldatia.Base.LoadingSetting.Instance.GetLoadTable, LoaderMgr.Channel.Data, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, tDatas) =>
            {
                // Only code 0 counts as success. Any other code falls through silently: the flags
                // stay false, onLoaded is skipped and no event is emitted.
                if (code == 0)
                {
                    // If the loaded object is of another type, this cast throws, and the flags,
                    // onLoaded and the event after it are all skipped.
                    SetTableData((tTableRoot) tDatas);
                    ULogger.Dbg(0, $"表加载完成{TimerMgr.RealtimeSinceStartup}");
                    // All three flags are raised together because every table comes from the one
                    // root asset. Nothing in this class resets them.
                    table1Loaded = true;
                    table2Loaded = true;
                    tableNLoaded = true;
                    // The caller's callback runs before the global event, so whatever onLoaded
                    // does is already done when event listeners run.
                    onLoaded?.Invoke();
                    EventEmitter.Emit(EventCollection.AllTableLoadFinishEvent);
                }
            }, null, float.MaxValue);
        }
        
        /// <summary>
        /// Internal, so other classes in the assembly can read the load state. In this class they
        /// are written only on LoadScTable's success path.
        /// </summary>
        internal static bool table1Loaded;
        internal static bool table2Loaded;
        internal static bool tableNLoaded;
        /// <summary>
        /// Public, and callable on its own with an already loaded root; called that way it fills
        /// the tables but raises no flags and emits no event. Every line reads items and Indexs
        /// from the matching root field, so a null field throws and leaves the later tables
        /// unfilled.
        /// </summary>
        public static void SetTableData(tTableRoot tTable)
        {
            //初始化表
            new Table<tAudioRes>().OnGetData(new TableData<tAudioRes>(tTable.tAudioRes.items, tTable.tAudioRes.Indexs));
            // Each line follows one pattern: a new Table<T> receives a TableData<T> built from
            // that table's items and Indexs, and this method keeps no reference to it. A new table
            // in the root needs one more such line.
            new Table<tDropGroup>().OnGetData(new TableData<tDropGroup>(tTable.tDropGroup.items, tTable.tDropGroup.Indexs));
            new Table<tEffectRes>().OnGetData(new TableData<tEffectRes>(tTable.tEffectRes.items, tTable.tEffectRes.Indexs));
            // tGlobal is the table whose ids are named by EnumDefine.GlobalKey and ShopGlobalId.
            new Table<tGlobal>().OnGetData(new TableData<tGlobal>(tTable.tGlobal.items, tTable.tGlobal.Indexs));
            new Table<tGuideGroup>().OnGetData(new TableData<tGuideGroup>(tTable.tGuideGroup.items, tTable.tGuideGroup.Indexs));
            new Table<tGuideLogic>().OnGetData(new TableData<tGuideLogic>(tTable.tGuideLogic.items, tTable.tGuideLogic.Indexs));
            new Table<tItem>().OnGetData(new TableData<tItem>(tTable.tItem.items, tTable.tItem.Indexs));
            new Table<tRole>().OnGetData(new TableData<tRole>(tTable.tRole.items, tTable.tRole.Indexs));
            new Table<tScene>().OnGetData(new TableData<tScene>(tTable.tScene.items, tTable.tScene.Indexs));
            new Table<tRegion>().OnGetData(new TableData<tRegion>(tTable.tRegion.items, tTable.tRegion.Indexs));
            new Table<tRoom>().OnGetData(new TableData<tRoom>(tTable.tRoom.items, tTable.tRoom.Indexs));
            new Table<tFurniture>().OnGetData(new TableData<tFurniture>(tTable.tFurniture.items, tTable.tFurniture.Indexs));
            new Table<tFurniturePrefab>().OnGetData(new TableData<tFurniturePrefab>(tTable.tFurniturePrefab.items, tTable.tFurniturePrefab.Indexs));
            new Table<tFurnitureType>().OnGetData(new TableData<tFurnitureType>(tTable.tFurnitureType.items, tTable.tFurnitureType.Indexs));
            new Table<tTask>().OnGetData(new TableData<tTask>(tTable.tTask.items, tTable.tTask.Indexs));
            new Table<tTaskJump>().OnGetData(new TableData<tTaskJump>(tTable.tTaskJump.items, tTable.tTaskJump.Indexs));
            new Table<tTimeBehavior>().OnGetData(new TableData<tTimeBehavior>(tTable.tTimeBehavior.items, tTable.tTimeBehavior.Indexs));
            new Table<tCharacterType>().OnGetData(new TableData<tCharacterType>(tTable.tCharacterType.items, tTable.tCharacterType.Indexs));
            new Table<tEvent>().OnGetData(new TableData<tEvent>(tTable.tEvent.items, tTable.tEvent.Indexs));
            new Table<tEventStep>().OnGetData(new TableData<tEventStep>(tTable.tEventStep.items, tTable.tEventStep.Indexs));
            new Table<tStaff>().OnGetData(new TableData<tStaff>(tTable.tStaff.items, tTable.tStaff.Indexs));
            new Table<tPatient>().OnGetData(new TableData<tPatient>(tTable.tPatient.items, tTable.tPatient.Indexs));
            new Table<tPatientPrefab>().OnGetData(new TableData<tPatientPrefab>(tTable.tPatientPrefab.items, tTable.tPatientPrefab.Indexs));
            new Table<tAttribute>().OnGetData(new TableData<tAttribute>(tTable.tAttribute.items, tTable.tAttribute.Indexs));
            new Table<tActionProp>().OnGetData(new TableData<tActionProp>(tTable.tActionProp.items, tTable.tActionProp.Indexs));
            new Table<tSkill>().OnGetData(new TableData<tSkill>(tTable.tSkill.items, tTable.tSkill.Indexs));
            new Table<tAD>().OnGetData(new TableData<tAD>(tTable.tAD.items, tTable.tAD.Indexs));
            new Table<tFurnitureAnimation>().OnGetData(new TableData<tFurnitureAnimation>(tTable.tFurnitureAnimation.items, tTable.tFurnitureAnimation.Indexs));
            new Table<tMapStatus>().OnGetData(new TableData<tMapStatus>(tTable.tMapStatus.items, tTable.tMapStatus.Indexs));
            new Table<tSenceDayNight>().OnGetData(new TableData<tSenceDayNight>(tTable.tSenceDayNight.items, tTable.tSenceDayNight.Indexs));
            new Table<tSpItem>().OnGetData(new TableData<tSpItem>(tTable.tSpItem.items, tTable.tSpItem.Indexs));
            new Table<tSign>().OnGetData(new TableData<tSign>(tTable.tSign.items, tTable.tSign.Indexs));
            new Table<tShopPrice>().OnGetData(new TableData<tShopPrice>(tTable.tShopPrice.items, tTable.tShopPrice.Indexs));
            new Table<tShopFrame>().OnGetData(new TableData<tShopFrame>(tTable.tShopFrame.items, tTable.tShopFrame.Indexs));
            new Table<tShopItem>().OnGetData(new TableData<tShopItem>(tTable.tShopItem.items, tTable.tShopItem.Indexs));
            new Table<tShopTag>().OnGetData(new TableData<tShopTag>(tTable.tShopTag.items, tTable.tShopTag.Indexs));
            new Table<tShopEmployee>().OnGetData(new TableData<tShopEmployee>(tTable.tShopEmployee.items, tTable.tShopEmployee.Indexs));
            new Table<tEnum>().OnGetData(new TableData<tEnum>(tTable.tEnum.items, tTable.tEnum.Indexs));
            new Table<tStatistics>().OnGetData(new TableData<tStatistics>(tTable.tStatistics.items, tTable.tStatistics.Indexs));
            new Table<tAnimation>().OnGetData(new TableData<tAnimation>(tTable.tAnimation.items, tTable.tAnimation.Indexs));
            new Table<tAnimationGroup>().OnGetData(new TableData<tAnimationGroup>(tTable.tAnimationGroup.items, tTable.tAnimationGroup.Indexs));
            new Table<tAdPush>().OnGetData(new TableData<tAdPush>(tTable.tAdPush.items, tTable.tAdPush.Indexs));
            new Table<tAlarm>().OnGetData(new TableData<tAlarm>(tTable.tAlarm.items, tTable.tAlarm.Indexs));
            new Table<tSelectCondition>().OnGetData(new TableData<tSelectCondition>(tTable.tSelectCondition.items, tTable.tSelectCondition.Indexs));
            new Table<tBuff>().OnGetData(new TableData<tBuff>(tTable.tBuff.items, tTable.tBuff.Indexs));
            new Table<tKeywords>().OnGetData(new TableData<tKeywords>(tTable.tKeywords.items, tTable.tKeywords.Indexs));
            new Table<tEvents>().OnGetData(new TableData<tEvents>(tTable.tEvents.items, tTable.tEvents.Indexs));
            new Table<tMailbox>().OnGetData(new TableData<tMailbox>(tTable.tMailbox.items, tTable.tMailbox.Indexs));
            new Table<tAniSelecter>().OnGetData(new TableData<tAniSelecter>(tTable.tAniSelecter.items, tTable.tAniSelecter.Indexs));
            new Table<tAlarmEvent>().OnGetData(new TableData<tAlarmEvent>(tTable.tAlarmEvent.items, tTable.tAlarmEvent.Indexs));
            // The last table to be filled. In LoadScTable, the flags, onLoaded and the event run
            // only after this call returns.
            new Table<tBuffLogic>().OnGetData(new TableData<tBuffLogic>(tTable.tBuffLogic.items, tTable.tBuffLogic.Indexs));
        }
    }
}
