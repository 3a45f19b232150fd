/*
 * Drives the statistics screens: a summary view, a per-category list view and a detail view, each
 * created once through UIManager and then reused. Opening the system builds or refreshes the
 * summary. Clicking a category card hides the summary and fills the list for rooms, services,
 * staff or patients. Region and patient rows open the detail view, while service, staff and detail
 * rows leave the system and jump elsewhere in the game. State passes between the levels through
 * shared fields: _currentStatisticType picks which list and detail content is built, and _param
 * keys the detail view. OnExited clears that data and hides whichever view is showing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    /// <summary>
    /// 统计控制器
    /// </summary>
    public class StatisticController : Controller
    {
        /// <summary>
        /// Summary view. It stays null until the asynchronous CreateView callback in
        /// OpenStatisticsView runs, and is reused on every later open.
        /// </summary>
        private UIStatisticsView _uiStatisticsView;
        private SceneModel _sceneModel;
        private InComeModel _inComeModel;
        private PrisonModel _prisonModel;
        private StaffModel _staffModel;
        private RoomModel _roomModel;
        private DailyReportModel _dailyReportModel;
        /// <summary>
        /// One-shot action run right after the summary view is shown. OpenStatistics sets it,
        /// InvokeShowCallBack clears it after running, and OnExited clears it as well.
        /// </summary>
        private Action _showCallBack;

        private UIStatsSecondaryView _uiStatsSecondaryView;
        /// <summary>
        /// Category of the list the user is in. It picks the list data, row prefab and row updater,
        /// and the detail content and event handling.
        /// </summary>
        StatisticType _currentStatisticType;
        /// <summary>
        /// Row keys for the list view: cabin ids, room ids, staff type ids, or the patient rank
        /// values plus a 0 entry for special patients.
        /// </summary>
        private uint[] _secondaryData;
        private PrisonData[] _prisonData;
        /// <summary>
        /// Subtitle word id and icon shared by the list and detail headers. They are kept from the
        /// card that was clicked and are not replaced when a caller passes 0 or null.
        /// </summary>
        private uint _subTitleWordId;
        private Sprite _subTitleSprite;

        private UIStatsThirdlyView _uiStatsThirdlyView;
        private uint[] _thirdData;
        private PrisonData[] _patientsData;
        /// <summary>
        /// Key for the detail view: a region id when the category is Room, and a rank level, or 0
        /// for special patients, when it is Patient.
        /// </summary>
        private uint _param;

        /// <summary>
        /// Registers here rather than in OnStartup, so an OpenStatisticsEvent is handled even
        /// before the statistics system has started.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(OpenStatisticsEvent), OpenStatistics);
        }
        /// <summary>
        /// Caches the models that every refresh reads, and registers for daily report events only
        /// while the system runs. OnExited removes that registration.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);

            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _roomModel = GamePlayer.GetModel<RoomModel>();
            _dailyReportModel = GamePlayer.GetModel<DailyReportModel>();
            EventEmitter.Register(typeof(OpenDailyReportEvent), NotifyRefreshNewsBtn);
            
            OpenStatisticsView();
        }

        /// <summary>
        /// On later opens the existing view is refreshed and shown again. On the first open,
        /// creation is asynchronous and the same refresh, show and callback steps run inside the
        /// creation callback.
        /// </summary>
        private void OpenStatisticsView()
        {
            if(_uiStatisticsView != null)
            {
                RefreshStatisticsView();
                UIManager.ShowView(_uiStatisticsView.Uuid);
                // Runs after ShowView so a pending callback can hide the summary it just showed
                // and go straight to a list view.
                InvokeShowCallBack();
                return;
            }

            UIManager.CreateView(eVIEW_ID.STATISTIC_VIEW, view =>
            {
                _uiStatisticsView = view as UIStatisticsView;
                InitStatisticsView();
                RefreshStatisticsView();
                UIManager.ShowView(_uiStatisticsView.Uuid);
                InvokeShowCallBack();
            });
        }

        /// <summary>
        /// Runs once per view instance, because the view is cached. Click handlers added here are
        /// therefore not duplicated on later opens.
        /// </summary>
        private void InitStatisticsView()
        {
            _uiStatisticsView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
            };
            _uiStatisticsView.btn_region.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                // Each category card hides the summary, reads the subtitle text id and icon from
                // the card itself, and opens the list for its category.
                UIManager.HideView(_uiStatisticsView.Uuid, null, false);
                var (regionLang, sprite) = GetSubData(_uiStatisticsView.btn_region.gameObject);
                OpenUIStatsSecondaryView(StatisticType.Room, regionLang, sprite);
            };
            _uiStatisticsView.btn_serve.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                UIManager.HideView(_uiStatisticsView.Uuid, null, false);
                var (serveLang, sprite) = GetSubData(_uiStatisticsView.btn_serve.gameObject);
                OpenUIStatsSecondaryView(StatisticType.Service, serveLang, sprite);
            };
            _uiStatisticsView.btn_staff.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                UIManager.HideView(_uiStatisticsView.Uuid, null, false);
                var (staffLang, sprite) = GetSubData(_uiStatisticsView.btn_staff.gameObject);
                OpenUIStatsSecondaryView(StatisticType.Staff, staffLang, sprite);
            };
            _uiStatisticsView.btn_patient.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                UIManager.HideView(_uiStatisticsView.Uuid, null, false);
                var (patientLang, sprite) = GetSubData(_uiStatisticsView.btn_patient.gameObject);
                OpenUIStatsSecondaryView(StatisticType.Patient, patientLang, sprite);
            };

            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiStatisticsView.btn_news, true);
            _uiStatisticsView.btn_news.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                // Only opens the daily report when it is not already open, so repeated clicks do
                // not reopen it.
                if (!ControllerManager.SystemIsOpened(SystemEntry.DailyReportController))
                {
                    // The parameter is the report's click_entry: 1 here, beside 0 (home page), 2 (bubble)
                    // and 7 (newspaper).
                    ControllerManager.OpenSystem(SystemEntry.DailyReportController, 1);
                }
            };

            InitStatisticRedDot();
        }

        /// <summary>
        /// Fills the summary from the models. Cost values such as staff pay are negated so they
        /// show as negative cash.
        /// </summary>
        private void RefreshStatisticsView()
        {
            _uiStatisticsView.tx_inCome.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _inComeModel.TotalInCome);
            _uiStatisticsView.tx_sceneBonus.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inComeModel.SceneBonus());
            _uiStatisticsView.tx_roomBonus.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inComeModel.BuildingIncome());
            _uiStatisticsView.tx_roomBonus2.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inComeModel.BuildingIncome());
            _uiStatisticsView.tx_personBonus.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _prisonModel.GetPatientBonus());
            _uiStatisticsView.tx_staffBonus.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -_staffModel.GetStaffInCome());
            _uiStatisticsView.tx_staffBonus2.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -_staffModel.GetStaffInCome());
            
            // Occupancy counts normal plus special patients against beds. For example, 3 normal
            // and 1 special with 10 beds gives "4/10". When the total is 0 or less, the text uses
            // the warning color and the red dot shows.
            _uiStatisticsView.tx_bed.text = $"{_prisonModel.CheckInPatientCount() + _prisonModel.CheckInSPPatientCount()}/{_sceneModel.GetBedCount()}";
            _uiStatisticsView.tx_bed.color = _prisonModel.CheckInPatientCount() + _prisonModel.CheckInSPPatientCount() <= 0 ? GameKits.GetColor("#ff2424") : Color.white;
            _uiStatisticsView.img_bedRd.enabled = _prisonModel.CheckInPatientCount() + _prisonModel.CheckInSPPatientCount() <= 0;
            
            // The service upgrade value is a fraction, shown with no decimals. For example, 0.756
            // becomes "76%". The same value drives the slider.
            _uiStatisticsView.tx_serve.text = $"{_roomModel.GetServiceRoomUpgradeValue() * 100:0}%";
            _uiStatisticsView.slider_serve.value = _roomModel.GetServiceRoomUpgradeValue();
            _uiStatisticsView.tx_staffCount.text = $"{_staffModel.GetAllStaffNum()}/{_staffModel.GetAllStaffLimit()}";
            _uiStatisticsView.tx_staffCount.color = _staffModel.GetAllStaffNum() <= 0 ? GameKits.GetColor("#ff2424") : Color.white;
            _uiStatisticsView.img_staffRd.enabled = _staffModel.GetAllStaffNum() <= 0;
            _uiStatisticsView.tx_patientCount.text = _prisonModel.CheckInPatientCount().ToString();
            _uiStatisticsView.tx_specialCount.text = _prisonModel.CheckInSPPatientCount().ToString();

            RefreshNewsBtn();
        }

        /// <summary>
        /// Reads the "Name" LanguageText and "Icon" Image from the button's parent object, so the
        /// list header copies the clicked card. It expects both children to exist.
        /// </summary>
        private (uint langId, Sprite sprite) GetSubData(GameObject btn)
        {
            var parent = btn.transform.parent.gameObject ;
            var regionTx = parent.FindByType<LanguageText>("Name");
            var regionIcon = parent.FindByType<Image>("Icon");
            return (regionTx.lang, regionIcon.sprite);
        }

        /// <summary>
        /// Filters the shared event callback down to OpenDailyReportEvent before refreshing the
        /// news button.
        /// </summary>
        private void NotifyRefreshNewsBtn(Event @event)
        {
            if(@event is not OpenDailyReportEvent)
            {
                return;
            }
            RefreshNewsBtn();
        }
        /// <summary>
        /// The news button is clickable only once the daily report model has a first record. The
        /// same flag is passed to ToGrey for its image.
        /// </summary>
        private void RefreshNewsBtn()
        {
            bool enabled = _dailyReportModel.HasFirstRecord;
            _uiStatisticsView.btn_news.enabled = enabled;
            _uiStatisticsView.btn_news.GetComponent<Image>().ToGrey(enabled);
        }

        /// <summary>
        /// Resets the callback and the daily report registration, drops list and detail data, and
        /// hides any of the three views still showing. The views themselves are kept for reuse.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            _showCallBack = null;
            EventEmitter.Unregister(typeof(OpenDailyReportEvent), NotifyRefreshNewsBtn);
            
            ClearSecondaryViews();
            ClearThirdlyView();

            if(_uiStatisticsView != null && _uiStatisticsView.IsShowed)
            {
                UIManager.HideView(_uiStatisticsView.Uuid, null, false);
            }
            if(_uiStatsSecondaryView != null && _uiStatsSecondaryView.IsShowed)
            {
                UIManager.HideView(_uiStatsSecondaryView.Uuid, null, false);
            }
            if(_uiStatsThirdlyView != null && _uiStatsThirdlyView.IsShowed)
            {
                UIManager.HideView(_uiStatsThirdlyView.Uuid, null, false);
            }
        }

        /// <summary>
        /// Ignores events while the statistics system is already open. Only the Patient type does
        /// anything here. It queues a callback and opens the system, and the callback later hides
        /// the summary and opens the patient list with the patient card's subtitle.
        /// </summary>
        private void OpenStatistics(Event @event)
        {
            if(@event is not OpenStatisticsEvent e)
            {
                return;
            }
            if(ControllerManager.SystemIsOpened(SystemEntry.StatisticController))
            {
                return;
            }
            if(e.type == StatisticType.Patient)
            {
                _showCallBack = () =>
                {
                    UIManager.HideView(_uiStatisticsView.Uuid, null, false);
                    // GetSubData is called twice on the same card, once for the text id and once
                    // for the sprite, and both reads return that card's data.
                    OpenUIStatsSecondaryView(StatisticType.Patient, GetSubData(_uiStatisticsView.btn_patient.gameObject).langId, GetSubData(_uiStatisticsView.btn_patient.gameObject).sprite);
                };
                ControllerManager.OpenSystem(SystemEntry.StatisticController);
            }
        }
        /// <summary>
        /// Clearing after the call makes the callback fire once, only for the open that queued it.
        /// </summary>
        private void InvokeShowCallBack()
        {
            _showCallBack?.Invoke();
            _showCallBack = null;
        }
        /// <summary>
        /// Binds the news red dot to the "DailyReportRedDot" id and sets its starting state from
        /// the current status.
        /// </summary>
        private void InitStatisticRedDot()
        {
            RedPointMgr.Bind("DailyReportRedDot", _uiStatisticsView.img_newsRd);
            _uiStatisticsView.img_newsRd.enabled = RedPointMgr.GetPointStatusByID("DailyReportRedDot");
            _uiStatisticsView.btn_news.GetComponentInChildren<Image>();
        }

        #region 服务于详细信息的视图
        /// <summary>
        /// Stores the category before SetStatsSecondaryView reads it. A 0 word id or a null sprite
        /// keeps the previous header, which the detail view's return button relies on when it
        /// passes 0 and null.
        /// </summary>
        private void OpenUIStatsSecondaryView(StatisticType statisticType, uint wordId, Sprite subTitleSprite)
        {
            _currentStatisticType = statisticType;
            if(wordId != 0)
            {
                _subTitleWordId = wordId;
            }
            if (subTitleSprite != null)
            {
                _subTitleSprite = subTitleSprite;
            }
            // A cached list view is refreshed and reshown. Otherwise it is created, given its
            // button handlers once, and then filled the same way.
            if(_uiStatsSecondaryView != null)
            {
                SetStatsSecondaryView();
                UIManager.ShowView(_uiStatsSecondaryView.Uuid, null, false);
                return;
            }
            UIManager.CreateView(eVIEW_ID.STATISTIC_SUB_VIEW, view =>
            {
                _uiStatsSecondaryView = view as UIStatsSecondaryView;
                InitUIStatsSecondaryView();
                SetStatsSecondaryView();
                UIManager.ShowView(_uiStatsSecondaryView.Uuid, null, false);
            });
        }
        private void InitUIStatsSecondaryView()
        {
            _uiStatsSecondaryView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
            };
            // Return hides the list and goes back through OpenStatisticsView, which refreshes the
            // summary figures before showing it.
            _uiStatsSecondaryView.btn_return.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                UIManager.HideView(_uiStatsSecondaryView.Uuid, null, false);
                OpenStatisticsView();
            };
        }
        /// <summary>
        /// Rebuilds the row keys for the current category, then reconfigures the shared scroll
        /// list: row count, prefab name per row and per-row update method.
        /// </summary>
        private void SetStatsSecondaryView()
        {
            switch(_currentStatisticType)
            {
                case StatisticType.Room:
                    _secondaryData = _sceneModel.GetCurrentSceneCabins();
                    break;
                case StatisticType.Service:
                    _secondaryData = tRoom.GetStatisticsRooms(_sceneModel.CurSceneData.sceneId);
                    break;
                case StatisticType.Staff:
                    _secondaryData = _staffModel.GetUnLockedStaffTypes();
                    break;
                case StatisticType.Patient:
                    // Patient rows are fixed: one per rank level plus a trailing 0.
                    // UpdatePatientItem and the detail view both treat 0 as the special patient
                    // row.
                    _secondaryData = new uint[]
                    {
                        (uint)ERankLevel.Low,
                        (uint)ERankLevel.Medium,
                        (uint)ERankLevel.High,
                        0
                    };
                    break;
            }

            // The title joins word 30000 and the category subtitle with a slash. The name text
            // repeats the subtitle alone.
            _uiStatsSecondaryView.tx_title.text = $"{LanguageUtility.ToWords(30000)}/{LanguageUtility.ToWords(_subTitleWordId)}";
            _uiStatsSecondaryView.tx_name.text = LanguageUtility.ToWords(_subTitleWordId);
            _uiStatsSecondaryView.img_icon.sprite = _subTitleSprite;

            // The count lambda reads _secondaryData when it is called, so it always uses the array
            // assigned above.
            _uiStatsSecondaryView.scrollex_secondary.SetItemCountFunc(() => _secondaryData.Length);
            _uiStatsSecondaryView.scrollex_secondary.SetItemNameFunc(_ =>
            {
                // Every row in one list uses the same prefab, chosen by category. A category
                // outside these four would make the switch expression throw.
                return _currentStatisticType switch
                {
                    StatisticType.Room => "RegionItem",
                    StatisticType.Service => "ServiceItem",
                    StatisticType.Staff => "StaffItem",
                    StatisticType.Patient => "PatientItem"
                };
            });
            // Picks the row update method as a method group for the current category.
            _uiStatsSecondaryView.scrollex_secondary.SetUpdateFunc(_currentStatisticType switch
            {
                StatisticType.Room => UpdateRegionItem,
                StatisticType.Service => UpdateServiceItem,
                StatisticType.Staff => UpdateStaffItem,
                StatisticType.Patient => UpdatePatientItem
            });
            _uiStatsSecondaryView.scrollex_secondary.SetItemPadding(new Vector2(0, 10));
            // Rebuilds the rows, passing true here against the false used for live patient
            // updates, then scrolls back to the start.
            _uiStatsSecondaryView.scrollex_secondary.UpdateData(true);
            _uiStatsSecondaryView.scrollex_secondary.ScrollToPos(Vector2.zero);
        }
        /// <summary>
        /// One row per cabin. It shows income, occupancy against beds, and rank styling taken from
        /// the tRegion row for the cabin id.
        /// </summary>
        private void UpdateRegionItem(int index, RectTransform rect)
        {
            var regionId = _secondaryData[index];
            var regionInCome = _inComeModel.GetRegionIncome(regionId);
            var prisonCount = _prisonModel.GetPrisonCountInCabinId(regionId);
            var bedCount = _sceneModel.GetBedCountInRoomContainer(regionId);
            
            var regionTable = Table<tRegion>.FindItemByID(regionId);
            var rank = regionTable.rank;
            //名称
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(regionTable.name);
            //人数
            var count = rect.gameObject.FindByType<TextMeshProUGUI>("Count");
            count.text = $"{prisonCount}/{bedCount}";
            // An empty cabin gets the warning color and the red dot.
            count.color = prisonCount > 0 ? Color.white : GameKits.GetColor("#ff2424");
            //收益
            rect.gameObject.FindByType<TextMeshProUGUI>("Cash").text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, regionInCome);
            
            rect.gameObject.FindByType<Image>("RedPoint").enabled = prisonCount == 0 ? true : false;
            
            var patientIcon = rect.gameObject.FindByType<Image>("PatientIcon");
            var icon = rect.gameObject.FindByType<Image>("Icon");
            var level = rect.gameObject.FindByType<TextMeshProUGUI>("Level");
            // Rank sets the patient icon, the security icon, the level word and its color. An
            // unknown rank only logs an error, so those elements keep whatever they showed before.
            switch(rank)
            {
                case ERankLevel.Low:
                    patientIcon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_small_transfiguration01");
                    icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_attribute_security_low");
                    level.text = LanguageUtility.ToWords(31301);
                    level.color = GameKits.GetColor("#b4a66c");
                    break;
                case ERankLevel.Medium:
                    patientIcon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_small_transfiguration02");
                    icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_attribute_security_mid");
                    level.text = LanguageUtility.ToWords(31302);
                    level.color = GameKits.GetColor("#ce6413");
                    break;
                case ERankLevel.High:
                    patientIcon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_small_transfiguration03");
                    icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_attribute_security_high");
                    level.text = LanguageUtility.ToWords(31303);
                    level.color = GameKits.GetColor("#e52f2f");
                    break;
                default:
                    ULogger.Error(ULogModule.None, "Invalid rank level");
                    break;
            }
            var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
            // Clears earlier handlers so repeated refreshes of this row do not stack click
            // actions. The region id is captured for the detail view.
            btn.ClearEvent();
            btn.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                UIManager.HideView(_uiStatsSecondaryView.Uuid, null, false);
                OpenStatsThirdlyView(regionId);
            };
        }
        /// <summary>
        /// One row per statistics room in the current scene. A room id of 0 returns at once and
        /// leaves the row as it was.
        /// </summary>
        private void UpdateServiceItem(int index, RectTransform rect)
        {
            var roomId = _secondaryData[index];
            if(roomId == 0)
            {
                return;
            }
            var roomTable = Table<tRoom>.FindItemByID(roomId);
            var sceneRoom = _sceneModel.GetRoomData(roomId);
            var upgradeValue = _roomModel.RoomUpgradeValue(roomId);

            //名称
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(roomTable.name);
            //图标
            rect.gameObject.FindByType<Image>("Icon").SetSprite(AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, roomTable.icon));
            //进度条
            var slider = rect.gameObject.FindByType<Slider>("Slider");
            var fill = slider.gameObject.FindByType<Image>("Fill Area/Fill");
            var liftObj = rect.gameObject.FindByPath("Lock");
            // The upgrade slider shows only when the scene has the room and its state is Open.
            // Otherwise the "Lock" object is shown instead.
            slider.gameObject.SetActivate(sceneRoom != null && sceneRoom.state == BuildStates.Open);
            liftObj.gameObject.SetActive(!(sceneRoom != null && sceneRoom.state == BuildStates.Open));
            slider.value = upgradeValue;
            // The fraction is shown as a whole percent. For example, 0.5 becomes "50%". The fill
            // color changes once the value reaches 1.
            rect.gameObject.FindByType<TextMeshProUGUI>("Slider/SliderValue").text = $"{upgradeValue * 100:F0}%";
            fill.color = GameKits.GetColor(upgradeValue >= 1 ? "#8ef969" : "#6996F9");
            //按钮
            var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
            btn.ClearEvent();
            // Leaves the statistics system before jumping, by function name, to the room's unmaxed
            // furniture with this room id.
            btn.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
                SystemJump.JumpByFuncName("Jump2UnMaxFurByRoomId", new object[] { roomId });
            };
            //时间
            var dataList = new Dictionary<string, long>(2);
            dataList.Add("roomtype", (int)roomTable.roomtype);
            dataList.Add("scene", _sceneModel.CurSceneData.sceneId);
            // Looks up time behavior rows whose roomtype and scene both match this room and the
            // current scene.
            var timeBehaviorCfg = Table<tTimeBehavior>.FinItemsByMatch(dataList);
            var time = rect.gameObject.FindByType<TextMeshProUGUI>("Time");
            // With no matching rows, the time text falls back to word 31201.
            if(timeBehaviorCfg == null || timeBehaviorCfg.Length == 0)
            {
                time.text = LanguageUtility.ToWords(31201);
            }
            else
            {
                // Joins each row's start and end times as "start-end", separated by "/". For
                // example, two rows give "a-b/c-d". The pooled builder is released when the using
                // scope ends.
                using var sb = CapacitiblePool<StringBuilderHolder>.Alloc(64);
                for(int i = 0; i < timeBehaviorCfg.Length; i++)
                {
                    sb.Append(DateTimeExtensions.FormatNumHM(timeBehaviorCfg[i].time[0]) + "-" + DateTimeExtensions.FormatNumHM(timeBehaviorCfg[i].time[1]));
                    if(i < timeBehaviorCfg.Length - 1)
                    {
                        sb.Append("/");
                    }
                }
                time.text = sb.ToString();
            }
        }
        /// <summary>
        /// One row per unlocked staff type. It uses the first tCharacterType entry matching the
        /// staff config's type for the icon and name, and returns early if there is none.
        /// </summary>
        private void UpdateStaffItem(int index, RectTransform rect)
        {
            var staffType = _secondaryData[index];
            var staffCfg = tStaff.FindItemByID(staffType);
            var dataList = tCharacterType.FinItemsByMatch("type", (int)staffCfg.type);
            if (dataList is not { Length: > 0 })
            {
                return;
            }
            var cfg = dataList[0];
            var staffNum = _staffModel.GetStaffNum(staffCfg.type);

            //图标
            rect.gameObject.FindByType<Image>("Icon").SetSprite(AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, cfg.statisticsIcon));
            //人员
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(cfg.name);
            //收益
            rect.gameObject.FindByType<TextMeshProUGUI>("Income").text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -_staffModel.GetTypeStaffInCome(staffCfg.type));
            //数量
            var count = rect.gameObject.FindByType<TextMeshProUGUI>("Count");
            // Shows the hired count against the config limit, for example "2/5". None hired gives
            // the warning color and the red dot.
            count.text = $"{staffNum}/{staffCfg.limit}";
            count.color = staffNum > 0 ? Color.white : GameKits.GetColor("#ff2424");
            rect.gameObject.FindByType<Image>("RedPoint").enabled = staffNum == 0 ? true : false;

            //按钮
            var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
            btn.ClearEvent();
            btn.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
                // Leaves the system, then fills the shared jump event with page 0, this staff
                // type's index and patient index 0 before emitting it.
                EventCollection.jumpToStaffPatientViewEvent.pageIndex = 0;
                EventCollection.jumpToStaffPatientViewEvent.staffIndex = tStaff.GetStaffIndex(staffCfg.type);
                EventCollection.jumpToStaffPatientViewEvent.patientIndex = 0;
                EventEmitter.Emit(EventCollection.jumpToStaffPatientViewEvent);
            };
        }
        /// <summary>
        /// Draws either the special patient row (key 0) or a rank row. Each branch toggles the
        /// "Lang" and "Special" children itself, so both layouts can be drawn into the same row
        /// object.
        /// </summary>
        private void UpdatePatientItem(int index, RectTransform rect)
        {
            if(_secondaryData[index] == 0)
            {
                //异常犯
                var specialCount = _prisonModel.CheckInSPPatientCount();
                rect.gameObject.FindByPath("Lang").SetActivate(false);
                rect.gameObject.FindByPath("Lang/Level").SetActivate(false);
                rect.gameObject.FindByPath("Special").SetActivate(true);
                rect.gameObject.FindByType<TextMeshProUGUI>("Count").text = specialCount.ToString();
                rect.gameObject.FindByType<Image>("Icon").sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "icon_evil");
                // The special icon is scaled to 0.4. The rank branch sets the scale back to one.
                rect.gameObject.FindByType<Image>("Icon").transform.localScale = Vector3.one * 0.4f;

                var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
                btn.ClearEvent();
                btn.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                    
                    UIManager.HideView(_uiStatsSecondaryView.Uuid, null, false);
                    // Opening the detail view with 0 selects the special patient list.
                    OpenStatsThirdlyView(0);
                };
                // The button only shows when there is someone to list.
                btn.gameObject.SetActive(specialCount > 0);
            }
            else
            {
                var rankLevel = (ERankLevel)_secondaryData[index];
                // Counts checked-in patients of this rank through GetPrisonByRankLevel with false,
                // the same call the detail view uses to build its list.
                var prisonCount = _prisonModel.GetPrisonByRankLevel(rankLevel, false).Count;
                rect.gameObject.FindByPath("Lang").SetActivate(true);
                rect.gameObject.FindByPath("Lang/Level").SetActivate(true);
                rect.gameObject.FindByPath("Special").SetActivate(false);
                rect.gameObject.FindByType<TextMeshProUGUI>("Count").text = prisonCount.ToString();
                var icon = rect.gameObject.FindByType<Image>("Icon");
                var level = rect.gameObject.FindByType<TextMeshProUGUI>("Lang/Level");
                icon.transform.localScale = Vector3.one;
                // Rank picks the icon, level word and color. An unknown value logs an error and
                // leaves these as they were.
                switch(rankLevel)
                {
                    case ERankLevel.Low:
                        icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "ui_statistics_icon_bingr1");
                        level.text = LanguageUtility.ToWords(31301);
                        level.color = GameKits.GetColor("#b2a46b");
                        break;
                    case ERankLevel.Medium:
                        icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "ui_statistics_icon_bingr2");
                        level.text = LanguageUtility.ToWords(31302);
                        level.color = GameKits.GetColor("#ff8a22");
                        break;
                    case ERankLevel.High:
                        icon.sprite = AtlasMgr.GetSprite(_uiStatsSecondaryView.ViewName, "ui_statistics_icon_bingr3");
                        level.text = LanguageUtility.ToWords(31303);
                        level.color = GameKits.GetColor("#f83737");
                        break;
                    default:
                        ULogger.Error(ULogModule.None, "Invalid rank level");
                        break;
                }

                var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
                btn.ClearEvent();
                btn.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                    
                    UIManager.HideView(_uiStatsSecondaryView.Uuid, null, false);
                    // The rank value becomes _param for the detail view.
                    OpenStatsThirdlyView((uint)rankLevel);
                };
                btn.gameObject.SetActive(prisonCount > 0);
            }

            //红点
            rect.gameObject.FindByType<Image>("Btn/RedPoint").enabled = RedPointMgr.GetPointStatusByID(RedPointID.PatientTypeListRedDot((int)_secondaryData[index]));
        }
        /// <summary>
        /// Drops list data and the header sprite. The header word id is kept.
        /// </summary>
        private void ClearSecondaryViews()
        {
            _secondaryData = null;
            _prisonData = null;
            _subTitleSprite = null;
        }
        #endregion

        #region 服务于详细信息的详细视图
        /// <summary>
        /// Runs only while a patient detail list is open, and only for check-in and graduation
        /// events. It rebuilds the patient array for the same _param rule used in
        /// SetStatsThirdlyView, then refreshes the rows.
        /// </summary>
        private void NotifyPatientsChange(Event evt)
        {
            if(evt is PatientCheckDoneEvent && _currentStatisticType == StatisticType.Patient)
            {
                if(_param == 0)
                {
                    _patientsData = _prisonModel.GetSpPrison().ToArray();
                }
                else
                {
                    _patientsData = _prisonModel.GetPrisonByRankLevel((ERankLevel)_param, false).ToArray();
                }
                _uiStatsThirdlyView.scrollex_thirdly.UpdateData(false);
            }

            if(evt is PrisonGraduateEvent && _currentStatisticType == StatisticType.Patient)
            {
                if(_param == 0)
                {
                    _patientsData = _prisonModel.GetSpPrison().ToArray();
                }
                else
                {
                    _patientsData = _prisonModel.GetPrisonByRankLevel((ERankLevel)_param, false).ToArray();
                }
                _uiStatsThirdlyView.scrollex_thirdly.UpdateData(false);
            }
        }
        /// <summary>
        /// Stores the key before the refresh steps read it. The patient change events are
        /// registered each time the view is shown, and the close and return buttons unregister
        /// them.
        /// </summary>
        private void OpenStatsThirdlyView(uint param)
        {
            _param = param;
            if(_uiStatsThirdlyView != null)
            {
                // Header refresh runs before list setup. On first creation, the button handlers
                // are added once before both.
                UpdateStatsThirdlyView();
                SetStatsThirdlyView();
                UIManager.ShowView(_uiStatsThirdlyView.Uuid, null, false);
                EventEmitter.Register(typeof(PatientCheckDoneEvent), NotifyPatientsChange);
                EventEmitter.Register(typeof(PrisonGraduateEvent), NotifyPatientsChange);
                return;
            }
            UIManager.CreateView(eVIEW_ID.STATISTIC_THIRD_VIEW, view =>
            {
                _uiStatsThirdlyView = view as UIStatsThirdlyView;
                InitStatsThirdlyView();
                UpdateStatsThirdlyView();
                SetStatsThirdlyView();
                UIManager.ShowView(_uiStatsThirdlyView.Uuid, null, false);
                EventEmitter.Register(typeof(PatientCheckDoneEvent), NotifyPatientsChange);
                EventEmitter.Register(typeof(PrisonGraduateEvent), NotifyPatientsChange);
            });
        }
        /// <summary>
        /// Both buttons unregister the patient events before leaving, so no updates arrive once the
        /// detail view is closed.
        /// </summary>
        private void InitStatsThirdlyView()
        {
            _uiStatsThirdlyView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                EventEmitter.Unregister(typeof(PatientCheckDoneEvent), NotifyPatientsChange);
                EventEmitter.Unregister(typeof(PrisonGraduateEvent), NotifyPatientsChange);
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
            };
            _uiStatsThirdlyView.btn_return.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                EventEmitter.Unregister(typeof(PatientCheckDoneEvent), NotifyPatientsChange);
                EventEmitter.Unregister(typeof(PrisonGraduateEvent), NotifyPatientsChange);
                UIManager.HideView(_uiStatsThirdlyView.Uuid, null, false);
                // Passes 0 and null so the list keeps the subtitle it had, and rebuilds the list
                // for the same category.
                OpenUIStatsSecondaryView(_currentStatisticType, 0, null);
            };
        }
        /// <summary>
        /// The "mid" section and its region name show only for Room, taken from the tRegion row of
        /// _param. The header repeats the list's subtitle.
        /// </summary>
        private void UpdateStatsThirdlyView()
        {
            _uiStatsThirdlyView.go_mid.SetActivate(_currentStatisticType == StatisticType.Room);
            if(_currentStatisticType == StatisticType.Room)
            {
                var regionTable = tRegion.FindItemByID(_param);
                _uiStatsThirdlyView.tx_subName.text = LanguageUtility.ToWords(regionTable.name);
            }
            _uiStatsThirdlyView.tx_title.text = LanguageUtility.ToWords(_subTitleWordId);
            _uiStatsThirdlyView.tx_name.text = LanguageUtility.ToWords(_subTitleWordId);
            _uiStatsThirdlyView.img_icon.sprite = _subTitleSprite;
        }
        /// <summary>
        /// Loads detail data by category. Room lists the bedrooms in the cabin. Patient lists
        /// special patients for key 0, or patients of rank _param. Any other category shows a tip
        /// and lists nothing.
        /// </summary>
        private void SetStatsThirdlyView()
        {
            _uiStatsThirdlyView.go_patientRedDot.SetActivate(_currentStatisticType == StatisticType.Patient);
            switch(_currentStatisticType)
            {
                case StatisticType.Room:
                    _thirdData = _sceneModel.GetBedRoomInCabins(_param);
                    break;
                case StatisticType.Patient:
                    if(_param == 0)
                    {
                        _patientsData = _prisonModel.GetSpPrison().ToArray();
                    }
                    else
                    {
                        _patientsData = _prisonModel.GetPrisonByRankLevel((ERankLevel)_param, false).ToArray();
                    }
                    // The patient summary line is refreshed whenever the patient list is loaded
                    // here.
                    UpdatePatientRedDot();
                    break;
                default:
                    Tips.ShowTips("Not support yet");
                    break;
            }
            // The count reads the arrays lazily. A category without detail data counts 0 rows, so
            // the unset arrays are never read.
            _uiStatsThirdlyView.scrollex_thirdly.SetItemCountFunc(() =>
            {
                return _currentStatisticType switch
                {
                    StatisticType.Room => _thirdData.Length,
                    StatisticType.Patient => _patientsData.Length,
                    _ => 0
                };
            });
            _uiStatsThirdlyView.scrollex_thirdly.SetItemNameFunc(_ =>
            {
                return _currentStatisticType switch
                {
                    StatisticType.Room => "RoomItem",
                    StatisticType.Patient => "PatientItem",
                    _ => "RoomItem"
                };
            });
            // Room rows are the fallback updater, matching the fallback prefab name above.
            _uiStatsThirdlyView.scrollex_thirdly.SetUpdateFunc(_currentStatisticType switch
            {
                StatisticType.Room => UpdateRoomItem,
                StatisticType.Patient => UpdatePatientsItem,
                _ => UpdateRoomItem
            });
            _uiStatsThirdlyView.scrollex_thirdly.SetItemPadding(new Vector2(0, 10));
            _uiStatsThirdlyView.scrollex_thirdly.UpdateData(true);
            _uiStatsThirdlyView.scrollex_thirdly.ScrollToPos(Vector2.zero);
        }
        private void UpdatePatientRedDot()
        {
            // The count of patients of this type flagged by
            // GetCountInPatientLowAttributeOrBuffInType is shown inside word 90019's format slot,
            // after word 31314. A count above 0 is wrapped in a color tag, for example
            // "<color=#FF3A3A>3</color>"; 0 stays plain.
            int count = _prisonModel.GetCountInPatientLowAttributeOrBuffInType((int)_param);
            var cStr = count > 0 ? $"<color=#FF3A3A>{count}</color>" : $"{count}";
            _uiStatsThirdlyView.tx_patientRedDot.text = LanguageUtility.ToWords(31314) + string.Format(LanguageUtility.ToWords(90019), cStr);
        }
        /// <summary>
        /// One row per bedroom in the selected cabin. The rank of the cabin's region picks the
        /// patient icon for every row. A rank outside the three cases makes the switch expression
        /// throw.
        /// </summary>
        private void UpdateRoomItem(int index, RectTransform rect)
        {
            var regionTable = tRegion.FindItemByID(_param);
            var roomId = _thirdData[index];
            var roomTable = tRoom.FindItemByID(roomId);
            var bedCount = _sceneModel.GetBedCountInRoom(roomId);
            var patientCount = _prisonModel.GetPrisonCountInRoom(roomId);
            var roomInCome = _inComeModel.GetRoomInCome(roomId);
            var upgradeValue = _roomModel.RoomUpgradeValue(roomId);

            //名称
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(roomTable.name);
            //人数
            var count = rect.gameObject.FindByType<TextMeshProUGUI>("Count");
            // Patients against beds, for example "2/4". An empty room gets the warning color and
            // the red dot.
            count.text = $"{patientCount}/{bedCount}";
            count.color = patientCount > 0 ? Color.white : GameKits.GetColor("#ff2424");
            //图标
            rect.gameObject.FindByType<Image>("Icon").sprite = AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, roomTable.icon);
            var patientIcon = rect.gameObject.FindByType<Image>("PatientIcon");
            patientIcon.sprite = regionTable.rank switch
            {
                ERankLevel.Low => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_small_transfiguration01"),
                ERankLevel.Medium => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_small_transfiguration02"),
                ERankLevel.High => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_small_transfiguration03")
            };
            //进度条
            rect.gameObject.FindByType<TextMeshProUGUI>("Slider/SliderValue").text = $"{upgradeValue * 100:0.0}%";
            //收益
            rect.gameObject.FindByType<TextMeshProUGUI>("Cash").text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, roomInCome);
            //红点
            rect.gameObject.FindByType<Image>("RedPoint").enabled = patientCount == 0 ? true : false;
            //滑动
            var sliderT = rect.gameObject.FindByType<Slider>("Slider");
            var fillT = sliderT.gameObject.FindByType<Image>("Fill Area/Fill");
            sliderT.value = upgradeValue;
            fillT.color = GameKits.GetColor(upgradeValue >= 1.0f ? "#8ef969" : "#6996F9");
            //跳转
            var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
            btn.ClearEvent();
            // Leaves the system, then jumps to the room's unmaxed furniture, the same as the
            // service rows.
            btn.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
                SystemJump.JumpByFuncName("Jump2UnMaxFurByRoomId", new object[] { roomId });
            };
        }
        /// <summary>
        /// One row per patient. Progress is sleepDays over the config out_time. For example, 3 of
        /// 10 days gives 0.3, shown as "30.0%" and as the slider value. The division is in float,
        /// so out_time 0 gives infinity or NaN rather than an exception.
        /// </summary>
        private void UpdatePatientsItem(int index, RectTransform rect)
        {
            var patientsData = _patientsData[index];
            var patientConfig = tPatient.FindItemByID(patientsData.tPatientId);
            float totalDays = patientConfig.out_time;
            float prisonValue = (float)patientsData.sleepDays / totalDays;
            //名字
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(patientsData.nameId);
            //刑期
            rect.gameObject.FindByType<TextMeshProUGUI>("Slider/SliderValue").text = $"{prisonValue * 100:0.0}%";
            //图标
            rect.gameObject.FindByType<Image>("Icon").sprite = AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, patientConfig.statusHeadIcon);
            rect.gameObject.FindByType<Slider>("Slider").value = prisonValue;
            //低属性+buff
            var AttributeTr = rect.gameObject.FindByType<Transform>("Attribute");
            // Hides every attribute icon first, so icons left from the row's earlier content do
            // not remain.
            for(var i = 0; i < AttributeTr.childCount; i++)
            {
                AttributeTr.GetChild(i).gameObject.SetActive(false);
            }
            var attributeIndex = new List<Attributes>();
            var tatuasAttributes = tAttribute.GetstutasAttribute;
            EntityPrison patientEntityPrison = EntityManager.GetPrisonEntityByData(patientsData, out int patientIndex) as EntityPrison;
            if(patientEntityPrison != null)
            {
                // Collects each status attribute whose current value divided by its max is below
                // the model's lowAttrTips threshold. This runs only when a matching prison entity
                // exists.
                foreach(var item in tatuasAttributes)
                {
                    var max = patientEntityPrison.GetProperty(item.type).Item2;
                    if(patientEntityPrison.GetProperty(item.type).Item1 / max < _prisonModel.lowAttrTips)
                    {
                        attributeIndex.Add(item.type);
                    }
                }
                var lowestPropertyValue = patientEntityPrison.GetLowestProperty();
                // This lookup names the view's atlas. The assignment after the loop below sets the
                // same image again, so that one is what the row shows.
                rect.gameObject.FindByType<Image>("Pressure").sprite = lowestPropertyValue switch
                {
                    < 0.2f => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_hongyuan"),
                    >= 0.2f and < 0.4f => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_lvyuan"),
                    >= 0.4f and <= 0.7f => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_huangyuan"),
                    _ => AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, "icon_lvyuan")
                };
            }
            for(var i = 0; i < attributeIndex.Count; i++)
            {
                // Uses existing children in order, and clones the first child when there are more
                // low attributes than children.
                var attrItem = i >= AttributeTr.childCount ? AttributeTr.GetChild(0).gameObject.Clone() : AttributeTr.GetChild(i).gameObject;
                var attrData = tAttribute.GetByAttributeType(attributeIndex[i]);
                attrItem.SetActive(true);
                attrItem.GetComponent<Image>().SetSprite(AtlasMgr.GetSprite(_uiStatsThirdlyView.ViewName, attrData.iconFocus));
            }
            //气压计
            var lowestProperty = patientEntityPrison?.GetLowestProperty() ?? 1.0f;
            rect.gameObject.FindByType<Image>("Pressure").sprite = lowestProperty switch
            {
                < 0.2f => AtlasMgr.GetSprite("icon_hongyuan"),
                >= 0.2f and < 0.4f => AtlasMgr.GetSprite("icon_lvyuan"),
                >= 0.4f and <= 0.7f => AtlasMgr.GetSprite("icon_huangyuan"),
                _ => AtlasMgr.GetSprite("icon_lvyuan")
            };
            //跳转
            var btn = rect.gameObject.FindByType<EventAdaptor>("Btn");
            // Looks up the entity again to get its index. The entity and index are captured for
            // the follow event.
            EntityPrison prisonData = EntityManager.GetPrisonEntityByData(patientsData, out int followIndex) as EntityPrison;
            btn.ClearEvent();
            btn.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(AudioIdConst.BtnClick, AudioChannel.Ui);
                
                ControllerManager.ExitSystem(SystemEntry.StatisticController);
                // Fills the shared follow event with the entity, its index and normal zoom, then
                // emits it after the system has exited.
                EventCollection.FollowPatientEvent.patient = prisonData;
                EventCollection.FollowPatientEvent.index = followIndex;
                EventCollection.FollowPatientEvent.zoomType = CameraZoomType.NormalZoom;
                EventEmitter.Emit(EventCollection.FollowPatientEvent);
            };
        }
        /// <summary>
        /// Stops any scroll motion on the cached detail list before its data is dropped, so the
        /// view can be reused on the next open.
        /// </summary>
        private void ClearThirdlyView()
        {
            if(_uiStatsThirdlyView != null)
            {
                _uiStatsThirdlyView.scrollex_thirdly.StopMovement();
            }
            _thirdData = null;
            _patientsData = null;
        }
        #endregion
    }
}
