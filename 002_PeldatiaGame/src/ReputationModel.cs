/*
 * Tracks per-furniture reputation for the current scene and turns it into bubbles and rewards.
 * Init loads the scene's ReputationData through Start. AddReputation fills a furniture's total up
 * to its limit, capped per day by a scene-dependent amount, saves, and tells the furniture entity
 * to show its level. When the total reaches the limit a show event fires. Claiming the reward
 * clears the total, counts the claim, hides the bubble and grants the table reward after a
 * cutscene.
 */
using System.Runtime.CompilerServices;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game;

public class ReputationModel : Model
{
    private ReputationData _reputationData;

    private SceneModel _sceneModel;
    public ReputationModel(GamePlayer player) : base(player) { }

    public override void Init()
    {
        base.Init();
        
        // SceneModel must be available here, because Start reads the current scene id to choose
        // which saved data to load.
        _sceneModel      = (player.GetModel(typeof(SceneModel)) as SceneModel);
        this.Start();
    }

    public void Start()
    {
        _reputationData  = LocalDataExtension.GetData<ReputationData>(player.playerID, (int)_sceneModel.CurSceneData.sceneId); // 根据 scene 获取对应 data
    }

    #region 获取声望值

    public float GetReputationProgress(uint roomId, int furIndex)
    {
        if (_reputationData.reputationFurniture.TryGetValue(roomId, out var reputations))
        {
            if (reputations.TryGetValue(furIndex, out var reputation))
            {
                // A zero limit returns 0 instead of dividing by zero; missing room or index
                // entries also give 0.
                if (reputation.reputationLimit == 0)
                {
                    return 0;
                }
                return (float)reputation.totalReputation / reputation.reputationLimit;
            }
        }

        return 0;
    }

    private bool IsReputationFull(uint roomId, int furIndex)
    {
        if (_reputationData.reputationFurniture.TryGetValue(roomId, out var reputations))
        {
            if (reputations.TryGetValue(furIndex, out var reputation))
            {
                if (reputation == null)
                {
                    return false;
                }
                // A limit of 0 counts as full as soon as an entry exists.
                return reputation.totalReputation >= reputation.reputationLimit;
            }
        }

        return false;
    }

    private bool InReputationTime()
    {
        // True only while the patient schedule's current event has the PrisonBasketball state.
        return Table<tEvent>.FindItemByID(TimeTable.GetBehavior(eCharacterType.Patient).events).eState == eState.PrisonBasketball;
    }

    /// <summary>
    /// 能不能显示声望气泡
    /// </summary>
    public bool CanShowReputationBubble(uint roomId, int furIndex)
    {
        return IsReputationFull(roomId, furIndex) || InReputationTime();
    }

    #endregion
    #region 领取声望奖励

    public bool TryGetReputationReward(uint roomId, int furIndex)
    {
        // Rejects the claim with a tip when the total is not full, so a claim needs a refill since
        // the last one.
        if (!IsReputationFull(roomId, furIndex))
        {
            Tips.ShowTips(LanguageUtility.ToWords(1019)); // 声望值未满，请继续收集病人吧
            return false;
        }
        GetReputationAwardReward(roomId, furIndex);

        GameAnalytics.NewBusinessEvent("performance_button", "{\"animation_click\":\"动画按钮\"}");

        return true;
    }

    public void AddReputation(uint roomId, int furIndex, long reputation)
    {
        Furniture furniture = _sceneModel.GetFurniture(roomId, furIndex);
        if (furniture == null)
        {
            return;
        }

        tFurnitureType config = Table<tFurnitureType>.FindItemByID(furniture.typeId);
        // Room and furniture entries are created on the first gain; a new entry takes its limit
        // from the furniture type's emotion[1].
        if (!_reputationData.reputationFurniture.TryGetValue(roomId, out var reputations))
        {
            reputations = new();
            _reputationData.reputationFurniture[roomId] = reputations;
        }

        if (!reputations.TryGetValue(furIndex, out var furnitureReputation))
        {
            furnitureReputation       = new ReputationFurniture();
            furnitureReputation.reputationLimit = config.emotion[1];// 加载配置
            reputations[furIndex] = furnitureReputation;
        }

        bool isChange = false;
        // The daily cap comes from the scene-specific value and is separate from the total limit.
        var limit = config.GetEmotionLimit(_sceneModel.CurSceneData.sceneId);
        if (!IsDailyMax(furnitureReputation, limit))
        {
            // When the new total would go past the limit, only the remainder up to the limit is
            // passed in, so today's amount grows by no more than the furniture can actually
            // hold; the total is clamped again inside AddReputation.
            var realReputation =  furnitureReputation.totalReputation + reputation > furnitureReputation.reputationLimit ? furnitureReputation.reputationLimit - furnitureReputation.totalReputation : reputation;
            // Example: total 90, limit 100 and reputation 25 pass 10, so the daily and record
            // amounts grow by 10 and the total reaches 100.
            furnitureReputation.AddReputation(realReputation, GameTimerManager.Instance.GetGameTime().Item1);
            // Saved right after each change.
            _reputationData.SaveData(false);
            ULogger.DbgWithColor(2, Color.green, $"roomId:{roomId},furIndex:{furIndex},{furnitureReputation.totalReputation}/{furnitureReputation.reputationLimit}");
            isChange = true;
        }

        // The show event fires only when this call changed the data and left it full, so adds on a
        // daily-capped entry do not resend it.
        if (IsReputationFull(roomId, furIndex) && isChange)
        {
            EventCollection.FurnitureShowReputationEvent.roomId             = roomId;
            EventCollection.FurnitureShowReputationEvent.furIndex           = furIndex;
            EventCollection.FurnitureShowReputationEvent.isShow = true;
            EventEmitter.Emit(EventCollection.FurnitureShowReputationEvent);
        }

        if (isChange)
        {
            // Visual updates run only while the bubble may show, meaning the entry is full or the
            // reputation event is active.
            if (!CanShowReputationBubble(roomId, furIndex))
            {
                return;
            }
            EntityRoom entityRoom = EntityManager.GetEntityByConfigId(roomId) as EntityRoom;
            if (entityRoom == null)
            {
                return;
            }

            var furniturEntity = entityRoom.GetFurEntityByTypeIndex(furniture.typeId, furIndex);
            var val            = GetReputationProgress(roomId, furIndex);
            furniturEntity?.SetWaterHeight(val);
            if (furniturEntity == null)
            {
                return;
            }

            furniturEntity.SetReputationBubbleActive(true, val);
        }
    }

    private bool IsDailyMax(ReputationFurniture reputationFurniture, long limit)
    {
        if (reputationFurniture == null)
        {
            return false;
        }

        // The daily amount resets whenever the stored add time is earlier than the current game
        // time's first value, before it is compared with the limit.
        if (reputationFurniture.lastTimeAdd < GameTimerManager.Instance.GetGameTime().Item1)
        {
            reputationFurniture.DailyReset();
        }

        return reputationFurniture.dailyReputation >= limit;
    }
    
    public void GetReputationAwardReward(uint roomId, int furIndex)
    {
        if (!_reputationData.reputationFurniture.TryGetValue(roomId, out var reputations))
        {
            return;
        }
        if (!reputations.TryGetValue(furIndex, out var furnitureReputation))
        {
            return;
        }
        if (furnitureReputation == null)
        {
            return;
        }
        // Cleared before the entity update, so the water height set below shows 0 progress.
        furnitureReputation.CleanReputation();
        _reputationData.getReputationTimes += 1;
        _reputationData.SaveData(false);
        EventCollection.FurnitureShowReputationEvent.roomId             = roomId;
        EventCollection.FurnitureShowReputationEvent.furIndex           = furIndex;
        EventCollection.FurnitureShowReputationEvent.isShow = false;
        EventEmitter.Emit(EventCollection.FurnitureShowReputationEvent);

        var furniture = _sceneModel.GetFurniture(roomId, furIndex);
        var config = Table<tFurnitureType>.FindItemByID(furniture.typeId);
        EntityRoom entityRoom = EntityManager.GetEntityByConfigId(roomId) as EntityRoom;
        if (entityRoom == null)
        {
            return;
        }
        entityRoom.GetFurEntityByTypeIndex(furniture.typeId, furIndex)?.SetWaterHeight(GetReputationProgress(roomId, furIndex));
        // 读表奖励
        var reward = config.GetEmotionAwards(_sceneModel.CurSceneData.sceneId);
        // Furniture types without configured awards log and stop here after the reset.
        if (reward == null || reward.Length == 0)
        {
            ULogger.DbgWithColor(2, Color.red, $"furType {furniture.typeId} no reward");
            return;
        }
        CGManager.StartCG("Model/Scene/S01/Prefabs/Other/FountainCG.prefab", Vector3.one * 1000, true, null, () =>
        {
            // The item is added only in the cutscene's completion callback, passing reward[0] and
            // reward[1].
            BagController.AddItem(ItemChangeWay.Reputation, (uint)reward[0], reward[1], EShowType.Popup);
        });
    }

    #endregion
    public long ReputationGetTimes()
    {
        // Number of rewards claimed in this scene's data.
        return _reputationData.getReputationTimes;
    } 
}
