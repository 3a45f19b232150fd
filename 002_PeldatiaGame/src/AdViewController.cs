/*
 * Drives two reward dialogs for one ad entry: a general ad view and a cash-station view. OnStartup
 * picks one of them from the ad id passed as the startup parameter. Each open reads the tAD row
 * and the AdModel reward, fills the view, and stores the amounts in fields that the two claim
 * handlers later pay out: GetAdReward after a rewarded video succeeds, and GetMaxReward after a
 * diamond purchase succeeds. Both handlers exit the system. OnExited then hides the shown view,
 * stops the station countdown and, unless _realClose was cleared, records the ad tick and emits
 * HideAdItemEvent. Loaded textures, the UI effect and the station icon are released in
 * OnViewClosed once a view reports it has been hidden, while the top-bar texts are kept current
 * through events that are registered on startup and removed on exit.
 */
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Game
{
    /// <summary>
    /// Only one of the two views is opened per startup, but neither view reference is cleared, so
    /// each view is created once and refreshed on later startups.
    /// </summary>
    public class AdViewController : Controller
    {
        /// <summary>
        /// These model references are fetched again in every OnStartup.
        /// </summary>
        AdModel _adModel;
        InComeModel _inComeModel;
        PrisonModel _prisonModel;
        SceneModel _sceneModel;

        UIAdView _uiAdView;

        /// <summary>
        /// The amount granted by the free, video path. It is read from AdModel.GetAdReward on every
        /// view fill and set back to 0 after either path pays out. For Patients rewards it is a
        /// patient count, cast to uint for CallCar.
        /// </summary>
        long _adIncome = 0;
        /// <summary>
        /// The amount granted by the diamond path. It starts equal to _adIncome and is replaced by
        /// the CheckAdReward award for cash and skip-night rewards; for cash it is never allowed
        /// below _adIncome.
        /// </summary>
        long _diamondIncome = 0;
        uint _adId;
        /// <summary>
        /// This is None while the general ad view is filled and StationBus while the cash-station
        /// view is filled. It decides whether Patients claims need an ad bus on the map and which
        /// diamond price GetMaxReward charges, and it is passed on to CallCar.
        /// </summary>
        eBusType _busType = eBusType.None;
        /// <summary>
        /// Reset to true on each startup. The btn_close button and NotifyHideAdView set it to
        /// false, which makes OnExited skip SetAdTick and HideAdItemEvent; btn_realClose and both
        /// successful claims leave it true.
        /// </summary>
        bool _realClose = true;
        /// <summary>
        /// Kept so that LoadEffect can free an earlier effect before creating a new one, and
        /// OnViewClosed can free it after the ad view hides.
        /// </summary>
        Framework.Effect _effect;
        readonly string _effectPath = "Effect/Prefabs/eff_UI005.prefab";

        UICashStationView _uiCashStationView;

        /// <summary>
        /// Non-null only while the daily-limit countdown on the station's video button runs. Start
        /// and Stop use this null check to keep at most one ticker.
        /// </summary>
        TimeTickInfo _adStationTick;

        /// <summary>
        /// Path of the station icon currently loaded. It is set only after a load succeeds, so
        /// ClearAdIcon releases only an asset that actually arrived.
        /// </summary>
        string _adIcon = null;

        /// <summary>
        /// Unlike the top-bar events, these handlers are not unregistered in OnExited, so
        /// OnViewClosed can still react to the hide that OnExited requests.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(SomeViewStatusChange), OnViewClosed);
            EventEmitter.Register(typeof(HomepageAdItemChangeEvent), NotifyHideAdView);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);

            // The startup parameter is the tAD id. Ids 4 and 5 open the cash-station view; every
            // other id opens the general ad view.
            _adId = (uint)startupParam;
            _inComeModel = GamePlayer.GetModel<InComeModel>();
            _adModel = GamePlayer.GetModel<AdModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _realClose = true;

            switch (_adId)
            {
                case 4:
                    OpenCashStationView();
                    break;
                case 5:
                    OpenCashStationView();
                    break;
                default:
                    OpenAdView();
                    break;
            }

            // Registered on every startup and removed in OnExited, so each startup and exit pair
            // leaves no extra handlers behind.
            RegisterTopUiEvent();
        }

        /// <summary>
        /// Creation is asynchronous. The view reference is assigned only in the callback, and
        /// InitAdView runs only there, so button handlers are attached once per view instance while
        /// later opens go straight to ShowAdView.
        /// </summary>
        void OpenAdView()
        {
            if (_uiAdView != null)
            {
                ShowAdView();
                return;
            }
            UIManager.CreateView(eVIEW_ID.AD_VIEW, (View view) =>
            {
                _uiAdView = view as UIAdView;
                InitAdView();
                ShowAdView();
            });
        }

        void InitAdView()
        {
            // The real close keeps _realClose true, so OnExited records the ad tick and emits
            // HideAdItemEvent for this ad.
            _uiAdView.btn_realClose.onPointerClick += (EventAdaptor _, PointerEventData _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.AdViewController);
            };

            // The plain close clears _realClose first, so the exit only hides the view and leaves
            // the ad tick and the homepage item untouched.
            _uiAdView.btn_close.onPointerClick += (EventAdaptor _, PointerEventData _) =>
            {
                _realClose = false;
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.AdViewController);
            };

            // Both claim buttons share their handlers with the station view; the handlers read
            // _busType to tell which view is asking.
            _uiAdView.btn_iconLang.onPointerClick += GetAdReward;

            _uiAdView.btn_diamond.onPointerClick += GetMaxReward;

            // Opens the shop at frame 0 only when the shop is not already open.
            _uiAdView.btn_noAd.onPointerClick += (EventAdaptor _, PointerEventData _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    ControllerManager.OpenSystem(SystemEntry.ShopController, 0);
                }
            };
        }

        /// <summary>
        /// Counts a display in AdModel, then fills every text from the tAD row for _adId and the
        /// current scene. _busType is reset to None because an earlier station startup may have
        /// left it as StationBus.
        /// </summary>
        void ShowAdView()
        {
            _adModel.AddShowAdTimes(_adId);

            var adCfg = Table<tAD>.FindItemByID(_adId);
            var itemCfg = Table<tItem>.FindItemByID(adCfg.rewardId);

            // Both payouts start from the ad reward; the branches below may raise or replace the
            // diamond one.
            _adIncome = _adModel.GetAdReward(_adId).reward;
            _diamondIncome = _adIncome;
            _busType = eBusType.None;

            _uiAdView.langtx_adName.lang = adCfg.eventName;

            // Icons load asynchronously, and each loaded path is kept in _textures so
            // ClearTextures can release it after the view hides. TryAdd keeps the existing entry,
            // so a path that is loaded twice or shared by both icons is listed once.
            LoaderMgr.LoadAsync(adCfg.bigIcon, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
            {
                if (obj != null)
                {
                    Texture2D texture = obj as Texture2D;
                    _textures.TryAdd(adCfg.bigIcon, texture);
                    _uiAdView.raw_icon.texture = texture;
                }
            });
            LoaderMgr.LoadAsync(itemCfg.big_icon, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
            {
                if (obj != null)
                {
                    Texture2D texture = obj as Texture2D;
                    _textures.TryAdd(itemCfg.big_icon, texture);
                    _uiAdView.raw_rewardIcon.texture = texture;
                }
            });
            _uiAdView.img_diamondAward.sprite = Framework.AtlasMgr.GetSprite(_uiAdView.ViewName, adCfg.diamondIcon);
            _uiAdView.btn_iconLang.enabled = true;

            var sceneId = GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId;

            _uiAdView.img_rewardIcon.sprite = Framework.AtlasMgr.GetSprite(itemCfg.icon);
            // Worked cash case: with _adIncome 500 and a CheckAdReward award of 300,
            // _diamondIncome becomes 500; with an award of 800 it becomes 800. Skip-night rewards
            // take the award without that floor. Patients keep _diamondIncome equal to _adIncome
            // and show a fixed text with the full-bus price.
            if (adCfg.rewardType == eAdRewardType.Currency)
            {
                if (adCfg.rewardId == BagController.GetCashSourceId())
                {
                    _uiAdView.tx_loanValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _adIncome);
                    (uint showId, long adaward) = _adModel.CheckAdReward(_adId, adCfg.GetDiamondAwards(sceneId), adCfg.GetDiamondLimitMin(sceneId), true);
                    _diamondIncome = adaward;
                    // Keeps the diamond payout from ever being lower than the video payout.
                    if (_diamondIncome < _adIncome)
                    {
                        _diamondIncome = _adIncome;
                    }
                    _uiAdView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
                    _uiAdView.tx_diamondAward.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _diamondIncome);
                }
                else
                {
                    _uiAdView.tx_loanValue.text = $"+{_adIncome}";
                }
                _uiAdView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
            }
            else if (adCfg.rewardType == eAdRewardType.SkipNights)
            {
                _uiAdView.tx_loanValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _adIncome);
                (uint showId, long adaward) = _adModel.CheckAdReward(_adId, adCfg.GetDiamondAwards(sceneId), adCfg.GetDiamondLimitMin(sceneId), true);
                _uiAdView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
                _diamondIncome = adaward;
                _uiAdView.tx_diamondAward.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _diamondIncome);
            }
            else if (adCfg.rewardType == eAdRewardType.Patients)
            {
                _uiAdView.tx_loanValue.text = $"+{_adIncome}";
                _uiAdView.tx_diamondAward.text = LanguageUtility.ToWords(40515);
                // The price shown here is GetFullBusDiamond, the same value GetMaxReward charges
                // from this view, because _busType is None.
                _uiAdView.tx_payDiamond.text = LanguageUtility.ToFontNumber(_prisonModel.GetFullBusDiamond().ToString());
            }
            _uiAdView.tx_noAdCost.text = LanguageUtility.ToWords(40003);

            // The diamond button and its bubble are hidden each time this view is filled, so only
            // the video button and the real close are offered.
            _uiAdView.go_light.SetActivate(adCfg.rewardType != eAdRewardType.SkipNights);
            _uiAdView.btn_realClose.gameObject.SetActivate(true);
            _uiAdView.go_diaBubble.SetActivate(false);
            _uiAdView.btn_diamond.gameObject.SetActivate(false);

            // ShowView and the effect run only when the view is not yet shown, so refilling a
            // shown view does not stack effects.
            if (!_uiAdView.IsShowed)
            {
                UIManager.ShowView(_uiAdView.Uuid);
                LoadEffect();
            }

            // SetTop runs after ShowView because it only fills views whose IsShowed flag is set.
            SetTop(adCfg);
        }

        /// <summary>
        /// Pays the free reward after a rewarded video. The pressed button is disabled first so
        /// repeated taps cannot start a second video, and it is enabled again in the video
        /// callback, whatever the result.
        /// </summary>
        void GetAdReward(EventAdaptor adaptor, PointerEventData data)
        {
            AudioT.PlayGeneralAudio(4, AudioChannel.Ui);

            adaptor.enabled = false;
            var adCfg = Table<tAD>.FindItemByID(_adId);
            // A Patients claim away from the station needs an ad bus that exists and is not
            // exiting; otherwise a tip is shown and no video is played.
            if (adCfg.rewardType == eAdRewardType.Patients && _busType != eBusType.StationBus)
            {
                var adBus = _adModel.GetAdCarByType<EntityAdBus>();
                if (adBus == null || adBus.IsExiting)
                {
                    Tips.ShowTips(LanguageUtility.ToWords(40523));
                    return;
                }
            }
            NativeExtension.PlayRewardAd("1001", $"视频广告id{_adId}", (callback) =>
            {
                // A false callback skips every grant and leaves the stored amounts unchanged.
                if (callback)
                {
                    _adModel.GetAdSuccess(_adId);

                    if (adCfg.rewardType == eAdRewardType.Currency)
                    {
                        BagController.AddItem(ItemChangeWay.Ad, adCfg.rewardId, _adIncome, EShowType.FlyIcon);
                    }
                    else if (adCfg.rewardType == eAdRewardType.Patients)
                    {
                        // The ad reward is a patient count, cast to uint for CallCar; the tip
                        // shows the same number.
                        _prisonModel.CallCar(false, (uint)_adIncome, _busType);
                        Tips.ShowTips(string.Format(LanguageUtility.ToWords(40514), _adIncome));
                    }
                    else if (adCfg.rewardType == eAdRewardType.SkipNights)
                    {
                        // The skip length comes from global row 30010. Afterwards the cash amount
                        // is added, and each open bath room gets ChangeProductNum with the
                        // laundry's product item and that room's maximum, but only when a laundry
                        // exists and is open.
                        var mMinutes = Table<tGlobal>.FindItemByID(30010).intValue;
                        GameTimerManager.Instance.SetCustomSceneTime(mMinutes);
                        BagController.AddItem(ItemChangeWay.Ad, BagController.GetCashSourceId(), _adIncome, EShowType.FlyIcon);
                        EntityRoom laundry = EntityManager.GetEntityRoomByType(eRoomType.Laundry);
                        if (laundry != null && laundry.RoomData.state == BuildStates.Open)
                        {
                            var bathRoomList = EntityManager.GetEntitysRoomByType(eRoomType.BathRoom);
                            if (bathRoomList != null)
                            {
                                uint itemId = laundry.RoomData.productItemId;
                                var roomModel = GamePlayer.MainPlayer.GetModel(typeof(RoomModel)) as RoomModel;
                                foreach (var bathRoom in bathRoomList)
                                {
                                    if (bathRoom.RoomData.state == BuildStates.Open)
                                    {
                                        roomModel.ChangeProductNum(bathRoom.RoomData.roomId, itemId, false, roomModel.GetRoomItemMax(bathRoom.RoomData.roomId));
                                    }
                                }
                            }
                        }
                    }
                    // The exit comes before the reset. _realClose is still true here unless a hide
                    // event cleared it, so OnExited records the tick and hides the homepage item.
                    // The stored reward is then zeroed both in the field and in AdModel.
                    ControllerManager.ExitSystem(SystemEntry.AdViewController);
                    _adIncome = 0;
                    _adModel.SetAdReward(_adId, 0, 0);
                    AudioT.PlayGeneralAudio(5, AudioChannel.Ui);
                    EventCollection.GetAdRewardEvent.eAdRewardType = adCfg.rewardType;
                    EventEmitter.Emit(EventCollection.GetAdRewardEvent);
                }
                // Runs on success and on failure alike, after any exit above.
                adaptor.enabled = true;
            });
        }

        /// <summary>
        /// Pays the diamond reward instead of a video. It applies the same ad-bus check as
        /// GetAdReward, works out the price, and tries the purchase. On success it grants the
        /// reward by type; on failure it offers a jump to the diamond shop. An analytics event is
        /// sent in both cases.
        /// </summary>
        void GetMaxReward(EventAdaptor adaptor, PointerEventData data)
        {
            AudioT.PlayGeneralAudio(4, AudioChannel.Ui);

            var adCfg = Table<tAD>.FindItemByID(_adId);
            if (adCfg.rewardType == eAdRewardType.Patients && _busType != eBusType.StationBus)
            {
                var adBus = _adModel.GetAdCarByType<EntityAdBus>();
                if (adBus == null || adBus.IsExiting)
                {
                    Tips.ShowTips(LanguageUtility.ToWords(40523));
                    return;
                }
            }
            var sceneId = GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId;
            long diamond = 0;
            // Price rule: a Patients reward away from the station costs GetFullBusDiamond. Every
            // other case, including Patients at the station, costs the tAD diamond price for the
            // current scene.
            if (adCfg.rewardType == eAdRewardType.Patients)
            {
                if (_busType != eBusType.StationBus)
                {
                    diamond = _prisonModel.GetFullBusDiamond();
                }
                else
                {
                    diamond = adCfg.GetDiamond(sceneId);
                }
            }
            else
            {
                diamond = adCfg.GetDiamond(sceneId);
            }
            // Only a true result grants anything; a false result leads to the shop prompt below.
            var result = BagController.TryPurchase(ItemChangeWay.Ad, BagController.GetDiamondSourceId(), diamond);
            if (result)
            {
                switch (adCfg.rewardType)
                {
                    case eAdRewardType.Currency:
                        BagController.AddItem(ItemChangeWay.Ad, adCfg.rewardId, _diamondIncome, EShowType.FlyIcon);
                        break;
                    case eAdRewardType.Patients:
                        // At the station the count is the stored ad reward. Elsewhere it is
                        // recomputed by GetNextPatientCount, so it can differ from the number
                        // shown as the ad reward.
                        uint patientCount = 0;
                        if (_busType == eBusType.StationBus)
                        {
                            patientCount = (uint)_adIncome;
                            _prisonModel.CallCar(false, patientCount, _busType);
                        }
                        else
                        {
                            patientCount = (uint)_prisonModel.GetNextPatientCount(adCfg, false, true);
                            _prisonModel.CallCar(false, patientCount, _busType);
                        }
                        Tips.ShowTips(string.Format(LanguageUtility.ToWords(40514), patientCount));
                        break;
                    case eAdRewardType.SkipNights:
                        // Passes 7 to SetCustomSceneTime and adds _diamondIncome as cash; the
                        // bath-room step that follows matches the video path.
                        GameTimerManager.Instance.SetCustomSceneTime(7);
                        BagController.AddItem(ItemChangeWay.Ad, BagController.GetCashSourceId(), _diamondIncome, EShowType.FlyIcon);
                        EntityRoom laundry = EntityManager.GetEntityRoomByType(eRoomType.Laundry);
                        if (laundry != null && laundry.RoomData.state == BuildStates.Open)
                        {
                            var bathRoomList = EntityManager.GetEntitysRoomByType(eRoomType.BathRoom);
                            if (bathRoomList != null)
                            {
                                uint itemId = laundry.RoomData.productItemId;
                                var roomModel = GamePlayer.MainPlayer.GetModel(typeof(RoomModel)) as RoomModel;
                                foreach (var bathRoom in bathRoomList)
                                {
                                    if (bathRoom.RoomData.state == BuildStates.Open)
                                    {
                                        roomModel.ChangeProductNum(bathRoom.RoomData.roomId, itemId, false, roomModel.GetRoomItemMax(bathRoom.RoomData.roomId));
                                    }
                                }
                            }
                        }
                        break;
                }
                // These are the same closing steps as a successful video: exit with _realClose
                // unchanged, zero the stored reward, play the reward sound, and emit
                // GetAdRewardEvent with the reward type.
                ControllerManager.ExitSystem(SystemEntry.AdViewController);
                _adIncome = 0;
                _adModel.SetAdReward(_adId, 0, 0);
                AudioT.PlayGeneralAudio(5, AudioChannel.Ui);
                EventCollection.GetAdRewardEvent.eAdRewardType = adCfg.rewardType;
                EventEmitter.Emit(EventCollection.GetAdRewardEvent);
            }
            else
            {
                var tItem = Table<tItem>.FindItemByID(BagController.GetDiamondSourceId());
                // The button on this tip calls DoShopJumpToDiamond.
                Tips.ShowBtnTips(LanguageUtility.ToWords(41502), string.Format(LanguageUtility.ToWords(41505), LanguageUtility.ToWords(tItem.name)), tItem.icon, DoShopJumpToDiamond, true, LanguageUtility.ToWords(41506));
            }
            // The result code is 1 on success and 2 on failure. For a reward type whose integer
            // value is 2 and a failed purchase, the payload is
            // {"diamond_type":2,"diamond_result":2}.
            var be = result ? 1 : 2;
            GameAnalytics.NewBusinessEvent("diamond_button", "{\"diamond_type\":" + (int)adCfg.rewardType + ",\"diamond_result\":" + be + "}");
        }

        /// <summary>
        /// If the shop is open, it is asked to jump to frame 42200 through InShopJumpEvent;
        /// otherwise it is opened with 42200 as its startup parameter.
        /// </summary>
        void DoShopJumpToDiamond(EventAdaptor e, PointerEventData p)
        {
            if (ControllerManager.SystemIsOpened(SystemEntry.ShopController))
            {
                EventCollection.InShopJumpEvent.frameId = 42200;
                EventEmitter.Emit(EventCollection.InShopJumpEvent);
            }
            else
            {
                ControllerManager.OpenSystem(SystemEntry.ShopController, 42200);
            }
        }

        /// <summary>
        /// Keys are the asset paths loaded for the general ad view; ClearTextures releases every
        /// key and empties the map.
        /// </summary>
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        /// <summary>
        /// The texture slots are cleared before the assets are released, so the raw images do not
        /// keep a released texture.
        /// </summary>
        void ClearTextures()
        {
            _uiAdView.raw_icon.texture = null;
            _uiAdView.raw_rewardIcon.texture = null;
            foreach (var pair in _textures)
            {
                LoaderMgr.ReleaseAsset(pair.Key);
            }
            _textures.Clear();
        }

        /// <summary>
        /// Stops the countdown without its end callback, so RefreshCashStationView is not run for a
        /// view that is about to hide. Each view that is shown gets hidden, and the tick and
        /// HideAdItemEvent are issued for it only while _realClose is true.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            UnRegisterTopUiEvent();
            StopAdStationTick(false);
            if (_uiAdView != null && _uiAdView.IsShowed)
            {
                if (_realClose)
                {
                    _adModel.SetAdTick(_adId);
                    EventCollection.HideAdItemEvent.adId = _adId;
                    EventEmitter.Emit(EventCollection.HideAdItemEvent);
                }
                UIManager.HideView(_uiAdView.Uuid);
            }
            if (_uiCashStationView != null && _uiCashStationView.IsShowed)
            {
                if (_realClose)
                {
                    _adModel.SetAdTick(_adId);
                    EventCollection.HideAdItemEvent.adId = _adId;
                    EventEmitter.Emit(EventCollection.HideAdItemEvent);
                }
                UIManager.HideView(_uiCashStationView.Uuid);
            }
        }

        /// <summary>
        /// Closes the general ad view when the homepage reports this ad's item as not shown. Each
        /// guard returns early: the view is missing or hidden, the event is another type, the ad id
        /// differs, or isShow is true. Clearing _realClose keeps the exit from recording the tick
        /// or emitting HideAdItemEvent.
        /// </summary>
        void NotifyHideAdView(Event @event)
        {
            if (_uiAdView == null || !_uiAdView.IsShowed)
            {
                return;
            }
            if (@event is not HomepageAdItemChangeEvent e)
            {
                return;
            }
            if (e.adId != _adId)
            {
                return;
            }
            if (e.isShow)
            {
                return;
            }
            _realClose = false;
            if (ControllerManager.SystemIsOpened(SystemEntry.AdViewController))
            {
                ControllerManager.ExitSystem(SystemEntry.AdViewController);
            }
        }

        /// <summary>
        /// Only Currency rewards get the effect. Any existing effect is freed first, and the new
        /// one is attached under the ad view root in the async callback.
        /// </summary>
        void LoadEffect()
        {
            var cfgAd = Table<tAD>.FindItemByID(_adId);
            if (cfgAd.rewardType != eAdRewardType.Currency)
            {
                return;
            }
            if (_effect != null)
            {
                _effect.Free();
                _effect = null;
            }
            EffectManager.CreateEffect(_effectPath, LayerDefine.UI, LoaderMgr.Priority.EFFECT, false, true, false, true, (effect) =>
            {
                if (effect != null)
                {
                    _effect = effect;
                    effect.transform.Attach(_uiAdView.ViewRoot.transform);
                    effect.Play();
                }
            });
        }

        /// <summary>
        /// Releases resources once a view is hidden. The ad view frees its effect and textures, and
        /// the station view releases its icon; other view ids and statuses are ignored.
        /// </summary>
        private void OnViewClosed(Event @event)
        {
            if (@event is SomeViewStatusChange someViewStatusChange)
            {
                if (someViewStatusChange.ViewId == eVIEW_ID.AD_VIEW && someViewStatusChange.status == SomeViewStatusChange.Status.Hided)
                {
                    if (_effect != null)
                    {
                        _effect.Free();
                        _effect = null;
                    }
                    ClearTextures();
                }
                if (someViewStatusChange.ViewId == eVIEW_ID.CASHSTATION_VIEW && someViewStatusChange.status == SomeViewStatusChange.Status.Hided)
                {
                    ClearAdIcon();
                }
            }
        }

        /// <summary>
        /// Follows the same create-once pattern as OpenAdView: on the first open the handlers are
        /// attached before the first refresh.
        /// </summary>
        void OpenCashStationView()
        {
            if (_uiCashStationView != null)
            {
                RefreshCashStationView();
                return;
            }
            UIManager.CreateView(eVIEW_ID.CASHSTATION_VIEW, (View view) =>
            {
                _uiCashStationView = view as UICashStationView;
                InitCashStationView();
                RefreshCashStationView();
            });
        }

        /// <summary>
        /// This view has no plain close that clears _realClose, so closing it with btn_close
        /// records the tick in OnExited.
        /// </summary>
        void InitCashStationView()
        {
            _uiCashStationView.btn_close.onPointerClick += (EventAdaptor _, PointerEventData _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.AdViewController);
            };

            _uiCashStationView.btn_iconLang.onPointerClick += GetAdReward;

            _uiCashStationView.btn_diamond.onPointerClick += GetMaxReward;

            _uiCashStationView.btn_noAd.onPointerClick += (EventAdaptor _, PointerEventData _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                {
                    ControllerManager.OpenSystem(SystemEntry.ShopController, 0);
                }
            };
        }

        /// <summary>
        /// Rebuilds the station view. It is also the ticker's end callback, so it can run while the
        /// view is already shown. It loads the icon, counts a display, fills the amounts and
        /// description, sets the video button from the daily limit, and hides both buttons when
        /// there is nothing to claim.
        /// </summary>
        void RefreshCashStationView()
        {
            LoadAdIcon();
            _adModel.AddShowAdTimes(_adId);

            var adCfg = Table<tAD>.FindItemByID(_adId);
            var itemCfg = Table<tItem>.FindItemByID(adCfg.rewardId);

            _adIncome = _adModel.GetAdReward(_adId).reward;
            _diamondIncome = _adIncome;
            // In station mode, Patients claims skip the ad-bus check and GetMaxReward charges the
            // tAD price.
            _busType = eBusType.StationBus;
            _uiCashStationView.langtx_adName.lang = adCfg.eventName;

            _uiCashStationView.img_diamondAward.sprite = Framework.AtlasMgr.GetSprite(_uiCashStationView.ViewName, adCfg.diamondIcon);
            _uiCashStationView.btn_iconLang.enabled = true;

            var sceneId = GamePlayer.GetModel<SceneModel>().CurSceneData.sceneId;
            if (adCfg.rewardType == eAdRewardType.Currency)
            {
                _uiCashStationView.img_rewardIcon.sprite = Framework.AtlasMgr.GetSprite(itemCfg.icon);
                if (adCfg.rewardId == BagController.GetCashSourceId())
                {
                    _uiCashStationView.tx_loanValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _adIncome);
                    (uint showId, long adaward) = _adModel.CheckAdReward(_adId, adCfg.GetDiamondAwards(sceneId), adCfg.GetDiamondLimitMin(sceneId), true);
                    _diamondIncome = adaward;
                    if (_diamondIncome < _adIncome)
                    {
                        _diamondIncome = _adIncome;
                    }
                    _uiCashStationView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
                    _uiCashStationView.tx_diamondAward.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _diamondIncome);
                    _uiCashStationView.langtx_stationDesc.lang = 40004;
                }
                else
                {
                    _uiCashStationView.tx_loanValue.text = $"+{_adIncome}";
                    _uiCashStationView.langtx_stationDesc.lang = 99999;
                }
                _uiCashStationView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
            }
            else if (adCfg.rewardType == eAdRewardType.SkipNights)
            {
                _uiCashStationView.tx_loanValue.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _adIncome);
                (uint showId, long adaward) = _adModel.CheckAdReward(_adId, adCfg.GetDiamondAwards(sceneId), adCfg.GetDiamondLimitMin(sceneId), true);
                _uiCashStationView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
                _diamondIncome = adaward;
                _uiCashStationView.tx_diamondAward.text = tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, _diamondIncome);
                _uiCashStationView.langtx_stationDesc.lang = 99999;
            }
            else if (adCfg.rewardType == eAdRewardType.Patients)
            {
                _uiCashStationView.img_rewardIcon.sprite = Framework.AtlasMgr.GetSprite(itemCfg.icon);
                _uiCashStationView.tx_loanValue.text = $"+{_adIncome}";
                _uiCashStationView.tx_payDiamond.text = LanguageUtility.ToFontNumber(adCfg.GetDiamond(sceneId).ToString());
                // Both amounts show the same number, because _diamondIncome stays equal to
                // _adIncome for Patients.
                _uiCashStationView.tx_diamondAward.text = $"+{_diamondIncome}";
                _uiCashStationView.langtx_stationDesc.lang = 40005;
            }
            _uiCashStationView.tx_noAdCost.text = LanguageUtility.ToWords(40003);

            var btnImage = _uiCashStationView.btn_iconLang.GetComponent<UnityEngine.UI.Image>();

            // CheckAdTimesReset runs before IsShowAdMax, so the limit is judged on the counts
            // after any reset.
            _adModel.CheckAdTimesReset(_adId);
            // At the limit, the button is disabled, its label shows the formatted seconds
            // remaining in the day, and the ticker is started to update it. Below the limit, the
            // label shows the success count over eventLimit, for example (2/5), at reduced size.
            if (_adModel.IsShowAdMax(_adId))
            {
                _uiCashStationView.btn_iconLang.enabled = false;
                _uiCashStationView.langtx_iconLang.text = DateTimeExtensions.FormatNum(DateTimeExtensions.NowSeconds().RemainSecondsOfDay());
                btnImage.ToGrey(false);
                StartAdStationTick();
            }
            else
            {
                _uiCashStationView.langtx_iconLang.text = $"{LanguageUtility.ToWords(40001)}\n<size=60%>({_adModel.GetAdSuccessTimes(_adId)}/{adCfg.eventLimit})</size>";
                _uiCashStationView.btn_iconLang.enabled = true;
                btnImage.ToGrey(true);
            }

            // A Patients reward with nothing to claim, or with the station bus already active,
            // hides both claim buttons and shows two status texts. The active-bus message wins
            // when both conditions hold.
            if (adCfg.rewardType == eAdRewardType.Patients && (_adIncome == 0 || _prisonModel.StationBusActive()))
            {
                _uiCashStationView.btn_iconLang.gameObject.SetActivate(false);
                _uiCashStationView.btn_diamond.gameObject.SetActivate(false);
                _uiCashStationView.tx_nullPatient.gameObject.SetActivate(true);
                _uiCashStationView.tx_nullPatient1.gameObject.SetActivate(true);

                if (_prisonModel.StationBusActive())
                {
                    _uiCashStationView.tx_nullPatient.text = LanguageUtility.ToWords(40521);
                    _uiCashStationView.tx_nullPatient1.text = LanguageUtility.ToWords(40521);
                    _uiCashStationView.tx_nullPatient.color = GameKits.GetColor("#a9ff70");
                    _uiCashStationView.tx_nullPatient1.color = GameKits.GetColor("#a9ff70");
                }
                else
                {
                    _uiCashStationView.tx_nullPatient.text = LanguageUtility.ToWords(40522);
                    _uiCashStationView.tx_nullPatient1.text = LanguageUtility.ToWords(40522);
                    _uiCashStationView.tx_nullPatient.color = GameKits.GetColor("#E75252");
                    _uiCashStationView.tx_nullPatient1.color = GameKits.GetColor("#E75252");
                }
            }
            else
            {
                _uiCashStationView.btn_iconLang.gameObject.SetActivate(true);
                _uiCashStationView.btn_diamond.gameObject.SetActivate(true);
                _uiCashStationView.tx_nullPatient.gameObject.SetActivate(false);
                _uiCashStationView.tx_nullPatient1.gameObject.SetActivate(false);
            }

            if (!_uiCashStationView.IsShowed)
            {
                UIManager.ShowView(_uiCashStationView.Uuid);
            }

            SetTop(adCfg);
        }

        /// <summary>
        /// Started only when no ticker is running, so repeated refreshes at the limit keep a single
        /// ticker. UpdateBtnTime serves as both tick callbacks, and RefreshOnTickEnd is the end
        /// callback.
        /// </summary>
        void StartAdStationTick()
        {
            if (_adStationTick == null)
            {
                _adStationTick = TimerMgr.StartTimeTick(0, UpdateBtnTime, UpdateBtnTime, RefreshOnTickEnd, int.MaxValue, GameTimerManager.Instance.TimeScale);
            }
        }

        /// <summary>
        /// runEndCallBack defaults to true, so stopping from UpdateBtnTime rebuilds the view
        /// through RefreshOnTickEnd; OnExited passes false instead. The field is cleared after
        /// cancelling so a later StartAdStationTick can create a new ticker.
        /// </summary>
        void StopAdStationTick(bool runEndCallBack = true)
        {
            if (_adStationTick != null)
            {
                TimerMgr.CancelTicker(_adStationTick.TickId, runEndCallBack);
                _adStationTick = null;
            }
        }

        void RefreshOnTickEnd(TickInfoBase tick)
        {
            RefreshCashStationView();
        }

        /// <summary>
        /// While the limit still holds, each tick rechecks resets and rewrites the countdown. Once
        /// a reset lifts the limit, the ticker stops and its end callback refreshes the whole view.
        /// </summary>
        void UpdateBtnTime(TickInfoBase tick)
        {
            if (_adModel.IsShowAdMax(_adId))
            {
                _adModel.CheckAdTimesReset(_adId);
                _uiCashStationView.langtx_iconLang.text = DateTimeExtensions.FormatNum(DateTimeExtensions.NowSeconds().RemainSecondsOfDay());
            }
            else
            {
                StopAdStationTick();
            }
        }

        /// <summary>
        /// On whichever view is shown, displays the money background only for Currency and the
        /// patient and graduation backgrounds only for Patients, then refreshes all three top
        /// values.
        /// </summary>
        void SetTop(tAD adCfg)
        {
            if (_uiAdView != null && _uiAdView.IsShowed)
            {
                _uiAdView.go_moneyBg.SetActivate(adCfg.rewardType == eAdRewardType.Currency);
                _uiAdView.go_patientBg.SetActivate(adCfg.rewardType == eAdRewardType.Patients);
                _uiAdView.go_graduationBg.SetActivate(adCfg.rewardType == eAdRewardType.Patients);
            }
            if (_uiCashStationView != null && _uiCashStationView.IsShowed)
            {
                _uiCashStationView.go_moneyBg.SetActivate(adCfg.rewardType == eAdRewardType.Currency);
                _uiCashStationView.go_patientBg.SetActivate(adCfg.rewardType == eAdRewardType.Patients);
                _uiCashStationView.go_graduationBg.SetActivate(adCfg.rewardType == eAdRewardType.Patients);
            }

            RefreshMoney();
            RefreshPatient();
            RefreshIncome();
        }

        /// <summary>
        /// Each refresh writes only to views that exist and are shown, so these handlers do nothing
        /// while no view is visible.
        /// </summary>
        void RefreshMoney()
        {
            if (_uiAdView != null && _uiAdView.IsShowed)
            {
                _uiAdView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, BagController.GetCashNum());
            }
            if (_uiCashStationView != null && _uiCashStationView.IsShowed)
            {
                _uiCashStationView.tx_money.text = tAttribute.AttributeValueConverToString(Attributes.AddCash, BagController.GetCashNum());
            }
        }


        void RefreshIncome()
        {
            if (_uiAdView != null && _uiAdView.IsShowed)
            {
                _uiAdView.tx_income.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inComeModel.TotalInCome);
            }
            if (_uiCashStationView != null && _uiCashStationView.IsShowed)
            {
                _uiCashStationView.tx_income.text = tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, _inComeModel.TotalInCome);
            }
        }

        /// <summary>
        /// The optional event parameter lets this method be registered as an event handler and also
        /// be called directly from SetTop. The graduation text is Item4 of the current scene's
        /// patient record.
        /// </summary>
        void RefreshPatient(Event @event = null)
        {
            var patientCount = _prisonModel.GetTotalPrisonCount();
            if (_uiAdView != null && _uiAdView.IsShowed)
            {
                _uiAdView.tx_patient.text = $"{patientCount}/{_sceneModel.GetBedCount()}";
                _uiAdView.tx_graduation.text = _sceneModel.GetScenePatientRecordForMat(_sceneModel.CurSceneCfg.id).Item4.ToString();
            }
            if (_uiCashStationView != null && _uiCashStationView.IsShowed)
            {
                _uiCashStationView.tx_patient.text = $"{patientCount}/{_sceneModel.GetBedCount()}";
                _uiCashStationView.tx_graduation.text = _sceneModel.GetScenePatientRecordForMat(_sceneModel.CurSceneCfg.id).Item4.ToString();
            }
        }

        /// <summary>
        /// Must stay in step with UnRegisterTopUiEvent; a handler added here without its removal
        /// there stays registered after exit.
        /// </summary>
        void RegisterTopUiEvent()
        {
            EventEmitter.Register(typeof(PatientCheckDoneEvent), RefreshPatient);
            EventEmitter.Register(typeof(PrisonGraduateEvent), RefreshPatient);
            EventEmitter.Register(typeof(BagItemUpdateEvent), NotifyRefreshCurrency);
            EventEmitter.Register(typeof(BagItemNumChangeEvent), NotifyRefreshCurrency);
            EventEmitter.Register(typeof(InComeChangeEvent), NotifyRefreshInCome);
        }

        void UnRegisterTopUiEvent()
        {
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent), RefreshPatient);
            EventEmitter.Unregister(typeof(PrisonGraduateEvent), RefreshPatient);
            EventEmitter.Unregister(typeof(BagItemUpdateEvent), NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(BagItemNumChangeEvent), NotifyRefreshCurrency);
            EventEmitter.Unregister(typeof(InComeChangeEvent), NotifyRefreshInCome);
        }

        /// <summary>
        /// Only changes to the cash item refresh the money text; other items are ignored.
        /// </summary>
        void NotifyRefreshCurrency(Event @event)
        {
            if (@event is BagItemUpdateEvent updateEvent && updateEvent.itemId == BagController.GetCashSourceId())
            {
                RefreshMoney();
            }
            if (@event is BagItemNumChangeEvent numEvent && numEvent.Items.Key == BagController.GetCashSourceId())
            {
                RefreshMoney();
            }
        }

        void NotifyRefreshInCome(Event @event)
        {
            RefreshIncome();
        }

        /// <summary>
        /// The previous icon is released before the new load starts, and the path is stored only
        /// once the texture arrives and is applied at its native size.
        /// </summary>
        void LoadAdIcon()
        {
            var adCfg = Table<tAD>.FindItemByID(_adId);

            ClearAdIcon();
            LoaderMgr.LoadAsync(adCfg.bigIcon, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
            {
                if (obj != null)
                {
                    Texture2D texture = obj as Texture2D;
                    _uiCashStationView.raw_icon.texture = texture;
                    _uiCashStationView.raw_icon.SetNativeSize();
                    _adIcon = adCfg.bigIcon;
                }
            });
        }

        /// <summary>
        /// Guarded by _adIcon, so a second call, or a call before any load has finished, releases
        /// nothing.
        /// </summary>
        void ClearAdIcon()
        {
            if (_adIcon != null)
            {
                _uiCashStationView.raw_icon.texture = null;
                LoaderMgr.ReleaseAsset(_adIcon);
                _adIcon = null;
            }
        }
    }
}
