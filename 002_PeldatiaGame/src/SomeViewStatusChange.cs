/*
 * Shared data events for view lifecycle, the loading screen, game-state transitions, table
 * loading, tips, item and currency changes, display animations, game time and asset loading.
 * Several of them expose a setter (Set, SetValue, UpdateEventData) that overwrites every payload
 * field at once. This suits instances that are reused between emits, as BagController does with
 * BagItemNumChangeEvent.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class SomeViewStatusChange : Event
    {
        public enum Status
        {
            Created,Showed,Hided,Destory
        }
        
        public eVIEW_ID ViewId;
        public ulong viewUUid;
        public Status status;
        /// <summary>
        /// Overwrites the view id, instance uuid and status together, so no field from an earlier
        /// emit is left over.
        /// </summary>
        public void Set(eVIEW_ID vid,ulong uuid,Status status)
        {
            this.ViewId = vid;
            this.viewUUid = uuid;
            this.status = status;
        }
    }

    public class ShowLoadingEvent : Event
    {
        public System.Action OnLoadingShowed;
    }

    /// <summary>
    /// 游戏状态改变开始
    /// </summary>
    public class GameStateChangeStartEvent : Event
    {
        /// <summary>
        /// The start event carries both states, while the finish event carries only the resulting
        /// state.
        /// </summary>
        public StateCode oldState;
        public StateCode newState;
    }

    /// <summary>
    /// 游戏状态改变结束
    /// </summary>
    public class GameStateChangedFinishEvent : Event
    {
        public StateCode stateCode;
    }

    public class AllTableLoadFinishEvent : Event
    {
    }

    /// <summary>
    /// 公园等级改变事件
    /// </summary>
    public class ParkLevelChangeEvent : Event
    {
        public int LastLevel;
        public int CurrentLevel;
    }

    /// <summary>
    /// 点击建筑屏幕操作
    /// </summary>
    public class MoveBuildingEvent : Event
    {
        public uint buildingId;
    }
    
    /// <summary>
    /// 点击屏幕地面
    /// </summary>
    public class RayTerrainEvent
        : Event
    {
        public Vector3 HitPoint;
    }

    /// <summary>
    /// 断线服务器通知（主动断线）
    /// </summary>
    public class InitiativeDisconnectEvent : Event
    {
    }

    public class SelectPlayerFinished : Event
    {
        public GamePlayer oldPlayer;
    }


    public class ShowLobbyEvent : Event
    {
    }

    public class ShowLobbyRefreshEvent : Event
    {
    }

    public class TipsEvent : Event
    {
        /// <summary>
        /// Each instance starts with its own TipParam, so Param is only null if a sender assigns
        /// null.
        /// </summary>
        public TipParam Param { get; set; } = new TipParam();
    }

    public class BtnTipsEvent : Event
    {
        public BtnTipsParam Param { get; set; } = new BtnTipsParam();
    }

    public class EarnTipsEvent : Event
    {
        public TipParam Param { get; set; } = new TipParam();
    }
    
    public class ItemChangeEvent : Event
    {
        /// <summary>
        /// The setters are private, so SetValue is the only way to fill these values.
        /// </summary>
        public uint ItemId { get; private set; }
        public EnumDefine.ItemType ItemType { get; private set; }
        public long ChangeCount { get; private set; }
        public long OldCount { get; private set; }
        public long CurCount { get; private set; }

        /// <summary>
        /// ChangeCount is passed in separately rather than derived from the old and current counts.
        /// </summary>
        public void SetValue(uint id, EnumDefine.ItemType itemType, long changeCount, long oldCount, long curCount)
        {
            ItemId = id;
            ItemType = itemType;
            ChangeCount = changeCount;
            OldCount = oldCount;
            CurCount = curCount;
        }
    }

    public class BagItemNumChangeEvent : Event
    {
        public bool ShowTween;
        public Vector3 GetPos;
        public KeyValuePair<uint, long[]> Items;
        /// <summary>
        /// Replaces Items with a fresh pair whose array holds the new count at index 0 and the old
        /// count at index 1. For example, a change from 30 to 50 is stored as [50, 30]. ShowTween
        /// and GetPos are left as they were.
        /// </summary>
        public void UpdateEventData(uint id, long count, long oldCount = 0)
        {
            Items = new KeyValuePair<uint, long[]>(id, new long[] { count, oldCount });
        }
    }

    public class StarChangeEvent : Event
    {
    }

    public class DiamondChangeEvent : Event
    {
    }
    
    /// <summary>
    /// 让某个货币播放一次三角形变数字动画
    /// </summary>
    public class DisCurrencyAniEvent : Event
    {
        public uint id;
        /// <summary>
        /// Amount the currency animation is to show for the given id.
        /// </summary>
        public long Count;
    }

    

    public class GMEvent : Event
    {
        public bool isActive;
    }

    

    

    /// <summary>
    /// 播放飞去经验动画
    /// </summary>
    public class DisPlayExpAniEvent : Event
    {
    }

    /// <summary>
    /// 播放掉落资源动画
    /// </summary>
    public class DisPlayFlyResEvent : Event
    {
        public int GroupId;
    }
    
    /// <summary>
    /// CG播放结束，此消息用于开始新手引导
    /// </summary>
    public class CGFinishEvent : Event
    {
        
    }

    public class DisplayEarnEvent : Event
    {
        public int earnNum;
    }

    public class DisplayButtonAnimEvent : Event
    {
        public Transform target;
        public bool isShow;
    }

    public class RefreshCashEarn : Event
    {
        
    }
    public class GameTimeHourChangeEvent : Event
    {
        /// <summary>
        /// Game clock values at the moment the hour changes.
        /// </summary>
        public long day;
        public long hour;
        public long minute;
    }

    public class GameTimeNewDayEvent : Event
    {
        public long day;
    }

    public class SomeAssetLoadEvent : Event
    {
        /// <summary>
        /// Name of the loaded asset and whether the load succeeded.
        /// </summary>
        public string assetName;
        public bool isSuccess;
    }
}
