/*
 * Plain data events for scene loading, camera focus, follow and shake, zooming and clicking on
 * regions, rooms and furniture, riots, nurse upgrades, game-time skips, the patient bus, building
 * upgrades and login limits. Each is a bag of public fields that the sender fills before emitting.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class SceneEnterEvent : Event
    {
        public uint sceneId;
    }

    public class SceneLoadStart : Event
    {
        public uint CopyID;
        public uint SceneID;
    }

    /// <summary>
    /// Carries the same CopyID and SceneID as SceneLoadStart, so only the type distinguishes the
    /// start of a load from its finish.
    /// </summary>
    public sealed class SceneLoadFinish : SceneLoadStart
    { }

    /// <summary>
    /// 摄像机镜头聚焦指定点 eg.缺家具时点界面聚焦到家具位置
    /// </summary>
    public class CameraZoomTargetEvent : Event
    {
        public Vector3 targetPos;
        public CameraZoomType zoomType;
        public bool keepOffset;
    }

    public class CameraFollowTargetEvent : Event
    {
        public Transform target;
        public CameraZoomType zoomType;
        public bool unResumeZoom;
        public Vector2 offset;
    }

    public class CameraShakeEvent : Event
    {
        public float shakeTime;
    }

    public class CameraResumeEvent : Event
    {
    }

    public class FurZoomEvent : Event
    {
        public uint regionId;
        public uint roomId;
        public int furIndex;
    }
    
    /// <summary>
    /// 缩放家具并且资金缺乏
    /// </summary>
    public class FurZoomAndNeedMoneyEvent : Event
    {
    }

    public class RoomZoomEvent : Event
    {
        public uint roomId;
    }
    
    public class RegionZoomEvent : Event
    {
        public uint regionId;
    }

    public class ClickRegionOrRoomEvent : Event
    {
        public BuildViewOpenWay openWay;
        public uint regionId;
        public uint roomId;
        public int furIndex;
        public SystemEntry entry;

        /// <summary>
        /// Resets only the region, room and furniture index. openWay and entry keep their previous
        /// values, so a reused instance needs them set again.
        /// </summary>
        public void Clear()
        {
            this.regionId = 0;
            this.roomId = 0;
            this.furIndex = 0;
        }
    }
    
    public class CreateTrashEvent : Event
    {
        public uint regionId;
    }

    public class FurnitureExitFlashEvent : Event
    {
        public uint regionId;
        public uint roomId;
        public int furIndex;
    }
    
    public class ShowFurUpgradeEffectEvent : Event
    {
        public uint regionId;
        public uint roomId;
        public int furIndex;
        public Effect effect;
    }

    public class StartRiotEvent : Event
    {
    }

    public class NurseUpgradedEvent : Event
    {
        /// <summary>
        /// Allocated per instance, so each event object owns its own attribute map.
        /// </summary>
        public Dictionary<Attributes, long> attributes = new ();
    }

    /// <summary>
    /// 跳跃时间
    /// </summary>
    public class SkipGameTimeEvent : Event
    {
        public long lastDay;
        public long lastHour;
        public long currentDay;
        public long currentHour;
        /// <summary>
        /// Length of the skip in seconds, sent alongside the day and hour before and after it.
        /// </summary>
        public long skipSeconds;
    }

    public class TakeReceptionIncomeEvent : Event
    {
        
    }

    public class PatientBusLeftEvent : Event
    {
        public long bedCount;
        public long patientCount;

        /// <summary>
        /// 战斗中需要屏蔽
        /// </summary>
        public bool adBusIsVisible;
    }

    public class BuildingUpgradeEvent : Event
    {
        public uint sceneId;
        public bool fromRoom;
        public uint buildingId;
        public uint currencyId;
        /// <summary>
        /// The currency id and cost of the upgrade travel with the building id.
        /// </summary>
        public long cost;
    }

    public class FurnitureShowReputationEvent : Event
    {
        public uint roomId;
        public int furIndex;
        public bool isShow;
    }
    
    public class MainCamEnableEvent : Event
    {
        public bool isEnable;
    }

    public class TimeDayChangeEvent : Event
    {
        
    }

    public class LimitLoginEvent : Event
    {
        
    }
    public class LimitLoginTipsEvent : Event
    {
        
    }
}
