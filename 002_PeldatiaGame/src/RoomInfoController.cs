/*
 * Runs the room detail panel: a room click aimed at the RoomInfo entry stores the scene model,
 * room model, room data and furniture index, then asks ControllerManager to open the system, and
 * OnStartup builds or reuses the view from that state. The selected furniture index (_curFurIndex)
 * drives most of the panel: furniture name and description, the ability or power/water bar, the
 * upgrade price and its cash/power/water checks, and the highlight in the furniture scroll list.
 * An upgrade spends the cost, steps the furniture up in SceneModel and blocks further upgrades
 * until a FurUpgradedEvent arrives. The link button records the current room and furniture in
 * RoomModel before it jumps to the power or water room, and the close button uses that record to
 * return. Shared event objects from EventCollection are filled in just before each emit so scene
 * listeners can zoom to the selected furniture and release it.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Peldatia.Game
{
    /// <summary>
    /// One view instance is created on first opening and reused afterwards; per-opening data is set
    /// by the open notification, and ClearData drops it on exit.
    /// </summary>
    public class RoomInfoController : Controller
	{
        /// <summary>
        /// 按钮点击音效
        ///</summary>
        private const uint ButtonClickAudioId = 4;

        /// <summary>
        /// 设施升级特效
        ///</summary>
        private const uint FurLevelUpEffectId = 6;

        /// <summary>
        /// 界面脚本
        ///</summary>
        private UIRoomInfoView _uiRoomInfoView;

        /// <summary>
        /// 场景数据
        ///</summary>
        private SceneModel _sceneModel;

        /// <summary>
        /// 房间数据
        ///</summary>
        private RoomModel _roomModel;

        /// <summary>
        /// The room being shown; ChangeRoom replaces it and ClearData sets it to null. Most refresh
        /// methods use it without a null check, so they may run only between opening and exit.
        /// </summary>
        private RoomData _roomData;

        /// <summary>
        /// 设施索引
        ///</summary>
        private int _curFurIndex;

        /// <summary>
        /// 升级资源类型
        ///</summary>
        private uint _costType;

        /// <summary>
        /// 升级价格
        ///</summary>
        private Int64 _upgradeCost;

        /// <summary>
        /// 是否工作中
        ///</summary>
        private bool _isWorking;

        /// <summary>
        /// 设施材质
        ///</summary>
        private Material[] _furMaterials;

        /// <summary>
        /// 按钮动画
        ///</summary>
        private Sequence _btnAniSeq;

        /// <summary>
        /// 是否发电量足够
        ///</summary>
        private bool enoughPower = false;

        /// <summary>
        /// 是否水量足够
        ///</summary>
        private bool enoughWater = false;

        /// <summary>
        /// 特效
        ///</summary>
        private Effect _furLvUpEffect;

        /// <summary>
        /// 是否可以升级
        ///</summary>
        private bool _canUpgrade;

        /// <summary>
        /// 系统实体是否真正在显示
        ///</summary>
        private bool _systemRealRunning;

        /// <summary>
        /// Wrappers over the children of tran_ability, rebuilt by PreAbility whenever the child
        /// count changes. SetAbility indexes it by attribute row or dictionary position, so it
        /// relies on InitAbility having made at least as many children as the longest AddStatus1
        /// row set in the furniture table.
        /// </summary>
        private List<IconText> _abilityList = new List<IconText>();

        /// <summary>
        /// These two handlers are registered here rather than in OnStartup, so the panel can be
        /// opened by a click and reset by its hide tween while the system is closed;
        /// FurUpgradedEvent is registered only between OnStartup and OnExited.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Opening requests arrive as room or region clicks; the handler filters them by entry.
            EventEmitter.Register(typeof(ClickRegionOrRoomEvent), NotifyOpenRoomBuildingView);
            // Show and hide notifications for views; the handler reacts only to the room info
            // view.
            EventEmitter.Register(typeof(SomeViewStatusChange), NotifyViewTweenFinished);
        }


        /// <summary>
        /// 打开建筑界面通知
        ///</summary>
        private void NotifyOpenRoomBuildingView(Event @event)
        {
            // A wrong event type or a click aimed at another system entry is ignored.
            var roomEvent = @event as ClickRegionOrRoomEvent;
            if (roomEvent == null)
                return;
            if (roomEvent.entry != SystemEntry.RoomInfo)
                return;

            // Both guards are needed: _systemRealRunning stays true until the hide tween reports
            // Hided, so a click that arrives while the panel is still animating closed is ignored
            // even though IsOpen may already be false.
            if (IsOpen)
                return;
            if (_systemRealRunning)
                return;
            _systemRealRunning = true;
            // The models, room data and furniture index are captured before OpenSystem, because
            // OnStartup calls OpenRoomInfoView, which reads all of them.
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _roomData = _sceneModel.GetRoomData(roomEvent.roomId);
            // The index is copied out of the event before Clear resets the shared event object.
            _curFurIndex = roomEvent.furIndex; 
            roomEvent.Clear();
            // Opens with startup parameter 0; OnStartup passes it on to the base class and does
            // not use it.
            ControllerManager.OpenSystem(roomEvent.entry, 0);
        }

        private void NotifyViewTweenFinished(Event @event)
        {
            var tweenFinishedChange = @event as SomeViewStatusChange;
            if (tweenFinishedChange == null) return;
            // Notifications about any other view are ignored.
            if (tweenFinishedChange.ViewId != eVIEW_ID.ROOM_INFO_VIEW) return;
            if (tweenFinishedChange.status == SomeViewStatusChange.Status.Showed)
            {
                // The global config row with id 40006 supplies an integer that is checked against
                // the finished guide group ids. Only when that group is finished does opening hide
                // the homepage top buttons, ads and alarm, and closing show everything again.
                var favouriteGuideFurId = Table<tGlobal>.FindItemByID(40006u).intValue;
                if (GamePlayer.GetModel<GuideModel>().GuideData.finishedGuideGroupIds.Contains(favouriteGuideFurId))
                {
                    EventCollection.HomepageStateChangeEvent.state = HomePageState.HideTopBtnAndAdAndAlarm;
                    EventEmitter.Emit(EventCollection.HomepageStateChangeEvent);
                }
            }
            if (tweenFinishedChange.status == SomeViewStatusChange.Status.Hided)
            {
                // Cleared only once the hide tween has finished, which lets the next room click
                // open the panel again.
                _systemRealRunning = false;

                var favouriteGuideFurId = Table<tGlobal>.FindItemByID(40006u).intValue;
                if (GamePlayer.GetModel<GuideModel>().GuideData.finishedGuideGroupIds.Contains(favouriteGuideFurId))
                {
                    EventCollection.HomepageStateChangeEvent.state = HomePageState.ShowAll;
                    EventEmitter.Emit(EventCollection.HomepageStateChangeEvent);
                }

                // Emitted on every hide, whether or not the guide check above passed.
                EventEmitter.Emit(EventCollection.ShowInComeCacheEvent);
                // The furniture list is rewound to its start so the next opening scrolls from the
                // origin to the selected item.
                _uiRoomInfoView.scrollex_fur.ScrollToPos(Vector2.zero);
            }
        }

        /// <summary>
        /// The view is built first; the FurUpgradedEvent handler registered here is removed again
        /// in OnExited.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            OpenRoomInfoView();
            EventEmitter.Register(typeof(FurUpgradedEvent), UnlockFurUpgrade);
        }

        /// <summary>
        /// 滚动到当前设施
        ///</summary>
        private void ScrollToCurFurIndex()
        {
            // Used as the completion callback of UpdateData, so the scroll happens after the list
            // items have been laid out.
            _uiRoomInfoView.scrollex_fur.ScrollTo(_curFurIndex);
        }

        /// <summary>
        /// 打开界面
        ///</summary>
        private void OpenRoomInfoView()
        {
            // Reuse path: the view survives from an earlier opening, so InitRoomInfoView is
            // skipped. Its click handlers were attached with +=, and attaching them again would
            // add every handler a second time.
            if (_uiRoomInfoView != null)
            {
                // force is true because NotifyOpenRoomBuildingView has already set _curFurIndex to
                // this index, and without it SelectFur would return before EnterFur. update is
                // false because SetFurScrollView rebuilds the whole list right after.
                SelectFur(_curFurIndex, true, false);
                SetFurScrollView(true, ScrollToCurFurIndex);
                ShowRoomInfoView();
                // Re-enabled on every opening, so an upgrade left waiting for FurUpgradedEvent in
                // an earlier session does not block this one.
                _canUpgrade = true;
                UIManager.ShowView(_uiRoomInfoView.Uuid, null, false);
                return;
            }

            // First-opening path: the view is created asynchronously, and the callback runs the
            // same steps as the reuse path plus the one-time InitRoomInfoView.
            UIManager.CreateView(eVIEW_ID.ROOM_INFO_VIEW, delegate(View view)
            {
                _uiRoomInfoView = view as UIRoomInfoView;
                InitRoomInfoView();
                SelectFur(_curFurIndex, true, false);
                SetFurScrollView(true, ScrollToCurFurIndex);
                ShowRoomInfoView();

                _canUpgrade = true;
                UIManager.ShowView(_uiRoomInfoView.Uuid, null, false);
            });
        }



        /// <summary>
        /// 初始化界面
        ///</summary>
        private void InitRoomInfoView()
        {
            // The close button has three outcomes in priority order: return to a room remembered
            // by the link button, else jump to a remembered region, else just exit the system.
            _uiRoomInfoView.btn_close.onPointerClick += delegate(EventAdaptor _, PointerEventData _)
            {
                AudioT.PlayGeneralAudio(ButtonClickAudioId);
                
                // A nonzero lastRoomId means the player reached this room through the power or
                // water link. Both remembered fields are zeroed before navigating, so the return
                // happens only once.
                if (_roomModel.lastRoomId != 0)
                {
                    var lastRoomData = _sceneModel.GetRoomData(_roomModel.lastRoomId);
                    var lastFurIndex = _roomModel.lastFurIndex;
                    _roomModel.lastRoomId = 0;
                    _roomModel.lastFurIndex = 0;
                    // A room that is no longer Open cannot be shown in this panel, so the system
                    // exits and a named jump receives the room id; an Open room is switched in
                    // place and keeps its remembered furniture index.
                    if (lastRoomData.state != BuildStates.Open)
                    {
                        object[] param = new object[1];
                        param[0] = lastRoomData.roomId;
                        ControllerManager.ExitSystem(SystemEntry.RoomInfo);
                        SystemJump.JumpByFuncName("Jump2RoomById", param);
                        return;
                    }

                    ChangeRoom(lastRoomData, lastFurIndex);
                    return;
                }

                // A nonzero region id left in RoomModel makes close exit the system and jump to
                // that region, and the id is zeroed first so this happens once.
                if (_roomModel.lastRegionId != 0)
                {
                    object[] param = new object[1];
                    param[0] = _roomModel.lastRegionId;
                    _roomModel.lastRegionId = 0;
                    ControllerManager.ExitSystem(SystemEntry.RoomInfo);
                    SystemJump.JumpByFuncName("Jump2RegionById", param);
                    return;
                }
                
                // Unlocks input for this view before the plain exit; the two jump branches above
                // return without this call.
                UIManager.LockInput(_uiRoomInfoView.ViewName, false);
                
                ControllerManager.ExitSystem(SystemEntry.RoomInfo);
            };
            // Every button gets the shared scale and image press animation before its click
            // handler; the flag passed is false for the upgrade and next buttons and true for the
            // others.
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_furUpgrade, false);
            _uiRoomInfoView.btn_furUpgrade.onPointerClick += UpgradeFur;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_tips , true);
            _uiRoomInfoView.btn_tips.onPointerClick += OpenTips;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_produce, true);
            _uiRoomInfoView.btn_produce.onPointerClick += OpenProduce;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_lang, true);
            _uiRoomInfoView.btn_lang.onPointerClick += OpenRoomInfo;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_next, false);
            _uiRoomInfoView.btn_next.onPointerClick += NextFur;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_left, true);
            _uiRoomInfoView.btn_left.onPointerClick += PrevRoom;
            
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_right, true);
            _uiRoomInfoView.btn_right.onPointerClick += NextRoom;

            // The close-tips button is hidden on click; OpenTips makes it visible again.
            _uiRoomInfoView.btn_closeTips.onPointerClick += delegate {
                AudioT.PlayGeneralAudio(ButtonClickAudioId);
                _uiRoomInfoView.btn_closeTips.gameObject.SetActivate(false);
            };
            // Runs after all handlers are attached, so the ability slots exist before the first
            // RefreshCurFur calls PreAbility.
            InitAbility();
        }
        
        /// <summary>
        /// 显示房间界面
        ///</summary>
        private void ShowRoomInfoView()
        {
            // Name and icon come from the room's config row; the icon is resized to its sprite's
            // native size.
            _uiRoomInfoView.tx_roomName.text = _roomData.RoomConfig().name.ToWords();
            _uiRoomInfoView.img_roomIcon.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, _roomData.RoomConfig().icon));
            _uiRoomInfoView.img_roomIcon.SetNativeSize();
            var products = _roomData.RoomConfig().GetProduct;
            // The produce button appears only when the room config lists more than one product: a
            // null list or a single product hides it, and two or more show it.
            _uiRoomInfoView.btn_produce.gameObject.SetActivate(products != null && products.Length > 1);

            #region 右下角产品按钮
            if (_uiRoomInfoView.btn_produce.gameObject.activeSelf)
            {
                // The button label is set only while the button is active, using text id 3512.
                _uiRoomInfoView.tx_produce.text = 3512.ToWords();
            }
            #endregion

            #region 设置属性

            // Fills the money, power and water texts for the room, plus the next-level change of
            // the selected furniture.
            RefreshRoomAttributes();

            #endregion

            //刷新房间升级进度条
            _uiRoomInfoView.slider_room.value = _roomModel.RoomUpgradeValue(_roomData.roomId);
            // Re-selects which type-specific bar (kitchen, laundry or security) is visible for
            // this room.
            ChangeRoomBar();
            #region 设置家具属性

            // Redraws the selected furniture's detail area, upgrade button and link button.
            RefreshCurFur();

            #endregion

            // Shows the left and right arrows only toward neighbouring rooms in the same group
            // that are Open.
            RefreshSwitchRoomBtn();

            // Forces the info panel on and the produce panel off without animation, so a room
            // switch or upgrade also closes an open produce panel.
            _uiRoomInfoView.go_infoBg.SetActivate(true);
            _uiRoomInfoView.go_produceBg.SetActivate(false);
        }

        
        
        /// <summary>
        /// Shows the room's totals, and when the selected furniture is below max level, also
        /// appends what its next level would change. A room with no furniture leaves the texts
        /// unchanged.
        /// </summary>
        private void RefreshRoomAttributes()
        {
            if (_roomData.listFurData == null || _roomData.listFurData.Count == 0)
                return;
            // Indexes without a bounds check, so callers must keep _curFurIndex inside
            // listFurData.
            var curFur = _roomData.listFurData[_curFurIndex];
            var furMaxLevel = (long)tFurniture.GetFurMaxLevel(curFur.typeId, _sceneModel.CurSceneData.sceneId);
            var profit = _sceneModel.GetAttributeInRoom(_roomData, Attributes.AddCash);
            // Both tuples are split into two parts, and the display shows their sum: for example,
            // Item1 = -6 and Item2 = 10 gives 4, shown as an absolute value with an operator.
            var powerTuple = _sceneModel.GetRoomPowerToken(_roomData);
            long power = powerTuple.Item1;
            long powerBalance = powerTuple.Item2;
            var waterTuple = _sceneModel.GetRoomWaterToken(_roomData);
            long water = waterTuple.Item1;
            long waterBalance = waterTuple.Item2;
            var disPlayProfitStr = tAttribute.AttributeValueConverToString(Attributes.AddCash, profit);
            // At max level only the current totals are shown, because there is no next level to
            // preview.
            if (curFur.level >= furMaxLevel)
            {
                _uiRoomInfoView.tx_money.text = disPlayProfitStr;
                _uiRoomInfoView.tx_power.text = DisaplyString.ToOperatorAbsString(power + powerBalance);
                _uiRoomInfoView.tx_water.text = DisaplyString.ToOperatorAbsString(water + waterBalance);
            }
            else
            {
                // The cash preview is the next level's AddCash status from the furniture table,
                // appended in operator colour after the current total.
                var addProfit = tFurniture.GetTargetStatus(curFur.typeId, curFur.level + 1, _sceneModel.CurSceneData.sceneId, Attributes.AddCash);
                _uiRoomInfoView.tx_money.text = disPlayProfitStr + tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, addProfit);
                // The power preview is the next level's consumption minus the current level's.
                // Level 0 has no current config, so its base is 0. For example, a level 2 value of
                // -3 and a level 3 value of -5 append a change of -2.
                var prevPower = curFur.level == 0 ? 0L : tFurniture.GetConfig(curFur.typeId, curFur.level,
                    _sceneModel.CurSceneData.sceneId).power_consume;
                var powerConsume = tFurniture.GetConfig(curFur.typeId, curFur.level + 1,
                    _sceneModel.CurSceneData.sceneId).power_consume - prevPower;
                _uiRoomInfoView.tx_power.text = DisaplyString.ToOperatorAbsString(power + powerBalance) + DisaplyString.ToOperatorColorAbsString(powerConsume);
                // Water uses the same current-to-next difference as power, with water_consume.
                var prevWater = curFur.level == 0 ? 0L : tFurniture.GetConfig(curFur.typeId, curFur.level,
                   _sceneModel.CurSceneData.sceneId).water_consume;
                var waterConsume = tFurniture.GetConfig(curFur.typeId, curFur.level + 1,
                    _sceneModel.CurSceneData.sceneId).water_consume - prevWater;
                _uiRoomInfoView.tx_water.text = DisaplyString.ToOperatorAbsString(water + waterBalance) + DisaplyString.ToOperatorColorAbsString(waterConsume);
            }

            // The money row is shown only for rooms that tRoom marks as having income.
            _uiRoomInfoView.go_money.SetActivate(tRoom.RoomHasIncome(_roomData.roomId));
        }
        

        /// <summary>
        /// 改变房间类型对应的属性UI
        ///</summary>
        private void ChangeRoomBar()
        {
            // Every child of the room bar is hidden first, so at most the one group chosen below
            // stays visible.
            for (var i = 0; i < _uiRoomInfoView.tran_roomBar.childCount; i++)
                _uiRoomInfoView.tran_roomBar.GetChild(i).gameObject.SetActivate(false);

            // Kitchen, laundry and security rooms get their own bar; Park, BathRoom and any other
            // type leave everything hidden.
            switch (_roomData.RoomConfig().roomtype)
            {
                //厨房
                case eRoomType.Kitchen:
                    SetRestaurantBar();
                    _uiRoomInfoView.go_restaurant.SetActivate(true);
                    break;
                //洗衣房
                case eRoomType.Laundry:
                    SetLaundryBar();
                    _uiRoomInfoView.go_laundry.SetActivate(true);
                    break;
                //安保室
                case eRoomType.SecurityRoom:
                    SetSecurityBar();
                    _uiRoomInfoView.go_battle.SetActivate(true);
                    _uiRoomInfoView.go_guard.SetActivate(true);
                    break;
                //公园
                case eRoomType.Park:
                //澡堂
                case eRoomType.BathRoom:
                    break;
            }
        }
        /// <summary>
        /// The kitchen bar shows the room's cash, faith and food totals plus the selected product's
        /// statuses, minus the product's cost. Any exception from the config lookups is caught and
        /// logged, which leaves the texts as they were.
        /// </summary>
        private void SetRestaurantBar()
        {
            try
            {
                var insprofit = _sceneModel.GetAttributeInRoom(_roomData, Attributes.AddCash);
                var faith = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Faith);
                var food = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Hunger);
                // A productItemId of 0 means no product is selected, so only the room totals are
                // shown.
                if (_roomData.productItemId != 0) //记得减去耗材成本
                {
                    // Each status row is read as [attribute, value]; only faith, hunger and cash
                    // rows are added, and other attributes are skipped.
                    var productPropArray = Table<tItem>.FindItemByID(_roomData.productItemId).GetStatus();
                    foreach (var statusValueArray in productPropArray)
                        switch ((Attributes) statusValueArray[0])
                        {
                            case Attributes.Faith:
                                faith = faith + statusValueArray[1];
                                break;
                            case Attributes.Hunger:
                                food = food + statusValueArray[1];
                                break;
                            case Attributes.AddCash:
                                insprofit = insprofit + statusValueArray[1];
                                break;
                        }
                    // The product cost (Item2 of GetProductCost) is subtracted from cash. For
                    // example, a room cash of 100 and a product adding 30 at a cost of 20 shows
                    // 110.
                    insprofit -= _roomData.RoomConfig().GetProductCost(_roomData.productItemId).Item2;
                }
                _uiRoomInfoView.tx_resIncome.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, insprofit);
                _uiRoomInfoView.tx_resHeal.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Sanity, faith);
                _uiRoomInfoView.tx_resFood.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Hunger, food);
                _uiRoomInfoView.tx_resStatus.text = _roomData.RoomConfig().statusName.ToWords();
            }
            catch (Exception)
            {
                ULogger.DbgWithColor(2, Color.red, "厨房属性配置不正确");
            }
        }
        /// <summary>
        /// The laundry bar follows the same sum of room total and product status for sanity and
        /// comfort, without a cost deduction and without the try/catch.
        /// </summary>
        private void SetLaundryBar()
        {
            var healSanity = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Sanity);
            var comfort = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Comfortable);
            if (_roomData.productItemId != 0)
            {
                var productPropArray = Table<tItem>.FindItemByID(_roomData.productItemId).GetStatus();
                foreach (var statusValueArray in productPropArray)
                    switch ((Attributes) statusValueArray[0])
                    {
                        case Attributes.Sanity:
                            healSanity = healSanity + statusValueArray[1];
                            break;
                        case Attributes.Comfortable:
                            comfort = comfort + statusValueArray[1];
                            break;
                    }
            }
            _uiRoomInfoView.tx_laundrySanity.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Sanity, healSanity);
            _uiRoomInfoView.tx_laundryComfort.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Mood, comfort);
            _uiRoomInfoView.tx_laundryStatus.text = _roomData.RoomConfig().statusName.ToWords();
        }
        /// <summary>
        /// The security bar compares the staff count of type Nurse with the total prison count and
        /// then shows four guard attributes.
        /// </summary>
        private void SetSecurityBar()
        {
            var guardNum = GamePlayer.GetModel<StaffModel>().GetStaffNum(eCharacterType.Nurse);
            var prisonNum = GamePlayer.GetModel<PrisonModel>().GetTotalPrisonCount();
            _uiRoomInfoView.tx_guardNum.text = guardNum.ToString();
            _uiRoomInfoView.tx_prisonNum.text = prisonNum.ToString();
            // The slider holds the staff share of the sum: 3 staff and 1 prisoner give 0.75.
            _uiRoomInfoView.slider_battle.value = guardNum / (float)(guardNum + prisonNum);
            var guaHealth = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Health);
            var guaMoveSpeed = _sceneModel.GetAttributeInRoom(_roomData, Attributes.SpeedWalk);
            var guaGuardRange = _sceneModel.GetAttributeInRoom(_roomData, Attributes.GuardRange);
            var guaDamage = _sceneModel.GetAttributeInRoom(_roomData, Attributes.Damage);
            // The selected product's status rows are added to the matching guard attributes, in
            // the same way as the kitchen and laundry bars.
            if (_roomData.productItemId != 0)
            {
                var productPropArray = Table<tItem>.FindItemByID(_roomData.productItemId).GetStatus();
                foreach (var statusValueArray in productPropArray)
                    switch ((Attributes) statusValueArray[0])
                    {
                        case Attributes.Health:
                            guaHealth = guaHealth + statusValueArray[1];
                            break;
                        case Attributes.SpeedWalk:
                            guaMoveSpeed = guaMoveSpeed + statusValueArray[1];
                            break;
                        case Attributes.GuardRange:
                            guaGuardRange = guaGuardRange + statusValueArray[1];
                            break;
                        case Attributes.Damage:
                            guaDamage = guaDamage + statusValueArray[1];
                            break;
                    }
            }
            _uiRoomInfoView.tx_guaHeal.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Health, guaHealth);
            _uiRoomInfoView.tx_guaSpeed.text = tAttribute.AttributeValueToOperatorColorString(Attributes.SpeedWalk, guaMoveSpeed);
            _uiRoomInfoView.tx_guaWatch.text =
                tAttribute.AttributeValueToOperatorColorString(Attributes.GuardRange, guaGuardRange);
            _uiRoomInfoView.tx_guaAttack.text = tAttribute.AttributeValueToOperatorColorString(Attributes.Damage, guaDamage);
            _uiRoomInfoView.tx_guaStatus.text = _roomData.RoomConfig().statusName.ToWords();
        }

        /// <summary>
        /// 选中面板中的设施
        ///</summary>
        private void SelectFur(int index, bool force = false, bool update = true)
        {
            // Reselecting the current index does nothing unless force is set; clicks on the
            // already selected list item therefore skip the refresh.
            if (_curFurIndex == index && !force)
                return;
            // ExitFur is emitted with the old index before _curFurIndex changes, and EnterFur with
            // the new one after, so scene listeners see a leave followed by an enter.
            ExitFur();
            _curFurIndex = index;
            EnterFur();
            RefreshCurFur();
            RefreshRoomAttributes();
            // Without the list update, the highlight colours in the scroll list would still show
            // the old selection; the update callback then scrolls to the new item.
            if (update) _uiRoomInfoView.scrollex_fur.UpdateData(false, true, ScrollToCurFurIndex);
        }
        
        /// <summary>
        /// Plays a short press bounce on a furniture list item: it scales to 0.9 and back to 1,
        /// each step taking 0.1s.
        /// </summary>
        private void FurBtnDoAnim(int index)
        {
            // An item that the scroll view does not return gets no animation.
            var item = _uiRoomInfoView.scrollex_fur.GetScrollItem(index, false);
            if (item == null)
                return;
            
            // Kill(true) completes the running sequence first, so an item pressed mid-bounce snaps
            // back to scale 1 before the new bounce starts.
            if(_btnAniSeq!=null)
                _btnAniSeq.Kill(true);
            _btnAniSeq = DOTween.Sequence();
            _btnAniSeq.Append(item.DOScale(0.9f,0.1f).SetEase(Ease.OutBack));
            _btnAniSeq.Append(item.DOScale(1f,0.1f).SetEase(Ease.OutBack));
            // The field is cleared on completion, so the kill above applies only to a sequence
            // that is still running.
            _btnAniSeq.OnComplete(() => _btnAniSeq = null);
        }
        /// <summary>
        /// 刷新当前设施
        ///</summary>
        private void RefreshCurFur()
        {
            // Level 0 means the furniture is not yet bought. isReached needs both max level and
            // ownership, so unowned furniture is never treated as maxed.
            var curFur = _roomData.listFurData[_curFurIndex];
            var curFurType = Table<tFurnitureType>.FindItemByID(curFur.typeId);
            var maxLevel = (long)tFurniture.GetFurMaxLevel(curFur.typeId, _sceneModel.CurSceneData.sceneId);
            var isMaxLevel = curFur.level >= maxLevel;
            var isOwn = curFur.level != 0;
            var isReached = isMaxLevel && isOwn;
            var enoughCost = false;
            var upgradeBtnImage = _uiRoomInfoView.btn_furUpgrade.GetComponent<Image>();
            var furUpgradeCanvasGroup = _uiRoomInfoView.btn_furUpgrade.GetComponent<CanvasGroup>();
            var nextCanvasGroup = _uiRoomInfoView.btn_next.GetComponent<CanvasGroup>();
            var nextBtnImage = _uiRoomInfoView.btn_next.GetComponent<Image>();
            // Defaults before the branches: the upgrade button is visible and the next-furniture
            // button is hidden and its image disabled.
            furUpgradeCanvasGroup.alpha = 1;
            nextCanvasGroup.alpha = 0;
            nextBtnImage.enabled = false;
            _uiRoomInfoView.tx_furName.text = curFurType.name.ToWords();
            _uiRoomInfoView.tx_furDesc.text = curFurType.desc.ToWords();
            // All ability slots are hidden first so that ShowAbilityBar re-enables only those that
            // the selected furniture uses.
            PreAbility();
            ShowAbilityBar(_roomData.RoomConfig().roomtype, curFur);
            RefreshBuff(curFur);
            // Maxed furniture: the upgrade button is made invisible through its CanvasGroup and
            // disabled, the next button takes its place, and the link button is hidden because no
            // more power or water checks apply.
            if (isReached) //满级
            {
                _uiRoomInfoView.tx_value.text = "下一个";
                _uiRoomInfoView.tx_value.color = Color.red;
                _uiRoomInfoView.img_furIcon.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, curFurType.object_icon));
                upgradeBtnImage.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_bule02"));
                _uiRoomInfoView.btn_furUpgrade.enabled = false;
                furUpgradeCanvasGroup.alpha = 0;
                _uiRoomInfoView.btn_next.enabled = true;
                nextCanvasGroup.alpha = 1;
                nextBtnImage.enabled = true;
                _uiRoomInfoView.btn_link.gameObject.SetActivate(false);
            }
            else
            {
                //已购买过
                bool showBtn;
                // Owned furniture: the price is the next level's cost row, with [0] as the cost
                // resource type and [1] as the amount. Both are stored in fields for UpgradeFur.
                if (isOwn)
                {
                    var fur = tFurniture.GetConfig(curFur.typeId, curFur.level + 1,
                        _sceneModel.CurSceneData.sceneId);
                    _costType = (uint)fur.cost[0];
                    _upgradeCost = fur.cost[1];
                    //材质

                    _uiRoomInfoView.img_furIcon.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, curFurType.object_icon));
                    var prev = tFurniture.GetConfig(curFur.typeId,
                        curFur.level, _sceneModel.CurSceneData.sceneId);
                    // The check adds the change in consumption to what is left. For example,
                    // LeftPower 4, a current consumption of -3 and a next consumption of -6 give 4
                    // - 6 + 3 = 1, which is at least 0, so power is enough.
                    enoughPower = _sceneModel.LeftPower + fur.power_consume - prev.power_consume >= 0;
                    enoughWater = _sceneModel.LeftWater + fur.water_consume - prev.water_consume >= 0;
                    furUpgradeCanvasGroup.alpha = 1;
                    nextCanvasGroup.alpha = 0;
                    nextBtnImage.enabled = false;
                    _uiRoomInfoView.btn_next.enabled = false;
                }
                else
                {
                    // Unbought furniture has no current level config, so the whole first-level
                    // consumption is added to what is left. For example, LeftWater 2 and a
                    // water_consume of -3 give -1, so water is short.
                    var fur = tFurniture.GetConfig(curFur.typeId, curFur.level + 1,
                        _sceneModel.CurSceneData.sceneId);
                    _costType = (uint)fur.cost[0];
                    _upgradeCost = fur.cost[1];
                    _uiRoomInfoView.img_furIcon.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, curFurType.object_lock));
                    enoughPower = _sceneModel.LeftPower + (fur.power_consume) >= 0;
                    enoughWater = _sceneModel.LeftWater + fur.water_consume >= 0;
                    furUpgradeCanvasGroup.alpha = 1;
                    nextCanvasGroup.alpha = 0;
                    nextBtnImage.enabled = false;
                    _uiRoomInfoView.btn_next.enabled = false;
                }

                // The bag is checked against the stored type and amount; a shortfall also emits
                // FurZoomAndNeedMoneyEvent.
                enoughCost = BagController.IsEnough(_costType, _upgradeCost);

                if (!enoughCost)
                {
                    EventEmitter.Emit(EventCollection.FurZoomAndNeedMoneyEvent);
                }
                // The green sprite needs cost, power and water all to be enough. The button is
                // enabled on cost alone, so when money is enough but power or water is short, the
                // button is gray yet clickable, and UpgradeFur then shakes the link button instead
                // of buying.
                showBtn = enoughCost && enoughPower && enoughWater && !isReached;
                _uiRoomInfoView.tx_value.text =
                    tAttribute.AttributeValueConverToString(Attributes.AddCash, _upgradeCost);
                _uiRoomInfoView.tx_value.color = enoughCost ? Color.white : Color.red;
                var iconSprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, showBtn ? "ui_common_btn_green01" : "ui_common_btn_gray01");
                upgradeBtnImage.SetSprite(iconSprite);
                _uiRoomInfoView.btn_furUpgrade.enabled = enoughCost && !isReached;
                // The link button shows when power or water is short. Its old handlers are cleared
                // first because this runs on every refresh. Power takes priority, so when both are
                // short the link leads to the power room.
                _uiRoomInfoView.btn_link.gameObject.SetActivate(!enoughPower || !enoughWater);
                _uiRoomInfoView.btn_link.ClearEvent();
                if (!enoughPower)
                {
                    _uiRoomInfoView.tx_link.text = 1008.ToWords();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_link, true);
                    // The link records this room and furniture index in RoomModel so that the
                    // close button can come back here. It then switches the panel to the scene's
                    // power room and sends a buyJump analytics event with type 2.
                    _uiRoomInfoView.btn_link.onPointerClick += delegate
                    {
                        AudioT.PlayGeneralAudio(ButtonClickAudioId);
                        // Stores 0 when no room is set, which the close button treats as "nothing
                        // to return to".
                        _roomModel.lastRoomId = _roomData == null? 0 : _roomData.roomId;
                        _roomModel.lastFurIndex = _curFurIndex;
                        //厂房
                        var powerRoom = _sceneModel.GetRoomByType(eRoomType.PowerRoom);
                        var data = _sceneModel.GetRoomData(powerRoom.id);
                        ChangeRoom(data);
                        GameAnalytics.NewBusinessEvent("buyJump", $"{{\"buildingName\":\"{_roomData.RoomConfig().name.ToWords()}\",\"type\":{2},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                    };
                }
                else if (!enoughWater)
                {
                    _uiRoomInfoView.tx_link.text = 1007.ToWords();
                    UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomInfoView.btn_link, true);
                    // Same as the power link, but it targets the scene's water room and sends
                    // analytics type 1.
                    _uiRoomInfoView.btn_link.onPointerClick += delegate
                    {
                        AudioT.PlayGeneralAudio(ButtonClickAudioId);
                        _roomModel.lastRoomId = _roomData == null? 0 : _roomData.roomId;
                        _roomModel.lastFurIndex = _curFurIndex;
                        //蓄水池
                        var waterRoom = _sceneModel.GetRoomByType(eRoomType.WaterRoom);
                        var data = _sceneModel.GetRoomData(waterRoom.id);
                        ChangeRoom(data);
                        GameAnalytics.NewBusinessEvent("buyJump", $"{{\"buildingName\":\"{_roomData.RoomConfig().name.ToWords()}\",\"type\":{1},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
                    };
                }
            }
        }
        

        /// <summary>
        /// 刷新切换房间按钮
        ///</summary>
        private void RefreshSwitchRoomBtn()
        {
            // Rooms in a group are addressed by order from 1 up to the group length. The right
            // arrow needs order below the length, and the left arrow needs order above 1. In a
            // group of 3, order 3 has no right arrow and order 1 has no left arrow.
            var group = tRoom.GetRoomGroup(_roomData.RoomConfig().group);
            if (_roomData.RoomConfig().order < group.Length)
            {
                var nextOrderRoomConfig = tRoom.GetRoomInGroup(_roomData.RoomConfig().group, _roomData.RoomConfig().order + 1);
                RoomData nextRoomData = _sceneModel.GetRoomData(nextOrderRoomConfig.id);
                // The arrow also stays hidden when the neighbour has no room data or is not yet
                // Open.
                _uiRoomInfoView.btn_right.gameObject.SetActivate(nextRoomData != null && nextRoomData.state == BuildStates.Open);
            }
            else
                _uiRoomInfoView.btn_right.gameObject.SetActivate(false);
            if (_roomData.RoomConfig().order > 1)
            {
                var prevOrderRoomConfig = tRoom.GetRoomInGroup(_roomData.RoomConfig().group, _roomData.RoomConfig().order - 1);
                var prevRoomData = _sceneModel.GetRoomData(prevOrderRoomConfig.id);
                _uiRoomInfoView.btn_left.gameObject.SetActivate(prevRoomData != null && prevRoomData.state == BuildStates.Open);
            }
            else
                _uiRoomInfoView.btn_left.gameObject.SetActivate(false);
        }

        /// <summary>
        /// 刷新buff
        ///</summary>
        private void RefreshBuff(Furniture furData)
        {
            // Shows one legend line for the furniture type, taken from its AddStatus1 rows. The
            // first row that matches wins, and no match hides the legend.
            var curFurType = Table<tFurnitureType>.FindItemByID(furData.typeId);
            if (curFurType.GetAddStatus1() == null || curFurType.GetAddStatus1().Length == 0)
            {
                _uiRoomInfoView.tx_legend.gameObject.SetActivate(false);
                return;
            }
            var addStatusArray = curFurType.GetAddStatus1();
            for (var i = 0; i < addStatusArray.Length; i++)
            {
                // A row whose [2] is 3 names a linked furniture type id in [3]; the legend then
                // shows that type's name with the link icon.
                if (addStatusArray[i][2] == 3)
                {
                    var linkedFurType = Table<tFurnitureType>.FindItemByID((uint)addStatusArray[i][3]);
                    _uiRoomInfoView.tx_legend.text = linkedFurType.name.ToWords();
                    _uiRoomInfoView.img_legend.SetSprite(AtlasMgr.GetSprite("icon_link"));
                    _uiRoomInfoView.tx_legend.gameObject.SetActivate(true);
                    return;
                }

                // A row whose [1] is 2 shows text id 1006 with the other icon. This is checked per
                // row after the link test, so a link row earlier in the array takes precedence.
                if (addStatusArray[i][1] == 2)
                {
                    _uiRoomInfoView.tx_legend.text = 1006.ToWords();
                    _uiRoomInfoView.img_legend.SetSprite(AtlasMgr.GetSprite("ui_fur_icon_wifi"));
                    _uiRoomInfoView.tx_legend.gameObject.SetActivate(true);
                    return;
                }
            }
            _uiRoomInfoView.tx_legend.gameObject.SetActivate(false);
        }

        /// <summary>
        /// 下一个房间
        ///</summary>
        private void NextRoom(EventAdaptor e, PointerEventData p)
        {
            // Moves to the room with the next order in the same group. A missing config, missing
            // room data or a room that is not Open stops the move, and only the last case is
            // logged.
            AudioT.PlayGeneralAudio(ButtonClickAudioId);
            var nextOrder = _roomData.RoomConfig().order + 1;
            var nextOrderRoomConfig = tRoom.GetRoomInGroup(_roomData.RoomConfig().group, nextOrder);
            if (nextOrderRoomConfig == null)
                return;
            var nextOrderRoomData = _sceneModel.GetRoomData(nextOrderRoomConfig.id);
            if (nextOrderRoomData == null) return;
            if (nextOrderRoomData.state != BuildStates.Open)
            {
                ULogger.DbgWithColor(2, Color.red, "房间未开放");
                return;
            }
            ChangeRoom(nextOrderRoomData);
        }

        /// <summary>
        /// 上一个房间
        ///</summary>
        private void PrevRoom(EventAdaptor e, PointerEventData p)
        {
            // Mirrors NextRoom with order minus one.
            AudioT.PlayGeneralAudio(ButtonClickAudioId); 
            var nextOrder = _roomData.RoomConfig().order - 1;
            var nextOrderRoomConfig = tRoom.GetRoomInGroup(_roomData.RoomConfig().group, nextOrder);
            if (nextOrderRoomConfig == null)
                return;
            var nextOrderRoomData = _sceneModel.GetRoomData(nextOrderRoomConfig.id);
            if (nextOrderRoomData == null) return;
            if (nextOrderRoomData.state != BuildStates.Open)
            {
                ULogger.DbgWithColor(2, Color.red, "房间未开放");
                return;
            }
            ChangeRoom(nextOrderRoomData);
        }
        


        /// <summary>
        /// 切换到下一个旧房间
        ///</summary>
        private void ChangeRoom(RoomData nextRoomData, int furIndex = 0)
        {
            // ExitFur releases the old room's furniture before _roomData is swapped. SelectFur is
            // forced with update off because SetFurScrollView then rebuilds the list for the new
            // room and scrolls to furIndex.
            ExitFur();
            _roomData = nextRoomData;
            SelectFur(furIndex, true, false);
            SetFurScrollView(true, ScrollToCurFurIndex);
            ShowRoomInfoView();
        }

        /// <summary>
        /// Sizes the ability slot pool once: finds the longest AddStatus1 row set across every
        /// furniture table row, then makes sure tran_ability has that many children named ability_1
        /// to ability_n.
        /// </summary>
        private void InitAbility()
        {
            //初始化能力条数量
            var maxNum = 0;
            foreach (var fur in Table<tFurniture>.TableValues)
            {
                if (fur == null) continue;
                var addStatusArray = fur.GetAddStatus1();
                if(addStatusArray != null && addStatusArray.Length > maxNum) maxNum = addStatusArray.Length;
            }

            for (var i = 0; i < maxNum; i++)
            {
                var index = i + 1;
                // Existing children are renamed in place; for each missing one, go_ability0 is
                // cloned and given the next name.
                if (index > _uiRoomInfoView.tran_ability.childCount)
                    _uiRoomInfoView.go_ability0.Clone().name = $@"ability_{index}";
                else
                    _uiRoomInfoView.tran_ability.GetChild(i).gameObject.name = $@"ability_{index}";
            }
        }

        /// <summary>
        /// 隐藏所有能力
        ///</summary>
        private void PreAbility()
        {
            // The wrappers are rebuilt only when the child count differs from the list. Otherwise
            // the existing wrappers are reused and just hidden.
            if (_abilityList.Count != _uiRoomInfoView.tran_ability.childCount)
            {
                _abilityList.Clear();
                for (var i = 0; i < _uiRoomInfoView.tran_ability.childCount; i++)
                {
                    var ability = _uiRoomInfoView.tran_ability.GetChild(i).gameObject;
                    ability.SetActive(false);
                    var iconText = new IconText(ability);
                    _abilityList.Add(iconText);
                }
            }
            else
            {
                foreach (var ability in _abilityList) ability.root.SetActivate(false);
            }
        }

        /// <summary>
        /// 设置此时设施这个时间的能力
        ///</summary>
        private void SetAbility(Furniture furData)
        {
            // Builds a map from the furniture's live attributes, skipping negative Sanity entries
            // so they are not displayed.
            var dic = new Dictionary<Attributes, Int64>();
            foreach (var kv in furData.Attributes)
            {
                if (kv.Key == Attributes.Sanity && kv.Value < 0)
                    continue;
                // TryAdd followed by assignment sets the value whether or not the key was already
                // present.
                dic.TryAdd(kv.Key, 0);
                dic[kv.Key] = kv.Value;
            }
            // For owned furniture, static link rows (type row [2] = 3) add the current level
            // config's value from the row with the same index, so config rows are expected to line
            // up with the type's rows.
            if (furData.level > 0)
            {
                var furType = Table<tFurnitureType>.FindItemByID(furData.typeId);
                var config = tFurniture.GetConfig(furData.typeId, furData.level,
                    _sceneModel.CurSceneData.sceneId);
                var staticStatusArry = furType.GetAddStatus1();
                for (var i = 0; i < staticStatusArry.Length; i++)
                {
                    var attrType = (Attributes)staticStatusArry[i][0];
                    if (staticStatusArry[i][2] == 3)
                    {
                        if (attrType == Attributes.Sanity && config.GetAddStatus1()[i][1] < 0)
                            continue;
                        dic.TryAdd(attrType, 0);
                        dic[attrType] += config.GetAddStatus1()[i][1];
                    }
                }
            }

            // Three display cases follow: unbought furniture shows the first level's gains, maxed
            // furniture shows current values, and anything in between shows the current value plus
            // the gain to the next level.
            var furMaxLevel = (long)tFurniture.GetFurMaxLevel(furData.typeId, _sceneModel.CurSceneData.sceneId);
            if (furData.level == 0)
            {
                var nextFurConfig = tFurniture.GetConfig(furData.typeId, furData.level + 1,
                    _sceneModel.CurSceneData.sceneId);
                var stepStatus = nextFurConfig.GetAddStatus1();
                // A first-level config without status rows leaves every slot hidden.
                if (stepStatus == null)
                    return;
                for (int i = 0; i < stepStatus.Length; i++)
                {
                    //越过睡眠增益与良心损失的配置，不现实
                    if((Attributes)stepStatus[i][0] == Attributes.Sanity && stepStatus[i][1] < 0)
                        continue;
                    var addValue = stepStatus[i][1];
                    if (addValue != 0)
                    {
                        // The slot index equals the status row index, and rows with a value of 0
                        // or a negative Sanity value leave their slot hidden.
                        var ability = _abilityList[i];
                        var attr = tAttribute.GetByAttributeType((Attributes)stepStatus[i][0]);
                        ability.root.SetActivate(true);
                        ability.icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, attr.icon);
                        ability.text.text = tAttribute.AttributeValueConverToOperatorNegativeString(
                            (Attributes)stepStatus[i][0], addValue);
                    }
                }
            }
            else if (furData.level >= furMaxLevel)
            {
                // Slot i shows the i-th map entry; entries whose value is 0 keep their slot
                // hidden.
                for (var i = 0; i < dic.Count; i++)
                {
                    var kv = dic.ElementAt(i);
                    if (kv.Value != 0)
                    {

                        var ability = _abilityList[i];
                        ability.root.SetActivate(true);
                        var attr = tAttribute.GetByAttributeType(kv.Key);
                        ability.icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, attr.icon);
                        ability.text.text = tAttribute.AttributeValueConverToOperatorNegativeString(
                                kv.Key, kv.Value) ;
                    }
                }
            }
            else
            {
                for (var i = 0; i < dic.Count; i++)
                {
                    var kv = dic.ElementAt(i);
                    var currLevelEffect = tFurniture.GetTargetStatus(furData.typeId, furData.level,
                        _sceneModel.CurSceneData.sceneId, kv.Key);
                    // currLeft is the part of the current value that does not come from this
                    // level's table entry. It is carried into the next level's figure. For
                    // example, a value of 12 with a table value of 10 leaves 2, and a next table
                    // value of 15 gives 17. The slot then shows 12 followed by a gain of 5.
                    var currLeft = kv.Value - currLevelEffect;
                    var nextEffect = currLeft == 0 ? tFurniture.GetTargetStatus(furData.typeId, furData.level + 1,
                        _sceneModel.CurSceneData.sceneId, kv.Key) : tFurniture.GetTargetStatus(furData.typeId, furData.level + 1,
                        _sceneModel.CurSceneData.sceneId, kv.Key) + currLeft;
                    // A slot is shown if either the current or the next figure is nonzero.
                    if (currLevelEffect != 0 || nextEffect != 0)
                    {
                        var ability = _abilityList[i];
                        ability.root.SetActivate(true);
                        var attr = tAttribute.GetByAttributeType(kv.Key);
                        ability.icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, attr.icon);
                        var addN = nextEffect - kv.Value;
                        ability.text.text = tAttribute.AttributeValueConverToOperatorNegativeString(
                                kv.Key, kv.Value) + tAttribute.AttributeValueToOperatorColorPositiveString(
                                kv.Key, addN);
                    }
                }
            }
        }

        /// <summary>
        /// type 1 fills the power text and any other value fills the water text. Unbought furniture
        /// shows "0" followed by the first level's consumption. Maxed furniture shows its current
        /// consumption. Anything in between shows the current value followed by the change to the
        /// next level.
        /// </summary>
        private void SetPowerOrWater(Furniture furData, int type)
        {
            var furMaxLevel = (long)tFurniture.GetFurMaxLevel(furData.typeId, _sceneModel.CurSceneData.sceneId);
            if (furData.level == 0)
            {
                var nextFurConfig = tFurniture.GetConfig(furData.typeId, furData.level + 1,
                    _sceneModel.CurSceneData.sceneId);
                var stepStatus = type == 1 ? nextFurConfig.power_consume : nextFurConfig.water_consume;
                if (type == 1)
                    _uiRoomInfoView.tx_furPower.text = ("0" + DisaplyString.ToOperatorColorString(stepStatus));
                else
                    _uiRoomInfoView.tx_furWater.text = ("0" + DisaplyString.ToOperatorColorString(stepStatus));
            }
            else if (furData.level >= furMaxLevel)
            {
                var nextFurConfig = tFurniture.GetConfig(furData.typeId, furData.level,
                    _sceneModel.CurSceneData.sceneId);
                var stepStatus = type == 1 ? nextFurConfig.power_consume : nextFurConfig.water_consume;
                if (type == 1)
                    _uiRoomInfoView.tx_furPower.text = (DisaplyString.ToOperatorString(stepStatus));
                else
                    _uiRoomInfoView.tx_furWater.text = (DisaplyString.ToOperatorString(stepStatus));
            }
            else
            {
                var currConfig = tFurniture.GetConfig(furData.typeId, furData.level,
                    _sceneModel.CurSceneData.sceneId);
                var nextConfig = tFurniture.GetConfig(furData.typeId, furData.level + 1,
                    _sceneModel.CurSceneData.sceneId);
                var currValue = type == 1 ? currConfig.power_consume : currConfig.water_consume;
                // For example, a current value of 3 and a next value of 5 display as 3 followed by
                // a coloured +2.
                var addValue = (type == 1 ? nextConfig.power_consume : nextConfig.water_consume) - currValue;
                if (type == 1)
                    _uiRoomInfoView.tx_furPower.text = (currValue + DisaplyString.ToOperatorColorString(addValue));
                else
                    _uiRoomInfoView.tx_furWater.text = (currValue + DisaplyString.ToOperatorColorString(addValue));
            }
        }

        /// <summary>
        /// 按房间类型显示能力、电量或水量栏
        ///</summary>
        private void ShowAbilityBar(eRoomType type, Furniture furData)
        {
            // All three bars are hidden first. Water rooms then show water, power rooms show
            // power, and every other room type shows abilities.
            _uiRoomInfoView.tran_ability.gameObject.SetActivate(false);
            _uiRoomInfoView.tran_power.gameObject.SetActivate(false);
            _uiRoomInfoView.tran_water.gameObject.SetActivate(false);
            if (type == eRoomType.WaterRoom)
            {
                SetPowerOrWater(furData, 2);
                _uiRoomInfoView.tran_water.gameObject.SetActivate(true);
                return;
            }
            if (type == eRoomType.PowerRoom)
            {
                SetPowerOrWater(furData, 1);
                _uiRoomInfoView.tran_power.gameObject.SetActivate(true);
                return;
            }
            SetAbility(furData);
            _uiRoomInfoView.tran_ability.gameObject.SetActivate(true);
        }
        
        /// <summary>
        /// 设置设施滚动视图
        ///</summary>
        private void SetFurScrollView(bool update = true, Action cb = null)
        {
            // The count function reads _roomData each time it is called, so after ChangeRoom the
            // same functions serve the new room.
            _uiRoomInfoView.scrollex_fur.SetItemCountFunc(() => 
            _roomData.listFurData.Count);
            //预制件名称
            _uiRoomInfoView.scrollex_fur.SetItemNameFunc((index) => "FurItem");
            // Every item takes the size of the FurItem template under the scroll view's content.
            _uiRoomInfoView.scrollex_fur.SetItemSizeFunc((_) => 
            _uiRoomInfoView.scrollex_fur.gameObject.FindByType<RectTransform>("Viewport/Content/FurItem").sizeDelta);
            _uiRoomInfoView.scrollex_fur.SetItemPadding(new Vector2(10, 10));
            _uiRoomInfoView.scrollex_fur.SetUpdateFunc(RefreshFurItem);
            // Callers pass update false only when they refresh the list themselves; the callback
            // runs after the data update.
            if (update)
                _uiRoomInfoView.scrollex_fur.UpdateData(true, true, cb);
        }

        /// <summary>
        /// 刷新设施滚动条的某个元素
        ///</summary>
        private void RefreshFurItem(int index, RectTransform rect)
        {
            // Fills one list item; items are reused, so every visible state is set on each call.
            // The index is looked up with TryGetValue, so an index without data gives a null
            // furData.
            rect.gameObject.name = $"FurItem{index}";
            _roomData.listFurData.TryGetValue(index, out var furData);
            var goLvUp = rect.gameObject.FindByPath("GoLvUp");
            var txLvUp = goLvUp.FindByType<TextMeshProUGUI>("TxLv");
            var goLv = rect.gameObject.FindByPath("GoLv");
            var txLv = goLv.FindByType<TextMeshProUGUI>("TxLv");
            var goAdd = rect.gameObject.FindByPath("GoAdd");
            var goLink = rect.gameObject.FindByPath("GoLink");
            var icon = rect.gameObject.FindByType<Image>("Icon");
            var furClickListener = rect.GetComponent<EventAdaptor>();
            var furImage = rect.GetComponent<Image>();

            // The old click handler is removed first, because the item may be reused for another
            // index.
            furClickListener.ClearEvent();
            // The index is copied into a local variable for the click closure, so each handler
            // selects its own item.
            var furIndex = index;
            furClickListener.onPointerClick += delegate {
                AudioT.PlayGeneralAudio(ButtonClickAudioId);
                SelectFur(furIndex); 
                FurBtnDoAnim(index);};
            furClickListener.AssginPentrateGameObject = _uiRoomInfoView.scrollex_fur.gameObject;

            #region 被链接的设施高亮（青色）
            
            // An item is marked as linked when the selected furniture's type has a link row (row
            // [2] = 3) whose [3] equals this item's type id.
            var tempFurNoteType = Table<tFurnitureType>.FindItemByID(_roomData.listFurData[_curFurIndex].typeId);
            var hasConnectFloorLamp = false;
            var staticAttr = tempFurNoteType.GetAddStatus1();
            if (staticAttr == null || staticAttr.Length == 0)
            {
                hasConnectFloorLamp = false;
            }
            else
            {
                for (var i = 0; i < staticAttr.Length; i++)
                    if (staticAttr[i][2] == 3 && furData != null && staticAttr[i][3] == furData.typeId)
                        hasConnectFloorLamp = true;
            }

            #endregion

            // Missing or unbought furniture shows the add marker and locked icon. When data is
            // missing, the type id comes from the room config's furniture list at the same index.
            if (furData == null || furData.level == 0)
            {
                goAdd.SetActivate(true);
                goLv.SetActivate(false);
                goLink.SetActivate(false);
                goLvUp.SetActivate(false);
                var furId = 0u;
                // A failing lookup is logged with the room id and room type and then rethrown, so
                // the list update still fails.
                try { furId = furData == null ? (uint) _roomData.RoomConfig().GetFurList[index][0] : furData.typeId; }
                catch (Exception) { ULogger.Error(2, $"当前房间{_roomData.roomId} roomType:{_roomData.RoomConfig().roomtype.ToString()}"); throw; }
                var furType = Table<tFurnitureType>.FindItemByID(furId);
                icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, furType.object_lock);
                // The selected item keeps a white icon on a yellow background, and the others get
                // a dimmed icon on blue.
                icon.color = _curFurIndex == index ? Color.white : GameKits.GetColor("#8090B1");
                //底板颜色
                furImage.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, _curFurIndex == index ? "ui_common_bg_yellow07" : "ui_common_bg_bule05");
            }
            else
            {
                //linkIds
                if (_curFurIndex == index)
                {
                    goLink.SetActivate(false);
                    furImage.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_yellow07");
                }
                else if (hasConnectFloorLamp)
                {
                    goLink.SetActivate(true);
                    furImage.sprite  = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_yellow06");
                }
                else
                {
                    goLink.SetActivate(false);
                    furImage.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_yellow08");
                }

                goAdd.SetActivate(false);
                var isMaxLvl = furData.level >= tFurniture.GetFurMaxLevel(furData.typeId,
                    _sceneModel.CurSceneData.sceneId);
                var curFurConfig = tFurniture.GetConfig(furData.typeId, furData.level,
                    _sceneModel.CurSceneData.sceneId);
                // Maxed furniture has no next config, which turns enoughMoney false and hides the
                // level-up badge.
                var nextFurConfig = isMaxLvl
                    ? null
                    : tFurniture.GetConfig(furData.typeId, furData.level + 1,
                        _sceneModel.CurSceneData.sceneId);
                var currFurType = Table<tFurnitureType>.FindItemByID(furData.typeId);
                icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, currFurType.object_icon);
                icon.color = _curFurIndex == index ? GameKits.GetColor("#9c8a7b") : Color.white;
                // The badge appears only when the bag can pay for the next level.
                var enoughMoney = nextFurConfig != null &&
                                  BagController.IsEnough((uint) nextFurConfig.cost[0], nextFurConfig.cost[1]);
                goLv.SetActivate(true);
                txLv.text = furData.level.ToString();
                txLvUp.text = furData.level.ToString();
                goLvUp.SetActivate(enoughMoney && !isMaxLvl);
            }
        }


        /// <summary>
        /// Fills the shared zoom event with the current room and index and emits it. The same
        /// object is reused for every emit, so its fields must be set right before each one.
        /// </summary>
        private void EnterFur()
        {
            EventCollection.FurZoomEvent.roomId = _roomData.roomId;
            EventCollection.FurZoomEvent.furIndex = _curFurIndex;
            EventEmitter.Emit(EventCollection.FurZoomEvent);
        }

        /// <summary>
        /// Tells listeners to leave the furniture at the current room and index. regionId is zeroed
        /// because the shared event object is also used with a region.
        /// </summary>
        private void ExitFur()
        {
            EventCollection.FurnitureExitFlashEvent.regionId = 0;
            EventCollection.FurnitureExitFlashEvent.roomId = _roomData.roomId;
            EventCollection.FurnitureExitFlashEvent.furIndex = _curFurIndex;
            EventEmitter.Emit(EventCollection.FurnitureExitFlashEvent);
        }

        /// <summary>
        /// 下一个设施
        ///</summary>
        private void NextFur(EventAdaptor e, PointerEventData p)
        {
            AudioT.PlayGeneralAudio(ButtonClickAudioId);
            // At the last furniture the next button moves on to the next room instead, passing
            // null for the pointer arguments, which NextRoom does not read.
            if (_curFurIndex < _roomData.listFurData.Count - 1)
            {
                SelectFur(_curFurIndex + 1);
            }
            else
                NextRoom(null, null);
        }

        /// <summary>
        /// 升级设施
        ///</summary>
        private void UpgradeFur(EventAdaptor e, PointerEventData p)
        {
            AudioT.PlayGeneralAudio(ButtonClickAudioId);
            // _canUpgrade is cleared on a successful upgrade and set back by FurUpgradedEvent or
            // the next opening, so a second click before that event returns here.
            if (!_canUpgrade) return;
            // When power or water is short, no purchase is made; the link button is shaken to
            // point the player at it.
            if (!enoughPower || !enoughWater)
            {
                _uiRoomInfoView.btn_link.DOKill();
                _uiRoomInfoView.btn_link.GetComponent<RectTransform>().DOShakePosition(0.4f, 10f, 90);
            }
            else
            {
                // A failed purchase leaves everything unchanged, including _canUpgrade.
                if (!BagController.TryPurchase(ItemChangeWay.UpgradeFur, _costType, _upgradeCost)) return;
                // The price is copied because ShowRoomInfoView runs RefreshCurFur, which
                // overwrites _upgradeCost with the next level's price before AddSceneCost records
                // what was spent.
                var upgradeCost = _upgradeCost;
                _canUpgrade = false;
                // The furniture is released before FurStepUp changes its level; the panel and list
                // are then redrawn for the new level.
                ExitFur();
                _sceneModel.FurStepUp(_roomData.roomId, _curFurIndex);
                ShowRoomInfoView();
                _uiRoomInfoView.scrollex_fur.UpdateData(false, true, null);
                ShowFurLvUpEffect();
                _sceneModel.AddSceneCost(true, _roomData.roomId, BagController.GetCashSourceId(), upgradeCost);
            }
        }

        /// <summary>
        /// 打开提示
        ///</summary>
        private void OpenTips(EventAdaptor e, PointerEventData p)
        {
            // The tips panel is sized to the main background and pops in: it grows from zero
            // height while fading in over 0.15s, then overshoots to 1.02 height and settles, each
            // step taking 0.08s. DOKill stops a pop that is still running.
            AudioT.PlayGeneralAudio(ButtonClickAudioId); 
            _uiRoomInfoView.rtran_tipsBg.DOKill();
            _uiRoomInfoView.rtran_tipsBg.sizeDelta = _uiRoomInfoView.rtran_bg.sizeDelta;
            _uiRoomInfoView.rtran_tipsBg.transform.localScale = new Vector3(1f,0,1f);
            var tipsBg = _uiRoomInfoView.rtran_tipsBg.GetComponent<CanvasGroup>();
            tipsBg.alpha = 0;
            var seq = DOTween.Sequence();
            seq.Append(_uiRoomInfoView.rtran_tipsBg.DOScale(Vector3.one, 0.15f));
            seq.Join(tipsBg.DOFade(1,0.15f));
            seq.Append(_uiRoomInfoView.rtran_tipsBg.DOScale(new Vector3(1,1.02f,1), 0.08f));
            seq.Append(_uiRoomInfoView.rtran_tipsBg.DOScale(Vector3.one, 0.08f));
            seq.SetAutoKill();
            seq.Play();
            // One row is shown for each legend entry in the room config. Rows are reused by
            // position, child 0 is cloned when there are more entries than rows, and leftover rows
            // stay hidden.
            for (var i = 0; i < _uiRoomInfoView.tran_attribute.childCount; i++)
                _uiRoomInfoView.tran_attribute.GetChild(i).gameObject.SetActivate(false);
            _uiRoomInfoView.tx_tipsDesc.text = _roomData.RoomConfig().room_des.ToWords();
            for (var i = 0; i < _roomData.RoomConfig().legend_name.Length; i++)
            {
                var index = i + 1;
                GameObject clonedItem = null;
                if (index > _uiRoomInfoView.tran_attribute.childCount)
                    clonedItem = _uiRoomInfoView.tran_attribute.GetChild(0).gameObject.Clone();
                else
                    clonedItem = _uiRoomInfoView.tran_attribute.GetChild(index - 1).gameObject;
                clonedItem.FindByType<TextMeshProUGUI>("attributeText").text =
                    _roomData.RoomConfig().legend_name[i].ToWords();
                // legend_icon is read with the same index as legend_name, so it must be at least
                // as long.
                clonedItem.FindByType<Image>("icon").SetSprite(
                    AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, _roomData.RoomConfig().legend_icon[i]));
                clonedItem.SetActivate(true);
            }

            // The close-tips button is shown with the panel, and clicking it hides it again.
            _uiRoomInfoView.btn_closeTips.gameObject.SetActivate(true);
        }

        /// <summary>
        /// 打开出产内容界面
        ///</summary>
        private void OpenProduce(EventAdaptor e, PointerEventData p)
        {
            AudioT.PlayGeneralAudio(ButtonClickAudioId); 
            _uiRoomInfoView.tx_produceName.text = 3514.ToWords();
            _uiRoomInfoView.tx_produceDesc.text = 3515.ToWords();
            _uiRoomInfoView.go_infoBg.SetActivate(false);

            // The producer's current behaviour event decides whether the room is working. A
            // product value of 1 marks it busy, and RefreshProduceItem then disables every product
            // button.
            var time = Table<tEvent>.FindItemByID(TimeTable.GetBehavior(_roomData.RoomConfig().producer).events);
            _isWorking = time.product == 1;
            _uiRoomInfoView.go_busy.SetActivate(_isWorking);
            _uiRoomInfoView.tx_busy.text = 3516.ToWords();
            RefreshProduceScroll();
            SetProduceViewAttr();

            _uiRoomInfoView.go_produceBg.SetActivate(true);
            var seq = _uiRoomInfoView.go_produceBg.GetComponent<DOTweenSequence>();
            // Callbacks are cleared before playing forward, because OpenRoomInfo adds a completion
            // callback that would otherwise hide the panel right after it opens.
            seq.ClearOnComplete();
            seq.Play(); 
        }

        /// <summary>
        /// 设置生产属性
        ///</summary>
        private void SetProduceViewAttr()
        {
            // Without a selected product the map stays empty, so every attribute row is hidden.
            var attribute = new Dictionary<Attributes, Int64>();
            if (_roomData.productItemId != 0)
            {
                var produceItem = Table<tItem>.FindItemByID(_roomData.productItemId);
                // Cash starts at minus the product cost. Each product status then sets its
                // attribute to the status value plus the room's total for that attribute.
                attribute[Attributes.AddCash] = -1 * _roomData.RoomConfig().GetProductCost(_roomData.productItemId).Item2;
                var produceStatus = produceItem.GetStatus();
                foreach (var status in produceStatus)
                {
                    var addType = (Attributes) (int) status[0];
                    attribute[addType] = status[1];
                    attribute[addType] += _sceneModel.GetAttributeInRoom(_roomData, addType);
                }
            }
            for (int i = 0; i < _uiRoomInfoView.tran_produceAttr.childCount; i++)
            {
                _uiRoomInfoView.tran_produceAttr.GetChild(i).gameObject.SetActivate(false);
            }
            var index = 0;
            foreach (var kv in attribute)
            {
                GameObject clone = null;
                // Rows are reused by position, and child 0 is cloned when the map has more entries
                // than rows.
                if (index >= _uiRoomInfoView.tran_produceAttr.childCount)
                    clone = _uiRoomInfoView.tran_produceAttr.GetChild(0).gameObject.Clone();
                else
                    clone = _uiRoomInfoView.tran_produceAttr.GetChild(index).gameObject;
                clone.SetActivate(true);
                var at = tAttribute.GetByAttributeType(kv.Key);
                clone.FindByType<TextMeshProUGUI>("text").text =
                    tAttribute.AttributeValueToOperatorColorString(kv.Key, kv.Value);
                clone.FindByType<Image>("icon").SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, at.icon));
                index++;
            }
        }

        /// <summary>
        /// 刷新生产栏选择滚动条
        ///</summary>
        private void RefreshProduceScroll()
        {
            // The item count is read on demand from the room config's product list.
            _uiRoomInfoView.scrollex_produce.SetItemCountFunc(() => _roomData.RoomConfig().GetProduct.Length);
            _uiRoomInfoView.scrollex_produce.SetItemNameFunc((index) => "Produce");
            _uiRoomInfoView.scrollex_produce.SetItemPadding(new Vector2(0, 14));
            _uiRoomInfoView.scrollex_produce.SetUpdateFunc(RefreshProduceItem);
            _uiRoomInfoView.scrollex_produce.UpdateData(true, true, null);
        }

        /// <summary>
        /// 刷新生产栏选择滚动条
        ///</summary>
        private void RefreshProduceItem(int index, RectTransform rect)
        {
            // Each product row holds the item id in [0]; the item's status rows fill the attribute
            // chips, reusing and cloning children in the same way as the other lists.
            var itemId = (uint)_roomData.RoomConfig().GetProduct[index][0];
            var item = Table<tItem>.FindItemByID(itemId);
            var name = rect.gameObject.FindByType<TextMeshProUGUI>("name");
            name.text = item.name.ToWords();
            var statusArray = item.GetStatus();
            var attr = rect.gameObject.FindByType<Transform>("attr");
            for (int i = 0; i < attr.childCount; i++)
            {
                attr.GetChild(i).gameObject.SetActivate(false);
            }
            if (statusArray != null)
                for (var i = 0; i < statusArray.Length; i++)
                {
                    var index1 = i + 1;
                    GameObject clone = null;
                    if (index1 > attr.childCount)
                        clone = attr.GetChild(0).gameObject.Clone();
                    else
                        clone = attr.GetChild(index1 - 1).gameObject;
                    var attrConfig = tAttribute.GetByAttributeType((Attributes)(int)statusArray[i][0]);

                    clone.SetActivate(true);
                    clone.FindByType<TextMeshProUGUI>("text").text = tAttribute.AttributeValueToOperatorColorString(
                        (Attributes)(int)statusArray[i][0], statusArray[i][1]);
                    clone.FindByType<Image>("icon").SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, attrConfig.icon));
                }

            var btn = rect.gameObject.FindByType<EventAdaptor>("btn");
            var btnImage = btn.GetComponent<Image>();
            var btnTxt = btn.gameObject.FindByType<TextMeshProUGUI>("text");
            var bgImage = rect.GetComponent<Image>();
            var img_attr = rect.gameObject.FindByType<Image>("attr");
            var img_icon = rect.gameObject.FindByType<Image>("icon"); 
            var img_iconBg = rect.gameObject.FindByType<Image>("iconBg");
            // The cost is converted to its UI value, formatted without decimals and inserted into
            // the template text 3525.
            var attrValue = tAttribute.GetAttributeCovertedUiValue(Attributes.AddCash,
                    _roomData.RoomConfig().GetProductCost(itemId).Item2)
                .ToString("0"); 
            btn.gameObject.FindByType<TextMeshProUGUI>("btnText").text = string.Format(3525.ToWords(),attrValue);
            btn.ClearEvent();
            // Choosing a product stores it in the scene model, then redraws the list and the
            // attribute summary so the new selection is highlighted.
            btn.onPointerClick += delegate
            {
                AudioT.PlayGeneralAudio(ButtonClickAudioId);
                SetRoomProduct(itemId);
                _uiRoomInfoView.scrollex_produce.UpdateData(false, true, null);
                SetProduceViewAttr();
            };
            var currProduct = _roomData.productItemId;
            img_icon.sprite = AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, item.icon);
            // Three styles: while the room is working, every button is disabled and gray, with the
            // current product still highlighted; the current product is disabled with the
            // highlight style; any other product gets an enabled green button.
            if (_isWorking)
            {
                btn.enabled = false;
                btnImage.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_btn_gray01"));
                btnImage.color = Color.white;
                
                bgImage.SetSprite(
                    AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, currProduct == itemId ? "ui_common_bg_white02" : "ui_common_bg_bule01"));
                bgImage.color = currProduct == itemId ? GameKits.GetColor("#efaa21") : Color.white;
                
                name.color = currProduct == itemId ? GameKits.GetColor("#604F27") : Color.white;
                img_attr.color =  currProduct == itemId ? GameKits.GetColor("#332E22") : GameKits.GetColor("#20202e");
                btnTxt.color = currProduct == itemId ? GameKits.GetColor("#643608") : Color.white;
                img_iconBg.color = currProduct == itemId ? GameKits.GetColor("#e7dbcd") : GameKits.GetColor("#131E32");
            }
            else if (currProduct == itemId)
            {
                btn.enabled = false;
                btnImage.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_white02"));
                btnImage.color = GameKits.GetColor("#e7dbcd");
                btnTxt.color = GameKits.GetColor("#643608");
                
                bgImage.SetSprite(AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_white02"));
                bgImage.color = GameKits.GetColor("#efaa21");
                
                name.color = GameKits.GetColor("#824a0f");
                img_attr.color = GameKits.GetColor("#332E22");
                img_iconBg.color = GameKits.GetColor("#e7dbcd");
            }
            else
            {
                btn.enabled = true;
                btnImage.SetSprite(
                    AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_btn_green01"));
                btnImage.color = Color.white;
                btnTxt.color = Color.white;    
                
                bgImage.SetSprite(
                    AtlasMgr.GetSprite(_uiRoomInfoView.ViewName, "ui_common_bg_bule01"));
                bgImage.color = Color.white;
                
                name.color = Color.white;
                img_attr.color = GameKits.GetColor("#20202e");
                img_iconBg.color = GameKits.GetColor("#131E32");
            }

            // The label reads 3522 for the current product and 3521 for the others.
            btn.gameObject.FindByType<TextMeshProUGUI>("text").text =
                currProduct == itemId ? 3522.ToWords() : 3521.ToWords();
        }

        private void SetRoomProduct(uint itemId)
        {
            // The scene model updates the room's product; the callers redraw the display
            // afterwards.
            _sceneModel.SetRoomProductItemId(_roomData, itemId);
        }


        /// <summary>
        /// 打开房间详情
        ///</summary>
        private void OpenRoomInfo(EventAdaptor e, PointerEventData p)
        {
            // Returns from the produce panel to the info panel, playing the produce sequence in
            // reverse when one exists. The completion callback then hides the panel, resets its
            // scale and rewinds its list.
            AudioT.PlayGeneralAudio(ButtonClickAudioId);
            _uiRoomInfoView.go_infoBg.SetActivate(true);
            var seq = _uiRoomInfoView.go_produceBg.GetComponent<DOTweenSequence>();
            if (seq != null)
            {
                seq.ClearOnComplete();
                seq.AddOnComplete(() =>
                {
                    _uiRoomInfoView.go_produceBg.SetActivate(false);
                    _uiRoomInfoView.go_produceBg.GetComponent<RectTransform>().localScale = Vector3.one;
                    _uiRoomInfoView.scrollex_produce.ScrollToPos(Vector2.zero);
                });
                seq.PlayReverse();
            }
            else
            {
                // Without a sequence the panel is hidden and rewound at once.
                _uiRoomInfoView.go_produceBg.SetActivate(false);
                _uiRoomInfoView.scrollex_produce.ScrollToPos(Vector2.zero);
            }

            // The room bar is redrawn because the product may have changed while the produce panel
            // was open.
            ChangeRoomBar();
        }
        
        private void ShowFurLvUpEffect()
        {
            // The level-up effect is created on first use and attached under tran_effect, then
            // kept and replayed on later upgrades. A failed load leaves the field null, so the
            // next upgrade tries again.
            if (_furLvUpEffect==null)
                EffectT.CreateEffect(FurLevelUpEffectId, LayerDefine.UI, LoaderMgr.Priority.EFFECT, false, false, false, false, (effect =>
                {
                    if (effect == null) return;
                    _furLvUpEffect = effect;
                    _furLvUpEffect.transform.Attach(_uiRoomInfoView.tran_effect);
                    _furLvUpEffect.Play();
                }));
            else
                _furLvUpEffect.Play();
        }
        
        private void UnlockFurUpgrade(Event @event)
        {
            // Only FurUpgradedEvent re-enables the upgrade button's action.
            if (!(@event is FurUpgradedEvent))
                return;
            _canUpgrade = true;
        }

        /// <summary>
        /// Drops the per-opening state. _curFurIndex returns to 0, and the next open notification
        /// sets all of it again.
        /// </summary>
        private void ClearData()
        {
            _roomModel = null;
            _sceneModel = null;
            _roomData = null;
            _curFurIndex = 0;
        }

        /// <summary>
        /// Closes the system in order: unregister the upgrade handler, release the furniture, hide
        /// the view if shown, announce the closed building, then clear data.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            EventEmitter.Unregister(typeof(FurUpgradedEvent), UnlockFurUpgrade);
            ExitFur();
            // The list's update function is detached before hiding the view.
            if (_uiRoomInfoView != null && _uiRoomInfoView.IsShowed)
            {
                _uiRoomInfoView.scrollex_fur.SetUpdateFunc(null);
                UIManager.HideView(_uiRoomInfoView.Uuid, null, false);
            }

            // This must run before ClearData, which sets _roomData to null; ExitFur above reads it
            // as well.
            EventCollection.CloseBuildingViewEvent.buildingId = _roomData.roomId;
            EventEmitter.Emit(EventCollection.CloseBuildingViewEvent);
            ClearData();
            // Emitted last, after the panel state is cleared.
            EventEmitter.Emit(EventCollection.CameraResumeEvent);
        }
	}
}
