/*
 * Holds the shop's saved player state and runs the shop logic on top of it. `ShopData` is saved
 * through protobuf and `SaveData`. `ShopModel` reads it in `Init` and changes it on each purchase,
 * ad view, day rollover and order check. A purchase goes from `CheckPayType` (choose a pay method)
 * to `BuyShopItem` (spend items, pay cash or watch an ad), then `PayResult`, `GetReward` and
 * `AddBuyTimes`. Visibility and red-dot checks read the same counters. Drop lookups share one
 * `ShopItemValueCollect` that each call clears and refills.
 */
using UnityEngine;
using System;
using Peldatia.Game.Tables;
using Peldatia.FirmWare;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

namespace Peldatia.Game
{
    #region Data
    #region 商店数据
    /// <summary>
    /// 商店数据
    /// </summary>
    [ProtoContract]
    public class ShopData : DataTableBase
    {
        #region 读档数据
        /// <summary>
        /// 是否处于查询订单状态
        /// </summary>
        [ProtoMember(1)]
        public bool needQueryOrder;
        /// <summary>
        /// 查询订单对应的购买的商品
        /// </summary>
        [ProtoMember(2)]
        public uint payItemId;
        /// <summary>
        /// 是否首次购买
        /// </summary>
        [ProtoMember(3, IsRequired = true)] // written even when false, or loading would bring back the initializer's true
        public bool firstBuy = true;
        /// <summary>
        /// 购买商品记录  商品ID-购买次数
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<uint, int> buyTimesDict = new Dictionary<uint, int>();
        /// <summary>
        /// 购买商品记录  商品ID-购买时间
        /// </summary>
        [ProtoMember(5)]
        public Dictionary<uint, long> boughtTimeDict = new Dictionary<uint, long>(8);
        /// <summary>
        /// 显示商品的开始时间  商品ID-时间
        /// </summary>
        [ProtoMember(6)]
        public Dictionary<uint, long> shopFrameShowTimeDict = new Dictionary<uint, long>(8);
        /// <summary>
        /// 广告商品冷却时间  商品ID-时间
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<uint, long> shopItemAdCdDict = new Dictionary<uint, long>(8);
        /// <summary>
        /// 广告商品购买次数  商品ID-次数
        /// </summary>
        [ProtoMember(8)]
        public Dictionary<uint, DailyAdGoods> shopItemDailyBuyTimes = new Dictionary<uint, DailyAdGoods>(8);
        /// <summary>
        /// 是否是商城首次开启时间
        /// </summary>
        [ProtoMember(9)]
        public int firstTimeMall = 0;
        #endregion
        #region Method
        /// <summary>
        /// 设置订单查询情况
        /// </summary>
        /// <param name="set"></param>
        /// <param name="itemId"></param>
        public void SetQueryOrder(bool set, uint itemId)
        {
            // The flag and item id are saved right away, so the pending cash purchase is still on
            // disk if the app stops before the store answers. `CheckOrderResult` reads both values
            // and then resets them to (false, 0).
            needQueryOrder = set;
            payItemId = itemId;
            SaveData();
        }
        #endregion
    }

    /// <summary>
    /// Counts ad purchases of one shop item per day. `adTimes` is the count and `time` is the
    /// second of the last update. When the date of `time` is before today, `CheckShopItemEnable`
    /// and `CanPayByAd` reset `adTimes` to 0 before comparing it with `dayLimit`.
    /// </summary>
    [ProtoContract]
    public class DailyAdGoods
    {
        [ProtoMember(1)]
        public long adTimes;
        [ProtoMember(2)]
        public long time;
    }
    #endregion
    #endregion

    #region ViewModel
    /// <summary>
    /// Every method below except the constructor and `Init` expects `Init` to have found saved
    /// `ShopData`. If none was found, `Init` returns early and `_shopItemValueCollect` and
    /// `PayIdToShopItemId` stay null.
    /// </summary>
    public class ShopModel : Model
    {
        #region Property
        /// <summary>
        /// 购买ID-商品表ID字典
        /// </summary>
        public Dictionary<string, uint> PayIdToShopItemId { get; private set; }
        #endregion

        /// <summary>
        /// 记录本次启动游戏起是否已经检查商品
        /// </summary>
        private bool _startUpCheck = true;
        /// <summary>
        /// Maps a store IAP id to its `tShopPrice` row id. `InitPay` fills it, and
        /// `InitPayCallBack` clears it and sets it to null, so it lives only for one price-query
        /// round.
        /// </summary>
        private Dictionary<string, uint> _iapIdToId = new Dictionary<string, uint>(4);
        private ShopData _shopData;
        /// <summary>
        /// A single shared collector. `GetShopItemValue` and `GetShopItemValueByGroupId` clear and
        /// refill it and return this same instance. A caller must read the result before the next
        /// drop lookup overwrites it, which includes the lookup done inside `CheckShopItemEnable`.
        /// </summary>
        private ShopItemValueCollect _shopItemValueCollect;
        /// <summary>
        /// Ids of shop frames that passed `CanShopFrameShow`, appended by `InitDisplayMall` with
        /// duplicates skipped.
        /// </summary>
        public List<uint> displayShopFrame = new List<uint>(4);
        public List<uint> displayResource = new List<uint>(4);

        #region Method
        public ShopModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            // Stops before the collector and the pay-id map are created when the player has no
            // shop data.
            _shopData = player.playerID.GetData<ShopData>();
            if (_shopData == null)
                return;
            _shopItemValueCollect = new ShopItemValueCollect();
            // Capacity is sized to the price table's row count; the dictionary starts empty here.
            PayIdToShopItemId = new Dictionary<string, uint>(Table<tShopPrice>.Count);
            // Adds resource ids 1 and 2: i=0 gives 1 and i=1 gives 2.
            for (int i = 0; i < 2; i++)
            {
                uint resourceID = (uint)(i + 1);
                displayResource.Add(resourceID);
            }
            ULogger.Log(ULogModule.None, "商店初始化完成");
        }

        private void InitPay()
        {
            // Each price row gives a (shop name, IAP id) pair for the native pay setup and a
            // reverse entry in `_iapIdToId`. IAP ids must be unique across rows, because
            // `Dictionary.Add` throws on a repeated key.
            var iapIds = new KeyValuePair<string, string>[Table<tShopPrice>.Count];
            for (int i = 0; i < Table<tShopPrice>.Count; i++)
            {
                iapIds[i] = new KeyValuePair<string, string>(Table<tShopPrice>.At(i).GetShopName(), Table<tShopPrice>.At(i).GetIapId());
                _iapIdToId.Add(Table<tShopPrice>.At(i).GetIapId(), Table<tShopPrice>.At(i).id);
            }
            NativeMgr.Current.InitPay(iapIds, InitPayCallBack);
        }

        private void InitPayCallBack(Dictionary<string, string> keyValues)
        {
            foreach (var item in keyValues)
            {
                // The store returns a price string per IAP id, which is written to the row's
                // `priceShow_server`. Empty strings are skipped, so that row keeps whatever text
                // it already had.
                if (!string.IsNullOrEmpty(item.Value))
                    Table<tShopPrice>.FindItemByID(_iapIdToId[item.Key]).priceShow_server = item.Value;
            }

            // The reverse map is needed only for this one callback, so it is released here.
            _iapIdToId.Clear();
            _iapIdToId = null;
        }

        public void CheckOrder()
        {
            // Asks the native SDK for unfinished orders; the answer arrives in `CheckOrderResult`.
            NativeMgr.Current.QueryOrder(CheckOrderResult);
        }
        /// <summary>
        /// 获取SDK未完成的订单结果
        /// </summary>
        /// <param name="suc"></param>
        /// <param name="orders"></param>
        private void CheckOrderResult(bool suc, (string iapid, string orderId)[] orders)
        {
            //如果SDK返回未完成的订单
            if (suc && orders != null && orders.Length != 0)
            {
                // Each unfinished order is granted first through `PayResult` and reported to
                // analytics, and then closed with `EndOrder`. The reward window is shown only when
                // this is not the first check since launch.
                foreach (var order in orders)
                {
                    //进入支付成功逻辑，商品为对应商品
                    PayResult(LocalCode.SUCCESS, PayIdToShopItemId[order.iapid], !_startUpCheck, false);
                    // The price row id is the first value of the shop item's `payOneNum`. The shop
                    // item is found through `PayIdToShopItemId` by the order's IAP id.
                    Peldatia.Game.Tables.tShopPrice tShopPrice = Table<Peldatia.Game.Tables.tShopPrice>.FindItemByID((uint)Table<Peldatia.Game.Tables.tShopItem>.FindItemByID(PayIdToShopItemId[order.iapid]).payOneNum[0]);
                    int price = tShopPrice.GetPricePay();
                    // `is_back_pay` is true here to mark an order recovered from the SDK.
                    // `firstBuy` is read after `PayResult`, whose `AddBuyTimes` step can already
                    // have cleared it for a Money item. `pay_amount` is the raw `GetPricePay()`
                    // value, not divided by 100 as in `PayResult`.
                    GameAnalytics.NewBusinessEvent("order_finish", $"{{\"order_id\":\"{order.orderId}\",\"pay_amount\":{price},\"pay_reason\":\"{order.iapid}\",\"is_first_pay\":{_shopData.firstBuy.ToString().ToLower()},\"is_back_pay\":true}}");
                    //传回SDK订单完成信息
                    NativeMgr.Current.EndOrder(order.orderId, order.iapid, price);
                }
            }

            //非开机验单时订单返回
            if (!_startUpCheck)
            {
                // Releases the input lock that the Money branch of `BuyShopItem` took when it set
                // `needQueryOrder`.
                if (_shopData.needQueryOrder)
                {
                    UIManager.UnlockInput();
                }

                if (suc)
                {
                    // A successful query with no open orders, while a cash purchase was saved as
                    // pending, means that purchase did not complete. It is reported as failed and
                    // a tip is shown.
                    if (orders == null || (orders != null && orders.Length == 0))
                    {
                        if (_shopData.needQueryOrder && _shopData.payItemId != 0)
                        {
                            PayResult(LocalCode.FAILED, _shopData.payItemId, false, false);
                            Tips.ShowTips(1646);
                        }
                    }
                }
            }

            //重置商品数据中的订单查询情况
            _shopData.SetQueryOrder(false, 0);
            //更改开机验单状态
            _startUpCheck = false;
        }

        /// <summary>
        /// 判断商品是否展示（判断节点1~节点6）
        /// </summary>
        /// <param name="shopItemId"></param>
        /// <returns></returns>
        public bool CheckShopItemEnable(uint shopItemId)
        {
            // 载入商品表数据
            tShopItem shopData = tShopItem.FindItemByID(shopItemId);

            // 是否是雇员（且不可购买）
            var dropValue = GetShopItemValueByGroupId(shopData.dropId, false).GetFirstIdValue();
            // `dropValue` is the id of the first item from the shop item's drop groups, or 0 if
            // there is none. This call also clears the shared collector. A manager-type drop whose
            // employee the player already owns hides the item.
            if (tItem.FindItemByID(dropValue).itemType == EnumDefine.ItemType.Managers)
            {
                var staff = tShopEmployee.GetShopEmployeeByItemId(dropValue);
                if (GamePlayer.GetModel<StaffModel>().HasManager(staff.id))
                    return false;
            }

            // 商品不可见条件
            // 可购买数为0
            int buyNum = tShopItem.FindItemByID(shopItemId).numLimit;
            // `numLimit` 0 hides the item and -1 means unlimited. With `numLimit` 3 and 3 recorded
            // buys the item is hidden; with -1 the buy count never hides it.
            if (buyNum == 0) return false;

            // 已购买次数用的完（不检查无限购买的商品）
            if (_shopData.buyTimesDict.TryGetValue(shopItemId, out int times))
                if (times >= buyNum && buyNum != -1) return false;

            // 广告次数用的完
            DailyAdGoods value;
            // Only items with a positive `dayLimit` are checked, and an item with no daily entry
            // yet passes. A visibility check can also save data, because a date change resets the
            // counter. Example: with `dayLimit` 2 and `adTimes` 2 today the item is hidden; the
            // next day `adTimes` becomes 0 and the item shows.
            if (shopData.dayLimit > 0)
            {
                if (_shopData.shopItemDailyBuyTimes.TryGetValue(shopItemId, out value))
                {
                    //判断是否跨天
                    if (value.time.SecondsOfDate() < DateTimeExtensions.NowSeconds().SecondsOfDate())
                    {
                        value.adTimes = 0;
                        value.time = DateTimeExtensions.NowSeconds();
                        _shopData.SaveData();
                    }
                    if (value.adTimes >= shopData.dayLimit) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 购买结果
        /// </summary>
        /// <param name="result">是否成功</param>
        /// <param name="shopItemId">商品ID</param>
        /// <param name="showRewardWindow">是否显示获得奖励面板</param>
        /// <param name="byUseItem">是否使用物品</param>
        private void PayResult(LocalCode result, uint shopItemId, bool showRewardWindow = true, bool byUseItem = false)
        {
            // Captured before `GetReward` can clear it, so the purchase event reports the state
            // before this purchase.
            bool firstBuy = _shopData.firstBuy;
            // 发通知
            EventCollection.ShopPurchaseResultEvent.itemId = shopItemId;
            // Items and buy counts change only on success, and local data is then uploaded at
            // once.
            if (result == LocalCode.SUCCESS)
            {
                GetReward(shopItemId, showRewardWindow, byUseItem);
                //商城购买成功上传
                GamePlayer.MainPlayer.ForceUploadLocalData();
            }

            //钻石购买GA上报
            var itemData = Table<tShopItem>.FindItemByID(shopItemId);
            // Only items whose first pay type is Money send the purchase event, on both success
            // and failure.
            if (itemData.payOne == EnumDefine.PayType.Money)
            {
                tShopPrice tShopPrice = Table<tShopPrice>.FindItemByID((uint)itemData.payOneNum[0]);
                bool apSuccess = result == LocalCode.SUCCESS;
                // Integer division drops the remainder: a `GetPricePay()` of 699 reports 6.
                int price = tShopPrice.GetPricePay() / 100;
                GameAnalytics.NewBusinessEvent("purchase", $"{{\"price\":{price},\"product_id\":\"{tShopPrice.GetIapId()}\",\"ap_success\":{apSuccess.ToString().ToLower()},\"ap_first\":{firstBuy.ToString().ToLower()}}}");
            }

            // The shared event object gets its item id above and its result here, just before it
            // is emitted.
            EventCollection.ShopPurchaseResultEvent.result = result;
            EventEmitter.Emit(EventCollection.ShopPurchaseResultEvent);

            //商店购买点击GA上报
            int shopResult = result == LocalCode.SUCCESS ? 1 : 2;
            GameAnalytics.NewBusinessEvent("shop", $"{{\"shop_item\":{shopItemId},\"shop_result\":{shopResult}}}");
        }

        /// <summary>
        /// 跳转到商店钻石页
        /// </summary>
        private void DoShopJumpToDiamond(EventAdaptor eventAdaptor, PointerEventData data)
        {
            // If the shop is already open, an in-shop jump event moves it to the frame; otherwise
            // the shop opens directly at that frame.
            if (ControllerManager.SystemIsOpened(SystemEntry.ShopController))
            {
                EventCollection.InShopJumpEvent.frameId = 42200;
                EventEmitter.Emit(EventCollection.InShopJumpEvent);
            }
            else
                ControllerManager.OpenSystem(SystemEntry.ShopController, 42200);
        }

        /// <summary>
        /// 从配表顺序 判断是否拥有足够的支付方式
        /// </summary>
        /// <param name="tShopItem"></param>
        /// <returns></returns>
        public PayInfo CheckPayType(tShopItem tShopItem)
        {
            // Returns the first of the three pay methods that `CanPayByTargetType` accepts. If
            // none is accepted, it falls back to the last method whose type is not 0, so the
            // caller still has a cost to show. Example: GameProp short of items, Ad on cooldown,
            // third type 0 → the fallback skips index 2 and returns Ad. If all three are 0,
            // `payNum` stays null.
            PayInfo payInfo = new PayInfo();
            //获取3种支付方式----支付方式ID，支付方式数量
            EnumDefine.PayType[] payTypes = new EnumDefine.PayType[3] { tShopItem.payOne, tShopItem.payTwo, tShopItem.payThree };
            List<long[]> payNums = new List<long[]>() { tShopItem.payOneNum, tShopItem.payTwoNum, tShopItem.payThreeNum };
            for (int i = 0; i < payTypes.Length; i++)
            {
                if (CanPayByTargetType(payTypes[i], payNums[i], tShopItem))
                {
                    payInfo.payNum = payNums[i];
                    payInfo.payType = payTypes[i];
                    return payInfo;
                }
            }
            for (int i = payTypes.Length - 1; i >= 0; i--)
            {
                if (payTypes[i] == 0)
                    continue;
                payInfo.payNum = payNums[i];
                payInfo.payType = payTypes[i];
                break;
            }
            return payInfo;
        }

        /// <summary>
        /// 判断是否可以按此支付方式购买
        /// </summary>
        /// <param name="payType"></param>
        /// <param name="payNum"></param>
        /// <returns></returns>
        private bool CanPayByTargetType(EnumDefine.PayType payType, long[] payNum, tShopItem tShopItem)
        {
            // Money always counts as payable. GameProp needs a bag count of item `payNum[0]` of at
            // least `payNum[1]`. Ad defers to `CanPayByAd`, and any other type stays false.
            bool can = false;
            switch (payType)
            {
                case EnumDefine.PayType.None:
                    can = false;
                    break;
                case EnumDefine.PayType.Money:
                    can = true;
                    break;
                case EnumDefine.PayType.GameProp:
                    can = GamePlayer.GetModel<BagModel>().GetItemCount((uint)payNum[0]) >= payNum[1];
                    break;
                case EnumDefine.PayType.Ad:
                    can = CanPayByAd(tShopItem.id);
                    break;
            }
            return can;
        }

        /// <summary>
        /// With a positive `dayLimit`, a saved daily entry is first rolled over to the new day, and
        /// then it needs both fewer than `dayLimit` views and an elapsed cooldown. An item with no
        /// entry is allowed. Without a day limit, only the cooldown counts: with the last ad at
        /// second 1000 and `specialCondition[1]` 300, the item can be bought from second 1300.
        /// </summary>
        public bool CanPayByAd(uint shopItemId)
        {
            tShopItem shopItem = tShopItem.FindItemByID(shopItemId);
            if (shopItem.dayLimit > 0)
            {
                if (_shopData.shopItemDailyBuyTimes.TryGetValue(shopItemId, out var dailyAdGoods))
                {
                    //判断是否跨天
                    if (dailyAdGoods.time.SecondsOfDate() < DateTimeExtensions.NowSeconds().SecondsOfDate())
                    {
                        dailyAdGoods.adTimes = 0;
                        dailyAdGoods.time = DateTimeExtensions.NowSeconds();
                        _shopData.SaveData();
                    }

                    return dailyAdGoods.adTimes < shopItem.dayLimit && GetPayByAdCooldown(shopItemId) <= 0;                    
                }
                else
                    return true;
            }
            else
            {
                if (_shopData.shopItemAdCdDict.TryGetValue(shopItemId, out var value))
                {
                    return DateTimeExtensions.NowSeconds() >= value + shopItem.specialCondition[1];
                }
                return true;
            }
        }

        /// <summary>
        /// 获取商品广告冷却时间 <=0时表示已经冷却完毕 ，>0时表示还在冷却中
        /// </summary>
        /// <param name="shopItemId"></param>
        /// <returns></returns>
        public long GetPayByAdCooldown(uint shopItemId)
        {
            // Remaining cooldown in seconds: last ad time plus `specialCondition[1]` minus now.
            // Example: 1000 + 300 − 1200 = 100, so it is still cooling. An item never bought by ad
            // returns 0.
            if (_shopData.shopItemAdCdDict.TryGetValue(shopItemId, out var value))
            {
                return value + Table<tShopItem>.FindItemByID(shopItemId).specialCondition[1] - DateTimeExtensions.NowSeconds();
            }
            return 0;
        }

        /// <summary>
        /// 获取每日广告次数
        /// </summary>
        /// <param name="shopItemId"></param>
        /// <returns></returns>
        public long GetDailyAdTimes(uint shopItemId)
        {
            // `TryGetValue` leaves `result` null when the item has no entry, which gives 0.
            _shopData.shopItemDailyBuyTimes.TryGetValue(shopItemId, out var result);
            if(result == null)
            {
                return 0;
            }
            return result.adTimes;
        }
        /// <summary>
        /// 购买商品
        /// </summary>
        /// <param name="shopItemId"></param>
        /// <param name="payInfo"></param>
        /// <param name="showRewardWindow"></param>
        public void BuyShopItem(uint shopItemId, PayInfo payInfo, bool showRewardWindow = true)
        {
            //商店购买点击GA上报
            GameAnalytics.NewBusinessEvent("shop_click", $"{{\"shop_item\":{shopItemId}}}");

            tShopItem shopItemConfig = Table<tShopItem>.FindItemByID(shopItemId);

            //根据支付方式ID，执行不同支付方式
            switch (payInfo.payType)
            {
                // 道具
                case EnumDefine.PayType.GameProp:
                    // GameProp spends `payNum[1]` of item `payNum[0]`. When the shop item has
                    // `ottoUse` 1 and the paying item has `belong` 1, `byUseItem` is true.
                    // `GetReward` then adds no items and only counts the buy.
                    tItem itemConfig = Table<tItem>.FindItemByID((uint)payInfo.payNum[0]);
                    if (BagController.TryPurchase(ItemChangeWay.ShopPay, (uint)payInfo.payNum[0], payInfo.payNum[1]))
                    {
                        if (shopItemConfig.ottoUse == 1 && itemConfig.belong == 1)
                        {
                            PayResult(LocalCode.SUCCESS, shopItemId, false, true);
                        }
                        else
                        {
                            PayResult(LocalCode.SUCCESS, shopItemId);
                        }
                    }
                    else
                    {
                        // On failure, the tip's button handler jumps to the shop's diamond page.
                        PayResult(LocalCode.FAILED, shopItemId);
                        Tips.ShowBtnTips(41502.ToWords(), string.Format(41505.ToWords(), itemConfig.name.ToWords()), itemConfig.icon, DoShopJumpToDiamond, true, 41506.ToWords());
                    }
                    break;
                // 现金
                case EnumDefine.PayType.Money:
                    // Input is locked and the pending order is saved before the native call. This
                    // lets `CheckOrderResult` unlock input and report a lost purchase if no
                    // callback arrives. This callback does not clear the saved flag; that is left
                    // to `CheckOrderResult`.
                    UIManager.LockInput(isShowLoading: false);
                    _shopData.SetQueryOrder(true, shopItemId);
                    tShopPrice price = Table<tShopPrice>.FindItemByID((uint)payInfo.payNum[0]);
                    // Input is unlocked first on every outcome. On success the reward is granted
                    // before `EndOrder` closes the order with the store.
                    NativeMgr.Pay(price.GetIapId(), price.GetPricePay(), (cb) =>
                    {
                        UIManager.UnlockInput();
                        switch (cb.iapResult)
                        {
                            case IapResult.Success:
                                {
                                    PayResult(LocalCode.SUCCESS, shopItemId, showRewardWindow);
                                    GameAnalytics.NewBusinessEvent("order_finish", $"{{\"order_id\":\"{cb.businessId}\",\"pay_amount\":{price.GetPricePay()},\"pay_reason\":\"{price.GetIapId()}\",\"is_first_pay\":{_shopData.firstBuy.ToString().ToLower()},\"is_back_pay\":false}}");
                                    NativeMgr.Current.EndOrder(cb.businessId, price.GetIapId(), price.GetPricePay());                                    
                                    break;
                                }
                            default:
                                {
                                    PayResult(LocalCode.FAILED, shopItemId, showRewardWindow, false);
                                    GameAnalytics.NewBusinessEvent("order_failure", $"{{\"order_id\":\"{cb.businessId}\",\"pay_amount\":{price.GetPricePay()},\"pay_reason\":\"{price.GetIapId()}\",\"fail_reason\":\"{cb.msg}\"}}");
                                    Tips.ShowTips(1646);
                                    break; 
                                }
                        }
                    }, price.GetShopName());
                    break;
                case EnumDefine.PayType.Ad:
                    // On a finished ad, `SetShopItemAdTime` records the cooldown start and the
                    // daily count before `PayResult` grants the reward.
                    NativeExtension.PlayRewardAd("1", "商店广告", (code) =>
                    {
                        if (code)
                        {
                            SetShopItemAdTime(shopItemId);
                            PayResult(LocalCode.SUCCESS, shopItemId, showRewardWindow);
                        }
                        else
                        {
                            PayResult(LocalCode.FAILED, shopItemId);
                            Tips.ShowTips(1646);
                        }

                    });
                    break;
                default:
                    break;
            }
        }

        public void GetReward(uint shopItemId, bool showRewardWindow = true, bool byUseItem = false)
        {
            tShopItem tShopItem = Table<tShopItem>.FindItemByID(shopItemId);
            //获取商品掉落的道具
            ShopItemValueCollect valueCollect = GetShopItemValue(shopItemId);
            // An item whose drops collect nothing returns here before `AddBuyTimes`, so its buy
            // count does not grow.
            if (valueCollect.itemNums.Count < 1) return;

            List<uint> idList = new List<uint>();
            List<long> numList = new List<long>();

            // Copies the collected drops into parallel id and count arrays for the bag calls.
            using (var iter = valueCollect.itemNums.GetEmuratorObject())
            {
                while (iter.MoveNext())
                {
                    idList.Add(iter.Key);
                    numList.Add(iter.Value);
                }
            }
            ItemChangeWay itemChangeWay;
            // The change way is parsed case-insensitively from the name in the enum table; when
            // the result is None, ShopPay is used instead.
            Enum.TryParse(tEnum.FindItemByID(tShopItem.enumId).enumName, true, out itemChangeWay);
            // `byUseItem` skips adding items. With `ottoUse` 1, the items are added without a
            // popup and then the first id, in the first count, is spent at once as `UseItem`.
            // Otherwise they are added with a popup when `showRewardWindow` is set.
            if (!byUseItem)
                if (tShopItem.ottoUse == 1)
                {
                    BagController.AddGroupItem(itemChangeWay == ItemChangeWay.None ? ItemChangeWay.ShopPay : itemChangeWay, idList.ToArray(), numList.ToArray(), EShowType.None);
                    BagController.TryPurchase(ItemChangeWay.UseItem, idList[0], numList[0]);
                }
                else
                    BagController.AddGroupItem(itemChangeWay == ItemChangeWay.None ? ItemChangeWay.ShopPay : itemChangeWay, idList.ToArray(), numList.ToArray(), showRewardWindow ? EShowType.Popup : EShowType.None);



            // Runs whether or not items were added above, so `byUseItem` purchases are counted
            // too.
            AddBuyTimes(shopItemId);
        }

        /// <summary>
        /// 更新购买次数
        /// </summary>
        /// <param name="shopItem"></param>
        public void AddBuyTimes(uint shopItem)
        {
            // A missing entry is created at 0 and then increased, so the first buy records 1. Any
            // Money item clears `firstBuy`, and the change is saved.
            if (!_shopData.buyTimesDict.ContainsKey(shopItem)) _shopData.buyTimesDict.Add(shopItem, 0);
            _shopData.buyTimesDict[shopItem]++;
            if (tShopItem.FindItemByID(shopItem).payOne == EnumDefine.PayType.Money) _shopData.firstBuy = false;
            _shopData.SaveData();
        }

        /// <summary>
        /// 开机商城时间检测
        /// </summary>
        public void StartUpShop()
        {
            // With `firstTimeMall` at 0, nothing is built here.
            if (_shopData.firstTimeMall != 0)
            {
                InitDisplayMall();
            }
        }
        /// <summary>
        /// 初始化一个商城展示列表
        /// </summary>
        public void InitDisplayMall()
        {
            foreach(var item in Table<tShopFrame>.TableValues)
            {
                // The `Contains` check keeps repeated calls from adding a frame twice.
                if (CanShopFrameShow(item) && !displayShopFrame.Contains(item.id))
                {
                    displayShopFrame.Add(item.id);
                }
            }
        }
        /// <summary>
        /// 确定商品ID里所有的商品可见是否满足条件
        /// </summary>
        /// <param name="shopFrame"></param>
        /// <returns></returns>
        public bool CanShopFrameShow(tShopFrame shopFrame)
        {
            // `unlock[0]` picks the condition and `unlock[1]` is its parameter: a scene id, task
            // id or guide group id. Unknown conditions stay hidden. An unlocked frame whose `time`
            // is not -1 is hidden once its saved show time in `shopFrameShowTimeDict` has passed.
            // `ContainsKey` is checked first because `PackageOutDuration` indexes the dictionary
            // directly.
            bool can = false;
            // 检查解锁条件可以解锁
            switch ((EnumDefine.ShopCondition)shopFrame.unlock[0])
            {
                case EnumDefine.ShopCondition.Default:
                    can = true;
                    break;
                // 切换至了相应环境
                case EnumDefine.ShopCondition.Scene:
                    can = GamePlayer.GetModel<Peldatia.Game.SceneModel>().CurSceneCfg.id == shopFrame.unlock[1];
                    break;
                // 任务完成
                case EnumDefine.ShopCondition.Task:
                    can = GamePlayer.GetModel<Peldatia.Game.TaskModel>().IsFinishTask((uint)shopFrame.unlock[1]);
                    break;
                case EnumDefine.ShopCondition.Guide:
                    can = GamePlayer.GetModel<GuideModel>().GuideData.finishedGuideGroupIds.Contains((uint)shopFrame.unlock[1]);
                    break;
            }


            //城堡 荷兰优先级别商城 已开没到时间 返回 不能展示
            if (can && shopFrame.time != -1 && _shopData.shopFrameShowTimeDict.ContainsKey(shopFrame.id) && PackageOutDuration(shopFrame.id)) can = false;
            return can;
        }
        /// <summary>
        /// 这个商品是否已经过期
        /// </summary>
        public bool PackageOutDuration(uint mallId)
        {
            // The saved value is an end second: a frame saved with 5000 counts as expired from
            // second 5000 on. The id must already be in the dictionary.
            return _shopData.shopFrameShowTimeDict[mallId] <= DateTimeExtensions.NowSeconds();
        }
        /// <summary>
        /// 检查是否这个Id买过
        /// </summary>
        /// <param name="shopItemId"></param>
        /// <returns></returns>
        public bool BoughtBefore(uint shopItemId)
        {
            return _shopData.buyTimesDict.TryGetValue(shopItemId, out int value) && value > 0;
        }
        /// <summary>
        /// 根据商品ID收集道具信息
        /// </summary>
        /// <returns></returns>
        public ShopItemValueCollect GetShopItemValue(uint shopItemId)
        {
            // `GetShopItemValueByGroupId` clears the collector again itself, then fills it from
            // the item's `dropId` groups.
            _shopItemValueCollect.ClearValue();
            tShopItem tShopItem = tShopItem.FindItemByID(shopItemId);
            GetShopItemValueByGroupId(tShopItem.dropId);
            return _shopItemValueCollect;
        }

        /// <summary>
        /// 根据掉落组ID收集道具信息
        /// </summary>
        /// <param name="dropIds"></param>
        /// <param name="isTreasure"></param>
        public ShopItemValueCollect GetShopItemValueByGroupId(uint[] dropIds, bool isTreasure = false)
        {
            _shopItemValueCollect.ClearValue();
            // An empty drop list is only logged, and the collector comes back empty.
            if (dropIds.Length == 0)
            {
                ULogger.Error(ULogModule.None, "！！！！！！！！！！！！！！\n策划：当前购买商品掉落不可配置为空！！！！！！！！！！");
            }
            SceneModel sceneModel = GamePlayer.GetModel<SceneModel>();
            for (int i = 0, length = dropIds.Length; i < length; i++)
            {
                List<DropGroupInfo> groupInfoList = DropGroupHelper.GetRewardInfoById(dropIds[i]);
                tDropGroup dropData = null;
                dropData = tDropGroup.FindItemByID(dropIds[i]);

                foreach (var item in groupInfoList)
                {
                    uint itemId = item.itemId;
                    long itemCount = item.itemCount;
                    tItem tItem = tItem.FindItemByID(itemId);
                    // `Add` throws if the same item id comes from two drop groups, so the ids must
                    // be distinct across one item's groups. `itemConfigNums` keeps the table
                    // count, while `itemNums` may be rescaled below.
                    _shopItemValueCollect.itemConfigNums.Add(itemId, itemCount);
                    _shopItemValueCollect.itemNums.Add(itemId, itemCount);
                    if (tItem.itemType == EnumDefine.ItemType.Currency)
                    {
                        long count = itemCount;
                        // Cash from a time-based drop group becomes itemCount × time step × total
                        // income, with the scene `bonus` as a floor rate. Example: 2 × 60 × 5 =
                        // 600; with `bonus` 1000, 600 ≤ 1000, so the count becomes 2 × 60 × 1000 =
                        // 120000. Other currencies keep the table count.
                        if (itemId == BagController.GetCashSourceId() && dropData.countType == eDropCountType.Time)
                        {
                            count = itemCount * GameTimerManager.Instance.CurrentTimeStep() *
                                    GamePlayer.GetModel<InComeModel>().TotalInCome;
                            long minCashIncome = sceneModel.CurSceneCfg.bonus;
                            if (count <= minCashIncome)
                            {
                                count = itemCount * GameTimerManager.Instance.CurrentTimeStep() *
                                        minCashIncome;
                            }
                        }
                        _shopItemValueCollect.itemNums[itemId] = count;
                    }
                }
            }
            return _shopItemValueCollect;
        }

        /// <summary>
        /// 记录并更新商品时间
        /// </summary>
        /// <param name="shopItemId"></param>
        public void SetShopItemAdTime(uint shopItemId)
        {
            // Now becomes the start of the cooldown that `GetPayByAdCooldown` measures from.
            if (_shopData.shopItemAdCdDict.ContainsKey(shopItemId))
            {
                _shopData.shopItemAdCdDict[shopItemId] = DateTimeExtensions.NowSeconds();
            }
            else
            {
                _shopData.shopItemAdCdDict.Add(shopItemId, DateTimeExtensions.NowSeconds());
            }

            // A first-time entry starts at 0 and is raised to 1 below. No day rollover is done
            // here; `CanPayByAd` and `CheckShopItemEnable` reset the count on a new day.
            if (!_shopData.shopItemDailyBuyTimes.ContainsKey(shopItemId))
            {
                DailyAdGoods dailyAdGoods = new DailyAdGoods();
                dailyAdGoods.adTimes = 0;
                dailyAdGoods.time = DateTimeExtensions.NowSeconds();
                _shopData.shopItemDailyBuyTimes.Add(shopItemId, dailyAdGoods);
            }
            _shopData.shopItemDailyBuyTimes[shopItemId].adTimes++;
            _shopData.shopItemDailyBuyTimes[shopItemId].time = DateTimeExtensions.NowSeconds();
            _shopData.SaveData();
        }

        /// <summary>
        /// 检查商店窗口可领取的免费道具数量
        /// </summary>
        public int CheckMallTabRedDot(uint tabId)
        {
            // Counts, over every frame of the tab, the visible products that can be taken right
            // now. Those are products whose chosen method is an available ad, or an item payment
            // costing 0. Each product adds at most 1, because it has one chosen pay type.
            var count = 0;
            var frames = tShopTag.FindItemByID(tabId).ShopFrame;
            foreach (var frameId in frames)
            {
                var products = tShopFrame.FindItemByID(frameId).product;
                foreach (var product in products)
                {
                    if (CheckShopItemEnable(product))
                    {
                        var shopItem = tShopItem.FindItemByID(product);
                        var payInfo = CheckPayType(shopItem);
                        if (payInfo.payType == EnumDefine.PayType.Ad && CanPayByAd(product))
                        {
                            count++;
                        }
                        if(payInfo.payType == EnumDefine.PayType.GameProp && payInfo.payNum[1] == 0)
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }
        #endregion
    }
    /// <summary>
    /// 商品价值收集
    /// </summary>
    public class ShopItemValueCollect
    {
        /// <summary>
        /// Holds three entries, keyed by the values 0, 1 and 2 cast to `ValueProperty`.
        /// </summary>
        public Dictionary<EnumDefine.ValueProperty, float> valuePropertys;
        /// <summary>
        /// Counts after currency scaling; `itemConfigNums` holds the raw drop-table counts for the
        /// same ids.
        /// </summary>
        public Dictionary<uint, long> itemNums;
        public Dictionary<uint, long> itemConfigNums;

        public ShopItemValueCollect()
        {
            int valuePropertyNum = 3;//属性数量
            valuePropertys = new Dictionary<EnumDefine.ValueProperty, float>(valuePropertyNum);
            for (int i = 0; i < valuePropertyNum; i++)
            {
                valuePropertys.Add((EnumDefine.ValueProperty)i, 0f);
            }
            itemNums = new Dictionary<uint, long>(8);
            itemConfigNums = new Dictionary<uint, long>(8);
        }

        /// <summary>
        /// Resets values and empties the dictionaries without reallocating, so the shared instance
        /// can be reused.
        /// </summary>
        public void ClearValue()
        {
            int valuePropertyNum = 3;//属性数量
            for (int i = 0; i < valuePropertyNum; i++)
            {
                valuePropertys[(EnumDefine.ValueProperty)i] = 0f;
            }
            itemNums.Clear();
            itemConfigNums.Clear();
        }
        /// <summary>
        /// 获取第一个道具的数量
        /// </summary>
        /// <returns></returns>
        public long GetFirstNumValue()
        {
            // Takes the first entry the enumerator yields, or 0 when empty.
            long value = 0;
            var iter = itemNums.GetEmuratorObject();
            while (iter.MoveNext())
            {
                value = iter.Value;
                break;
            }
            return value;
        }
        /// <summary>
        /// 获取第一个道具的图标
        /// </summary>
        /// <returns></returns>
        public string GetFirstIconValue()
        {
            // Looks up the icon of the first item yielded, or `string.Empty` when empty.
            string value = string.Empty;
            var iter = itemNums.GetEmuratorObject();
            while (iter.MoveNext())
            {
                value = tItem.FindItemByID(iter.Key).icon;
                break;
            }
            return value;
        }
        /// <summary>
        /// 获取第一个道具的ID
        /// </summary>
        /// <returns></returns>
        public uint GetFirstIdValue()
        {
            // Returns 0 when empty; `CheckShopItemEnable` passes this value to the item table
            // lookup.
            uint value = 0;
            var iter = itemNums.GetEmuratorObject();
            while (iter.MoveNext())
            {
                value = iter.Key;
                break;
            }
            return value;
        }
        /// <summary>
        /// 通过道具ID获取道具数量
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public long GetNumValueByItemId(uint itemId)
        {
            // Linear scan that stops at the first match; an absent id gives 0.
            long value = 0;
            var iter = itemNums.GetEmuratorObject();
            while (iter.MoveNext())
            {
                if (iter.Key == itemId)
                {
                    value = iter.Value;
                    break;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// 支付信息
    /// </summary>
    public class PayInfo
    {
        //支付方式
        public EnumDefine.PayType payType;
        //花费数量
        public long[] payNum;
    }

    #endregion
}
