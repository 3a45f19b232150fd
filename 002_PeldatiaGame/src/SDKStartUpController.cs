/*
 * Runs startup from consent to the game world: terms consent on a new install, SDK init, an
 * optional real-name check, login, server status, cloud save sync, then player creation. Each step
 * continues from the previous one's callback, in the order OnAcceptPrivacy, RealNameFinish,
 * CheckLogin, DoLogin, CheckServiceStatus, ReadRemoteData, HandleRemoteData, SdkInitFinish. Login
 * or save-read failures go back to the login view for a retry. The steps share the fields below
 * and SDKStartUpModel, whose stored login platform of 0 marks a new install.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Framework.Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Game
{
    public class SDKStartUpController : Controller
    {
        /// <summary>
        /// Wraps the locally stored startup row; it is created in OnStartup and read or updated by
        /// every later step.
        /// </summary>
        private SDKStartUpModel _sdkmodel;
        private UISDKStartUpView _sdkview;
        private UISDKRealNameView _uISDKRealNameView;
        private UISDKTimeOutView _uISDKTimeOutView;
        private UISDKAgeInfoView _uISDKAgeInfoView;
        /// <summary>
        /// Set in CheckLogin and read in HandleRemoteData when deciding whether to force an upload.
        /// </summary>
        private bool _isNewInstall;
        /// <summary>
        /// Set when the cloud save is empty, so that HandleRemoteData uploads the local data.
        /// </summary>
        private bool _uploadData;
        /// <summary>
        /// Platform of the latest login attempt; HandleRemoteData saves it to the model.
        /// </summary>
        private LoginPlatform _loginPlatform;
        
        /// <summary>
        /// Created once and reused, so its click handlers are wired only on first creation.
        /// </summary>
        private UILoginView _uiLoginView;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _sdkmodel = new SDKStartUpModel();
           
            // A new install (no login platform saved yet) first shows the age notice and the
            // privacy terms; the SDK starts only once the player agrees.
            if (_sdkmodel.SDKStartUpData.loginPlaform == 0)
            {
                ShowPrivacyView();
            }
            else
            {
                OnAcceptPrivacy();
            }
        }
        
        /// <summary>
        /// True only when the terms view was shown in this run; RealNameFinish reads it for
        /// analytics.
        /// </summary>
        private bool _isShowAccetPrivacy=false;

        /// <summary>
        /// Declining the terms shows a notice over them; the game starts only once they are agreed.
        /// </summary>
        private void ShowPrivacyView()
        {
            _isShowAccetPrivacy = true;
            UIManager.CreateView(eVIEW_ID.SDKSTARTUP_VIEW, x =>
            {
                _sdkview = x as UISDKStartUpView;
                _uISDKAgeInfoView = new UISDKAgeInfoView();
                _uISDKAgeInfoView.Init(_sdkview.ViewRoot.FindByPath("AgeInfo"));
                // Closing the age notice only hides its panel, and the terms view stays up.
                _uISDKAgeInfoView.BtnClose.onPointerClick += (e, y) => _uISDKAgeInfoView.Root.SetActivate(false);
                _sdkview.AgreeBtn.onPointerClick += (e, y) =>
                {
                    UIManager.DestroyUI(_sdkview.Uuid);
                    OnAcceptPrivacy();
                };
                _sdkview.DisAgreeBtn.onPointerClick += (e, y) =>
                {
                    // Declining only shows a notice with a null callback, so the terms view stays
                    // open and the flow waits for Agree.
                    SystemTips.ShowTips(LanguageUtility.ToWords(4046), LanguageUtility.ToWords(4047),
                        LanguageUtility.ToWords(19), null);
                };
                UIManager.ShowView(_sdkview.Uuid);
            });
        }
      
        /// <summary>
        /// Starts the SDK with callbacks that pause and resume the game and forward application
        /// pauses, then sets the analytics channel. The real-name check runs only if the game
        /// setting asks for it; either way the flow continues in RealNameFinish.
        /// </summary>
        private void OnAcceptPrivacy()
        {
            ULogger.Log(ULogModule.None, "sdk：初始化");
            
            //初始化SDK
            NativeMgr.Current.Init(()=> { EngineExtensions.SetPauseGame(true); },
                ()=> { EngineExtensions.SetPauseGame(false); },
                GlobalAdaptor.Instance.monoAdaptor.CallOnApplicationPause);

            //注入ab参数
            NativeMgr.Current.SetEventChannel(ChannelDefine.GetABChannelName());
            
            if (!GameSettingMain.Instance.realName)
            {
                RealNameFinish();
            }
            else
            {
                NativeMgr.Current.CheckRealName(RealNameFinish);
            }
        }

        /// <summary>
        /// Sends a log_on event with result 1; when the terms view was shown in this run, a second
        /// log_on event with result 0 follows before login checking begins.
        /// </summary>
        private void RealNameFinish()
        {
            GameAnalytics.NewBusinessEvent("log_on", "{\"result\":\"1\"}");
            ULogger.Log(ULogModule.None, "sdk：实名认证完成");
            if (_isShowAccetPrivacy)
            {
                GameAnalytics.NewBusinessEvent("log_on","{\"result\":\"0\"}");

            }
            CheckLogin();
        }

       
       
        /// <summary>
        /// Chooses between automatic login and the selection view. Example: with platforms [A, B]
        /// offered and stored platform 3, neither the single-platform rule nor the new-install rule
        /// applies, so DoLogin runs with (LoginPlatform)3. With only [A] offered, A is used even on
        /// a new install.
        /// </summary>
        private void CheckLogin()
        {
            ULogger.Log(ULogModule.None, "sdk：开始检查登陆");
            _isNewInstall = false;
            if (_sdkmodel.SDKStartUpData.loginPlaform == 0)
            {
                _isNewInstall = true;
            }

            var isShowView = false;
            LoginPlatform login = 0;
            if (NativeMgr.Current.LoginPlatorm.Length == 1)
            {
                isShowView = false;
                login = NativeMgr.Current.LoginPlatorm[0];
            }
            else if (_isNewInstall || _sdkmodel.SDKStartUpData.loginPlaform == 1)
            {
                isShowView = true;
            }
            else
            {
                login = (LoginPlatform)_sdkmodel.SDKStartUpData.loginPlaform;
            }

            if (isShowView)
            {
                ULogger.Log(ULogModule.None, "sdk：选择登陆方式");
                // The progress bar is hidden while the player chooses.
                ShowSelectLoginView(() =>
                {
                    UIPatcherView.ShowProgressBar = false;
                });
            }
            else
            {
                DoLogin(login);
            }
        }
        
        /// <summary>
        /// If the view already exists, this only runs onShow. Otherwise it creates the view, wires
        /// one handler per offered platform plus the retry button, shows the view, then runs
        /// onShow. Wiring only on creation keeps handlers from stacking up across retries.
        /// </summary>
        private void ShowSelectLoginView(Action onShow)
        {
            if (_uiLoginView != null)
            {
                onShow?.Invoke();
                return;
            }

            UIManager.CreateView(eVIEW_ID.LOGIN_VIEW, x =>
            {
                _uiLoginView = x as UILoginView;
                var arr = NativeMgr.Current.LoginPlatorm;
                foreach (var loginPlatform in arr)
                {
                    // Each button starts a manual login with isAuto false, which analytics records
                    // as archive_type 1.
                    _uiLoginView.Platforms[loginPlatform].onPointerClick += (adaptor, data) =>
                    {
                        UnityEngine.Debug.Log($"选择登陆方式{loginPlatform}");
                        _uiLoginView.SelectRoot.SetActivate(false);
                        DoLogin(loginPlatform, false);
                    };
                    // Only platforms the SDK offers are made visible; the other buttons are not
                    // touched here.
                    _uiLoginView.Platforms[loginPlatform].gameObject.SetActive(true);
                }

                // Retry hides the failure panel and shows the platform choices again.
                _uiLoginView.RetryBtn.onPointerClick += (e, y) =>
                {
                    _uiLoginView.SelectRoot.SetActivate(true);
                    _uiLoginView.LoginFail.SetActivate(false);
                    UIPatcherView.ShowProgressBar = false;
                };
                UIManager.ShowView(_uiLoginView.Uuid);
                onShow?.Invoke();
            });
        }
        
        /// <summary>
        /// Stores the platform, asks the SDK to log in and handles the result in the callback; the
        /// login proceeds only if it succeeds and its message equals "1".
        /// </summary>
        private void DoLogin(LoginPlatform loginPlatform, bool isAuto = true)
        {
            ULogger.Log(ULogModule.None, $"sdk：调用登陆{loginPlatform}");
            GameAnalytics.NewBusinessEvent("doLogin");
            _loginPlatform = loginPlatform;
            NativeMgr.Current.Login(loginPlatform, (platform,suc, msg) =>
            {
                ULogger.Log(ULogModule.None, $"sdk：登陆结果 {suc} {msg}");

                // Analytics archive_type is 0 for an automatic login and 1 for one picked in the
                // view.
                var archiveType =  isAuto ? 0 : 1;
                
                //登陆成功
                if (suc)
                {
                    // A successful login whose message is not "1" is logged as login_error and
                    // shows a notice whose confirm button exits the game.
                    if (msg.CompareTo("1") != 0)
                    {
                        GameAnalytics.NewBusinessEvent("login_error", "{\"login_result\":true,\"archive_result\":true,\"login_type\":\"" +
                            $"{platform.ToString()}\",\"archive_type\":\"{archiveType}\"}}");
                        SystemTips.ShowTips(LanguageUtility.ToWords(4046), LanguageUtility.ToWords(839),
                            LanguageUtility.ToWords(19),
                            () => { NativeMgr.Exit(false); });
                        
                        
                    }
                    else
                    {
                        GameAnalytics.NewBusinessEvent("login_archive", "{\"login_result\":true,\"archive_result\":true,\"login_type\":\"" +
                                                                        $"{platform.ToString()}\",\"archive_type\":\"{archiveType}\"}}");
                        // Shows the progress bar at 45, sets the user id, loads the runtime config
                        // and sets up data encryption with the cloud data key and open id, all
                        // before the server check and the save read.
                        UIPatcherView.ShowProgressBar = true;
                        //初始化玩家
                        _sdkmodel.SetUserID(NativeMgr.Current._openId);
                        UIPatcherView.InitialProgressBar = 45;

                        // 载入配置文件
                        GameSettingMain.Instance.LoadRuntimeConfig("");
                        ULogger.Log(ULogModule.None, $"sdk：初始化data {NativeMgr.Current._openId}");
                        DataEncryExtension.Init(NativeMgr.Current.cloubParams.dataKey, NativeMgr.Current._openId);
                        CheckServiceStatus();
                        
                        
                    }
                }
                //登陆失败
                else
                {
                    // On failure the login view is shown or reused with its failure panel, so the
                    // player can retry.
                    GameAnalytics.NewBusinessEvent("login_archive", "{\"login_result\":false,\"archive_result\":true,\"login_type\":\"" +
                        $"{platform.ToString()}\",\"archive_type\":\"{archiveType}\"}}");
                    ShowSelectLoginView(() =>
                    {
                        _uiLoginView.LoginFail.SetActivate(true);
                    });
                }
            });
        }

        private void CheckServiceStatus()
        {
            ULogger.Log(ULogModule.None, $"sdk：服务器状态 {NativeMgr.Current.serviceStatus}");
            // When the server is down, the SDK's information text is shown and confirming exits;
            // the flow stops here.
            if (!NativeMgr.Current.serviceStatus)
            {
                SystemTips.ShowTips(LanguageUtility.ToWords(4046),NativeMgr.Current.information,LanguageUtility.ToWords(19),
                    () => { NativeMgr.Exit(false); }); 
            }
            else
            {
                ReadRemoteData();
            }
        }
       
        /// <summary>
        /// Fetches the cloud save. On success, an empty payload marks a new user and schedules an
        /// upload, while a non-empty one may replace local data; both cases continue to
        /// HandleRemoteData. On failure, the login view shows only its failure panel, whose retry
        /// leads back to platform selection.
        /// </summary>
        private void ReadRemoteData()
        {
            ULogger.Log(ULogModule.None, "sdk：读取存档");
            GameAnalytics.NewBusinessEvent("getRemoteData");
            NativeMgr.Current.GetRemoteData((code, remoteMsg) =>
            {
                ULogger.Log(ULogModule.None, $"sdk：读取存档结果 {code} {remoteMsg.ver}");
                if (code == LocalCode.SUCCESS)
                {
                    if (string.IsNullOrEmpty(remoteMsg.data))
                    {
                        _sdkmodel.SetIsNewUser();
                        _uploadData = true;
                    }
                    else
                    {   
                        UpdateLocalData(remoteMsg);
                    }
                    HandleRemoteData();
                }
                else
                {
                    ShowSelectLoginView(() =>
                    {
                        _uiLoginView.SelectRoot.SetActivate(false);
                        _uiLoginView.LoginFail.SetActivate(true);
                    });
                }
            });
        }

        /// <summary>
        /// Copies the cloud save over local data only when it ranks higher: higher priority, or
        /// equal priority and a higher game version. Example: local priority 2 and game version 5,
        /// with remote version string 6.x.2, gives equal priority and 6 &gt; 5, so the save is
        /// copied. The first ReadRemoteData call only fills the remote fields for this comparison;
        /// the second persists them after the data is saved.
        /// </summary>
        private void UpdateLocalData(RemoteMsg remoteMsg)
        {
            _sdkmodel.ReadRemoteData(remoteMsg.ver, remoteMsg.time, false);   
            if (_sdkmodel.RemoteDataPriority > _sdkmodel.SDKStartUpData.dataPriority||(_sdkmodel.RemoteDataPriority == _sdkmodel.SDKStartUpData.dataPriority && _sdkmodel.RemoteGameVersion > _sdkmodel.SDKStartUpData.gameVersion))
            {
                ULogger.Log(ULogModule.None, "sdk：将存档保存到本地");
                long rotateK = -11; 
                Dictionary<string, string> data=RemoteDataMgr.TryReadRemoteData(remoteMsg.data, ref rotateK); 
                GamePlayer.rotateK = rotateK;
                // If the payload cannot be read, nothing is saved and the local version and
                // priority stay unchanged.
                if (data==null)
                {
                    return;
                }
                ULogger.Log(ULogModule.None, "sdk：将存档保存到本地成功");
                DBLiteMgr.SaveAllData(data);
                _sdkmodel.ReadRemoteData(remoteMsg.ver, remoteMsg.time, true);
            }
        }
        
        private void HandleRemoteData()
        {
            // Captured before SetLoginPlatform overwrites it, because the upload rule compares the
            // old and new platforms.
            var storedPlatform = _sdkmodel.SDKStartUpData.loginPlaform;
            _sdkmodel.SetLoginPlatform((int)_loginPlatform);
             var success = GamePlayer.CreatMainPlayer(_sdkmodel);
             ULogger.Log(ULogModule.None, $"sdk：创建玩家 {success}");
             if (success)
             {
                 // Uploads local data when the cloud save was empty, or when an existing install
                 // had stored platform 1 and this login used another. Example: stored 1 and now 2
                 // uploads; stored 2 and now 3 does not.
                 if (_uploadData || (!_isNewInstall &&
                                     (int) _loginPlatform != storedPlatform &&
                                     1 == storedPlatform))
                 {
                     GamePlayer.MainPlayer.ForceUploadLocalData(null);
                 }

                 SdkInitFinish();
             }
        }
        
        /// <summary>
        /// Leaves the startup system, switches the game state to the world, clears the real-name
        /// event and moves the progress bar to 55.
        /// </summary>
        public void SdkInitFinish()
        {
            GameAnalytics.NewBusinessEvent("sdkInitFinish");
            ControllerManager.ExitSystem(SystemEntry.SDKStartUp);
            // 进入主场景
            GameStateMgr.Next(StateCode.GameWorld);
            NativeMgr.Current.ClearRealNameEvent();
            UIPatcherView.InitialProgressBar = 55;
            NativeMgr.Current.WxNewUserEvent("loading_55");
        }
        
    }
}
