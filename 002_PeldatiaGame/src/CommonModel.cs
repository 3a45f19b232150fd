/*
 * Player-wide info model over BaseData. On construction it loads the record, sends an analytics
 * event with the stored play minutes, and subscribes to view status changes. Every change it makes
 * to BaseData is saved at once.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    /// <summary>
    /// 信息模块
    /// </summary>
    public class CommonModel : Model
    {
        public BaseData BaseData
        {
            get;
            private set;
        }
        /// <summary>
        /// If no BaseData is loaded, the constructor returns before the analytics call and the
        /// event registration, so view shows are not counted for that player.
        /// </summary>
        public CommonModel(GamePlayer player) : base(player)
        {
            BaseData = player.playerID.GetData<BaseData>();
            if (BaseData == null)
            {
                return;
            }

            GameAnalytics.NewBusinessEvent("initPlayer", $"{{\"onlineTimes\":{BaseData.onlineTime}}}");
            EventEmitter.Register(typeof(SomeViewStatusChange), NotifySomeViewChange);
        }
        /// <summary>
        /// Write-once: values are taken only while creatVersion is null or empty. Later calls
        /// change nothing, so uid keeps its first value.
        /// </summary>
        public void SetUserInfo(string creatVersion, string uid)
        {
            if (string.IsNullOrEmpty(BaseData.creatVersion))
            {
                BaseData.creatVersion = creatVersion;
                BaseData.uid = uid;
                BaseData.SaveData();
            }
        }
        public void SetBossId(int id)
        {
            BaseData.BossId = id;
            BaseData.SaveData();
        }
        public void SetBossName(string name) {
            BaseData.BossName = name;
            BaseData.SaveData();
        }

        /// <summary>
        /// Only Showed transitions count. Other statuses and other event types are ignored.
        /// </summary>
        private void NotifySomeViewChange(Event @event)
        {
            var @SomeViewStatusChange = (@event as SomeViewStatusChange);
            if(@SomeViewStatusChange == null) { return; }
            if (@SomeViewStatusChange.status != SomeViewStatusChange.Status.Showed) {
                return;
            }
            AddViewShowTime(@SomeViewStatusChange.ViewId);
        }

        /// <summary>
        /// Counts show events, one per Showed notification, not elapsed time. A view's first show
        /// creates its entry at 0 and then increments it to 1. The counter is saved on every
        /// increment.
        /// </summary>
        public void AddViewShowTime(eVIEW_ID id) {
            if (!BaseData.viewShowTime.ContainsKey(id)) {
                BaseData.viewShowTime.Add(id, 0);
            }
            BaseData.viewShowTime[id]++;
            BaseData.SaveData();
        }
        /// <summary>
        /// Views never shown return 0 instead of adding an entry.
        /// </summary>
        public long GetViewShowTime(eVIEW_ID id) {
            if (!BaseData.viewShowTime.ContainsKey(id)) {
                return 0;
            }
            return BaseData.viewShowTime[id];
        }
    }
}
