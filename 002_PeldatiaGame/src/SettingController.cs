/*
 * Runs the settings screen. On startup it fetches the player's SettingModel once, then builds the
 * settings view on first use or reshows the cached one. Building queries the native exchange state
 * and wires the close, privacy, reset, music, sound and language buttons, then shows the user's
 * open id. Every showing syncs the toggles and audio channels with the saved bgm and sound values,
 * unlocks input, shows the view and turns on the banner ad, which OnExited turns off again.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using DG.Tweening;

namespace Peldatia.Game
{
    public class SettingController : Controller
    {
        /// <summary>
        /// Opened only by the protocol button, which exists only when the game settings enable the
        /// privacy option.
        /// </summary>
        private const string URL = "https://www.privacy-site.example/privacy.html";

        private UISettingView _settingView;
        private SettingModel _settingModel;
        /// <summary>
        /// Filled whenever the native exchange-state query delivers its callback.
        /// </summary>
        private bool _isActiveExchange = false;
        
        /// <summary>
        /// Selects which toggle ChangeToggleState animates.
        /// </summary>
        public enum EMusicSound
        {
            Music,
            Sound
        }

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // The model is looked up once and reused on later startups.
            if (_settingModel == null)
            {
                _settingModel = GamePlayer.MainPlayer.GetModel(typeof(SettingModel)) as SettingModel;
            }

            ShowSettingView();
        }

        private void ShowSettingView()
        {
            if (_settingView == null)
            {
                NativeMgr.Current.GetExchangeState(state =>
                {
                    _isActiveExchange = state;
                });
                UIManager.CreateView(eVIEW_ID.SETTING_VIEW, (view) =>
                {
                    _settingView = (view as UISettingView);
                    _settingView.btn_close.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        ControllerManager.ExitSystem(SystemEntry.SettingController);
                    };
                    // When the privacy option is off, the protocol button is hidden and gets no
                    // handler.
                    if (GameSettingMain.Instance.inSettingPrivacy)
                    {
                        _settingView.btn_protocol.onPointerClick += (x, y) =>
                        {
                            AudioT.PlayGeneralAudio(4u);
                            Application.OpenURL(URL);
                        };
                    }
                    else
                    {
                        
                        Peldatia.Framework.EngineExtensions.SetActivate(_settingView.btn_protocol.gameObject, false);
                    }
                    
                    _settingView.btn_reset.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        // The reset button only opens the confirmation prompt; the data wipe
                        // happens on its sure button.
                        _settingView.go_resetTips.SetActivate(true);
                    };
                    _settingView.btn_closeReset.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        _settingView.go_resetTips.SetActivate(false);
                    };
                    _settingView.btn_sureReset.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4u);
                        // The wipe pauses the game (timescale 0), so no timer would run: the app
                        // leaves as soon as the wipe finishes.
                        GamePlayer.MainPlayer.ClearAllData(()=>
                        {
                            // 重启
                            NativeMgr.Exit(true);
                        });
                    };
                    // The toggle handlers play no click sound here, while the language handler
                    // plays its own.
                    _settingView.musicToggleBtn.Btn.onPointerClick += ChangeBGM;
                    _settingView.soundToggleBtn.Btn.onPointerClick += ChangeSound;
                    _settingView.btn_language.onPointerClick += ChangeLanguage;

                    _settingView.tx_userId.text = "User ID: " + NativeMgr.Current._openId;
                    ShowView();
                });
            }
            else
            {
                ShowView();
            }
        }

        private void ShowView()
        {
            // Values of 0 mean off, but the channels treat anything other than 1 as off, while the
            // toggles treat anything other than 0 as on.
            int bgm = _settingModel.SettingData.bgm;
            int sound = _settingModel.SettingData.sound;

            ChangeToggleState(bgm, EMusicSound.Music);
            ChangeToggleState(sound, EMusicSound.Sound);

            AudioT.SetBgChannelState(bgm == 1);
            AudioT.SetEffectChannelState(sound == 1);
            UIManager.UnlockInput();

            // On the overseas instant-game platform the music and sound rows are hidden, but the channels
            // above are still set from saved data.
            if (NativeMgr.Current.GetNativeTag() == Peldatia.FirmWare.NativeTag.Haiwai)
            {
                _settingView.go_music.SetActivate(false);
                _settingView.go_sound.SetActivate(false);
            }
            
            UIManager.ShowView(_settingView.Uuid);
            // The banner ad stays visible while the view is open and is turned off in OnExited.
            NativeMgr.PlayBannerAd(true);
        }

        private void ChangeBGM(EventAdaptor e, UnityEngine.EventSystems.PointerEventData d)
        {
            // Flips 0 to 1 and any other value to 0, then reads the value back from the model, so
            // the toggle and channel reflect what was actually stored.
            int state = _settingModel.SettingData.bgm == 0 ? 1 : 0;
            _settingModel.SetBgmState(state);
            int newState = _settingModel.SettingData.bgm;
            ChangeToggleState(newState, EMusicSound.Music);
            AudioT.SetBgChannelState(newState == 1);
        }

        private void ChangeSound(EventAdaptor e, UnityEngine.EventSystems.PointerEventData d)
        {
            int state = _settingModel.SettingData.sound == 0 ? 1 : 0;
            _settingModel.SetSoundState(state);
            int newState = _settingModel.SettingData.sound;
            ChangeToggleState(newState, EMusicSound.Sound);
            AudioT.SetEffectChannelState(newState == 1);
        }

        private void ChangeLanguage(EventAdaptor e, UnityEngine.EventSystems.PointerEventData d)
        {
            AudioT.PlayGeneralAudio(4u);
            // Steps to the next language table; after the last one it comes back to the first.
            int index = _settingModel.GetLang() + 1;
            // A false return is taken to mean the index is past the last table. For example, with
            // three tables, index 2 tries 3, fails, and falls back to 0 before the index is saved.
            if (!LanguageData.ChangeLanguage(index))
            {
                index = 0;
                LanguageData.ChangeLanguage(index);
            }
            _settingModel.SetLanguageIndex(index);
        }

        private void ChangeToggleState(int state, EMusicSound type)
        {
            SettingToggleBtn toggleBtn;
            switch (type)
            {
                case EMusicSound.Music:
                    toggleBtn = _settingView.musicToggleBtn;
                    break;
                case EMusicSound.Sound:
                    toggleBtn = _settingView.soundToggleBtn;
                    break;
                default:
                    toggleBtn = _settingView.musicToggleBtn;
                    return;
            }

            float toPosX = 0;
            string spriteName = null;
            if (state == 0)
            {
                toPosX = 0;
                spriteName = "ui_setting_btn_off";
            }
            else
            {
                // On slides the knob to the track's right edge: a track 120 wide and a knob 50
                // wide give x 70, while off slides it to 0.
                toPosX = toggleBtn.RectImg.sizeDelta.x - toggleBtn.BlockRectImg.sizeDelta.x;
                spriteName = "ui_setting_btn_on";
            }

            // The background sprite changes only after the 0.3 second slide completes.
            toggleBtn.BlockRectImg.DOAnchorPosX(toPosX, 0.3f).OnComplete(() =>
            {
                toggleBtn.BgImg.sprite = AtlasMgr.GetSprite(_settingView.ViewName, spriteName);
            });
        }

        public override void OnExited()
        {
            base.OnExited();
            // _settingView must already be set here; the view is hidden only if it is showing, and
            // the banner ad is turned off in both cases.
            if (_settingView.IsShowed)
            {
                UIManager.HideView(_settingView.Uuid);
            }

            NativeMgr.PlayBannerAd(false);
        }
    }
}
