/*
 * Payload classes for game events. Each derives from Event and has only public fields, which the
 * emitter fills and the listeners read; none of them holds logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Game
{
    #region pugoadEvent
    /// <summary>
    /// Carries a single uint id and nothing else.
    /// </summary>
    public class PushAdWaitToShowEvent : Event
    {
        public uint pushAdId;
    }
    #endregion
    #region

    /// <summary>
    /// Has no fields, so listeners react to the event type alone.
    /// </summary>
    public class OpenBuildViewAndNeedMoneyEvent : Event
    {
        
    }
    #endregion
    
    #region 物品数量变化事件

    public class BagItemUpdateEvent : Event
    {
        public ItemChangeWay changeWay;
        public uint itemId;
        public long  preCount;
        public long addValue;
        public Vector2 endPos;
    }
    #endregion
    
    #region 显示飞行图标

    public class DisplayFlyIconEvent : Event
    {
        public uint sourceId;
        public Vector2 startPos;
        public Vector2 endPos;
    }
    #endregion

    
    #region 弹出奖励界面

    public class RewardShowEvent : Event
    {
        public System.Action          actionCallBack;
        /// <summary>
        /// RewardShowEvent and UseItemShowEvent have the same callback and list of (uint, long,
        /// string) triples; only this one also carries an ItemChangeWay.
        /// </summary>
        public List<(uint, long, string)> getItems;
        public ItemChangeWay changeWay;
    }
    #endregion
    
    #region 弹出奖励界面

    public class UseItemShowEvent : Event
    {
        public System.Action          actionCallBack;
        public List<(uint, long, string)> getItems;
    }
    #endregion
    
    #region 产生收入
    public class HoursIncomeEvent : Event
    {
        public uint sourceId;
        public long value;
        /// <summary>
        /// HoursIncomeEvent is the only income event with a flag and an InComeType;
        /// AddIncomeToTaskEvent carries just the source and value.
        /// </summary>
        public bool multiple;
        public InComeType incomeType;
    }
    #endregion
    #region
    public class AddIncomeToTaskEvent : Event
    {
        public uint sourceId;
        public long value;
    }
    #endregion
    public class StartNewGuideGroupEvent : Event
    {
        public GuideGroupEventRecord EventRecord;
        public System.Action<uint, int> FinishCallback;
    }
    
    public class GuideGroupFinishEvent : Event
    {
        public uint guideId;
    }
}
