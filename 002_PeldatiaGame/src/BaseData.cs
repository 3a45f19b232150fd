/*
 * Protobuf-persisted basic player record: boss identity, the daily ad check-in window, player uid
 * and creation version, counters for rewarded ads and play minutes, an analytics flag, and
 * per-view counters. Each mutator changes a field and calls SaveData straight away, so callers
 * never save separately. The ProtoMember numbers are the serialized field tags.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Peldatia.Game
{
    /// <summary>
    /// 管理基础信息（更新时间等等）
    /// </summary>
    [ProtoContractAttribute]
    public class BaseData : DataTableBase
    {
        /// <summary>
        /// 老板的索引
        /// </summary>
        [ProtoMember(1)] public int BossId;
        /// <summary>
        /// 老板的名字
        /// </summary>
        [ProtoMember(2)] public string BossName;

        /// <summary>
        /// 每日广告签到CD时间（从几点开始）
        /// </summary>
        [ProtoMember(3)] public int DBBeginTime;

        /// <summary>
        /// 每日广告签到CD时间偏移量（相对与DBBeginTime添加多少时间）
        /// </summary>
        [ProtoMember(4)] public int DBBeginOffset;
        /// <summary>
        /// 玩家唯一标识
        /// </summary>
        [ProtoMember(5)] public string uid;
        [ProtoMember(6)] public long saveDataTimeHand;//上次手动保存时间
        [ProtoMember(7)] public int rewardAdTimes;//奖励广告次数
        /// <summary>
        /// 游戏时长（分钟）
        /// </summary>
        [ProtoMember(8)] public int onlineTime;

        [ProtoMember(9)] public bool logEvent_1;//打点

        /// <summary>
        /// 创建版本
        /// </summary>
        [ProtoMember(10)] public string creatVersion;

        /// <summary>
        /// 记录打开界面的时长
        /// </summary>
        [ProtoMember(11)] public Dictionary<eVIEW_ID,long> viewShowTime = new Dictionary<eVIEW_ID, long>();

        /// <summary>
        /// DBBeginTime and DBBeginOffset are stored exactly as given. The getters below return them
        /// unchanged, so how they are combined is left to callers.
        /// </summary>
        public void SetBeginTime(int time)
        {
            DBBeginTime = time;
            SaveData();
        }
        public void SetBeginOffset(int offset)
        {
            DBBeginOffset = offset;
            SaveData();
        }

        public int GetBeginTime() {
            return DBBeginTime;
        }
        public int GetBeginOffset()
        {
            return DBBeginOffset;
        }
        /// <summary>
        /// 获取广告奖励次数
        /// </summary>
        public void AddRewardTimes()
        {
            // Adds one to the rewarded-ad count and persists it. There is no cap or daily reset in
            // this class.
            rewardAdTimes++;
            SaveData();
        }

        /// <summary>
        /// Records the timestamp the caller passes as the last manual save time.
        /// </summary>
        public void UploadDataByHand(long time)
        {
            saveDataTimeHand = time;
            SaveData();
        }

        /// <summary>
        /// Accumulates into the stored total. Example: 30 minutes stored plus 5 gives 35.
        /// </summary>
        public void AddOnlineTime(int time) 
        {
            onlineTime += time;
            SaveData();
        }

        public void SetLogEvent_1(bool finish) 
        {
            logEvent_1 = true;
            SaveData();
        }

        /// <summary>
        /// Adds no defaults of its own. viewShowTime is already created by its field initializer.
        /// </summary>
        public override void Creat()
        {
            base.Creat();
        }
    }
}
