/*
 * Manages the player's item holdings. It reads and writes BagData for most items, but routes item
 * id 1 (gold, per the inline comments) through SceneModel, which holds that currency per scene.
 * AddItem and TryPurchase pick a path from the item's tItem type. Gold and bag items change
 * through AddBagItem and PurchaseBagItem. Some types, managers and patient numbers, never touch
 * the bag and act on StaffModel or SceneModel. Each add or reset writes the shared
 * EventCollection.bagItemUpdateEvent object and emits it. Init must run before any call that needs
 * _sceneModel.
 */
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.Game;
using Peldatia.Game.Tables;
using Peldatia.FirmWare;
using System.Collections.Generic;
using UnityEngine;
using static Peldatia.Game.EnumDefine;

namespace Peldatia.Game
{
    /// <summary>
    /// 背包数据模型，控制背包内的数据
    /// </summary>
    public class BagModel : Model
    {
        /// <summary>
        /// 背包的数据
        /// </summary>
        public BagData BagData
        {
            get;
            private set;
        }

        /// <summary>
        /// Null until Init runs. Gold reads and writes, PatientNum grants and auto-saves of gold
        /// all dereference it.
        /// </summary>
        SceneModel _sceneModel;
        public override void Init()
        {
            base.Init();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
        }

        /// <summary>
        /// 构建一个背包管理对象
        /// </summary>
        /// <param name="player">玩家信息</param>
        public BagModel(GamePlayer player) : base(player)
        {
            // Loads this player's persisted bag. If nothing is returned, BagData stays null, and
            // every method below dereferences it without a check.
            BagData = player.playerID.GetData<BagData>();
            if (BagData == null)
            {
                return;
            }
        }

        /// <summary>
        /// Grants count of item id, choosing the path from the item's configured type, then emits
        /// bagItemUpdateEvent with the amount actually granted. If no config is found, nothing is
        /// granted, preCount keeps whatever an earlier call left, and the event is still emitted
        /// with addValue 0. Unsupported types return early with no event. isAutoSave is only
        /// honoured by the Currency, Prop and TimeMachine paths.
        /// </summary>
        public void AddItem(ItemChangeWay eAddWay,uint id, long count, Vector2 endPos = default, bool isAutoSave = true)
        {
            var itemCfg = tItem.FindItemByID(id);
            long addValue = 0;
            if (itemCfg != null)
            {
                // Read before the add, so listeners can compare the old amount with the new one.
                EventCollection.bagItemUpdateEvent.preCount = GetItemCount(id);
                switch (itemCfg.itemType)
                {
                    case ItemType.Currency:
                        addValue = count;
                        AddBagItem(id, count, isAutoSave);
                        if (id == 1)
                        {//增加的是金币
                            // Gold gained through these five change ways is also credited as
                            // income, under the cash source id supplied by BagController.
                            if (eAddWay == ItemChangeWay.Ad || eAddWay == ItemChangeWay.ShopPay || eAddWay == ItemChangeWay.Earn10 || eAddWay == ItemChangeWay.PrisonGraduate  || eAddWay == ItemChangeWay.UseItem)
                            {
                                GamePlayer.GetModel<InComeModel>().AddHoursAndPatientsIncome(BagController.GetCashSourceId(), count);
                            }
                        }
                        if (id == 2)
                        {
                            // Doubled braces in the interpolated string produce literal braces.
                            // Example: id 2, way Ad, count 50 gives
                            // {"itemId":2,"get_type":"Ad","get_number":50}.
                            GameAnalytics.NewBusinessEvent("getItem", $"{{\"itemId\":{id},\"get_type\":\"{eAddWay.ToString()}\",\"get_number\":{count}}}");
                        }
                        break;
                    case ItemType.Prop:
                    case ItemType.TimeMachine:
                        addValue = count;
                        AddBagItem(id, count, isAutoSave);
                        GameAnalytics.NewBusinessEvent("prop_get", $"{{\"itemId\":{id},\"way\":\"{eAddWay.ToString()}\",\"get_number\":{count}}}");
                        break;
                    case ItemType.Managers:
                        #region 对于经理的添加需要通过道具ItemId对应
                        // A manager is found by matching the granting item id against
                        // tShopEmployee's itemID column, and only the first match is used. Nothing
                        // is written to BagData. addValue becomes count only when
                        // StaffModel.AddManager reports success, so a refused manager emits 0.
                        Dictionary<string, long> conditions_M = new Dictionary<string, long>();
                        conditions_M.Add("itemID", id);
                        var managers = tShopEmployee.FinItemsByMatch(conditions_M);
                        if (managers == null || managers.Length == 0)
                        {
                            ULogger.Error(ULogModule.None,$"经理没有对应的ItemId:{id}");
                        }
                        else
                        {
                            tShopEmployee Tmanager = managers[0]; 
                            if (GamePlayer.GetModel<StaffModel>().AddManager(Tmanager.id))
                            {
                                addValue = count;
                            }
                        }
                        #endregion
                        break;
                    case ItemType.PatientNum:
                        #region 这个类型是为了处理折扣，领取多个病人的情况
                        // count is converted into a number of patients for the current scene. All
                        // of them are graduated at the Low rank. addValue is patientNum times the
                        // first entry of global 20401's int array. Example: 3 patients and an
                        // entry of 100 give addValue 300.
                        long patientNum = tGlobal.GetShopPatientsNum(count, _sceneModel.CurSceneData.sceneId);
                        Dictionary<ERankLevel, int> patientRankDistribution = new Dictionary<ERankLevel, int>();
                        patientRankDistribution.Add(ERankLevel.Low, (int)patientNum);
                        patientRankDistribution.Add(ERankLevel.Medium, 0);
                        patientRankDistribution.Add(ERankLevel.High, 0);
                        GamePlayer.GetModel<SceneModel>().PatientBatchGraduate(GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId, patientRankDistribution);
                        EventEmitter.Emit(EventCollection.PatientCheckDoneEvent);
                        int[] intArrValue = tGlobal.FindItemByID(20401).intArrValue;
                        addValue = patientNum * intArrValue[0];
                        #endregion
                        break;
                    default:
                        // Returns before the event block, so no update is emitted for unsupported
                        // types.
                        ULogger.Error(ULogModule.None, $"未支持的资源类型，确认是否类型配置错误");
                        return;
                }
            }
            // One shared event object is reused across calls. Every field is assigned here before
            // Emit so values from an earlier call do not leak into this one.
            EventCollection.bagItemUpdateEvent.changeWay = eAddWay;
            EventCollection.bagItemUpdateEvent.itemId = id;
            EventCollection.bagItemUpdateEvent.addValue = addValue;
            EventCollection.bagItemUpdateEvent.endPos = endPos;
            EventEmitter.Emit(EventCollection.bagItemUpdateEvent);
        }

        /// <summary>
        /// 添加物品
        /// </summary>
        void AddBagItem(uint key, long count, bool isAutoSave = true) 
        {
            if (key == 1)
            {//金币单独做保存，不能通过道具保存
                _sceneModel.AddCurrency(key, count);
                if (isAutoSave)
                {
                    _sceneModel.CurSceneData.SaveData();
                }
            }
            else
            {
                if (!BagData.currencys.ContainsKey(key))
                {
                    BagData.currencys.Add(key, new ELong(0));
                }
                BagData.currencys[key] += count;
            }
            if (isAutoSave)
            {
                BagData.SaveData();
            }
        }

        /// <summary>
        /// Overwrites the stored amount instead of adding to it, and always saves. Unlike
        /// AddBagItem, id 1 is written to BagData here, not to SceneModel. The emitted addValue is
        /// the new total, not a delta, and changeWay and preCount are not set, so they keep the
        /// previous call's values.
        /// </summary>
        public void ResetBagItemNum(uint id, long count)
        {
            if (!BagData.currencys.ContainsKey(id))
            {
                BagData.currencys.Add(id, new ELong(0));
            }
            BagData.currencys[id] = new ELong(count);
            BagData.SaveData();
            EventCollection.bagItemUpdateEvent.itemId = id;
            EventCollection.bagItemUpdateEvent.addValue = count;
            EventCollection.bagItemUpdateEvent.endPos = default;
            EventEmitter.Emit(EventCollection.bagItemUpdateEvent);
        }

        /// <summary>
        /// Only Currency, Prop and TimeMachine items can be consumed. Any other type, or an id
        /// without config, returns false and consumes nothing. The analytics events fire only after
        /// a successful deduction.
        /// </summary>
        public bool TryPurchase(ItemChangeWay itemChangeWay, uint id, long count)
        {
            var itemCfg = tItem.FindItemByID(id);
            if (itemCfg == null)
            {
                return false;
            }
            switch (itemCfg.itemType)
            {
                case ItemType.Currency:
                    if (PurchaseBagItem(id, count))
                    {
                        if (id == 2)//消耗的是钻石
                        {
                            GameAnalytics.NewBusinessEvent("purchaseItem", $"{{\"itemId\":{id},\"consume_type\":\"{itemChangeWay.ToString()}\",\"consume_number\":{count}}}");
                        }
                        return true;
                    }
                    break;
                case ItemType.Prop:
                case ItemType.TimeMachine:
                    if (PurchaseBagItem(id, count))
                    {
                        GameAnalytics.NewBusinessEvent("prop_consume", $"{{\"itemId\":{id},\"way\":\"{itemChangeWay.ToString()}\",\"consume_number\":{count}}}");
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 购买消耗背包道具，如果数量不够返回false
        /// </summary>
        public bool PurchaseBagItem(uint id, long count) 
        {
            // Only zero is rejected here. Callers are expected to pass a positive amount.
            if (count == 0)
            {
                ULogger.Error(ULogModule.None,$"不能消耗0数量的道具:{id}");
                return false;
            }
            // Gold is checked and deducted through SceneModel, which handles its own storage, so
            // BagData is not saved on this path.
            if (id == 1)
            {//金币扣取需要经过场景
                if (_sceneModel.GetCurrencyAmount(id) >= count)
                {
                    _sceneModel.PurchaseCurrency(id,count);
                    return true;
                }
            }
            else
            {
                // GetItemCount reports 0 for absent keys, so a positive count reaches the indexer
                // only when the key exists. Example: 5 held, count 3 leaves 2, saved immediately.
                // Holding 2 with count 3 returns false and changes nothing.
                if (GetItemCount(id) >= count)
                {
                    BagData.currencys[id] -= count;
                    BagData.SaveData();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for id 0 (logged as an error), for ids without config, and for unsupported
        /// types (logged at normal level). Gold comes from SceneModel. Currency, Prop and
        /// TimeMachine items come from BagData, with a missing key counting as 0.
        /// </summary>
        public long GetItemCount(uint itemId) 
        {
            if (itemId == 0)
            {
                ULogger.Error(ULogModule.None,$"id 错误 {itemId}");
                return 0;
            }
            var itemCfg = tItem.FindItemByID(itemId);
            if (itemCfg == null)
            {
                return 0;
            }
            switch (itemCfg.itemType)
            {
                case ItemType.Currency:
                    if (itemId == 1)
                    {
                        return _sceneModel.GetCurrencyAmount(itemId);
                    }
                    if (!(BagData.currencys.ContainsKey(itemId)))
                    {
                        return 0;
                    }
                    return BagData.currencys[itemId].Value;
                case ItemType.Prop:
                case ItemType.TimeMachine:
                    if (!(BagData.currencys.ContainsKey(itemId)))
                    {
                        return 0;
                    }
                    return BagData.currencys[itemId].Value;
                default:
                    ULogger.Log(ULogModule.None, $"未支持的取数量道具类型{itemId}");
                    return 0;
            }
        }
    }
}
