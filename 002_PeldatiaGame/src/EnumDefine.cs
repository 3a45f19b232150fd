namespace Peldatia.Game
{
    public class EnumDefine
    {
        // 物品类型
        public enum ItemType
        {
            /// <summary>
            /// The numbers are the ids used in data tables; changing one breaks rows that refer to
            /// it.
            /// </summary>
            Currency = 1,      // 1货币类
            Prop     = 2,      // 2道具
            Food     = 3,      // 3食物
            Temp     = 4,      // 4临时物品
            Managers = 5,      // 5经理
            PatientNum = 6,  // 6病人数量
            TimeMachine = 7,   // 7时光机
            Treasure    = 8,    // 8尊享
            Skin        = 9,    //9 皮肤
        }
        /// <summary>
        /// Stages of the advertising NPC, from arrival by car through waiting to leaving.
        /// </summary>
        public enum AdNpcStatus
        {
            CarComing,
            NpcComing,
            Idle,
            Leaving,
            Waiting
        }
        
        public enum ValueProperty
        {
            None = 0,
            OfflineLimit = 1,
            MoneyEnhance = 2,
            Total = 3
        }
        
        /// <summary>
        /// The numbers are stored ids used by data, so existing values must not change.
        /// </summary>
        public enum ShopCondition
        {
            Default = 1,
            Scene = 2,
            Task = 3,
            Guide = 4
        }
        public enum ShopItemType
        {
            None  = 0,//无
            Package = 1,//礼包
            Treasure = 2,//尊享
            Prop = 3, //道具
            TimeMachine = 4, //时光机
            Daily = 5 //每日回购
        }
        
        public enum PayType
        {
            None     = 0,//None
            Money = 1,//money
            GameProp = 2,//gameProp
            Ad = 3,//Ad
        }

        /// <summary>
        /// How the offline view was asked for. The first three are the open types carried by
        /// OpenOfflineSystemEvent (0 at login, 1 on return to the foreground, -1 none); the last
        /// two are the startup params of OfflineViewController (0, the default, opens sign-in).
        /// </summary>
        public enum OfflineSystemOpenType
        {
            Invalid = -1,
            登录时打开离线系统 = 0,
            切出切入时打开离线系统 = 1,
            签到系统 = 0,
            离线系统 = 1,
        }

        /// <summary>
        /// Offline reward taken; the value is the multiple of the offline income paid out.
        /// </summary>
        public enum EOfflineReward
        {
            清除负债 = 0,
            普通领取 = 1,
            广告双倍 = 2,
            钻石三倍 = 3,
        }

        /// <summary>
        /// tGlobal ids of the offline system settings.
        /// </summary>
        public enum GlobalKey
        {
            离线系统离线时间需求 = 20405,
            离线签到离线需要时间1 = 20406,
            离线签到离线需要时间2 = 20407,
            离线系统钻石三倍需求钻石数 = 20408,
        }

        /// <summary>
        /// Language ids of tips.
        /// </summary>
        public enum ETipsID
        {
            钻石不足 = 41507,
        }

        /// <summary>
        /// tGlobal ids of shop settings.
        /// </summary>
        public enum ShopGlobalId
        {
            PatientsNumParam = 40501,
        }
    }
}
