/*
 * Gives the patcher its on-screen side: a loading view with a progress bar and cycling tip lines.
 * It also shows dialogs for forced update, optional update, an out-of-date package, a needed
 * restart and a failed update. Init builds the view and starts a frame timer that calls Update on
 * each pass. OnStageChange sets the stage, which picks both the tip lines and the target progress.
 * Update cycles the tips on a one-second clock and moves the fill toward the target every 0.1
 * seconds. With ShowProgressBar false no view is built; OnStageChange skips view work and the
 * dialog methods check for null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.FirmWare
{
    public class UIPatcherView : Patcher.IPatcherUI
    {
        /// <summary>
        /// Id of the frame timer started in Init.
        /// </summary>
        private long tid;

        #region 加载UI资源

        /// <summary>
        /// Countdown to the next fill move, reset to 0.1 seconds.
        /// </summary>
        private float _updateTime;
        /// <summary>
        /// Fill the bar moves toward, set from the stage.
        /// </summary>
        private float _tempTargetProgress;
        private string[] _tempContent;
        /// <summary>
        /// Backing field of InitialProgressBar; being static, it can be set before the view exists,
        /// and Init applies it.
        /// </summary>
        private static float _initialProgressBar;
        /// <summary>
        /// Seconds since the tip cycle last restarted; OnStageChange and Update reset it.
        /// </summary>
        private float _tipsTimer;

        public static float InitialProgressBar
        {
            get => _initialProgressBar;
            set => _initialProgressBar = value;
        }
        public static bool ShowProgressBar { get; set; }

        static UIPatcherView()
        {
            // The progress bar is shown unless turned off before Init.
            ShowProgressBar = true;
        }

        private UILoadingView LoadingView { get; set; }

        /// <summary>
        /// Holds the enum's default until OnStageChange is called; Init applies whatever it holds.
        /// </summary>
        private Patcher.Stage CurStage { get; set; }

        #endregion

        #region 提示刷新

        /// <summary>
        /// Tip lines per stage. Update picks indexes 0 to 3 only, so it shows the first four lines
        /// of each array.
        /// </summary>
        private Dictionary<Patcher.Stage, string[]> StageWithTips { get; set; }

        #endregion

        internal UIPatcherView()
        {
            StageWithTips = new Dictionary<Patcher.Stage, string[]>
            {
                [Patcher.Stage.None] = new[]
                    { "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面..........................." },
                [Patcher.Stage.DownloadAppConfig] = new[]
                    { "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面..........................." },
                [Patcher.Stage.CheckUpdate] = new[]
                    { "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面..........................." },
                [Patcher.Stage.UpdateSource] = new[]
                {
                    "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面...........................",
                    "加载游戏资源......", "加载游戏资源.........", "加载游戏资源................", "加载游戏资源...........................",

                },
                [Patcher.Stage.UpdateCompleted] = new[]
                {
                    "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面...........................",
                    "加载游戏资源......", "加载游戏资源.........", "加载游戏资源................", "加载游戏资源...........................",

                },
                [Patcher.Stage.DownloadAb1] = new[]
                {
                    "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面...........................",
                    "加载游戏资源......", "加载游戏资源.........", "加载游戏资源................", "加载游戏资源...........................",

                },
                [Patcher.Stage.LoadAb1] = new[]
                {
                    "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面...........................",
                    "加载游戏资源......", "加载游戏资源.........", "加载游戏资源................", "加载游戏资源...........................",

                },
                [Patcher.Stage.DisPatch] = new[]
                {
                    "加载游戏界面......", "加载游戏界面.........", "加载游戏界面................", "加载游戏界面...........................",
                    "加载游戏资源......", "加载游戏资源.........", "加载游戏资源................", "加载游戏资源...........................",

                }
            };
        }

        #region 外部调用

        /// <summary>
        /// The view is built from children of the EventSystem object, so the loading prefab layout
        /// must live under it. The frame timer has count int.MaxValue, so it runs until cancelled.
        /// </summary>
        public void Init(Action callback)
        {
            // 检查背景纹理资源
            if (!SplashManager.LoadingBg1 || !SplashManager.LoadingBg2)
            {
                Debug.Log("找不到纹理资源，请在Resources/Textures/Loading目录下放置LoadingBg1和LoadingBg2" );
            }
            if (ShowProgressBar)
            {
                // Each child path UILoadingView looks up must exist, or building the view throws.
                LoadingView = new UILoadingView(UINode.EventSystem.gameObject);
                // Starts the fill at InitialProgressBar, so the bar eases from there to the stage
                // target.
                LoadingView.LoadingFillSp.fillAmount = InitialProgressBar;
                this._updateTime = 0.1f;
                this._tempTargetProgress = 0.0f;
                // Frame entries call their first callback on every due frame until CurCount
                // reaches TotalCount. Update therefore goes in as the first callback and, with
                // interval 0, runs on each pass.
                this.tid = TimerMgr.StartFrameTick(0, this.Update, null, null, int.MaxValue).TickId;
            }
            // Applies the current stage's tips and target once the view exists; callback then runs
            // synchronously.
            OnStageChange(this.CurStage);
            callback();
        }

        /// <summary>
        /// During UpdateSource in single-side games, the tips ask for landscape until the device is
        /// horizontal.
        /// </summary>
        private string[] GetTipsText()
        {
            // The landscape prompt is rebuilt on every call, so the text changes within about a
            // second of the device turning.
            bool is_single_side = RuntimeState.Instance.Config.GameType == (int) GameType.SingleSide;
            if (is_single_side && CurStage == Patcher.Stage.UpdateSource)
            {
                bool isHorizontal = BaseUtils.IsHorizontal();
                _tempContent = new[]
                {
                    isHorizontal ? "加载游戏资源......" : "请将设备屏幕方向切换至横版", 
                    isHorizontal ? "加载游戏资源.........":"请将设备屏幕方向切换至横版", 
                    isHorizontal ? "加载游戏资源................":"请将设备屏幕方向切换至横版", 
                    isHorizontal ? "加载游戏资源...........................":"请将设备屏幕方向切换至横版"
                };
                return _tempContent;
            }

            // Other stages take their lines from the table; a stage absent from it leaves
            // _tempContent null, and callers indexing the result throw.
            StageWithTips.TryGetValue(CurStage, out _tempContent);
            return _tempContent;
        }

        /// <summary>
        /// Progress is the stage index over 13. During UpdateSource in single-side games it is
        /// shifted by 7 stages; for example, index 4 gives 11/13, about 0.85.
        /// </summary>
        private float GetProgressBar()
        {
            bool is_single_side = RuntimeState.Instance.Config.GameType == (int) GameType.SingleSide;
            if (is_single_side && CurStage == Patcher.Stage.UpdateSource)
            {
                return ((int) CurStage + 7) / 13.0f;
            }
            return (int) CurStage / 13.0f;
        }

        public void OnStageChange(Patcher.Stage stage)
        {
            // Shows the first tip line right away, restarts the tip cycle and sets a new target;
            // the fill itself moves in Update.
            this.CurStage = stage;
            if (ShowProgressBar)
            {
                // tips 切换
                LoadingView.LoadingText.text = GetTipsText()[0];
                this._tipsTimer = 0.0f;
                // 进度条变化
                this._tempTargetProgress = GetProgressBar();
            }
        }

        public void OnForeceUpdate(Action<int> callback)
        {
            // Hides the progress area while the update dialog is up.
            if (LoadingView != null)
                LoadingView.ProcessRoot.SetActive(false);
            // The button opens the link from GetBackTitleDialog.GetData(1) when it is not empty.
            // The button text falls back to a fixed label when PatchingInfo.button is null.
            GetBackTitleDialog.Show2Btn(new GetBackDailogInfo()
            {
                onClick = () =>
                {
                    var url = GetBackTitleDialog.GetData(1);
                    if (!String.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }
                },
                mTitleTxt = "版本更新",
                mContentTxt = "",
                mBtnDesc = Patcher.VerBrief.PatchingInfo.button ?? "马上更新",
                btnInput = false,
            });
        }

        /// <summary>
        /// Result codes: 65540 means update, and 2 or -1 means skip, depending on
        /// GetBackTitleDialog.hasSelect. The skip choice is saved only once.
        /// </summary>
        public void OnNotForceUpdate(Action<int> callback)
        {
            if (LoadingView != null)
            { 
                this.LoadingView.ProcessRoot.SetActive(false);
            }
            GetBackTitleDialog.Show2Btn(new GetBackDailogInfo()
            {
                onClick = () =>
                {
                    // 65540是更新
                    if (LoadingView != null)
                        LoadingView.ProcessRoot.SetActive(true);
                    callback(65540);
                },
                onCloseListener = () =>
                {
                    // 2是不更新
                    if (!RuntimeState.Instance.HasRecordUpdateSelect)
                    {
                        RuntimeState.Instance.Config.Data.RecordUpdateSelect =
                            GetBackTitleDialog.hasSelect ? 2 : -1;
                        RuntimeState.Instance.Config.Save();
                    }

                    callback(GetBackTitleDialog.hasSelect ? 2 : -1);
                },
                mTitleTxt = "版本更新",
                mContentTxt = Patcher.VerBrief.PatchingInfo.description ?? "该版本修复已知Bug，更多功能等着你来体验！",
                mBtnDesc = Patcher.VerBrief.PatchingInfo.button ?? "马上更新",
            });
        }

        public void OnPkgOutOfDate()
        {
            // Single-button dialog whose button opens the package link from PackageWebConfig; the
            // loading view is left as it is.
            GetBackTitleDialog.Show1Btn(new GetBackDailogInfo()
            {
                onClick = () =>
                {
                    Application.OpenURL(PackageWebConfig.Data.changeBasePacketDumpUrl);
                },
                mTitleTxt = "版本太旧啦",
                mContentTxt = "加载游戏失败，请前往应用商店下载最新版本体验完整功能吧！",
                mBtnDesc = "马上下载",
                mBannerSpriteName = "pic_loadingfail",
            });
        }

        public void OnUpdateNeedRestart()
        {
            GetBackTitleDialog.Show1Btn(new GetBackDailogInfo()
            {
                mTitleTxt = "温馨提示",
                mContentTxt = "加载游戏需要重启",
                mBtnDesc = "Ok",
                onClick = () =>
                {
                    // Application.Quit is ignored in the Unity Editor.
                    Application.Quit();
                }
            });
        }

        /// <summary>
        /// callback(true, true) asks the patcher to retry, and button 2 quits the app.
        /// </summary>
        public void OnUpdateFaild(Action<bool,bool> callback)
        {
            var moda = GetBackTitleDialog.ShowModal(new GetBackModalInfo()
            {
                onClick = (i) =>
                {
                    // Any index other than 1 or 2 does nothing.
                    switch (i)
                    {
                        case 1:
                            // 开始重试
                            callback(true,true);
                            break;
                        case 2:
                            // 退出游戏
                            Application.Quit();
                            break;
                    }
                },
                mTitleTxt = "网络异常",
                mContentTxt = "", 
                btnString1 = "继续加载",
                btnString2 = "退出加载",
            });
            // The progress area is hidden after the modal opens, and nothing here shows it again
            // on retry.
            if (LoadingView != null)
                LoadingView.ProcessRoot.SetActive(false);
        }

        #endregion

        #region 帧循环

        private void Update(TickInfoBase t)
        {
            // Tip cycle by _tipsTimer. Under 1 nothing changes, so the line set by OnStageChange
            // stays. From 1 to 2 it shows index 0, from 2 to 3 index 1, from 3 to 4 index 2, and
            // at 4 index 3 before the timer resets. Index 3 then stays for about a second, so the
            // four lines repeat roughly every four seconds.
            _tipsTimer += Time.deltaTime;

            if (_tipsTimer > 1)
            {
                LoadingView.LoadingText.text = GetTipsText()[_tipsTimer >= 2 ? _tipsTimer >= 3 ? _tipsTimer >= 4 ? 3 : 2 : 1 : 0];
            }

            if (_tipsTimer >= 4)
            {
                _tipsTimer = 0.0f;
            }

            // Stops before touching the fill once the fill image has been destroyed.
            if (LoadingView.LoadingFillSp == null)
            {
                return;
            }

            float fillAmount = LoadingView.LoadingFillSp.fillAmount;
            // Within 0.01 of the target the bar is left alone.
            if (Mathf.Abs(fillAmount - _tempTargetProgress) < 0.01f)
            {
                return;
            }

            // 尝试渐变  ??有渐变冲突
            _updateTime -= Time.deltaTime;
            if (_updateTime <= 0)
            {
                _updateTime = 0.1f;
                // Every 0.1 seconds the fill moves by Lerp with factor 1 minus the current fill.
                // From 0.2 toward 0.5 it goes to 0.2 + 0.3 times 0.8 = 0.44, then 0.44 + 0.06
                // times 0.56, about 0.474, so the steps shrink as the bar fills.
                LoadingView.LoadingFillSp.fillAmount = Mathf.Lerp(fillAmount, _tempTargetProgress, 1.0f - fillAmount);
            }
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// Wraps the loading layout found by fixed child paths under the given root; any path not
        /// present makes Find return null and the constructor throw.
        /// </summary>
        internal class UILoadingView
        {
            private GameObject ViewRoot { get; set; }
            public GameObject ProcessRoot { get; set; }
            public RawImage RawImageBg1 { get; set; }
            public RawImage RawImageBg2 { get; set; }
            public Image Logo { get; private set; }
            public Image LoadingFillSp { get; private set; }
            public Image LoadingBg { get; private set; }
            public TextMeshProUGUI LoadingText { get; private set; }
            public Image HealthTextImg { get; private set; }
            public EventAdaptor AgeBtn { get; private set; }
            public GameObject banhao { get; private set; }

            public UILoadingView(GameObject viewRoot)
            {
                this.ViewRoot = viewRoot;
                this.ProcessRoot = ViewRoot.transform.Find("PrcessRoot").gameObject;
                this.RawImageBg1 = ViewRoot.transform.Find("imgBg1").gameObject.GetComponent<RawImage>();
                this.RawImageBg2 = ViewRoot.transform.Find("imgBg2").gameObject.GetComponent<RawImage>();
                RawImageBg1.color = RawImageBg2.color = Color.black;
                this.Logo = ProcessRoot.transform.Find("logo").GetComponent<Image>();
                this.LoadingFillSp = ProcessRoot.transform.Find("loadingBar/loadingBarFront").GetComponent<Image>();
                this.LoadingBg = ProcessRoot.transform.Find("loadingBar").GetComponent<Image>(); ;
                this.LoadingText = ProcessRoot.transform.Find("loadingBar/textCN").GetComponent<TextMeshProUGUI>();
                this.HealthTextImg = ProcessRoot.transform.Find("loadingBar/img_health").GetComponent<Image>();
                AgeBtn = ViewRoot.transform.Find("age").GetComponent<EventAdaptor>();
                banhao = ProcessRoot.transform.Find("loadingBar/banhao").gameObject;

                // The health image stays visible only on the kMidi channel.
                if (RuntimeState.Instance.Config.Channel != Channel.kMidi)
                {
                    HealthTextImg.gameObject.SetActive(false);
                }
                LoadImage();
            }

            /// <summary>
            /// Each background gets its SplashManager texture and a white tint only when that
            /// texture exists, so an absent one leaves that image black.
            /// </summary>
            private void LoadImage()
            {
                var texture = SplashManager.LoadingBg1;
                if (texture)
                {
                    RawImageBg1.texture = texture;
                    RawImageBg1.color = Color.white;
                }

                texture = SplashManager.LoadingBg2;
                if (texture)
                {
                    RawImageBg2.texture = texture;
                    RawImageBg2.color = Color.white;
                }
            }

            public void Destory()
            {
            }
        }
        #endregion
    }
}
