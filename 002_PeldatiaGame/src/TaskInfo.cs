/*
 * Turns a task's configuration into display text and into navigation, and defines the base class
 * that concrete tasks extend. FormatTaskName fetches the localized template named by taskCopy. It
 * fills the template's placeholders per task type, mixing raw taskRequire values, names resolved
 * from config tables and the task's own GetProcess string. DoJump reads the same taskType and
 * taskRequire values to choose the arguments for SystemJump. TaskBase keeps the config given to
 * Init and a _finish flag that subclasses set. Its Refresh announces completion and its
 * UpdateValue announces progress through events emitted on EventEmitter.
 */
using Peldatia.Game.Tables;
using Peldatia.Framework;

namespace Peldatia.Game
{
    /// <summary>
    /// Static helpers only; the sole state is the TaskJump flag.
    /// </summary>
    public class TaskInfo
    {
        public static bool TaskJump { get; set; }

        /// <summary>
        /// Returns the localized task description. Every branch, including default, reassigns the
        /// result, so the value set before the switch is never returned. Each branch must pass
        /// arguments in the order the template's placeholders expect. string.Format throws
        /// FormatException if the template refers to an index beyond the arguments supplied, while
        /// surplus arguments are ignored.
        /// </summary>
        public static string FormatTaskName(TaskBase task)
        {
            string updateTaskCopy = LanguageUtility.ToWords(task.Config.taskCopy);
            switch (task.Config.taskType)
            {
                // taskRequire[0] fills {0} as a plain number, the furniture type name from
                // taskRequire[1] fills {1}, and taskRequire[2] fills {2}. Unlike most branches,
                // this one shows no GetProcess progress.
                case TaskType.UpgradeFur:
                                    var fur=Table<tFurnitureType>.FindItemByID(task.Config.taskRequire[1]);
                    var taskPostionDes=LanguageUtility.ToWords(fur.name);
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.Config.taskRequire[0], taskPostionDes, task.Config.taskRequire[2]);

                    break;
                case TaskType.UpgradeFurInTypeRoom:
                    // Rooms are matched on their roomtype column against taskRequire[1], and only
                    // the first match is used, so the displayed name comes from whichever row
                    // comes first.
                    var posType= Table<tRoom>.FinItemsByMatch("roomtype", task.Config.taskRequire[1])[0];
                    var position=LanguageUtility.ToWords(posType.build_name);
                    // Here the furniture type comes from taskRequire[2], not from taskRequire[1]
                    // as in UpgradeFur; the meaning of each index differs per task type.
                    var roomPos=LanguageUtility.ToWords(Table<tFurnitureType>.FindItemByID(task.Config.taskRequire[2]).name);
                    // The arguments are {0}=taskRequire[0], {1}=room type name, {2}=furniture name
                    // and {3}=taskRequire[3].
                    updateTaskCopy =  string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.Config.taskRequire[0], position,roomPos,task.Config.taskRequire[3]);

                    break;
                case TaskType.BuildRoom:
                    var type= Table<tRoom>.FinItemsByMatch("roomtype", task.Config.taskRequire[1])[0];
                    var name=LanguageUtility.ToWords( type.build_name);
                    // GetProcess supplies a "current/target" string such as "1/2" as {0}, and the
                    // room type name fills {1}.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), name);

                    break;
                case TaskType.HireStaff:
                    var staff = Table<tCharacterType>.FindItemByID(task.Config.taskRequire[1]);

                    // The staff name comes from the character row whose id is taskRequire[1] and
                    // is localized before formatting.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), LanguageUtility.ToWords(staff.name));
                    break;

                case TaskType.UpgradeFurInIdRoom:
                    // For this type, taskRequire[0] is a room id looked up with FindItemByID
                    // rather than by roomtype match, and no progress string is shown.
                    string roomPosition = LanguageUtility.ToWords(Table<tRoom>.FindItemByID(task.Config.taskRequire[0]).name);
                    string posDes = LanguageUtility.ToWords(Table<tFurnitureType>.FindItemByID(task.Config.taskRequire[1]).name);

                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), roomPosition,posDes, task.Config.taskRequire[2]);
                    break;
                case TaskType.BuyFur:
                    string furnitureName = LanguageUtility.ToWords(Table<tFurnitureType>.FindItemByID(task.Config.taskRequire[1]).name);
                    // The arguments are {0}=progress and {1}=the name of the furniture type in
                    // taskRequire[1].
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), furnitureName);

                    break;
                case TaskType.BuyFurInTypeRoom:
                    string posName=LanguageUtility.ToWords(Table<tRoom>.FinItemsByMatch("roomtype",task.Config.taskRequire[1])[0].build_name);
                    var furn=LanguageUtility.ToWords( Table<tFurnitureType>.FindItemByID(task.Config.taskRequire[2]).name);
                    // As in UpgradeFurInTypeRoom, the target count in taskRequire[0] is shown
                    // directly instead of GetProcess.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.Config.taskRequire[0], posName, furn);

                    break;
                case TaskType.ServePatients:
                    //tItem: where itemType == 3
                    var itemCfg = Table<tItem>.FinItemsByMatch("itemType", 3)[0];
                    // The item name comes from the first tItem row of the lookup above and does
                    // not depend on this task's taskRequire values.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), LanguageUtility.ToWords(itemCfg.name));
                    break;
                case TaskType.PatientDischarge:
                    // Only the progress string is passed, so the template may use {0} alone.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.BuildRegion:
                    // Region rows are matched on their type column against taskRequire[1], and the
                    // first match's name fills {1}.
                    var tSubRegion = Table<tRegion>.FinItemsByMatch("type", task.Config.taskRequire[1])[0];
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), LanguageUtility.ToWords(tSubRegion.name));
                    break;
                // Many types from here on share this progress-only call; only the template text
                // tells them apart.
                case TaskType.BuildWard:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.GetReceptionIncome:
                case TaskType.GerTotalReceptionIncome:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.CheckTotalIncome:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.TotalServePatients:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.InteractWithStaff:
                case TaskType.InteractWithStaffRecord:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.RoomProduction:
                case TaskType.RoomProductionRecord:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.PatientSpendingNight:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.TotalPatientCheckIn:
                case TaskType.PatientCheckIn:
                    // taskRequire[1] is read as an ERankLevel. None uses localized word 8 as a
                    // generic label instead of a rank-specific one.
                    var level = (ERankLevel)(int)task.Config.taskRequire[1];
                    // Any other rank looks up its tStatistics row and localizes that row's
                    // message. The resulting label fills {1} after the progress string.
                    var type1 = level == ERankLevel.None ? LanguageUtility.ToWords(8) : LanguageUtility.ToWords(tStatistics.GetItemByRegionRank(level).message);
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(),type1);
                    break;
                case TaskType.CheckRoomProgress:
                    var roomType = Table<tRoom>.FindItemByID(task.Config.taskRequire[0]);
                    // The arguments are {0}=the name of the room whose id is taskRequire[0] and
                    // {1}=taskRequire[1] as a raw number. No progress string is passed.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), LanguageUtility.ToWords(roomType.name), task.Config.taskRequire[1]);
                    break;
                case TaskType.CheckTypeRoomProgress:
                    var buildTypeOne = Table<tRoom>.FinItemsByMatch("roomtype", task.Config.taskRequire[0])[0];
                    // Here roomtype is matched against taskRequire[0] rather than [1], and
                    // taskRequire[1] is printed raw as {2}.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(), LanguageUtility.ToWords(buildTypeOne.build_name), task.Config.taskRequire[1]);
                    break;
                case TaskType.StaffCount:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.CheckHoursIncome:
                case TaskType.CheckHoursIncomeTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess());
                    break;
                case TaskType.CheckTargetBuildingCost:
                case TaskType.CheckTargetBuildingCostTotal:

                    var roomTarget = Table<tRoom>.FindItemByID(task.Config.taskRequire[0]);

                    var roomCost = Table<tItem>.FindItemByID(task.Config.taskRequire[2]);
                    // The names come first and the progress last, so these templates place
                    // progress at {2}; taskRequire[1] is not shown.
                    updateTaskCopy = string.Format(
                        LanguageUtility.ToWords(task.Config.taskCopy),
                        LanguageUtility.ToWords(roomTarget.name),
                        LanguageUtility.ToWords(roomCost.name),
                        task.GetProcess()
                    );
                    break;
                case TaskType.CheckSceneCost:
                case TaskType.CheckSceneCostTotal:
                    // The layout matches the building-cost case, with a tScene row from
                    // taskRequire[0] in place of the room.
                    var scene = Table<tScene>.FindItemByID(task.Config.taskRequire[0]);
                    var item = Table<tItem>.FindItemByID(task.Config.taskRequire[2]);
                    updateTaskCopy = string.Format(
                        LanguageUtility.ToWords(task.Config.taskCopy),
                        LanguageUtility.ToWords(scene.name),
                        LanguageUtility.ToWords(item.name),
                        task.GetProcess()
                    );
                    break;
                case TaskType.GetReputation:
                case TaskType.GetReputationTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                case TaskType.EventEnd:
                case TaskType.EventEndTotal:
                    // When taskRequire[1] equals 99999u, {1} is an empty string; otherwise {1} is
                    // the fixed literal below, which is passed without ToWords.
                    var targetNameIsNone =
                        task.Config.taskRequire[1] == 99999u;
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(),
                        targetNameIsNone ? "" : "目前警报类型没有名字");
                    break;
                case TaskType.OpenView:
                case TaskType.OpenViewTotal:
                    // The view id is cast to eVIEW_ID and interpolated, so {0} is the enum
                    // member's name, and a value with no defined member prints as its number.
                    // Progress fills {1}.
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),
                        $"{(eVIEW_ID) (int) task.Config.taskRequire[0]}", task.GetProcess());
                    break;
                case TaskType.OfflineTime:
                case TaskType.OfflineTimeTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                case TaskType.RiotTimes:
                case TaskType.RiotTimesTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                case TaskType.RoomUpgradeTimes:
                    // taskRequire[1] is a room id read with FindItemByID, and that room's name
                    // follows the progress string.
                    var roomCfg = Table<tRoom>.FindItemByID(task.Config.taskRequire[1]);
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess(),LanguageUtility.ToWords(roomCfg.name));
                    break;
                case TaskType.TypeRoomContainerProgress:
                    // Regions are matched by type on taskRequire[1]. The template gets the
                    // progress, the first match's build_name and taskRequire[2] raw.
                    var regionCfg = Table<tRegion>.FinItemsByMatch("type", task.Config.taskRequire[1])[0];
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), task.GetProcess(),LanguageUtility.ToWords(regionCfg.build_name), task.Config.taskRequire[2]);
                    break;
                case TaskType.EmotionRainCount:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                case TaskType.PatientCountTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                case TaskType.CureCount:
                case TaskType.CureCountTotal:
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy),task.GetProcess());
                    break;
                // The scene name is passed to the template through ToWords like the other names.
                case TaskType.UnLockScene:
                case TaskType.FinishScene:
                    // taskRequire[0] is a scene id. Only the scene name is passed, so these
                    // templates show no progress.
                    var sceneNameid=Table<tScene>.FindItemByID(task.Config.taskRequire[0]).name;
                    updateTaskCopy = string.Format(LanguageUtility.ToWords(task.Config.taskCopy), LanguageUtility.ToWords(sceneNameid));
                    break;
                default:
                    // Unlisted task types ignore taskCopy and return word id 99999, so a new
                    // TaskType needs its own case to get a formatted description.
                    updateTaskCopy = LanguageUtility.ToWords(99999);
                    break;
            }

            return updateTaskCopy;
        }

        /// <summary>
        /// Navigates to the page in toPage, with arguments taken per task type. Nothing happens
        /// unless ifIndex is 1. Past that check, the sound and the analytics event fire for every
        /// type, but types without a case below make no SystemJump call, for example CheckSceneCost
        /// or OpenView.
        /// </summary>
        public static void DoJump(TaskBase task)
        {
            if (task.Config.ifIndex == 1)
            {
                AudioT.PlayGeneralAudio(4u, AudioChannel.SceneEffect, 1);
                switch (task.Config.taskType)
                {
                    case TaskType.UpgradeFur:
                        // The index layout matches FormatTaskName's UpgradeFur branch: the
                        // furniture type is in [1] and taskRequire[2] follows it.
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.taskRequire[1], task.Config.taskRequire[2]);
                        break;
                    case TaskType.UpgradeFurInTypeRoom:
                        // The enum cast does not validate, so a stored number with no eRoomType
                        // member is passed through unchanged.
                        SystemJump.JumpByLinkId(task.Config.toPage,(eRoomType)task.Config.taskRequire[1], task.Config.taskRequire[2], task.Config.taskRequire[3]);
                        break;
                    case TaskType.BuildRoom:
                        SystemJump.JumpByLinkId(task.Config.toPage,(eRoomType)task.Config.taskRequire[1]);
                        break;
                    case TaskType.HireStaff:
                        // The link takes a staff index, not a character id. The character row from
                        // taskRequire[1] gives its type, and tStaff.GetStaffIndex maps that type
                        // to an index.
                        int staffIndex =
                            tStaff.GetStaffIndex(
                                Table<tCharacterType>.FindItemByID(task.Config.taskRequire[1]).type);
                        SystemJump.JumpByLinkId(task.Config.toPage, staffIndex);
                        break;
                    case TaskType.StaffCount:
                        SystemJump.JumpByLinkId(task.Config.toPage, null);
                        break;
                    case TaskType.UpgradeFurInIdRoom:
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.taskRequire[0],task.Config.taskRequire[1],task.Config.taskRequire[2]);
                        break;
                    case TaskType.BuyFur:
                        // A fixed 1u follows the furniture type id; BuyFurInTypeRoom passes the
                        // same trailing 1u.
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.taskRequire[1], 1u);
                        break;
                    case TaskType.BuyFurInTypeRoom:
                        SystemJump.JumpByLinkId(task.Config.toPage,(eRoomType)task.Config.taskRequire[1],task.Config.taskRequire[2],1u);
                        break;
                    case TaskType.ServePatients:
                        // The room type comes from taskRequire[2], although FormatTaskName reads
                        // no taskRequire entry for this type.
                        SystemJump.JumpByLinkId(task.Config.toPage,(eRoomType)task.Config.taskRequire[2]);
                        break;
                    case TaskType.PatientDischarge:
                    case TaskType.TotalPatientCheckIn:
                    case TaskType.PatientCheckIn:
                        SystemJump.JumpByLinkId(task.Config.toPage, eRoomType.Reception);
                        break;
                    case TaskType.BuildRegion:
                        SystemJump.JumpByLinkId(task.Config.toPage, (SubRegionFunc) task.Config.taskRequire[1]);
                        break;
                    case TaskType.BuildWard:
                        // With a single taskRequire entry there is no [1] to read, so null is
                        // passed instead; indexing [1] there would throw IndexOutOfRangeException.
                        if (task.Config.taskRequire.Length == 1)
                            SystemJump.JumpByLinkId(task.Config.toPage, null);
                        else
                            SystemJump.JumpByLinkId(task.Config.toPage, (RegionFunc) task.Config.taskRequire[1]);
                        break;
                    case TaskType.GetReceptionIncome:
                    case TaskType.GerTotalReceptionIncome:
                        SystemJump.JumpByLinkId(task.Config.toPage, Entity.EntityType.Money);
                        break;
                    case TaskType.TotalServePatients:
                        // These calls pass the task's own id before the room type. taskRequire[2]
                        // holds the room type here, but taskRequire[0] does in the next two cases.
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.id, (eRoomType) task.Config.taskRequire[2]);
                        break;
                    case TaskType.InteractWithStaff:
                    case TaskType.InteractWithStaffRecord:
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.id, (eRoomType) task.Config.taskRequire[0]);
                        break;
                    case TaskType.RoomProduction:
                    case TaskType.RoomProductionRecord:
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.id, (eRoomType) task.Config.taskRequire[0]);
                        break;
                    case TaskType.PatientSpendingNight:
                        // Here, and in several cases below, the room type is fixed in code rather
                        // than read from taskRequire.
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.id, eRoomType.BedRoom);
                        break;
                    case TaskType.CheckRoomProgress:
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.taskRequire[0]);
                        break;
                    case TaskType.CheckTypeRoomProgress:
                        var roomType = (eRoomType) task.Config.taskRequire[0];
                        // taskRequire[1] is cast to float before the division by 100, so 75 gives
                        // 0.75 rather than being truncated by integer division.
                        SystemJump.JumpByLinkId(task.Config.toPage, roomType,
                            (float) task.Config.taskRequire[1] / 100);
                        break;
                    case TaskType.PatientCountTotal:
                        SystemJump.JumpByLinkId(task.Config.toPage, task.Config.id, eRoomType.Reception);
                        break;
                    case TaskType.RoomUpgradeTimes:
                        SystemJump.JumpByLinkId(task.Config.toPage,task.Config.taskRequire[1]);
                        break;
                    case TaskType.TypeRoomContainerProgress:
                        // The same float scaling applies to taskRequire[2]: 50 gives 0.5.
                        SystemJump.JumpByLinkId(task.Config.toPage,(SubRegionFunc)task.Config.taskRequire[1],(float)task.Config.taskRequire[2]/100f);
                        break;
                    case TaskType.CureCount:
                    case TaskType.CureCountTotal:
                        SystemJump.JumpByLinkId(task.Config.toPage,eRoomType.Church);
                        break;
                    case TaskType.UnLockScene:
                        SystemJump.JumpByLinkId(task.Config.toPage, null);
                        break;
                    case TaskType.FinishScene:
                        SystemJump.JumpByLinkId(task.Config.toPage,task.Config.taskRequire[0]);
                        break;
                    case TaskType.EmotionRainCount:
                        SystemJump.JumpByLinkId(task.Config.toPage,task.Config.id,eRoomType.Park);
                        break;
                    case TaskType.CheckTargetBuildingCost:
                    case TaskType.CheckTargetBuildingCostTotal:
                        // Only the room id is passed; the item in taskRequire[2] that
                        // FormatTaskName displays is not.
                        SystemJump.JumpByLinkId(task.Config.toPage,task.Config.taskRequire[0]);
                        break;
                }
                // The event is logged for every task that passes the ifIndex check, even when no
                // case matched. The JSON is built by hand, and doubled braces are literal braces,
                // so id 12 gives {"ID":12,"type":"true"}.
                GameAnalytics.NewBusinessEvent("task_jump",$"{{\"ID\":{task.Config.id},\"type\":\"true\"}}");

            }
        }
    }

    /// <summary>
    /// Concrete tasks follow this order: Init stores the config, and in subclasses takes an initial
    /// count and registers event handlers. UpdateValue then reacts to game events, Refresh decides
    /// completion, and OnTaskEnd unregisters the handlers.
    /// </summary>
    public abstract class TaskBase
    {
        /// <summary>
        /// Set by the subclass Refresh overrides, and read by IsFinish and by the base Refresh.
        /// </summary>
        protected bool _finish;

        /// <summary>
        /// Assigned only in Init, and every other member reads it, so Init must run first or Config
        /// stays null.
        /// </summary>
        public tTask Config { get; private set; }

        public abstract bool IsFinish();
        
        /// <summary>
        /// GetProcess yields the "count/target" text that FormatTaskName inserts; GetProcessValue
        /// gives the same progress as a ratio.
        /// </summary>
        public  abstract  string GetProcess();
        public  abstract  float GetProcessValue();

        /// <summary>
        /// Emits completion whenever _finish is true, overwriting the fields of the static
        /// TaskStatusChangeEvent before each Emit. Task_0 to Task_3 call it only while still
        /// unfinished, so with them the event goes out at most once per instance.
        /// </summary>
        public virtual void Refresh()
        {
            if (_finish)
            {
                EventCollection.TaskStatusChangeEvent.taskId = Config.id;
                EventCollection.TaskStatusChangeEvent.isCompleted = true;
                EventEmitter.Emit(EventCollection.TaskStatusChangeEvent);
            }
        }

        /// <summary>
        /// Only signals that displayed progress may have changed; the overrides filter the event
        /// and update their count before calling it.
        /// </summary>
        public  virtual void UpdateValue(Event @event)
        {
            EventEmitter.Emit(EventCollection.TaskChangeEvent);
        }

        /// <summary>
        /// The base ignores saveDataStr, and GetDataStr returns null, so neither side of saving has
        /// any effect unless a subclass overrides it.
        /// </summary>
        public virtual void Init(tTask task, string saveDataStr=null)
        {
            Config = task;
        }
        public virtual void OnTaskStart()
        {
        }

        /// <summary>
        /// Subclasses override this to unregister the handlers they registered in Init; otherwise
        /// an ended task keeps reacting to events.
        /// </summary>
        public virtual void OnTaskEnd()
        {
        }
        public virtual string  GetDataStr()
        {
            return null;
        }
    }
}
