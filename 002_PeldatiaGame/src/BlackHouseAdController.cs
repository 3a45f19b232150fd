/*
 * Runs a popup that releases one room, whose id is the integer passed to OnStartup, in one of
 * three ways: paying a diamond cost, watching a reward video, or being sent to the shop. The view
 * is created on the first startup, and its buttons are wired inside the creation callback. Later
 * startups only show the view again, so the handlers read _roomId when they fire. Each release
 * path sets blackRoomId on the shared ReleaseBlackHousePatient event, emits it, and exits this
 * controller; OnExited then hides the view.
 */
using System;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;


namespace Peldatia.Game
{
    public class BlackHouseAdController : Controller
    {
        /// <summary>
        /// Created lazily on the first OnStartup and kept after exits, so the button handlers are
        /// attached only once.
        /// </summary>
        private UIBlackHouseAdView _uIBlackHouseAdView;
        /// <summary>
        /// Overwritten on every startup and read by the click handlers when they run, so a reused
        /// view releases the latest room.
        /// </summary>
        private uint _roomId;

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // The int parameter is cast to uint, so a negative value wraps, e.g. -1 becomes
            // 4294967295.
            _roomId = (uint)startupParam;
            if (_uIBlackHouseAdView == null)
            {
                UIManager.CreateView(eVIEW_ID.BLACKHOUSEAD_VIEW, (x) =>
                {
                    _uIBlackHouseAdView = (UIBlackHouseAdView)x;
                    _uIBlackHouseAdView.btn_close.onPointerClick += (a, y) =>
                    {
                        ControllerManager.ExitSystem(SystemEntry.BlackHouseAdController);
                    };
                    // The label and the purchase both read global entry 30009. The label is set
                    // once, when the view is created, while each click reads the entry again.
                    _uIBlackHouseAdView.tx_payDiamond.text = Table<tGlobal>.FindItemByID(30009).intValue.ToString();
                    _uIBlackHouseAdView.btn_diamond.onPointerClick += (b, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        long payExpend = Table<tGlobal>.FindItemByID(30009).intValue;
                        //钻石兑换
                        bool isEnough = BagController.TryPurchase(ItemChangeWay.Ad, BagController.GetDiamondSourceId(), payExpend);
                        // The result of TryPurchase chooses the branch. On success the steps match
                        // releaseBlackHouse; on failure a prompt offers DoShopJumpToDiamond as its
                        // button action.
                        if (isEnough)
                        {
                            EventCollection.ReleaseBlackHousePatient.blackRoomId = _roomId;
                            EventEmitter.Emit(EventCollection.ReleaseBlackHousePatient);
                            ControllerManager.ExitSystem(SystemEntry.BlackHouseAdController);
                            Tips.ShowTips(LanguageUtility.ToWords(40519));
                        }
                        else
                        {
                            // Looks up the item for the diamond source id so the prompt can show
                            // its localized name and icon.
                            tItem tItem = Table<tItem>.FindItemByID(BagController.GetDiamondSourceId());
                            Tips.ShowBtnTips(LanguageUtility.ToWords(41502), string.Format(LanguageUtility.ToWords(41505), LanguageUtility.ToWords(tItem.name)), tItem.icon, DoShopJumpToDiamond, true, LanguageUtility.ToWords(41506));
                        }
                        // 钻石兑换
                        GameAnalytics.NewBusinessEvent("diamond_button", $"{{\"diamond_type\":{4},\"diamond_result\":{(isEnough ? 1 : 2)}}}");
                    };
                    _uIBlackHouseAdView.btn_iconLang.onPointerClick += (i, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        // Disabled while the ad is pending so repeated taps cannot start a second
                        // ad; both branches below enable it again.
                        _uIBlackHouseAdView.btn_iconLang.enabled = false;
                        bool isPlayRewardVideo = true;
                        // With guides on, if the guide group from global entry 40011 is not in the
                        // finished list, no ad plays and the room is released for free.
                        if (SystemSetting.Instance.UseGuide)
                        {
                            // 看广告免费解除黑屋
                            if (!GamePlayer.GetModel<GuideModel>().GuideData.finishedGuideGroupIds.Contains(Table<tGlobal>.FindItemByID(40011).intValue))
                            {
                                // 进行中不播放广告
                                isPlayRewardVideo = false;
                            }
                        }

                        if (isPlayRewardVideo)
                        {
                            // The bool from the ad callback decides the release. When it is false
                            // the popup stays open and the button is usable again.
                            NativeExtension.PlayRewardAd("1005", $"视频广告id{1005}", localCallback =>
                            {
                                if (localCallback)
                                {
                                    releaseBlackHouse();
                                }

                                _uIBlackHouseAdView.btn_iconLang.enabled = true;
                            });
                        }
                        else
                        {
                            releaseBlackHouse();

                            _uIBlackHouseAdView.btn_iconLang.enabled = true;
                        }
                    };
                    _uIBlackHouseAdView.btn_noAd.onPointerClick += (n, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        // Opens the shop with parameter 0 only when it is not already open, so a
                        // tap with the shop open does nothing.
                        if (!ControllerManager.SystemIsOpened(SystemEntry.ShopController))
                        {
                            ControllerManager.OpenSystem(SystemEntry.ShopController, 0);
                        }
                    };

                    UIManager.ShowView(_uIBlackHouseAdView.Uuid);
                });
            }
            else
            {
                UIManager.ShowView(_uIBlackHouseAdView.Uuid);
            }
        }
        
        /// <summary>
        /// Targets shop frame 42200. An open shop is told through InShopJumpEvent; otherwise the
        /// shop is opened with that id as its startup parameter.
        /// </summary>
        private void DoShopJumpToDiamond(EventAdaptor e, PointerEventData p)
        {
            if(ControllerManager.SystemIsOpened(SystemEntry.ShopController))
            {
                EventCollection.InShopJumpEvent.frameId= 42200u;
                EventEmitter.Emit(EventCollection.InShopJumpEvent);
            }
            else
            {
                ControllerManager.OpenSystem(SystemEntry.ShopController, 42200);
            }
        }

        /// <summary>
        /// Hides rather than destroys the view, so the next OnStartup reuses it with its handlers
        /// already attached.
        /// </summary>
        public override void OnExited()
        {
            UIManager.HideView(_uIBlackHouseAdView.Uuid);
            base.OnExited();
        }


        /// <summary>
        /// Release path used by the ad and guide branches: sets the room on the shared event object
        /// before emitting it, then exits and shows tip 40519.
        /// </summary>
        private void releaseBlackHouse()
        {
            EventCollection.ReleaseBlackHousePatient.blackRoomId = _roomId;
            EventEmitter.Emit(EventCollection.ReleaseBlackHousePatient);
            ControllerManager.ExitSystem(SystemEntry.BlackHouseAdController);
            Tips.ShowTips(LanguageUtility.ToWords(40519));
        }
    }
}
