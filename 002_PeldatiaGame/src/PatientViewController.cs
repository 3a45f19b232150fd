/*
 * Drives the patients screen: an overview of patients per rank, a scrolling roster of special
 * patients, and a paged help panel. OnStartup fetches the prison and scene models and opens the
 * view, creating it on first use and reusing it afterwards. While the controller is active it
 * subscribes to the global update callback, which refreshes the pressure bar and the rank list
 * about once per second. The special roster loads patient pictures asynchronously into a
 * path-keyed cache that is released when the roster closes or the controller exits.
 */
using Peldatia.FirmWare;
using UnityEngine;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using Peldatia.Base;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using TMPro;

namespace Peldatia.Game
{
    public class PatientViewController : Controller
    {       

        #region Field
        private UIPatientsView _uiPatientsView;
        private PrisonModel _prisonModel;
        private SceneModel _sceneModel;
        private Dictionary<uint, PatientsInfoItem> _patientsInfoItems = new Dictionary<uint, PatientsInfoItem>(8);
        /// <summary>
        /// Chooses which counters RefreshSpecialCount writes: the special-roster count when true,
        /// the overall patient and graduation counts when false.
        /// </summary>
        private bool _inSpecial = false;
        private bool _inDetails = false;
        /// <summary>
        /// Seconds accumulated by UpdatePatientStatistics since the last once-per-second refresh.
        /// </summary>
        private float _1sTick = 0;

        // 特殊病患动画
        private DOTweenSequence _spPageAnim;
        //病患界面滚动列表初始化标记
        private bool _scrollStateLoaded;
        /// <summary>
        /// Set once the special roster scroll has finished its first UpdateData; until then,
        /// finished picture loads do not try to refresh individual roster items.
        /// </summary>
        private bool _scrollSpLoaded;
        //特殊病患插画
        private Dictionary<string, Texture2D> _spPatientPicPaths = new Dictionary<string, Texture2D>();
        //统计列表滑动条组件
        HashSet<GameObject> _sliders = new HashSet<GameObject>();
        #endregion
        #region New Request/Response
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }
        #endregion

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // Both models must be cached before OpenPatientsView, because the first statistics
            // refresh reads from them.
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            OpenPatientsView();
        }
        #region PatientsView       

        //病患界面

        //――打开病患界面
        private void OpenPatientsView()
        {            
            // A view kept from an earlier session is only refreshed and shown again, so the
            // one-time button wiring and scroll setup in InitPatientsView never run twice.
            if (_uiPatientsView != null)
            {
                OpenPatientStatisticsView();
                UIManager.ShowView(_uiPatientsView.Uuid);
            }
            else
            {
                // View creation is asynchronous, so initialisation, red-dot binding and the first
                // refresh all wait inside the callback until the view exists.
                UIManager.CreateView(eVIEW_ID.PATIENTS_VIEW, (View view) =>
                {
                    _uiPatientsView = view as UIPatientsView;
                    InitPatientsView();
                    InitPatientViewRedDot();
                    OpenPatientStatisticsView();
                    UIManager.ShowView(_uiPatientsView.Uuid);
                });
            }
            // Subscribes before an asynchronously created view may exist; UpdatePatientStatistics
            // returns early while the view is null or hidden. OnExited removes this handler.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += UpdatePatientStatistics;
        }

        //――初始化界面
        private void InitPatientsView()
        {
            // Looks up the special-roster transition sequence once; the open, return and exit
            // paths share it and fall back to toggling the root directly when it is missing.
            _spPageAnim = _uiPatientsView.go_specialRoot.FindByType<DOTweenSequence>("SpecialRoot");
            //返回按钮
            _uiPatientsView.btn_close.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.PatientViewController);
            };
            //病患名册按钮
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiPatientsView.btn_special, true);
            _uiPatientsView.btn_special.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                OpenSpecialPatientsView();
            };
            //返回
            _uiPatientsView.btn_return.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                // Releases the cached roster pictures as soon as the roster starts closing;
                // PreLoadTexture loads them again the next time it opens.
                ClearSpPic();
                if (_spPageAnim != null)
                {
                    // Previous completion handlers are cleared so that a hide queued by an earlier
                    // close cannot fire when the sequence is played forward again.
                    _spPageAnim.ClearOnComplete();
                    _spPageAnim.AddOnComplete(() =>
                    {
                        _uiPatientsView.go_specialRoot.SetActivate(false);
                    });
                    _spPageAnim.PlayReverse();
                }
                else
                {
                    _uiPatientsView.go_specialRoot.SetActivate(false);
                }

            };
            //打开统计说明界面
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiPatientsView.btn_tips, true);
            _uiPatientsView.btn_tips.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                OpenStatisticsTipsView();
            };
            //关闭统计说明界面
            _uiPatientsView.btn_closeTips.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                CloseStatisticsTipsView();
            };

            // The page-indicator dots are matched to help pages by child order: dot i lights up
            // when page i is current.
            _pagePoints = _uiPatientsView.go_pagePoint.GetComponentsInChildren<Image>();
            // The help scroll has a fixed count of three equally sized pages, named Page0 to
            // Page2. Both ending a drag and finishing a snap update the indicator dots.
            _uiPatientsView.scrollex_tips.SetItemCountFunc(() => 3);
            _uiPatientsView.scrollex_tips.SetItemSizeFunc((x) => new Vector2(634, 930));
            _uiPatientsView.scrollex_tips.SetItemNameFunc((x) => $"Page{x}");
            _uiPatientsView.scrollex_tips.SetEndDragFunc(OnTipsEndDrag);
            _uiPatientsView.scrollex_tips.SetSnapMoveDoneFunc(UpdatePagePoints);
            _uiPatientsView.scrollex_tips.UpdateData();
            InitSpecialPatientsScroll();
        }

        //――更新界面状态
        private void UpdatePatientStatistics(MonoAdaptor monoAdaptor)
        {
            // Once the accumulated time reaches one second, a refresh runs and the counter resets.
            // While the view is hidden, the early return leaves the counter unreset, so the check
            // repeats every frame until the view is shown again.
            if (_1sTick >= 1f)
            {                
                if (null == _uiPatientsView ||
                    false == _uiPatientsView.IsShowed)
                    return;
                EventEmitter.Emit(EventCollection.OpenPatientInfoEvent);
                RefreshPressure();
                UpdateScrollState();
                _1sTick = 0;
            }
            else
            {
                _1sTick += Time.deltaTime;
            }
        }

        //统计界面

        //――打开统计界面
        private void OpenPatientStatisticsView()
        {
            // Every open resets the screen to the statistics page. It clears the special and
            // details flags and both scroll-loaded flags, so UpdateScrollState does nothing until
            // InitScrollState's load callback completes.
            EventEmitter.Emit(EventCollection.OpenPatientInfoEvent);
            _inSpecial = false;
            _inDetails = false;
            _scrollStateLoaded = false;
            _scrollSpLoaded = false;
            _uiPatientsView.go_patientsRoot.SetActivate(true);
            _uiPatientsView.go_specialRoot.SetActivate(false);
            RefreshPressure(); 
            RefreshSpecialCount();
            InitScrollState();
        }
        //更新压力
        private void RefreshPressure()
        {
            // The overall progress fills the bar. The loop below then picks a fill sprite from the
            // first threshold the progress reaches, with thresholds stored as percentages and
            // divided by 100.
            float progress = _prisonModel.GetAttributeProgress();
            _uiPatientsView.slider_patients.value = progress;
            int[] level = tGlobal.FindItemByID(20222).intArrValue; //压力等级界限
            // Example with thresholds 80, 50 and 20: progress 0.6 fails 0.8 and passes 0.5, so
            // index 1 picks the second sprite and the method returns. If no threshold is reached,
            // the last pass sets the fallback sprite.
            for (int i = 0; i < level.Length; i++)
            {
                int index = i;
                if (progress >= level[i] / 100f)
                {
                    _uiPatientsView.img_patientsFill.sprite = index switch
                    {
                        0 => AtlasMgr.GetSprite("ui_common_bg_schedule05"),
                        1 => AtlasMgr.GetSprite("ui_common_bg_schedule04"),
                        2 => AtlasMgr.GetSprite("ui_common_bg_schedule03"),
                        _ => AtlasMgr.GetSprite("ui_common_bg_schedule03")
                    };
                    return;
                }
                if (index == level.Length - 1)
                {
                    _uiPatientsView.img_patientsFill.sprite = AtlasMgr.GetSprite("ui_common_bg_schedule03");
                }
                else
                {
                    continue;
                }
            }
        }

        //——滑动列表相关

        //初始化统计列表滑动列表
        private void InitScrollState()
        {
            // The list always shows three rows, one per region rank. The item updater turns each
            // row index into a rank.
            int count = 3;
            _uiPatientsView.scrollex_state.SetItemCountFunc(() => count);
            _uiPatientsView.scrollex_state.SetItemNameFunc(i => "Item");
            _uiPatientsView.scrollex_state.SetItemSizeFunc(i => new Vector2(546, 230));
            _uiPatientsView.scrollex_state.SetItemPadding(new Vector2(0, 10));
            _uiPatientsView.scrollex_state.SetUpdateFunc(RefreshScrollStateItem);
            _uiPatientsView.scrollex_state.UpdateData(true, true, () =>
            {
                // Only after the first full load do the once-per-second refreshes in
                // UpdateScrollState start, and the list is scrolled back to its start position.
                _scrollStateLoaded = true;
                _uiPatientsView.scrollex_state.ScrollToPos(Vector2.zero);
            });
        }
        //更新统计列表
        private void UpdateScrollState()
        {
            // Skips the refresh until InitScrollState has loaded the list; otherwise it repeats
            // UpdateData without the initial reset.
            if (false == _scrollStateLoaded)
                return;
            _uiPatientsView.scrollex_state.UpdateData(false, true, null);
        }
        //刷新统计列表元素
        private void RefreshScrollStateItem(int index, RectTransform rect)
        {
            // Row index 0 becomes the enum value 1, so the three rows cover the ranks that follow
            // the enum's zero value.
            ERankLevel rank = (ERankLevel)index + 1;
            Dictionary<Attributes, (long current, long max)> attrs = _prisonModel.GetTargetRankRegionAverageAttribute(rank);
            long patientCount = _prisonModel.GetTargetRankPatientCount(rank);
            long bedCount = _sceneModel.GetBedCountByRegionRank(rank);
            long grduateCount = _sceneModel.GetRankRegionPatientRecordForMat(rank);
            tStatistics cfg = tStatistics.GetItemByRegionRank(rank);
            Image bg = rect.GetComponent<Image>();
            Image titleBg = rect.gameObject.FindByType<Image>("BackGround");
            Image icon = rect.gameObject.FindByType<Image>("Icon");
            var buff = rect.gameObject.FindByPath("Buff");
            var isHasBuff = _prisonModel.HasPatientBuffInType(rank);
            // Without a statistics config for the rank, the row gets fallback colours and icon,
            // and its name and empty-state texts are left as they were.
            if (null == cfg)
            {
                bg.color = GameKits.GetColor("#1D2740");
                titleBg.color = GameKits.GetColor("#27354F");
                icon.sprite = AtlasMgr.GetSprite(_uiPatientsView.ViewName, "icon_small_transfiguration01");
            }
            else
            {
                // A rank with configured patients uses its configured colours and icon; an empty
                // rank is shown greyed out with a separate icon.
                if (patientCount > 0)
                {
                    bg.color = GameKits.GetColor(cfg.Color);
                    titleBg.color = GameKits.GetColor(cfg.titleColor);
                    icon.sprite = AtlasMgr.GetSprite(_uiPatientsView.ViewName, cfg.headIcon);
                }
                else
                {
                    bg.color = GameKits.GetColor("#8a847c");
                    titleBg.color = GameKits.GetColor("#78736c");
                    icon.sprite = AtlasMgr.GetSprite(_uiPatientsView.ViewName, "icon_small_transfiguration04");
                }
                //UI分割图文件后的层级  分割图文件：Statistics.psb
                rect.gameObject.FindByType<TextMeshProUGUI>("Null/NullDesc").text = string.Format(LanguageUtility.ToWords(31313), LanguageUtility.ToWords(cfg.message));
                rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(cfg.message);
            }
            rect.gameObject.FindByType<TextMeshProUGUI>("Info/PatientCount").text = $"{patientCount}/{bedCount}";
            rect.gameObject.FindByType<TextMeshProUGUI>("Info/GraduationCount").text = grduateCount.ToString();

            var th = rect.gameObject.FindByType<Transform>("Info/TranSlider");
            // A freshly instantiated row has a single template slider. SetSlider adds clones for
            // the remaining attributes, and each clone is tracked so that ClearSlider can destroy
            // it later.
            if (null != th && th.childCount == 1)
            {
                SetSlider(attrs.Count, rect);
            }
            // Attribute slots are matched by position: the nth entry in the dictionary uses the
            // nth child of TranSlider. An attribute outside the status list still takes up its
            // slot and simply hides it.
            int num = 0;
            var tattrs = tAttribute.GetstutasAttribute;
            foreach (var item in attrs)
            {
                var cfga = tAttribute.GetByAttributeType(item.Key);
                var itemh = th.GetChild(num).gameObject;
                if (tattrs.Contains(cfga))
                {
                    float max = item.Value.max;
                    float curr = item.Value.current;
                    // The bar shows current divided by max. Example: current 30 and max 100 give
                    // 0.3; if lowAttrTips were 0.5, both warning markers would turn on.
                    itemh.FindByType<UnityEngine.UI.Slider>("Slider").value = curr / max;
                    itemh.FindByPath("Ping").SetActivate(curr / max < _prisonModel.lowAttrTips);
                    itemh.FindByPath("PingIcon").SetActivate(curr / max < _prisonModel.lowAttrTips);
                    itemh.FindByType<Image>("Icon").sprite = AtlasMgr.GetSprite(cfga.iconAct);
                    itemh.FindByType<Image>("Slider/Fill Area/Fill").sprite = AtlasMgr.GetSprite(cfga.progress);
                    itemh.SetActivate(true);
                }
                else
                {
                    itemh.SetActivate(false);
                }
                num++;
            }
            //紧急状态图标
            var aver = _prisonModel.GetTargetRankRegionAttributeProgress(rank);
            int[] level = tGlobal.FindItemByID(20222).intArrValue; //压力等级界限
            var bglv = rect.gameObject.FindByType<Image>("Level");
            bglv.gameObject.SetActivate(patientCount > 0);
            if (patientCount > 0)
            {
                // Uses the same first-reached-threshold scan as RefreshPressure, but on this
                // rank's own average, and breaks instead of returning so the rest of the row still
                // updates.
                for (int i = 0; i < level.Length; i++)
                {
                    int ind = i;
                    if (aver >= level[i] / 100f)
                    {
                        bglv.sprite = ind switch
                        {
                            0 => AtlasMgr.GetSprite("icon_hongyuan"),
                            1 => AtlasMgr.GetSprite("icon_chengyuan"),
                            2 => AtlasMgr.GetSprite("icon_lvyuan"),
                            _ => AtlasMgr.GetSprite("icon_lvyuan")
                        };
                        break;
                    }
                    if (ind == level.Length - 1)
                    {
                        bglv.sprite = AtlasMgr.GetSprite("icon_lvyuan");
                    }
                    else
                    {
                        continue;
                    }
                }
                var infobg = rect.gameObject.FindByType<Image>("Info/bg");
                infobg.color = rank switch
                {
                    ERankLevel.Low => GameKits.GetColor("#42603f"),
                    ERankLevel.Medium => GameKits.GetColor("#965821"),
                    ERankLevel.High => GameKits.GetColor("#952d2d"),
                    _ => GameKits.GetColor("#952d2d")
                };
            }

            //统计详细信息
            rect.gameObject.FindByPath("Info").SetActivate(patientCount > 0);
            rect.gameObject.FindByPath("Null").SetActivate(patientCount <= 0);
            var btnDetails = rect.gameObject.FindByType<EventAdaptor>("BtnDetails");
            // Rows are refreshed every second, so old click handlers are cleared first; otherwise
            // each refresh would add another jump handler.
            btnDetails.ClearEvent();
            btnDetails.gameObject.SetActivate(patientCount > 0);

            // The click leaves this screen and emits the shared jump event with page 1, staff 0,
            // and the row index as the patient index.
            btnDetails.onPointerClick += (_, _) =>
            {                
                AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.PatientViewController);
                EventCollection.jumpToStaffPatientViewEvent.pageIndex = 1;
                EventCollection.jumpToStaffPatientViewEvent.staffIndex = 0;
                EventCollection.jumpToStaffPatientViewEvent.patientIndex = index;
                EventEmitter.Emit(EventCollection.jumpToStaffPatientViewEvent);
            };
            //病患状态
            buff.SetActivate(isHasBuff);
        }
        //设置滚动条数量
        private void SetSlider(long count, RectTransform rect)
        {
            // Adds count minus one clones, because the template already fills the first slot.
            // Clones start inactive until an attribute row turns them on.
            for (int i = 1; i < count; i++)
            {
                var slider = rect.gameObject.FindByPath("Info/TranSlider/Slider").Clone();
                slider.SetActivate(false);
                _sliders.Add(slider);
            }
        }

        //统计界面左上角说明界面

        //——说明界面相关

        //打开
        private void OpenStatisticsTipsView()
        {
            var ani = _uiPatientsView.go_tips.FindByType<DOTweenSequence>("TweenRoot");
            // Any completion handler left by a previous close is cleared, so opening the tips
            // panel does not immediately hide it. The panel always reopens on page 0.
            ani?.ClearOnComplete();
            _uiPatientsView.go_tips.SetActivate(true);
            _uiPatientsView.scrollex_tips.SetSnapIndex(0);
            UpdatePagePoints(0);
        }
        //关闭
        private void CloseStatisticsTipsView()
        {
            var ani = _uiPatientsView.go_tips.FindByType<DOTweenSequence>("TweenRoot");
            // Hides the panel only when the reverse animation completes, or at once if there is no
            // sequence.
            if (ani != null)
            {
                ani.ClearOnComplete();
                ani.AddOnComplete(() =>
                {
                    _uiPatientsView.go_tips.SetActivate(false);
                });
                ani.PlayReverse();
            }
            else
            {
                _uiPatientsView.go_tips.SetActivate(false);
            }
        }
        //清除压力等级滑动条
        private void ClearSlider()
        {
            // Destroys every slider clone made by SetSlider and empties the set. OnExited calls
            // this when the screen closes.
            foreach (var item in _sliders)
            {
                LoaderMgr.DestorySync(item);
            }
            _sliders.Clear();
        }
        #endregion

        #region SpecialPatient
        //预加载图片
        private void PreLoadTexture()
        {
            // Indexes follow the same per-scene roster order that the scroll uses, so each load
            // refreshes the matching row.
            int index = 0;
            foreach (var item in tPatient.GetSpecialPatientsByScene(_sceneModel.CurSceneData.sceneId))
            {
                var patientCfg = tPatient.FindItemByID(item);
                // Each load refreshes the scroll item at its own roster position.
                int itemIndex = index++;
                // Each icon path is loaded asynchronously. Results can arrive in any order, before
                // or after the roster scroll has loaded.
                LoaderMgr.LoadAsync(patientCfg.icon, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
                {
                    if (null != obj)
                    {
                        _spPatientPicPaths[patientCfg.icon] = obj as Texture2D;
                    }
                    else
                    {
                        // A failed load still stores its key with a null texture, so SetSpPic will
                        // assign null and ClearSpPic will still release that path.
                        _spPatientPicPaths[patientCfg.icon] = null;
                    }
                    //刷新滑动组件
                    if (_scrollSpLoaded)
                    {
                        // Before the roster's first load finishes, this refresh is skipped; the
                        // full UpdateData then draws the row with whatever has already been
                        // cached.
                        _uiPatientsView.scrollex_special.UpdateItem(itemIndex);
                    }
                });
            }
        }

        private void OpenSpecialPatientsView()
        {
            // The flag is set before RefreshSpecialCount, so that call fills the roster counter
            // rather than the overall counters.
            _inSpecial = true;
            PreLoadTexture();
            _uiPatientsView.go_specialRoot.SetActivate(true);
            RefreshSpecialCount();
            if (_spPageAnim != null)
            {
                // The roster list fills only after the opening animation finishes. ClearOnComplete
                // drops the hide handler that the return button queued.
                _spPageAnim.ClearOnComplete();
                _spPageAnim.AddOnComplete(RefreshSpecialPatients);
                _spPageAnim.Play();
            }
            else
            {
                RefreshSpecialPatients();
            }
            // Opening the roster emits a red-dot event with a count of zero.
            ClickPatientsViewSpRedDot();
        }

        private void RefreshSpecialPatients()
        {
            // A full reset load. Its callback sets the flag that lets finished picture loads
            // refresh single roster rows.
            _uiPatientsView.scrollex_special.UpdateData(true, true, () =>
            {
                if (!_scrollSpLoaded)
                {
                    _scrollSpLoaded = true;
                }
            });
        }

        private void RefreshSpecialCount()
        {
            if (_inSpecial)
            {
                // Shows checked-in special patients over the total size of the current scene's
                // special roster.
                _uiPatientsView.tx_count.text = $"{_prisonModel.CheckInSPPatientCount()}/{tPatient.GetSpecialPatientsByScene(_sceneModel.CurSceneData.sceneId).Length}";
            }
            else
            {
                // Counts regular and special checked-in patients together against the scene's bed
                // count; the graduation text comes from the fourth tuple element.
                long patientCount = _prisonModel.CheckInPatientCount() + _prisonModel.CheckInSPPatientCount();
                _uiPatientsView.tx_patientsCount.text = $"{patientCount}/{_sceneModel.GetBedCount()}";
                _uiPatientsView.tx_graduationCount.text = _sceneModel.GetAllPatientGraduateForMat().Item4.ToString();
            }
        }

        private void InitSpecialPatientsScroll()
        {
            // The item count is read from the current scene each time it is requested, so it
            // follows whichever scene is active when the list loads.
            _uiPatientsView.scrollex_special.SetItemCountFunc(() => tPatient.GetSpecialPatientsByScene(_sceneModel.CurSceneData.sceneId).Length);
            _uiPatientsView.scrollex_special.SetItemNameFunc(_ => "Item");
            _uiPatientsView.scrollex_special.SetItemSizeFunc(_ => new Vector2(550, 202));
            _uiPatientsView.scrollex_special.SetItemPadding(new Vector2(0, 10));
            // Uses the (index, rect) overload below as the row updater, not the parameterless
            // reload.
            _uiPatientsView.scrollex_special.SetUpdateFunc(RefreshSpecialPatients);
        }

        private void RefreshSpecialPatients(int index, RectTransform rect)
        {
            // The roster index maps to a patient ID through the same per-scene list that sets the
            // item count.
            var tid = tPatient.GetSpecialPatientsByScene(_sceneModel.CurSceneData.sceneId)[index];
            var patientCfg = tPatient.FindItemByID(tid);
            var data = _prisonModel.GetSpecialPrisonData(tid);
            // A patient with no prison data, or one not yet checked in, shows only the lock
            // overlay; the picture and texts are not updated.
            if (data == null || !_prisonModel.IsSpecialPatientHadCheckIn(data.tPatientId))
            {
                rect.gameObject.FindByPath("lock")
                    .SetActivate(true);
                return;
            }

            rect.gameObject.FindByPath("lock")
                .SetActivate(false);
            SetSpPic(rect, patientCfg);

            rect.gameObject.FindByType<TextMeshProUGUI>("name").text = LanguageUtility.ToWords(patientCfg.name);
            rect.gameObject.FindByType<TextMeshProUGUI>("desc").text = LanguageUtility.ToWords(patientCfg.desc);
            rect.gameObject.FindByType<TextMeshProUGUI>("txAttack").text =
                tAttribute.AttributeValueConverToString(Attributes.Damage, patientCfg.damage);
            rect.gameObject.FindByType<TextMeshProUGUI>("txHp").text =
                tAttribute.AttributeValueConverToString(Attributes.Health, patientCfg.hp);
            rect.gameObject.FindByType<TextMeshProUGUI>("txIncome").text =
                tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, patientCfg.bonus) + "/H";
        }

        private void SetSpPic(RectTransform rect, tPatient cfg)
        {
            // A picture that is still loading has no key yet, so the icon is left unchanged until
            // the load callback refreshes this row.
            if (_spPatientPicPaths.ContainsKey(cfg.icon))
            {
                var pic = _spPatientPicPaths[cfg.icon];
                rect.gameObject.FindByType<RawImage>("icon").texture = pic;
            }
        }

        private void ClearSpPic()
        {
            // Every cached path is released by its key, including those stored with a null texture
            // after a failed load.
            foreach (KeyValuePair<string, Texture2D> pair in _spPatientPicPaths)
            {
                LoaderMgr.ReleaseAsset(pair.Key);
            }
            _spPatientPicPaths.Clear();
        }
        #endregion

        #region Tips
        //——滑动页相关
        private Image[] _pagePoints;

        private void OnTipsEndDrag()
        {
            // After a drag, the scroll's current view index decides which indicator dot is lit.
            var index = _uiPatientsView.scrollex_tips.ViewIndex;
            UpdatePagePoints(index);
        }
        private void UpdatePagePoints(int index)
        {
            // Exactly the dot whose position equals index is white and all others are grey; an
            // index outside the range leaves every dot grey.
            for (int i = 0; i < _pagePoints.Length; i++)
            {
                if (i == index)
                {
                    _pagePoints[i].color = Color.white;
                }
                else
                {
                    _pagePoints[i].color = Color.gray;
                }
            }
        }
        #endregion

        public override void OnExited()
        {
            base.OnExited();
            // Removing the handler stops the once-per-second refresh while the controller is not
            // active.
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update -= UpdatePatientStatistics;
            // The view is only hidden, not destroyed, so the next open reuses it. Cloned sliders
            // are destroyed here.
            ClearSlider();
            if (_uiPatientsView != null && _uiPatientsView.IsShowed)
                UIManager.HideView(_uiPatientsView.Uuid);
            // Releases roster pictures in case the screen is left without using the return button.
            ClearSpPic();
        }

        #region RedDot
        private void InitPatientViewRedDot()
        {
            // Binds the roster red dot and sets its initial visibility from the current status of
            // the same ID.
            RedPointMgr.Bind("PatientsViewSpRedDot", _uiPatientsView.img_speacialRd);
            _uiPatientsView.img_speacialRd.enabled = RedPointMgr.GetPointStatusByID("PatientsViewSpRedDot");
        }

        private void UpdatePatientsViewSpRedDot(long count)
        {
            // The count is written into the shared event object before it is emitted, so listeners
            // read it from that object.
            EventCollection.PatientsViewSpRedDotEvent.count = count;
            EventEmitter.Emit(EventCollection.PatientsViewSpRedDotEvent);
        }


        private void ClickPatientsViewSpRedDot()
        {
            // Resets the roster red-dot count to zero through the same shared event used by
            // UpdatePatientsViewSpRedDot.
            EventCollection.PatientsViewSpRedDotEvent.count = 0;
            EventEmitter.Emit(EventCollection.PatientsViewSpRedDotEvent);
        }
        #endregion
    }
}
