/*
 * Shows a panel for building a region or a room when a ClickRegionOrRoomEvent targets the
 * room-building entry. The event handler copies the clicked region data, room data and open way
 * into fields, then asks ControllerManager to open the system. OnStartup creates the view the
 * first time and reuses it after that, filling it from the tRegion or tRoom config row that
 * _openWay selects. SetBuildButton checks whether power, water and cash are enough. The build
 * button then either shakes the link button, spends the cash and starts the build, or offers a
 * money ad. While the panel is shown, cash changes redraw it; OnExited removes that listener,
 * frees the loaded picture, hides the view and emits the closed building id.
 */
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class RoomBuildingController : Controller
    {
        private UIRoomBuildingView _uiRoomBuildingView;
        private SceneModel _sceneModel;

        /// <summary>
        /// Only the field matching _openWay is read by the Show methods and the callbacks. OnExited
        /// sets that field to null, so it holds a value only between an open and the next exit.
        /// </summary>
        private RegionData _regionData;
        private RoomModel _roomModel;
        private RoomData _roomData;
        /// <summary>
        /// Chooses the region path or the room path in every switch below. A value that is neither
        /// Region nor Room shows nothing and builds nothing.
        /// </summary>
        private BuildViewOpenWay _openWay;
        /// <summary>
        /// The price taken from build_cost[1] by SetBuildButton; the build button charges exactly
        /// this amount.
        /// </summary>
        private long _money;
        /// <summary>
        /// Path of the picture currently loaded into raw_icon. Kept so the asset can be released
        /// before the next load and on exit; an empty value means nothing is held.
        /// </summary>
        private string _iconPath;
        /// <summary>
        /// Set in SetBuildButton before the Show methods colour the power and water texts, so those
        /// colour lines must run after it.
        /// </summary>
        private bool enoughPower;
        private bool enoughWater;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(ClickRegionOrRoomEvent), NotifyOpenRoomBuildingView);
        }

        /// <summary>
        /// Stores the click target before the system opens, because OpenRoomBuildingView and the
        /// Show methods read these fields and not the event.
        /// </summary>
        private void NotifyOpenRoomBuildingView(Event @event)
        {
            if (@event is not ClickRegionOrRoomEvent clickEvent)
            {
                return;
            }

            if (clickEvent.entry != SystemEntry.RoomBuilding)
            {
                return;
            }

            // A click while the panel is already open is ignored, so the stored ids cannot change
            // under the view that is showing.
            if (IsOpen)
            {
                return;
            }

            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _regionData = _sceneModel.GetRegionData(clickEvent.regionId);
            _roomData = _sceneModel.GetRoomData(clickEvent.roomId);
            _openWay = clickEvent.openWay;
            // 每次触发事件立马清理事件的参数数据 防止内存泄漏 下一次重新指定数值
            clickEvent.Clear();
            // Opened with the entry taken from the event; the check above guarantees it is
            // SystemEntry.RoomBuilding.
            ControllerManager.OpenSystem(clickEvent.entry);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            OpenRoomBuildingView();
        }

        /// <summary>
        /// The view is created only once and kept after exit. Later opens skip
        /// InitRoomBuildingView, so the click handlers are not added a second time.
        /// </summary>
        private void OpenRoomBuildingView()
        {
            if (_uiRoomBuildingView != null)
            {
                SelectShowRegionOrRoom();
                return;
            }

            // Creation is asynchronous. Setup and the first display happen inside the callback,
            // once the view object exists.
            UIManager.CreateView(eVIEW_ID.ROOM_BUILDING_VIEW, view =>
            {
                _uiRoomBuildingView = view as UIRoomBuildingView;
                InitRoomBuildingView();
                SelectShowRegionOrRoom();
            });
        }


        private void InitRoomBuildingView()
        {
            // 关闭
            _uiRoomBuildingView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                ControllerManager.ExitSystem(SystemEntry.RoomBuilding);
            };
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomBuildingView.btn_build);
            _uiRoomBuildingView.btn_build.onPointerClick += (_, _) =>
            {
                // When power or water is short, the button does not buy. It shakes the link button
                // that points to the missing resource; DOKill first stops a running shake so
                // repeated taps do not stack offsets.
                if (!enoughPower || !enoughWater)
                {
                    _uiRoomBuildingView.btn_link.DOKill();
                    _uiRoomBuildingView.btn_link.GetComponent<RectTransform>()
                        .DOShakePosition(0.4f, 10, 90, 90, false);
                    return;
                }

                // TryPurchase both checks and spends the cash. The cost is recorded and the build
                // started only when it returns true.
                if (BagController.TryPurchase(ItemChangeWay.ShopPay, BagController.GetCashSourceId(), _money))
                {
                    AudioT.PlayGeneralAudio(3, AudioChannel.Ui, 1);
                    switch (_openWay)
                    {
                        case BuildViewOpenWay.Region:
                            _sceneModel.AddSceneCost(false, _regionData.regionId, BagController.GetCashSourceId(),
                                _money);
                            _sceneModel.BuildRegion(_regionData, BuildCallBack);
                            break;

                        case BuildViewOpenWay.Room:
                            _sceneModel.AddSceneCost(true, _roomData.roomId, BagController.GetCashSourceId(),
                                _money);
                            _sceneModel.BuildRoom(_roomData, BuildCallBack);
                            break;
                    }
                }
                else
                {
                    AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                    // A failed purchase falls through to a money ad, not to an error message.
                    GamePlayer.GetModel<AdModel>().GetPermanentMoneyAd();
                }
            };


            InitAbility();
        }

        /// <summary>
        /// Runs when the build finishes. The open way and the id are read before ExitSystem because
        /// OnExited sets the matching data field to null; the jump then uses those saved copies.
        /// </summary>
        private void BuildCallBack()
        {
            var openWay = _openWay;
            var id = _openWay == BuildViewOpenWay.Region ? _regionData.regionId : _roomData.roomId;
            ControllerManager.ExitSystem(SystemEntry.RoomBuilding);
            switch (openWay)
            {
                case BuildViewOpenWay.Region:
                    SystemJump.JumpByFuncName("Jump2RegionById", new object[] { id });
                    break;

                case BuildViewOpenWay.Room:
                    SystemJump.JumpByFuncName("Jump2RoomById", new object[] { id });
                    break;
            }
        }

        /// <summary>
        /// Makes sure tran_ability has enough children for the longest upgrade_desc in either
        /// table, so SetAbility can index _abilityList with no bounds check. For example, with
        /// maxCount 4 and 2 existing children, those two are renamed ability_1 and ability_2, and
        /// go_ability is cloned twice as ability_3 and ability_4.
        /// </summary>
        private void InitAbility()
        {
            var maxCount = 0;
            foreach (var V in Table<tRegion>.TableValues)
            {
                if (V.upgrade_desc.Length > maxCount)
                {
                    maxCount = V.upgrade_desc.Length;
                }
            }

            foreach (var V in Table<tRoom>.TableValues)
            {
                if (V.upgrade_desc.Length > maxCount)
                {
                    maxCount = V.upgrade_desc.Length;
                }
            }

            for (var i = 0; i < maxCount; i++)
            {
                var index = i + 1;
                if (index > _uiRoomBuildingView.tran_ability.childCount)
                {
                    _uiRoomBuildingView.go_ability.Clone().name = "ability_" + index;
                }
                else
                {
                    _uiRoomBuildingView.tran_ability.GetChild(i).gameObject.name = "ability_" + index;
                }
            }
        }

        /// <summary>
        /// Rebuilds _abilityList from the current children and hides each one. SetAbility then
        /// shows only the first desc.Length entries, so rows left from a longer earlier building
        /// stay hidden.
        /// </summary>
        private void PreAbility()
        {
            _abilityList.Clear();
            for (var i = 0; i < _uiRoomBuildingView.tran_ability.childCount; i++)
            {
                var child = _uiRoomBuildingView.tran_ability.GetChild(i).gameObject;
                child.SetActive(false);
                var iconText = new IconText(child);
                _abilityList.Add(iconText);
            }
        }

        private void SelectShowRegionOrRoom()
        {
            PreAbility();
            switch (_openWay)
            {
                case BuildViewOpenWay.Region:
                    ShowRegionBuildingView();
                    break;

                case BuildViewOpenWay.Room:
                    ShowRoomBuildingView();
                    break;
            }

            // The bag listener is added on every show and removed in OnExited.
            UIManager.ShowView(_uiRoomBuildingView.Uuid);
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyRefreshView);
        }

        private void ShowRegionBuildingView()
        {
            var regionConfig = Table<tRegion>.FindItemByID(_regionData.regionId);
            _uiRoomBuildingView.img_logo.SetSprite(AtlasMgr.GetSprite(_uiRoomBuildingView.ViewName,
                regionConfig.icon));
            _uiRoomBuildingView.tx_name.text = regionConfig.name.ToWords();
            _uiRoomBuildingView.tx_desc.text = regionConfig.desc.ToWords();
            SetRawIcon(regionConfig.picture);
            SetAbility(regionConfig.upgrade_desc, regionConfig.upgrade_icon);
            // build_cost[1] is used as the cash price, so each config row needs at least two cost
            // entries. SetBuildButton must run before the colour lines below, because they read
            // the flags it sets.
            SetBuildButton(regionConfig.build_power, regionConfig.build_water, regionConfig.build_cost[1]);
            // A zero power or water cost hides both its number and its icon.
            _uiRoomBuildingView.tx_power.gameObject.SetActivate(regionConfig.build_power != 0);
            _uiRoomBuildingView.tx_water.gameObject.SetActivate(regionConfig.build_water != 0);
            _uiRoomBuildingView.img_reqPower.gameObject.SetActivate(regionConfig.build_power != 0);
            _uiRoomBuildingView.img_reqWater.gameObject.SetActivate(regionConfig.build_water != 0);
            _uiRoomBuildingView.tx_power.color = enoughPower ? Color.white : GameKits.GetColor("#ed1e1e");
            _uiRoomBuildingView.tx_water.color = enoughWater ? Color.white : GameKits.GetColor("#ed1e1e");
            _uiRoomBuildingView.tx_power.text = regionConfig.build_power.ToString();
            _uiRoomBuildingView.tx_water.text = regionConfig.build_water.ToString();
            _uiRoomBuildingView.tx_time.text = DisaplyString.ToFormatCustomTimeString(regionConfig.build_time);
        }

        /// <summary>
        /// The loaded picture is released at most once, because the path is emptied after the
        /// release.
        /// </summary>
        private void ReleaseRawIcon()
        {
            if (!string.IsNullOrEmpty(_iconPath))
            {
                LoaderMgr.ReleaseAsset(_iconPath);
                _iconPath = string.Empty;
            }
        }

        private void SetRawIcon(string iconName)
        {
            ReleaseRawIcon();
            _iconPath = iconName;
            // The load is asynchronous. The texture is assigned only when the result code is 0;
            // any other code leaves the previous texture in place.
            LoaderMgr.LoadAsync(_iconPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
                LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
                {
                    if (code == 0)
                    {
                        _uiRoomBuildingView.raw_icon.texture = obj as Texture2D;
                    }
                });
        }

        private void ShowRoomBuildingView()
        {
            // The room path uses unlock_times for the time text, while the region path uses
            // build_time.
            var roomData = Table<tRoom>.FindItemByID(_roomData.roomId);

            _uiRoomBuildingView.img_logo.SetSprite(AtlasMgr.GetSprite(_uiRoomBuildingView.ViewName, roomData.icon));
            _uiRoomBuildingView.tx_name.text = roomData.name.ToWords();
            _uiRoomBuildingView.tx_desc.text = roomData.room_des.ToWords(); // 描述
            SetRawIcon(roomData.picture);

            SetAbility(roomData.upgrade_desc, roomData.upgrade_icon);

            SetBuildButton(roomData.build_power, roomData.build_water, roomData.build_cost[1]);

            _uiRoomBuildingView.tx_power.gameObject.SetActivate(roomData.build_power != 0);
            _uiRoomBuildingView.tx_water.gameObject.SetActivate(roomData.build_water != 0);
            _uiRoomBuildingView.img_reqPower.gameObject.SetActivate(roomData.build_power != 0);
            _uiRoomBuildingView.img_reqWater.gameObject.SetActivate(roomData.build_water != 0);
            _uiRoomBuildingView.tx_power.color = enoughPower ? Color.white : GameKits.GetColor("#ed1e1e");
            _uiRoomBuildingView.tx_water.color = enoughWater ? Color.white : GameKits.GetColor("#ed1e1e");
            _uiRoomBuildingView.tx_power.text = roomData.build_power.ToString();
            _uiRoomBuildingView.tx_water.text = roomData.build_water.ToString();
            _uiRoomBuildingView.tx_time.text = DisaplyString.ToFormatCustomTimeString(roomData.unlock_times);
        }

        /// <summary>
        /// Description ids and icon names are paired by index. Mismatched lengths log an error and
        /// leave every ability row hidden, as PreAbility left them.
        /// </summary>
        private void SetAbility(uint[] desc, string[] icons)
        {
            if (desc.Length != icons.Length)
            {
                ULogger.Error(2, "@策划，配置错误，ability desc 长度与icon长度不一致");
                return;
            }

            for (var i = 0; i < desc.Length; i++)
            {
                var iconText = _abilityList[i];
                iconText.icon.SetSprite(AtlasMgr.GetSprite(_uiRoomBuildingView.ViewName, icons[i]));
                iconText.text.text = desc[i].ToWords();
                iconText.root.SetActivate(true);
            }
        }

        private void SetBuildButton(long power, long water, long money)
        {
            _money = money;
            // The costs are negated before being compared with what is left. For example, power
            // -30 with LeftPower 20 gives 30 <= 20, which is false, so the power warning is shown;
            // power 0 passes whenever LeftPower is at least 0.
            enoughPower = -power <= _sceneModel.LeftPower;
            enoughWater = -water <= _sceneModel.LeftWater;
            var enough = BagController.IsEnough(BagController.GetCashSourceId(), money);
            if (!enough)
            {
                // Having too little cash does not disable the button; it only emits this event and
                // turns the price text red further down.
                EventEmitter.Emit(EventCollection.OpenBuildViewAndNeedMoneyEvent);
            }

            // The link button is hidden first, then shown again only for the first missing
            // resource. Power is checked before water, so when both are short only the power link
            // appears.
            _uiRoomBuildingView.btn_link.gameObject.SetActivate(false);
            if (!enoughPower)
            {
                _uiRoomBuildingView.tx_link.text = 1008.ToWords();
                _uiRoomBuildingView.btn_link.gameObject.SetActivate(true);
                // ClearEvent removes the handler added by an earlier refresh, so each click sends
                // exactly one jump.
                _uiRoomBuildingView.btn_link.ClearEvent();
                UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomBuildingView.btn_link);
                _uiRoomBuildingView.btn_link.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                    // The ids of the building in progress are saved as 0 when the field is null.
                    _roomModel.lastRoomId = (uint)(_roomData?.roomId ?? 0);
                    _roomModel.lastRegionId = (uint)(_regionData?.regionId ?? 0);
                    var name = _openWay == BuildViewOpenWay.Room
                        ? _roomData.RoomConfig().name.ToWords()
                        : _regionData.RegionConfig().name.ToWords();
                    ControllerManager.ExitSystem(SystemEntry.RoomBuilding);
                    var args = new object[] { eRoomType.PowerRoom };
                    SystemJump.JumpByFuncName("Jump2RoomByType", args);
                    // The analytics payload is JSON built by string concatenation; the power jump
                    // sends type 2 and the water jump sends type 1.
                    var parameters =
                        "{\"buildingName\":\"" + name + "\",\"type\":" + 2 + ",\"onlineTimes\":" +
                        GamePlayer.GetModel<CommonModel>().BaseData.onlineTime + "}";
                    GameAnalytics.NewBusinessEvent("buildJump", parameters);
                };
            }
            else if (!enoughWater)
            {
                _uiRoomBuildingView.tx_link.text = 1007.ToWords();
                _uiRoomBuildingView.btn_link.gameObject.SetActivate(true);
                _uiRoomBuildingView.btn_link.ClearEvent();
                UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiRoomBuildingView.btn_link);
                _uiRoomBuildingView.btn_link.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(4, AudioChannel.Ui, 1);
                    _roomModel.lastRoomId = (uint)(_roomData?.roomId ?? 0);
                    _roomModel.lastRegionId = (uint)(_regionData?.regionId ?? 0);
                    var name = _openWay == BuildViewOpenWay.Room
                        ? _roomData.RoomConfig().name.ToWords()
                        : _regionData.RegionConfig().name.ToWords();

                    ControllerManager.ExitSystem(SystemEntry.RoomBuilding);
                    var args = new object[] { eRoomType.WaterRoom };
                    SystemJump.JumpByFuncName("Jump2RoomByType", args);
                    var parameters =
                        "{\"buildingName\":\"" + name + "\",\"type\":" + 1 + ",\"onlineTimes\":" +
                        GamePlayer.GetModel<CommonModel>().BaseData.onlineTime + "}";
                    GameAnalytics.NewBusinessEvent("buildJump", parameters);
                };
            }

            // Only power and water decide the button sprite; cash is shown through the price
            // colour instead.
            var canBuild = enoughPower && enoughWater;

            _uiRoomBuildingView.btn_build.GetComponent<Image>().SetSprite(AtlasMgr.GetSprite(
                _uiRoomBuildingView.ViewName
                , canBuild
                    ? "ui_common_btn_green01"
                    : "ui_common_btn_gray01"));

            _uiRoomBuildingView.tx_value.text =
                tAttribute.AttributeValueConverToString(Attributes.AddCash, money);
            _uiRoomBuildingView.tx_value.color = enough ? Color.white : Color.red;
        }

        private List<IconText> _abilityList = new List<IconText>();

        /// <summary>
        /// Redraws the whole panel when the cash item changes, so the price colour and the ad event
        /// follow the new balance. Updates to other items are ignored.
        /// </summary>
        private void NotifyRefreshView(Event @event)
        {
            if (@event is not BagItemUpdateEvent clickEvent)
            {
                return;
            }

            if (clickEvent.itemId != BagController.GetCashSourceId())
            {
                return;
            }

            PreAbility();
            switch (_openWay)
            {
                case BuildViewOpenWay.Region:
                    ShowRegionBuildingView();
                    break;

                case BuildViewOpenWay.Room:
                    ShowRoomBuildingView();
                    break;
            }
        }

        public override void OnExited()
        {
            base.OnExited();
            EventEmitter.Unregister(typeof(BagItemUpdateEvent), NotifyRefreshView);
            ReleaseRawIcon();
            // The view may still be loading or already hidden, so it is hidden only when it is
            // shown.
            if (_uiRoomBuildingView is { IsShowed: true })
            {
                UIManager.HideView(_uiRoomBuildingView.Uuid);
            }

            switch (_openWay)
            {
                case BuildViewOpenWay.Region:
                    // The shared close event object is filled with the building id before it is
                    // emitted; then the data field is cleared, and the next open sets it again.
                    EventCollection.CloseBuildingViewEvent.buildingId = _regionData.regionId;
                    EventEmitter.Emit(EventCollection.CloseBuildingViewEvent);
                    _regionData = null;
                    break;

                case BuildViewOpenWay.Room:
                    EventCollection.CloseBuildingViewEvent.buildingId = _roomData.roomId;
                    EventEmitter.Emit(EventCollection.CloseBuildingViewEvent);
                    _roomData = null;
                    break;
            }

            EventEmitter.Emit(EventCollection.CameraResumeEvent);
        }
    }

    /// <summary>
    /// Wraps one ability row by looking up its child components named "icon" and "text" once, so
    /// they can be filled again on each refresh.
    /// </summary>
    public class IconText
    {
        public GameObject root;
        public Image icon;
        public TextMeshProUGUI text;

        public IconText(GameObject go)
        {
            root = go;
            icon = go.FindByType<Image>("icon");
            text = go.FindByType<TextMeshProUGUI>("text");
        }
    }
}
