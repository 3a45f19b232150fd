/*
 * Static bag and currency front end over the player's BagModel. Callers add, buy and use items
 * through it, and it turns the model's BagItemUpdateEvent notifications into reward popups or
 * flying-icon events. Init must run first: it fetches the model, maps Cash to id 1 and Diamond to
 * id 2, and subscribes NotifyItemChange. AddItem and AddGroupItem cache how a change should be
 * shown (_showType, _startPos) before calling the model. NotifyItemChange reads that cache, puts
 * the change into _reward and hands it to ShowReward or ShowFlyReward, which clear it. Drop groups
 * are expanded into merged item counts, and using an item adds its drop group once per unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    /// <summary>
    /// 背包/货币管理
    /// </summary>
    public class BagController
    {
        /// <summary>
        /// Set by Init from GamePlayer.MainPlayer. Every count, add and purchase goes through it,
        /// so calls made before Init hit a null reference.
        /// </summary>
        private static BagModel _bagModel;
        /// <summary>
        /// Until Init fills this map, the direct indexer lookups in GetCashSourceId and
        /// GetDiamondSourceId throw KeyNotFoundException. GetItemCountByType and GetItemIDByType
        /// use TryGetValue instead, so they log and return 0.
        /// </summary>
        private static Dictionary<EItemType,uint> _itemIds = new Dictionary<EItemType, uint>();
        
        //缓存背包中物品数量变化时的通知类型
        private static EShowType _showType = EShowType.None;
        /// <summary>
        /// _startPos is cached by AddItem and AddGroupItem. _endPos is taken from each incoming
        /// update event.
        /// </summary>
        private static Vector2 _startPos = Vector2.zero;
        private static Vector2 _endPos = Vector2.zero;
        /// <summary>
        /// Pending rewards as (item id, amount, icon). GetReward fills the list, and ShowReward or
        /// ShowFlyReward empty it.
        /// </summary>
        private static List<(uint, long, string)> _reward = new List<(uint, long, string)>();
        /// <summary>
        /// Moved forward by ShowFlyReward at most once per 0.25 seconds of real time.
        /// </summary>
        private static float _rewardSoundTime = 0;
        /// <summary>
        /// Scratch map reused by AddItemByDropGroupIds to sum amounts per item id; it is cleared at
        /// the start of each call.
        /// </summary>
        private static Dictionary<uint, long> _listTempKvs = new(16);

        public static long oldCashNum;
        public static long oldDiamondNum;
        public static long oldStarNum;
        public static long oldVitNum;
        public static long oldItemNum;
        /// <summary>
        /// Holds the count an item had just before the latest AddItem or AddGroupItem step.
        /// </summary>
        public static long prevItemNum;

        /// <summary>
        /// Only one callback is held, so a later AddRewardAction replaces an earlier one.
        /// ShowReward hands it to the popup event and then sets it to null.
        /// </summary>
        private static Action _rewardAction;//待显示奖励回调
        
        public static void Init()
        {
            _bagModel = GamePlayer.MainPlayer.GetModel(typeof(BagModel)) as BagModel;
            _itemIds = new Dictionary<EItemType, uint>
            {
                { EItemType.Cash, 1 },
                { EItemType.Diamond, 2 },
            };
            
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyItemChange);
        }
        
        /// <summary>
        /// 显示奖励后，执行回调
        /// </summary>
        public static void AddRewardAction(Action action)
        {
            _rewardAction = action;
        }
        
        private static void AddReward(uint itemId, long num, string icon)
        {
            _reward.Add(new (itemId, num, icon));
        }

        /// <summary>
        /// With isSingle true, which is how every call here uses it, the pending list is emptied
        /// first, so a popup shows only this one change. The id and amount come from the tuple,
        /// while the icon is the big_icon of itemId in the item table.
        /// </summary>
        private static void GetReward(uint itemId, (uint, long) rValuetuple, bool isSingle = true)
        {
            if (isSingle)
            {
                _reward.Clear();
            }
            
            var backCount = rValuetuple.Item2;
            AddReward(rValuetuple.Item1, backCount, Table<tItem>.FindItemByID(itemId).big_icon);
        }
        /// <summary>
        /// Does nothing when nothing is pending. Otherwise it puts the change way, the pending
        /// callback and the list on the shared rewardShowEvent and emits it. It then resets the
        /// list, the callback, the show type and the start position, so the next change starts from
        /// an empty state.
        /// </summary>
        private static void ShowReward(ItemChangeWay changeWay = ItemChangeWay.None)
        {
            if (_reward.Count == 0)
            {
                return;
            }

            EventCollection.rewardShowEvent.changeWay = changeWay;
            EventCollection.rewardShowEvent.actionCallBack = _rewardAction;
            EventCollection.rewardShowEvent.getItems = _reward;
            EventEmitter.Emit(EventCollection.rewardShowEvent);
            _reward.Clear();
            _rewardAction = null;
            _showType = EShowType.None;
            _startPos = Vector2.zero;
        }

        /// <summary>
        /// Uses the same empty check and the same reset as ShowReward, but emits fly-icon events
        /// instead of a popup.
        /// </summary>
        private static void ShowFlyReward(Vector2 startViewPos, Vector2 endViewPos)
        {
            if (_reward.Count == 0)
            {
                return;
            }

            // The stamp moves only when more than 0.25 s have passed since the last one. For
            // example, calls at 10.0 and 10.1 keep 10.0, and a call at 10.3 moves it to 10.3.
            if (Time.realtimeSinceStartup - _rewardSoundTime > 0.25f)
            {
                _rewardSoundTime = Time.realtimeSinceStartup;
            }
            
            // Emits one displayFlyIconEvent per pending entry, all with the same start and end
            // positions. Only the item id is put on the event, not the amount or the icon.
            foreach (var (itemId, num, icon) in _reward)
            {
                EventCollection.displayFlyIconEvent.sourceId = itemId;
                EventCollection.displayFlyIconEvent.startPos = startViewPos;
                EventCollection.displayFlyIconEvent.endPos = endViewPos;
                EventEmitter.Emit(EventCollection.displayFlyIconEvent);
            }

            _reward.Clear();
            _showType = EShowType.None;
            _startPos = Vector2.zero;
        }

        /// <summary>
        /// The show type and start position are cached before the model call because
        /// NotifyItemChange reads them when a BagItemUpdateEvent for the change arrives. endViewPos
        /// is passed to the model instead of being cached here.
        /// </summary>
        public static void AddItem(ItemChangeWay addWay, uint itemId, long itemCount, EShowType showType = EShowType.None, Vector2 startViewPos = default, Vector2 endViewPos = default)
        {
            prevItemNum = GetItemCount(itemId);
            //缓存通知动画类型
            _showType = showType;
            _startPos = startViewPos;
            _bagModel.AddItem(addWay, itemId, itemCount, endViewPos);
        }

        /// <summary>
        /// Ignores events that are not BagItemUpdateEvent. It then displays the change according to
        /// the cached show type: FlyIcon collects and flies it, Popup collects and shows it, and
        /// None shows nothing.
        /// </summary>
        private static void NotifyItemChange(Event @event)
        {
            if (@event is not BagItemUpdateEvent itemUpdateEvent)
            {
                return;
            }

            var addValue = itemUpdateEvent.addValue;
            uint srcId = itemUpdateEvent.itemId;
            _endPos = itemUpdateEvent.endPos;
            switch (_showType)
            {
                case EShowType.FlyIcon:
                    GetReward(srcId, (srcId, addValue));
                    ShowFlyReward(_startPos, _endPos);
                    break;
                case EShowType.Popup:
                    GetReward(srcId, (srcId, addValue));
                    ShowReward(itemUpdateEvent.changeWay);
                    break;
                case EShowType.None:
                    break;
            }

            // 处理资源加成的钻石消耗
            if (itemUpdateEvent.addValue == 0)
            {
                // An update with addValue of zero triggers a diamond entry. The item's change
                // column from the item table is passed to AddItem on the diamond id, with way
                // BuyStaff and no display.
                var needDiamond = Table<tItem>.FindItemByID(itemUpdateEvent.itemId).change;
                AddItem(ItemChangeWay.BuyStaff, GetDiamondSourceId(), needDiamond);
            }
        }

        /// <summary>
        /// Caches the show type and start position once for the whole batch, then adds each pair in
        /// order. itemIds and numArr are paired by index, so numArr must be at least as long as
        /// itemIds or indexing throws.
        /// </summary>
        public static void AddGroupItem(ItemChangeWay addWay, uint[] itemIds, long[] numArr, EShowType showType = EShowType.None, Vector2 startViewPos = default, Vector2 endViewPos = default)
        {
            //缓存通知动画类型
            _showType = showType;
            _startPos = startViewPos;
            for (int i = 0, l = itemIds.Length; i < l; ++i)
            {
                prevItemNum = GetItemCount(itemIds[i]);
                _bagModel.AddItem(addWay, itemIds[i], numArr[i], endViewPos);
            }
        }

        /// <summary>
        /// Sums the items of every listed drop group in _listTempKvs. An item that appears in
        /// several groups, or in a group listed twice, is therefore added once with its total. The
        /// totals are then added as one batch, shown as a popup or not at all depending on
        /// showPopup.
        /// </summary>
        public static void AddItemByDropGroupIds(uint[] groupIds, ItemChangeWay addWay, bool showPopup = true)
        {
            _listTempKvs.Clear();
            for (int i = 0, l = groupIds.Length; i < l; ++i)
            {
                var dropGroup = Table<tDropGroup>.FindItemByID(groupIds[i]);
                for (int i1 = 0, l1 = dropGroup.itemIdGroups.Length; i1 < l1; ++i1)
                {
                    uint groupItemId = dropGroup.itemIdGroups[i1];
                    long groupItemCount = dropGroup.itemsCount[i1];
                    // Cash (id 1) from a time-based group, when gained by using an item, scales
                    // with the current time step and total income. If that product is not above
                    // the scene's bonus, the bonus replaces the income. Example: count 2, step 3
                    // and income 10 give 60; with a bonus of 100, 60 ≤ 100, so the amount becomes
                    // 2*3*100 = 600.
                    if (addWay == ItemChangeWay.UseItem && groupItemId == 1 && dropGroup.countType == eDropCountType.Time)
                    {
                        //现金随时间获取累计可乘以离线时间的时间比例 总收益不变
                        groupItemCount = groupItemCount * GameTimerManager.Instance.CurrentTimeStep() * GamePlayer.GetModel<InComeModel>().TotalInCome;
                        var level = GamePlayer.GetModel<SceneModel>().CurSceneCfg.bonus;
                        if(groupItemCount <= level)
                        {
                            groupItemCount = dropGroup.itemsCount[i1] * GameTimerManager.Instance.CurrentTimeStep() * level;
                        }
                    }
                    if (_listTempKvs.ContainsKey(dropGroup.itemIdGroups[i1]))
                    {
                        _listTempKvs[dropGroup.itemIdGroups[i1]] += groupItemCount;
                    }
                    else
                    {
                        _listTempKvs.Add(dropGroup.itemIdGroups[i1], groupItemCount);
                    }
                }
            }

            // A Dictionary's Keys and Values enumerate in matching order, so the two arrays stay
            // paired. ToArray copies them, so the scratch map can be reused afterwards.
            AddGroupItem(addWay, _listTempKvs.Keys.ToArray(), _listTempKvs.Values.ToArray(),
                showPopup ? EShowType.Popup : EShowType.None, default, default);
        }
        /// <summary>
        /// Single-id form of AddItemByDropGroupIds; the id passed in is used as a drop group id.
        /// </summary>
        public static void AddItemByDropGroupId(uint itemId, ItemChangeWay addWay, bool showPopup = true)
        {
           AddItemByDropGroupIds(new[] { itemId }, addWay, showPopup);
        }

        /// <summary>
        /// 使用道具 先获取对应道具组货币或物品 再扣除消耗道具
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="count"></param>
        public static void TryPurchaseAndUseItem(uint itemId, long count = 1)
        {
            // Non-positive counts do nothing, and UseItem runs only when the purchase succeeds.
            if (count <= 0)
            {
                return;
            }
            if (TryPurchase(ItemChangeWay.UseItem, itemId, count))
            {
                UseItem(itemId, count);
            }
        }
        /// <summary>
        /// Expands the item's drop group count times and adds the result with no popup. For
        /// example, count 3 with drop group 7 gives [7,7,7], so each item of that group is added
        /// three times over. It then emits UseItemShowEvent listing the used item, the count and
        /// its big icon. count becomes an array length, so it must fit an array size.
        /// </summary>
        private static void UseItem(uint itemId, long count = 1)
        {
            if (count <= 0)
            {
                return;
            }

            var item = Table<tItem>.FindItemByID(itemId);
            //按数量增加掉落组
            var groupIds = new uint[count];
            //奖励外显
            List<(uint, long, string)> reward;

            for (int i = 0; i < groupIds.Length; ++i)
            {
                groupIds[i] = item.dropGroup;
            }

            AddItemByDropGroupIds(groupIds, ItemChangeWay.UseItem, false);

            reward = new List<(uint, long, string)>
            {
                (itemId, count, item.big_icon)
            };
            
            //显示奖励
            EventCollection.UseItemShowEvent.getItems = reward;
            EventEmitter.Emit(EventCollection.UseItemShowEvent);
        }

        /// <summary>
        /// Reads the count before calling the model's TryPurchase, so on success
        /// BagItemNumChangeEvent carries both the new and the old count. Items whose table belong
        /// value is 1 are then used right away for the same count. The method returns the model's
        /// result unchanged.
        /// </summary>
        public static bool TryPurchase(ItemChangeWay purchaseWay,uint curId, long count)
        {
            long originCount = _bagModel.GetItemCount(curId);
            bool purchase = _bagModel.TryPurchase(purchaseWay, curId, count);
            if (purchase)
            {
                SendItemChangeEvent(curId, _bagModel.GetItemCount(curId), originCount);
                if (Table<tItem>.FindItemByID(curId).belong == 1) // belong 1: an item used on receipt (UseGiveItem)
                {
                    UseItem(curId, count);
                }
            }

            return purchase;
        }

        public static long GetItemCountByType(EItemType type)
        {
            // Types missing from the map log an error and return 0 instead of throwing.
            if (!_itemIds.TryGetValue(type,out _))
            {
                ULogger.Error(0, $"type {type} is not exist");
                return 0;
            }

            return _bagModel.GetItemCount(_itemIds[type]);
        }

        public static long GetItemCount(uint itemId)
        {
            return _bagModel.GetItemCount(itemId);
        }
        
        public static uint GetItemIDByType(EItemType type)
        {
            if (!_itemIds.TryGetValue(type,out _))
            {
                ULogger.Error(0, $"type {type} is not exist");
                return 0;
            }

            return _itemIds[type];
        }

        #region 货币

        public static long GetCashNum()
        {
            return GetItemCountByType(EItemType.Cash);
        }
        
        public static string GetCashString()
        {
            // Cash is formatted with ToDisplayString, while diamonds use plain ToString.
            return GetCashNum().ToDisplayString();
        }

        public static long GetDiamondNum()
        {
            return GetItemCount(GetDiamondSourceId());
        }

        public static string GetDiamondString()
        {
            return GetDiamondNum().ToString();
        }

        public static uint GetCashSourceId()
        {
            return _itemIds[EItemType.Cash];
        }

        public static uint GetDiamondSourceId()
        {
            return _itemIds[EItemType.Diamond];
        }

        #endregion

        public static bool IsEnough(uint curId,long count)
        {
            // Compares the held amount with count inclusively, so holding exactly count is enough.
            return GetItemCount(curId) >= count;
        }

        private static void SendItemChangeEvent(uint id,long count,long oCount = 0)
        {
            // The shared event instance's data is overwritten on every call before it is emitted.
            EventCollection.BagItemNumChangeEvent.UpdateEventData(id,count,oCount);
            EventEmitter.Emit(EventCollection.BagItemNumChangeEvent);
        }

        /// 根据权重值  计算出随机物品
        /// index[0,1,2,3]
        /// [12,32,23,24]
        public static int GetRandomIndexLinear(float[] tempValues)
        {
            // Picks an index with probability proportional to its weight. It totals the weights,
            // draws a value in [0, total] and returns the first index whose running sum exceeds
            // the draw. With the example weights above the total is 91; a draw of 40 passes 12 and
            // then reaches 44, giving index 1. If no running sum exceeds the draw, as with
            // all-zero weights, the method returns 0.
            float sum = 0;
            float totalValue = 0;
            float randValue;
            for (int i = 0, l = tempValues.Length; i < l; ++i)
            {
                totalValue += tempValues[i];
            }

            randValue = UnityEngine.Random.Range(0f, totalValue);

            for (int i = 0; i < tempValues.Length; i++)
            {
                sum += tempValues[i];
                if (randValue < sum)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
