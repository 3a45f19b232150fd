/*
 * Events between the game, the login flow and the native SDK: the login result, SDK callbacks as
 * key plus JSON, and login, logout, exit, order and pay requests. It also declares events for a
 * few UI actions: unlocking managers, opening statistics, jumping to staff and patient views,
 * chat, room selection and CG masks.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Game
{
    public class LoginRspEvent : Event
    {
        /// <summary>
        /// Only success and failure are distinguished.
        /// </summary>
        public enum EVENT_TYPE
        {
            ACCOUNT_SUCC,   //登录成功
            ACCOUNT_FAIL,   //登录失败
        }

        public EVENT_TYPE type;
    }
        
    public class SdkCallUnityEvent : Event
    {
        public string key;
        /// <summary>
        /// The JSON text is kept raw; any parsing is left to the listener.
        /// </summary>
        public string json;
    }
        
    public sealed class Game2SdkLoginEvent : Event
    {
        public string account;
    }
    public class Game2SdkLogoutEvent : Event
    { }

    public class Game2SdkExitEvent : Event
    { }
    public class Game2SDKOderBuyEvent : Event
    {
        /// <summary>
        /// Product, amount and gift id are all strings.
        /// </summary>
        public string productID;
        public string amount;
        public string giftid;
    }
    public class Game2SDKPayEvent : Event
    { }
    public class UnlockManagerEvent : Event
    {
        public uint managerId;
    }

    public class OpenStatisticsEvent : Event
    {
        public StatisticType type;
    }

    public class JumpToStaffPatientViewEvent : Event
    {
        public int pageIndex;
        public int staffIndex;
        public int patientIndex;
    }

    public class SendChatEvent : Event
    {
        /// <summary>
        /// Starts with room for four ids and grows as needed.
        /// </summary>
        public List<uint> streamerIds = new List<uint>(4);
    }
    
    /// <summary>
    /// 主界面中选中的房间信息发生改变
    /// </summary>
    public class SelectRoomUIInfoEvent : Event
    {
        /// <summary>
        /// Previous and current region, room and furniture ids travel together, so one event
        /// describes both the old and the new selection.
        /// </summary>
        public uint preRegionId;
        public uint preRoomId;
        public uint preFurId;
        public uint curRegionId;
        public uint curRoomId;
        public uint curFurId;
    }
    
    /// <summary>
    /// 播放cg mask
    /// </summary>
    public class ShowCgMaskEvent : Event
    {
        public CgInfo cgInfo;
        public Action endCallback;
    }
}
