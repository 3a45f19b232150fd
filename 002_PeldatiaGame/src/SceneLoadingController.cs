/*
 * Shows a loading screen while entering a scene and starts the game models. OnStartup takes the
 * scene id and closes any open scene controller, then shows the view. Showing the view fills the
 * scene text and icon, starts the models and opens the scene controller. A timer copies the shared
 * progress value onto the slider and keeps the screen up at least two seconds. OnExited stops the
 * timer and tween, hides the view and emits the scene-enter event.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using ProtoBuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class SceneLoadingController : Controller
    {
        private UISceneLoadingView _uiSceneLoadingView;
        private TickInfoBase _viewTick;
        private SceneModel _sceneModel;
        private Sequence _progressSequence;
        /// <summary>
        /// Minimum seconds the screen stays up once loading has finished.
        /// </summary>
        private float _loadingMinTime = 2f;
        private float _delayTime;
        private uint _sceneId;

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            _sceneId = (uint)startupParam;
            CheckSceneClear();
            OpenSceneLoadingView();
        }

        /// <summary>
        /// Closing an already open scene controller also resets the shared progress to 0.
        /// </summary>
        private void CheckSceneClear()
        {
            if (ControllerManager.SystemIsOpened(SystemEntry.SceneController))
            {
                ControllerManager.ExitSystem(SystemEntry.SceneController);
                UIPatcherView.InitialProgressBar = 0;
            }
        }

        /// <summary>
        /// Places the player in the target scene before the scene model starts, then starts the
        /// other models.
        /// </summary>
        private void StartMainModel()
        {
            _sceneModel.SetPlayerLocation(_sceneId);
            _sceneModel.Start();
            GamePlayer.GetModel<RoomModel>().Start();
            GamePlayer.GetModel<StaffModel>().Start();
            GamePlayer.GetModel<PrisonModel>().Start();
            GamePlayer.GetModel<InComeModel>().Start();
            GamePlayer.GetModel<AdModel>().Start();
            GamePlayer.GetModel<DailyReportModel>().Start();
            GamePlayer.GetModel<TaskModel>().ResetTaskList();
        }

        private void OpenSceneLoadingView()
        {
            // A cached view is reused; both paths mark the controller ready, refresh the view,
            // show it and start the timer.
            if (_uiSceneLoadingView != null)
            {
                IsReady = true;
                RefreshSceneLoadingView();
                UIManager.ShowView(_uiSceneLoadingView.Uuid);
                StartViewTick();
                return;
            }

            UIManager.CreateView(eVIEW_ID.SCENE_LOAD_VIEW, (view) =>
            {
                _uiSceneLoadingView = view as UISceneLoadingView;
                IsReady = true;
                RefreshSceneLoadingView();
                UIManager.ShowView(_uiSceneLoadingView.Uuid);
                StartViewTick();
            });
        }

        private void RefreshSceneLoadingView()
        {
            var sceneData = Table<tScene>.FindItemByID(_sceneId);
            _uiSceneLoadingView.tx_name.text = LanguageUtility.ToWords(sceneData.name);
            _uiSceneLoadingView.img_icon.sprite = AtlasMgr.GetSprite(_uiSceneLoadingView.ViewName, sceneData.picture1);
            // The tip text is a random id taken from an int array in a global table entry.
            _uiSceneLoadingView.tx_desc.text = LanguageUtility.ToWords(Table<Tables.tGlobal>.FindItemByID(10005).intArrValue.GetRandomElement());
            //开始游戏数据模块，
            StartMainModel();
            // Opening the scene controller here resets progress to 0, and the timer then waits for
            // it to reach 1.
            if (!ControllerManager.SystemIsOpened(SystemEntry.SceneController))
            {
                ControllerManager.OpenSystem(SystemEntry.SceneController);
                UIPatcherView.InitialProgressBar = 0;
            }
        }

        /// <summary>
        /// Each tick adds 0.02 to _delayTime, so it tracks seconds only when ticks arrive every
        /// 0.02 s. Until progress reaches 1, the slider copies it. Once progress reaches 1, the
        /// controller exits if two seconds have passed. Otherwise the slider jumps to 0.9 and
        /// tweens to 1 over the remaining time, then exits. Example: if progress reaches 1 at 0.5
        /// s, the tween runs for 1.5 s.
        /// </summary>
        private void StartViewTick()
        {
            _delayTime = 0;
            _viewTick = TimerMgr.StartTimeTick(0, null, (_) =>
            {
                _delayTime += 0.02f;
                if (UIPatcherView.InitialProgressBar >= 1)
                {
                    if (_delayTime >= _loadingMinTime)
                    {
                        _uiSceneLoadingView.slider_map.value = UIPatcherView.InitialProgressBar;
                        ControllerManager.ExitSystem(SystemEntry.SceneLoadingController);
                    }
                    else
                    {
                        // The null check ensures only one tween is created; later ticks keep
                        // counting and also exit once two seconds pass.
                        if (_progressSequence == null)
                        {
                            _uiSceneLoadingView.slider_map.value = 0.9f;
                            var time = _loadingMinTime - _delayTime;
                            _progressSequence = DOTween.Sequence();
                            _progressSequence.Append(DOTween.To(() => _uiSceneLoadingView.slider_map.value,
                                x => _uiSceneLoadingView.slider_map.value = x, 1f, time));
                            _progressSequence.OnComplete(() =>
                            {
                                _uiSceneLoadingView.slider_map.value = UIPatcherView.InitialProgressBar;
                                ControllerManager.ExitSystem(SystemEntry.SceneLoadingController);
                            });
                        }
                    }
                }
                else
                {
                    _uiSceneLoadingView.slider_map.value = UIPatcherView.InitialProgressBar;
                }
            }, null, int.MaxValue, 0.02f);
        }

        /// <summary>
        /// Cancels the timer and kills the tween before hiding the view, then announces the current
        /// scene id.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            if (_viewTick != null)
            {
                TimerMgr.CancelTicker(_viewTick.TickId);
                _viewTick = null;
            }

            if (_progressSequence != null)
            {
                _progressSequence.Kill();
                _progressSequence = null;
            }

            if (_uiSceneLoadingView != null && _uiSceneLoadingView.IsShowed)
            {
                UIManager.HideView(_uiSceneLoadingView.Uuid);
            }

            EventCollection.SceneEnterEvent.sceneId = _sceneModel.CurSceneData.sceneId;
            EventEmitter.Emit(EventCollection.SceneEnterEvent);
        }
    }
}
