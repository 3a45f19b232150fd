/*
 * Drives the speed-up dialog for a region or room that is still being built. A
 * ClickRegionOrRoomEvent aimed at this entry stores the target region, room and open mode, then
 * opens the system. OnStartup creates the view once, and SelectShowRegionOrRoom fills it from the
 * region or room table row. A repeating tick then calls RefreshView, which redraws the remaining
 * time, progress bar and diamond cost from the shared fields until the build timer runs out.
 * Paying diamonds marks the target open and exits, and OnExited clears the per-open state, stops
 * the tick and releases the loaded picture.
 */
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldatia.Game;

public class BuildFasterController : Controller
{
    /// <summary>
    /// Holds one entry per child of tran_ability. PreAbility rebuilds it on every open and
    /// ClearData empties it on exit, so entries do not pile up across opens.
    /// </summary>
    private List<IconText>     _abilityList = new List<IconText>();
    private UIBuildFasterView  _uiBuildFasterView;
    private SceneModel         _sceneModel;
    private StaffModel         _staffModel;
    private TimeTickInfo       _buildTimeTick;
    private RegionData         _regionData;
    private RoomData           _roomData;
    private long               _power;
    private long               _water;
    private long               _leftTime; //剩余建造时间
    private long               _buildFinishTime; //标准建造时间
    private int                _builderNum; //建造师数量
    /// <summary>
    /// Speed factor from the builder count: each builder past the first adds 0.2, and zero builders
    /// count as normal speed.
    /// </summary>
    private float              _timeOffset;
    private long               _lastDiamond;
    /// <summary>
    /// Diamond cost computed by the latest RefreshView; OnClickSpeedUp charges exactly this amount.
    /// </summary>
    private long               _diamond;
    /// <summary>
    /// Chooses whether _regionData or _roomData is the build target for every display and purchase
    /// step.
    /// </summary>
    private BuildViewOpenWay   _openWay;
    /// <summary>
    /// Parallel to _abilityIcon; SetAbility requires both arrays to have the same length.
    /// </summary>
    private uint[]             _abilityDesc;
    private string[]           _abilityIcon;
    private string _iconPath;

    public override void OnRegisterPersistentEvent()
    {
        base.OnRegisterPersistentEvent();
        // Registered as a persistent event, so clicks are heard while the dialog is closed.
        EventEmitter.Register(typeof(ClickRegionOrRoomEvent), NotifyOpenBuildFasterView);
    }

    private void NotifyOpenBuildFasterView(Event @event)
    {
        if (@event is not ClickRegionOrRoomEvent clickEvent)
        {
            return;
        }

        if (clickEvent.entry != SystemEntry.BuildFaster)
        {
            return;
        }

        // A click while the dialog is already open is ignored, so the target is not swapped under
        // the running tick.
        if (IsOpen)
        {
            return;
        }

        // Target data must be captured here, before OpenSystem, because OnStartup reads these
        // fields to fill the view.
        _sceneModel = GamePlayer.GetModel<SceneModel>();
        _staffModel = GamePlayer.GetModel<StaffModel>();
        _regionData = _sceneModel.GetRegionData(clickEvent.regionId);
        _roomData   = _sceneModel.GetRoomData(clickEvent.roomId);
        _openWay    = clickEvent.openWay;
        clickEvent.Clear();
        ControllerManager.OpenSystem(clickEvent.entry);
    }

    public override void OnStartup(int startupParam)
    {
        base.OnStartup(startupParam);
        OpenBuildFasterView();
    }

    private void OpenBuildFasterView()
    {
        if (_uiBuildFasterView != null)
        {
            SelectShowRegionOrRoom();
            return;
        }

        // The view is created asynchronously and is filled only in the callback; later opens reuse
        // the same instance through the branch above.
        UIManager.CreateView(eVIEW_ID.BUILD_FASTER_VIEW, (view) =>
        {
            _uiBuildFasterView = view as UIBuildFasterView;
            InitBuildFasterView();
            SelectShowRegionOrRoom();
        });
    }

    private void InitBuildFasterView()
    {
        InitAbility();
        // Handlers are attached only once, because this method runs only when the view is first
        // created.
        _uiBuildFasterView.btn_close.onPointerClick += (_, _) =>
        {
            AudioT.PlayGeneralAudio(4);
            ControllerManager.ExitSystem(SystemEntry.BuildFaster);
        };
        _uiBuildFasterView.btn_link.onPointerClick += (_, _) =>
        {
            AudioT.PlayGeneralAudio(4);
            ControllerManager.ExitSystem(SystemEntry.BuildFaster);
            // Exits first, then asks the staff screen to open on the builder entry so a builder
            // can be assigned.
            int index = tStaff.GetStaffIndex(eCharacterType.Builder);
            EventCollection.jumpToStaffPatientViewEvent.pageIndex    = 0;
            EventCollection.jumpToStaffPatientViewEvent.staffIndex   = index;
            EventCollection.jumpToStaffPatientViewEvent.patientIndex = 0;
            EventEmitter.Emit(EventCollection.jumpToStaffPatientViewEvent);
            var tName = _openWay == BuildViewOpenWay.Room ? LanguageUtility.ToWords(_roomData.RoomConfig().name) : LanguageUtility.ToWords(_regionData.RegionConfig().name);
            // Reports the jump with the target's display name and the player's online time.
            GameAnalytics.NewBusinessEvent("buildJump", $"{{\"buildingName\":\"{tName}\",\"type\":{3},\"onlineTimes\":{GamePlayer.GetModel<CommonModel>().BaseData.onlineTime}}}");
        };
        _uiBuildFasterView.btn_build.AddScaleAniAndImageAni2UIEventAdaptor();
        _uiBuildFasterView.btn_build.onPointerClick += OnClickSpeedUp;
    }

    private void InitAbility()
    {
        int maxCount = 0;
        // Finds the longest upgrade_desc over every region and room row, so there are enough
        // ability slots for any target.
        foreach (tRegion region in Table<tRegion>.TableValues)
        {
            if (region == null)
            {
                continue;
            }

            if (region.upgrade_desc.Length > maxCount)
            {
                maxCount = region.upgrade_desc.Length;
            }
        }

        foreach (tRoom room in Table<tRoom>.TableValues)
        {
            if (room.upgrade_desc.Length > maxCount)
            {
                maxCount = room.upgrade_desc.Length;
            }
        }

        for (int i = 0; i < maxCount; i++)
        {
            var index = i + 1;
            // Existing children are reused and renamed; only indexes beyond childCount get a clone
            // of go_ability. Example: maxCount 5 with 3 children renames ability_1 to ability_3
            // and clones ability_4 and ability_5.
            if (index > _uiBuildFasterView.tran_ability.childCount)
            {
                var abilityGo = _uiBuildFasterView.go_ability.Clone();
                abilityGo.name = "ability_" + index;
            }
            else
            {
                _uiBuildFasterView.tran_ability.GetChild(i).gameObject.name = "ability_" + index;
            }
        }
    }

    private void PreAbility()
    {
        // Hides every slot; SetAbility later turns on only the ones the current target uses.
        for (int i = 0; i < _uiBuildFasterView.tran_ability.childCount; i++)
        {
            var abilityGo = _uiBuildFasterView.tran_ability.GetChild(i).gameObject;
            abilityGo.SetActive(false);
            var iconText = new IconText(abilityGo);
            _abilityList.Add(iconText);
        }
    }

    private void StartBuildTimeTick()
    {
        // Starts a repeating tick with UpdateBuildTime as its callback, a 1f interval argument and
        // int.MaxValue as the count, so it keeps running until CancelBuildTimeTick stops it.
        _buildTimeTick = TimerMgr.StartTimeTick(0, null, UpdateBuildTime, null, int.MaxValue, 1f, false, false);
    }

    private void CancelBuildTimeTick()
    {
        TimerMgr.CancelTicker(_buildTimeTick.TickId);
        _buildTimeTick = null;
    }

    private void UpdateBuildTime(TickInfoBase tickInfo)
    {
        // _leftTime is re-read from the region or room data at the end of each RefreshView, so
        // once the build timer reaches zero the next tick closes the dialog.
        if (_leftTime > 0)
        {
            RefreshView();
        }
        else
        {
            ControllerManager.ExitSystem(SystemEntry.BuildFaster);
        }
    }

    private void RefreshView()
    {
        // Example: 3 builders give 1 + 2 * 0.2 = 1.4, so 840 s of build timer shows as 600 s.
        // Without the next line, 0 builders would give 0.8 and a longer time.
        _timeOffset                                  = 1 + (_builderNum - 1) * 0.2f;
        _timeOffset                                  = _builderNum == 0 ? 1 : _timeOffset;//没有建造师，时间仍然时正常速度
        _uiBuildFasterView.tx_buildTimer.text        = ((long)Mathf.FloorToInt(_leftTime / _timeOffset)).FormatNum();
        // Fraction of the standard build time already elapsed: finish 1000 and left 250 give 0.75.
        _uiBuildFasterView.slider_buildTime.value    = (((float)_buildFinishTime - _leftTime) / _buildFinishTime);
        _lastDiamond                                 = _diamond;
        var diamondConvert = Table<tGlobal>.FindItemByID(20101).intArrValue;
        // Cost is the scaled time in minutes, divided by the table's second entry and multiplied
        // by its first, rounded up and never below 1. With entries {2, 5}, 600 s is 10 min, and 10
        // / 5 * 2 gives 4 diamonds.
        _diamond                                     = System.Math.Max(Mathf.CeilToInt(_leftTime / _timeOffset / 60 / diamondConvert[1] * diamondConvert[0]), 1);
        _uiBuildFasterView.tx_value.text             = _diamond.ToString();
        // The same affordability check colours the price, enables the button and greys its image,
        // so all three agree.
        _uiBuildFasterView.tx_value.color            = BagController.IsEnough(BagController.GetDiamondSourceId(), _diamond) ? GameKits.GetColor("#7E5325") : Color.red;
        _uiBuildFasterView.btn_build.enabled         = BagController.IsEnough(BagController.GetDiamondSourceId(), _diamond);
        var image                                    = _uiBuildFasterView.btn_build.GetComponent<Image>();
        image.ToGrey(BagController.IsEnough(BagController.GetDiamondSourceId(), _diamond));
        // The time and builder count are read after the values above are drawn, so each redraw
        // uses what the previous call stored.
        _leftTime                                    = _openWay switch
        {
            BuildViewOpenWay.Region => (long)_regionData.buildTimer,
            BuildViewOpenWay.Room   => (long)_roomData.buildTimer,
            _                       => 0
        };
        _builderNum = _openWay switch
        {
            BuildViewOpenWay.Region => _staffModel.GetNumInBuilding(_regionData.regionId),
            BuildViewOpenWay.Room   => _staffModel.GetNumInBuilding(_roomData.roomId),
            _                       => 0
        };
    }

    private void SelectShowRegionOrRoom()
    {
        // Resets the ability slots before the chosen target fills them.
        PreAbility();
        switch (_openWay)
        {
            case BuildViewOpenWay.Region:
            {
                var config                = Table<tRegion>.FindItemByID(_regionData.regionId);
                _power                    = config.build_power;
                _water                    = config.build_water;
                _leftTime                 = (long)_regionData.buildTimer;
                // Regions take their standard time from build_time and rooms from unlock_times; it
                // is the slider's denominator.
                _buildFinishTime          = config.build_time;
                _abilityDesc              = config.upgrade_desc;
                _abilityIcon              = config.upgrade_icon;
                OpenRegion();
                // Runs once here so the view is filled before the first tick arrives.
                RefreshView();
                break;
            }
            case BuildViewOpenWay.Room:
            {
                var config                = Table<tRoom>.FindItemByID(_roomData.roomId);
                _power                    = config.build_power;
                _water                    = config.build_water;
                _leftTime                 = (long)_roomData.buildTimer;
                _buildFinishTime          = config.unlock_times;
                _abilityDesc              = config.upgrade_desc;
                _abilityIcon              = config.upgrade_icon;
                OpenRoom();
                RefreshView();
                break;
            }
        }

        // The tick starts only after the target data is set, since UpdateBuildTime reads
        // _leftTime.
        StartBuildTimeTick();
        SetAbility(_abilityDesc, _abilityIcon);
        UIManager.ShowView(_uiBuildFasterView.Uuid);
    }

    private void OpenRegion()
    {
        var numInBuilding = _staffModel.GetNumInBuilding(_regionData.RegionConfig().id);
        _uiBuildFasterView.tx_name.text = @$"{LanguageUtility.ToWords(_regionData.RegionConfig().name)}";
        _uiBuildFasterView.tx_desc.text = @$"{LanguageUtility.ToWords(_regionData.RegionConfig().desc)}";
        _uiBuildFasterView.img_logo.sprite = AtlasMgr.GetSprite(_uiBuildFasterView.ViewName,
            _regionData.RegionConfig().icon);
        _uiBuildFasterView.tx_builder.text = numInBuilding.ToString();
        // The link to the staff screen appears only when no builder works here, and the builder
        // icon turns red in that case.
        _uiBuildFasterView.btn_link.gameObject.SetActivate(numInBuilding == 0);
        _uiBuildFasterView.tx_link.text = LanguageUtility.ToWords(1011);
        _uiBuildFasterView.img_staff.color = numInBuilding > 0
                                                 ? Color.black
                                                 : GameKits.GetColor("#ff3232");
        SetRawIcon(_regionData.RegionConfig().picture);
    }

    private void OpenRoom()
    {
        var numInBuilding = _staffModel.GetNumInBuilding(_roomData.RoomConfig().id);
        _uiBuildFasterView.tx_name.text = @$"{LanguageUtility.ToWords(_roomData.RoomConfig().name)}";
        _uiBuildFasterView.tx_desc.text = @$"{LanguageUtility.ToWords(_roomData.RoomConfig().room_des)}";
        _uiBuildFasterView.img_logo.sprite =
            AtlasMgr.GetSprite(_uiBuildFasterView.ViewName, _roomData.RoomConfig().icon);
        _uiBuildFasterView.tx_builder.text = numInBuilding.ToString();
        _uiBuildFasterView.btn_link.gameObject.SetActivate(numInBuilding == 0);
        _uiBuildFasterView.tx_link.text = LanguageUtility.ToWords(1011);
        _uiBuildFasterView.img_staff.color = numInBuilding > 0
                                                 ? Color.black
                                                 : GameKits.GetColor("#ff3232");
        SetRawIcon(_roomData.RoomConfig().picture);
    }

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
        // The previous picture is released before a new one loads, so only one path is held and
        // ReleaseRawIcon on exit can free it.
        ReleaseRawIcon();
        _iconPath = iconName;
        LoaderMgr.LoadAsync(_iconPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.LOW_PRIORITY, false,
            (code, obj) =>
            {
                // Only a result code of 0 sets the texture; any other code leaves raw_icon as it
                // was.
                if (code == 0)
                {
                    var tex2D = obj as Texture2D;
                    _uiBuildFasterView.raw_icon.texture = tex2D;
                }
            });
    }

    private void SetAbility(uint[] desc, string[] icons)
    {
        // Mismatched config lengths log an error and leave every slot hidden, since PreAbility
        // already hid them.
        if (desc.Length != icons.Length)
        {
            ULogger.Error(2, "@策划，配置错误，ability desc 长度与icon长度不一致");
            return;
        }

        for (int i = 0; i < desc.Length; i++)
        {
            // Relies on _abilityList having at least desc.Length entries; PreAbility builds it
            // from the slots InitAbility prepared for the longest upgrade_desc.
            var iconText = _abilityList[i];
            iconText.icon.SetSprite(AtlasMgr.GetSprite(_uiBuildFasterView.ViewName, icons[i]));
            iconText.text.text = LanguageUtility.ToWords(desc[i]);
            iconText.root.SetActivate(true);
        }
    }

    private void OnClickSpeedUp(EventAdaptor e, PointerEventData p)
    {
        AudioT.PlayGeneralAudio(4);
        // Charges the _diamond amount from the latest refresh; if the purchase fails, the dialog
        // stays open and nothing changes.
        if (!BagController.TryPurchase(_openWay == BuildViewOpenWay.Region
                                           ? ItemChangeWay.UnlockRegion
                                           : ItemChangeWay.UnlockRoom, BagController.GetDiamondSourceId(), _diamond)) return;
        switch (_openWay)
        {
            case BuildViewOpenWay.Region:
                // Marks the target open and runs the first-build check before the dialog closes.
                _sceneModel.SetRegionState(_regionData, BuildStates.Open);
                _sceneModel.CheckRegionStateByFirstBuild(_regionData);
                break;
            case BuildViewOpenWay.Room:
                _sceneModel.SetRoomState(_roomData, BuildStates.Open);
                _sceneModel.CheckRoomStateByFirstBuild(_roomData);
                break;
        }

        ControllerManager.ExitSystem(SystemEntry.BuildFaster);
    }

    private void ClearData()
    {
        // Emptied here because PreAbility appends to the list on every open.
        _abilityList.Clear();
        _abilityDesc = null;
        _abilityIcon = null;
    }

    public override void OnExited()
    {
        base.OnExited();
        ClearData();
        // Stops the tick so UpdateBuildTime no longer runs against a closed view.
        CancelBuildTimeTick();
        ReleaseRawIcon();
        if (_uiBuildFasterView is {IsShowed: true})
        {
            UIManager.HideView(_uiBuildFasterView.Uuid);
        }

        // Emitted on every exit, whether the view was showing or not.
        EventEmitter.Emit(EventCollection.CameraResumeEvent);
    }
}
