/*
 * Drives the staff-and-prisoner management window. A persistent jump event stores the target page,
 * staff row and prisoner tab, and opens the system. On startup the controller collects the
 * hireable staff rows into a list. It then builds or reshows the view, so the staff scroll list
 * and the prisoner scroll list read that controller state through their item callbacks. Hire and
 * fire events redraw the staff page. Prisoner events are registered only while the prisoner page
 * is shown. OnExited unregisters everything, releases cached textures and resets the indices so
 * the next open starts fresh.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class StaffManagerViewController : Controller
    {
        /// <summary>
        /// Staff rows shown in the staff scroll list, in config enumeration order; the scroll item
        /// count and each item's index come straight from this list.
        /// </summary>
        List<tStaff> _staffDic = new(4);
        /// <summary>
        /// Texture cache keyed by asset path; a null value means a load was requested but has not
        /// finished, and ClearData releases every key through LoaderMgr.
        /// </summary>
        Dictionary<string, Texture2D> _staffPicPath = new Dictionary<string, Texture2D>(8);
        List<PageTabBase> _pageTabs = new List<PageTabBase>(2);
        List<PageTabBase> _patientsTypeTabs = new List<PageTabBase>(4);
        /// <summary>
        /// Prisoner records behind the patient scroll list; ChangePatientType replaces the whole
        /// list whenever the prisoner tab changes or a prisoner event arrives.
        /// </summary>
        List<PrisonData> _patientPrisonDatas = new List<PrisonData>(64);
        
        UIStaffManagerView _uiStaffManagerView;
        StaffModel _staffModel;
        PrisonModel _prisonModel;
        SceneModel _sceneModel;
        /// <summary>
        /// Staff row the staff scroll list jumps to when the staff page is shown; set by the jump
        /// event and reset to 0 on exit.
        /// </summary>
        int _jumpIndex;
        /// <summary>
        /// Sum of the per-row capacities computed in SetData; used as the denominator of the total
        /// count text.
        /// </summary>
        long _maxCount;
        /// <summary>
        /// True while the press-scale tween of a staff item is running; DoItemScale uses it to cut
        /// a running tween short before starting a new one.
        /// </summary>
        bool _isScaling;
        Sequence _btnTween;
        RectTransform _lastBtnTween;
        /// <summary>
        /// 0 selects the staff page, any other value the prisoner page (see ChangePage).
        /// </summary>
        int _currentPage;
        /// <summary>
        /// Prisoner tab index 0–3; ChangePatientType maps 0–2 to rank levels 1–3 and 3 to the
        /// special prisons.
        /// </summary>
        int _currentPatient;

        #region 生命周期方法

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Registered as persistent so the jump event is heard even while this system is
            // closed, which is how the window gets opened from elsewhere.
            EventEmitter.Register(typeof(JumpToStaffPatientViewEvent), NotifyOpenStaffPatientView);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // The models must be fetched before SetData, which reads the staff config and room
            // data through them.
            _staffModel = GamePlayer.GetModel<StaffModel>();
            _prisonModel = GamePlayer.GetModel<PrisonModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            SetData();
            OpenStaffPatientView();
        }

        #endregion
        

        #region 界面事件

        void NotifyOpenStaffPatientView(Event @event)
        {
            if (@event is not JumpToStaffPatientViewEvent jump) return;
            // The indices are stored before opening so that OnStartup → OpenStaffPatientView →
            // ClickTab(_currentPage, true) lands on the requested page; if the system is already
            // open, only the stored indices change here.
            SetIndex(jump.pageIndex, jump.staffIndex, jump.patientIndex);
            if (!ControllerManager.SystemIsOpened(SystemEntry.StaffViewController))
            {
                ControllerManager.OpenSystem(SystemEntry.StaffViewController);
            }
        }

        #endregion

        #region prefab 初始化
        
        /// <summary>
        /// 初始化标签
        /// </summary>
        void InitPageTab()
        {
            // The tab order defines the page index: position 0 is the staff tab and position 1 the
            // prisoner tab, matching ChangePage.
            var op = new StaffPatientPageTab(_uiStaffManagerView.btn_staffTab.gameObject);
            var py = new StaffPatientPageTab(_uiStaffManagerView.btn_patientTab.gameObject);
            _pageTabs.Add(op);
            _pageTabs.Add(py);
            for (var i = 0; i < _pageTabs.Count; i++)
            {
                // Copy of the loop variable so each click handler captures its own tab index.
                var index = i;
                _pageTabs[index].EventAdaptor.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                    ClickTab(index);
                };
            }
            // Forced because _currentPage already holds the initial value, and the guard in
            // ClickTab would otherwise skip the first selection and leave no page shown.
            ClickTab(_currentPage, true);
        }

        /// <summary>
        /// 点击标签页
        /// </summary>
        void ClickTab(int index, bool force = false)
        {
            // Clicking the tab that is already active does nothing unless the caller forces a full
            // refresh.
            if (_currentPage == index && !force) return;
            _currentPage = index;
            for (int i = 0; i < _pageTabs.Count; i++)
            {
                var tab = _pageTabs[i];
                if (index == i) tab.DoSelect();
                else tab.DoUnselect();
            }
            ChangePage(index);
        }
        
        /// <summary>
        /// 根据页面类型切换界面
        /// </summary>
        /// <param name="index"></param>
        void ChangePage(int index)
        {
            // Hiding the other page first matters for the prisoner page, because
            // HidePatientManagerView also unregisters its event listeners.
            if (index == 0)
            {
                HidePatientManagerView();
                ShowStaffManagerView();
            }
            else
            {
                HideStaffManagerView();
                ShowPatientManagerView();
            }
        }
        
        #endregion
           
        
        #region 员工管理界面

        /// <summary>
        /// 打开员工和罪犯界面
        /// </summary>
        void OpenStaffPatientView() {

            // The view already exists from an earlier open: only the scroll callbacks are rebound
            // and the page is refreshed. The tab, close button and red-dot handlers added on
            // creation are kept.
            if (_uiStaffManagerView != null) {
                
                InitStaffScrollRect();
                ClickTab(_currentPage, true);
                UIManager.ShowView(_uiStaffManagerView.Uuid);

            } else {
                
                // First open: the view is created asynchronously, so all one-time setup runs
                // inside the callback once the view instance exists.
                UIManager.CreateView(eVIEW_ID.STAFF_MANAGER_VIEW, (view) => {

                    _uiStaffManagerView = view as UIStaffManagerView;
                    
                    InitStaffManagerView();
                    
                    InitStaffScrollRect();
                    
                    InitPageTab();
                    
                    InitPatientTypeTab();
                    
                    InitStaffManagerRedDot();
                    
                    UIManager.ShowView(_uiStaffManagerView.Uuid);
                });
            }
        }

        void SetIndex(int pageIndex, int staffIndex, int patientIndex)
        {
            _currentPage = pageIndex;
            _jumpIndex = staffIndex;
            _currentPatient = patientIndex;
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        void SetData()
        {
            // Cancels any press-scale tween left over from a previous session before the staff
            // rows are rebuilt.
            _isScaling = false;
            _btnTween?.Kill();
            _maxCount = 0;
            // 填充员工数据
            var enumerator = _staffModel.BaseStaffConfig.GetEmuratorObject();
            while (enumerator.MoveNext()) {
                var roomId = enumerator.Value.Item2.room;
                // Special members have no room (id 0) and a dummy flag of 1; their capacity is the
                // number of such entities in the world instead of the row limit. For example, two
                // entities give +2 to _maxCount.
                if (roomId == 0 && enumerator.Value.Item1.dummy == 1) { // 特殊队员
                    _staffDic.Add(enumerator.Value.Item2);
                    _maxCount += EntityManager.GetEntityStaffCount(enumerator.Value.Item2.type);
                    continue;
                }
                var roomData = _sceneModel.GetRoomData(roomId);
                // Staff tied to a room is listed only when that room exists and is open; each
                // listed row adds its limit to _maxCount.
                if (roomData == null || roomData.state != BuildStates.Open) continue;
                _staffDic.Add(enumerator.Value.Item2);
                _maxCount += enumerator.Value.Item2.limit;
            }
            // Registered here and unregistered in ClearData, so staff counts are only redrawn
            // while the window is open.
            EventEmitter.Register(typeof(StaffHireEvent), NotifyStaffChanged);
            EventEmitter.Register(typeof(StaffFireEvent), NotifyStaffChanged);
        }
        
        /// <summary>
        /// 清理数据
        /// </summary>
        void ClearData()
        {
            // The keys are copied into a list first because the loop writes into the dictionary
            // while going over its keys.
            var keys = _staffPicPath.Keys.ToList();
            foreach (var key in keys)
            {
                _staffPicPath[key] = null;
                LoaderMgr.ReleaseAsset(key);
            }
            _staffPicPath.Clear();
            // Kill(true) completes the tween, so an item that is still mid-scale ends at its final
            // scale of 1.
            _btnTween?.Kill(true);
            _lastBtnTween = null;
            _staffDic.Clear();
            _staffModel = null;
            EventEmitter.Unregister(typeof(StaffHireEvent), NotifyStaffChanged);
            EventEmitter.Unregister(typeof(StaffFireEvent), NotifyStaffChanged);
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        void InitStaffManagerView()
        {
            _uiStaffManagerView.btn_close.onPointerClick += (_, _) => { 
                AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.StaffViewController);
            };
        }
        
        /// <summary>
        /// 展示员工管理界面
        /// </summary>
        void ShowStaffManagerView()
        {
            RefreshStaffView();
            // Scrolls to the row stored by the jump event; after OnExited this is 0, the first
            // row.
            _uiStaffManagerView.scrollex_staff.ScrollTo(_jumpIndex);
            _uiStaffManagerView.go_staffPage.SetActivate(true);
        }

        /// <summary>
        /// 隐藏员工管理界面
        /// </summary>
        void HideStaffManagerView()
        {
            _uiStaffManagerView.go_staffPage.SetActivate(false);
            
        }

        /// <summary>
        /// 刷新员工界面视图
        /// </summary>
        void RefreshStaffView()
        {
            RefreshCount();
            // The false argument is passed on to UpdateData; the patient list passes true for tab
            // changes and false for attribute updates.
            _uiStaffManagerView.scrollex_staff.UpdateData(false);
        }

        /// <summary>
        /// 刷新数量文本
        /// </summary>
        void RefreshCount()
        {
            var count = _staffModel.GetAllStaffNum();
            var dummyCount = GetAllDummyCount();
            // The total counts hired staff plus dummy entities against the capacity. For example,
            // 5 hired, 2 dummies and a capacity of 12 give "7/12".
            _uiStaffManagerView.tx_count.text = $"{count + dummyCount}/{_maxCount}";
            
            _uiStaffManagerView.tx_income.text =
                Tables.tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -_staffModel.GetStaffInCome()) + "/H";
        }

        /// <summary>
        /// 初始化员工滚动项
        /// </summary>
        void InitStaffScrollRect()
        {
            // The count is read through a lambda, so the scroll list always sees the current size
            // of _staffDic.
            _uiStaffManagerView.scrollex_staff.SetItemCountFunc(() => _staffDic.Count);
            _uiStaffManagerView.scrollex_staff.SetItemNameFunc(_ => "Item");
            _uiStaffManagerView.scrollex_staff.SetItemPadding(new Vector2(0, 10));
            _uiStaffManagerView.scrollex_staff.SetUpdateFunc(RefreshStaffItem);
        }

        
        /// <summary>
        /// Adds the live entity count of every dummy row in the list; regular rows contribute
        /// nothing here.
        /// </summary>
        long GetAllDummyCount()
        {
            long count = 0;
            foreach (var data in _staffDic)
            {
                if (GetNpcConfig(data.type).dummy == 1)
                    count += EntityManager.GetEntityStaffCount(data.type);
            }
            return count;
        }
        
        /// <summary>
        /// 刷新员工项
        /// </summary>
        void RefreshStaffItem(int index, RectTransform rect)
        {
            rect.gameObject.name = $"Item{index}";
            var staffData = _staffDic[index];
            var npcCfg = GetNpcConfig(staffData.type);
            // For dummy rows the current and maximum counts are both the live entity count, so
            // such a row always reads as full, for example "2/2".
            var currentCount = npcCfg.dummy == 1
                ? EntityManager.GetEntityStaffCount(staffData.type)
                : _staffModel.GetStaffNum(npcCfg.type);
            var maxCount = npcCfg.dummy == 1
                ? EntityManager.GetEntityStaffCount(staffData.type)
                : staffData.limit;
            GetStaffPic(npcCfg.picture, rect);
            rect.gameObject.FindByType<Image>("Tween/typeIcon").sprite = AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, npcCfg.icon);
            rect.gameObject.FindByType<Image>("Tween/typeIcon").SetNativeSize();
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/name").text = LanguageUtility.ToWords(npcCfg.name);
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/desc").text = LanguageUtility.ToWords(npcCfg.desc);
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/count").text = $"{currentCount}/{maxCount}";
            // GetHireCost returns a pair: element 0 is passed as the item id to the bag checks,
            // and element 1 is the amount.
            var cost = _staffModel.GetHireCost(staffData.type);
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/cost").text = Tables.tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -staffData.cost[1]);
            // The total upkeep is the per-unit cost in staffData.cost[1] times the hired count.
            // For example, a per-unit cost of 10 with 3 hired shows −30.
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/allCost").text = Tables.tAttribute.AttributeValueToOperatorColorString(Attributes.AddCash, -staffData.cost[1] * currentCount);
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/btnAdd/value").text = Tables.tAttribute.AttributeValueConverToString(Attributes.AddCash, cost[1]);
            // The background and description colours switch on whether at least one unit of this
            // type is hired.
            rect.gameObject.FindByType<Image>("Tween").color = GameKits.GetColor(currentCount > 0 ? "#29354A" : "#FE312F");
            rect.gameObject.FindByType<TextMeshProUGUI>("Tween/desc").color = currentCount > 0 ? GameKits.GetColor("#87ACFC") : Color.white;
            //添加按钮逻辑
            var addBtnObj = rect.gameObject.FindByPath("Tween/btnAdd");
            var reBtnObj = rect.gameObject.FindByPath("Tween/btnReduce");
            var reNullObj = rect.gameObject.FindByPath("Tween/null");
            var addEvent = addBtnObj.GetComponent<EventAdaptor>();
            var removeEvent = reBtnObj.GetComponent<EventAdaptor>();
            // Dummy rows never show add or reduce buttons. A regular row shows add only below its
            // limit and reduce only when someone is hired. The placeholder shows when the count is
            // zero.
            addBtnObj.SetActivate(currentCount < maxCount && npcCfg.dummy != 1);
            reBtnObj.SetActivate(currentCount > 0 && npcCfg.dummy != 1);
            reNullObj.SetActivate(currentCount <= 0);
            // Without clearing, each refresh of a reused rect would stack another handler, and one
            // click would hire or fire several times.
            addEvent.ClearEvent();
            removeEvent.ClearEvent();
            addEvent.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                // A cost with a zero item id or a zero amount is treated as free and hires
                // directly. Otherwise the hire goes through only when TryPurchase succeeds.
                if (cost[0] == 0 || cost[1] == 0)
                {
                    // currentCount is the value captured at the last refresh of this item; the
                    // item is redrawn when a hire or fire event reaches NotifyStaffChanged.
                    if (currentCount >= maxCount) return;
                    _staffModel.HireStaff(npcCfg.id);
                    DoItemScale(rect.gameObject.FindByType<RectTransform>("Tween"));
                }
                else
                {
                    if (currentCount >= maxCount) return;
                    if(BagController.TryPurchase(ItemChangeWay.BuyStaff, (uint)cost[0], cost[1]))
                    {
                        _staffModel.HireStaff(npcCfg.id);
                        DoItemScale(rect.gameObject.FindByType<RectTransform>("Tween"));
                    }
                }
            };
            // The add handler stays attached but is disabled when the bag cannot cover the cost,
            // and the button image's grey state follows the same flag.
            addEvent.enabled = BagController.IsEnough((uint)cost[0], cost[1]);
            addEvent.GetComponent<Image>().ToGrey(addEvent.enabled);
            removeEvent.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                _staffModel.FireStaff(npcCfg.id);
                DoItemScale(rect.gameObject.FindByType<RectTransform>("Tween"));
            };
            var yanTrans = rect.gameObject.FindByPath("Tween/time");
            yanTrans.SetActivate(staffData.type == eCharacterType.Builder);
            if (staffData.type == eCharacterType.Builder)
            {
                var text = yanTrans.GetComponent<TextMeshProUGUI>();
                // Builders show a time reduction of 20% for every builder past the first, clamped
                // at zero. For example, 3 builders give (3−1)×0.2 = 0.4 → "-40%", and 0 builders
                // give −0.2 → 0 → "-0%".
                var per = (currentCount - 1) * 0.2f;
                per = per < 0 ? 0 : per;
                text.text = $"-{per * 100:F0}%";
            }
        }

        /// <summary>
        /// 获取并设置员工动画罪犯的贴图
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rect"></param>
        Texture2D GetStaffPic(string path, RectTransform rect)
        {
            _staffPicPath.TryGetValue(path, out var picture);
            if (picture != null)
            {
                rect.gameObject.FindByType<RawImage>("Tween/icon").texture = picture;
                return picture;
            }
            _staffPicPath.TryAdd(path, null);
            var picPath = path;
            LoaderMgr.LoadAsync(picPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
                LoaderMgr.Priority.LOW_PRIORITY, false, (_, obj) =>
                {
                    // A failed or empty load leaves the null placeholder in the cache and the icon
                    // unchanged.
                    if (!obj) return;
                    _staffPicPath[picPath] = obj as Texture2D;
                    rect.gameObject.FindByType<RawImage>("Tween/icon").texture = _staffPicPath[picPath];
                }
            );
            return null;
        }

        /// <summary>
        /// 执行滚动项缩放动效
        /// </summary>
        /// <param name="rect"></param>
        void DoItemScale(RectTransform rect)
        {
            if (rect == null) return;
            // A click during a running tween stops it and snaps the previous item back to scale 1,
            // so no item stays shrunk at 0.98.
            if (_isScaling)
            {
                _isScaling = false;
                _btnTween.Pause();
                _btnTween.Kill();
                _lastBtnTween.localScale = Vector3.one;
                _lastBtnTween = null;
                _btnTween = null;
            }
            if (!_isScaling)
            {
                _isScaling = true;
                _lastBtnTween = rect;
                _btnTween = DOTween.Sequence();
                // The item shrinks to 0.98 in 0.1 s and returns to 1 in another 0.1 s; on
                // completion the flag and the sequence reference are cleared.
                _btnTween.Append(rect.DOScale(0.98f, 0.1f)).Append(rect.DOScale(1f, 0.1f)).OnComplete(() =>
                {
                    _isScaling = false;
                    _btnTween = null;
                });
                _btnTween.Play();
            }
        }
        
        /// <summary>
        /// 监听招聘员工
        /// </summary>
        /// <param name="event"></param>
        void NotifyStaffChanged(Event @event)
        {
            RefreshStaffView();
        }

        /// <summary>
        /// 获取npc配置
        /// </summary>
        /// <returns></returns>
        tCharacterType GetNpcConfig(eCharacterType npcId)
        {
            // Indexes the staff config by character type and takes the character config half of
            // the pair.
            return _staffModel.BaseStaffConfig[npcId].Item1;
        }

        #endregion


        #region 罪犯管理界面

        /// <summary>
        /// Builds four prisoner tabs. The first three are clones of the low-rank button and the
        /// last is a clone of the special button. Each label comes from a language id passed to
        /// ToWords, and the tab index is kept in the click handler.
        /// </summary>
        void InitPatientTypeTab()
        {
            var go1 = _uiStaffManagerView.btn_low.gameObject;
            var go3 = _uiStaffManagerView.btn_sp.gameObject;
            uint[] patientTypeName = { 31301, 31302, 31303, 31304 };
            for (int i = 0; i < 4; i++)
            {
                GameObject go = null;
                if (i == 3)
                {
                    go = go3.Clone();
                } 
                else
                {
                    go = go1.Clone();
                }
                go.SetActivate(true);
                var tab = new PatientTypeTab(go);
                string name = LanguageUtility.ToWords(patientTypeName[i]);
                tab.SetName(name);
                _patientsTypeTabs.Add(tab);
                var index = i;
                tab.EventAdaptor.onPointerClick += (_, _) =>
                {
                    AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                    ClickPatientTypeTab(index);
                };
            }
            ClickPatientTypeTab(_currentPatient, true);
        }
        
        void ClickPatientTypeTab(int index, bool force = false)
        {
            // Same guard as ClickTab: reselecting the current tab is ignored unless forced, which
            // ShowPatientManagerView and the initial setup do.
            if (_currentPatient == index && !force) return;
            
            for (int i = 0; i < _patientsTypeTabs.Count; i++)
            {
                var tab = _patientsTypeTabs[i];
                if (index == i) tab.DoSelect();
                else tab.OnUnselect();
            }

            _currentPatient = index;
            ChangePatientType(index);
        }
        
        void ChangePatientType(int type, bool recalculate = true)
        {
            ULogger.Dbg(2, "ChangePatientType:" + type);
            // Tab 0 maps to rank 1, tab 1 to 2, tab 2 to 3, and tab 3 maps to 0, which selects the
            // special prisons instead of a rank level.
            var type1 = type == 3 ? 0 : type + 1;
            if (type1 == 0)
            {
                _patientPrisonDatas = _prisonModel.GetSpPrison();
            }
            else
            {
                _patientPrisonDatas = _prisonModel.GetPrisonByRankLevel(
                    (ERankLevel)type1);
            }

            // The recalculate flag is passed through to the scroll list. Attribute updates pass
            // false, while tab changes and check or graduation events pass true.
            SetPatientScroll(recalculate);
            RefreshPatientLowCount(type);
        }

        /// <summary>
        /// Called by the patient scroll list for each visible item. It shows name and sentence
        /// progress, marks attributes that fall below the low-attribute threshold, sets the
        /// pressure icon and binds a click that follows that prisoner.
        /// </summary>
        void RefreshPatientItem(int index, RectTransform rect)
        {
            var prisonDataItem = _patientPrisonDatas[index];
            var tableData = Table<tPatient>.FindItemByID(prisonDataItem.tPatientId);
            //罪犯服刑时间进度
            var sentenceSecond = tableData.out_time;
            // Progress is days served over the sentence length from the patient table. For
            // example, 3 of 10 gives 0.3, shown as "30.0%" and as a slider value of 0.3.
            var sentenceProgress = 1.0f * prisonDataItem.sleepDays / sentenceSecond;
            rect.gameObject.FindByType<TextMeshProUGUI>("Name").text = LanguageUtility.ToWords(prisonDataItem.nameId);
            rect.gameObject.FindByType<TextMeshProUGUI>("Slider/SliderValue").text =
                $"{sentenceProgress * 100:0.0}%";
            //初始健康值，图片显示
            var icon = rect.gameObject.FindByType<Image>("Icon");
            icon.sprite = AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, tableData.statusHeadIcon);
            var slider = rect.gameObject.FindByType<Slider>("Slider");
            slider.value = sentenceProgress;
            //罪犯状态显示
            var stateLow = rect.gameObject.FindByType<Transform>("Attribute");
            int t;
            // All attribute icons are hidden first, so icons left over from an earlier prisoner
            // shown in this reused rect disappear.
            for (t = 0; t < stateLow.childCount; t++)
            {
                stateLow.GetChild(t).gameObject.SetActive(false);
            }

            List<Attributes> lowStateList = new List<Attributes>();
            var otherStateList = Tables.tAttribute.GetstutasAttribute;
            int patientIndex;
            EntityPrison entityPrison = EntityManager.GetPrisonEntityByData(prisonDataItem, out patientIndex);
            if (entityPrison != null)
            {
                foreach (var otherState in otherStateList)
                {
                    var otherStateValue = entityPrison.GetProperty(otherState.type);
                    float max = otherStateValue.Item2;
                    // An attribute is flagged when current/max is below _prisonModel.lowAttrTips.
                    // For example, 20/100 = 0.2 is flagged when the threshold is 0.3.
                    if (otherStateValue.Item1 / max < _prisonModel.lowAttrTips)
                    {
                        lowStateList.Add(otherState.type);
                    }
                }

                //健康度指标计算
                var roomComfortLevel = entityPrison.GetLowestProperty();
                var pressure = rect.gameObject.FindByType<Image>("Pressure");
                pressure.sprite = roomComfortLevel switch
                {
                    >= 0.4f and <= 0.7f =>
                        AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, "icon_huangyuan"),
                    > 0.7f => AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, "icon_lvyuan"),
                    < 0.2f => AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, "icon_hongyuan"),
                    _ => AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, "icon_lvyuan")
                };
                var debuff = rect.gameObject.FindByPath("Debuff");
                debuff.SetActivate(entityPrison.ContainsDisplayDebuff());
            }

            for (var i = 0; i < lowStateList.Count; i++)
            {
                GameObject go;
                // When there are more low attributes than existing icon children, extra icons are
                // cloned from the first child; otherwise existing children are reused in order.
                if (i >= stateLow.childCount)
                {
                    go = stateLow.GetChild(0).gameObject.Clone();
                }
                else
                {
                    go = stateLow.GetChild(i).gameObject;
                }
                var tableAttribute = Tables.tAttribute.GetByAttributeType(lowStateList[i]);
                go.SetActive(true);
                go.GetComponent<Image>().SetSprite(AtlasMgr.GetSprite(_uiStaffManagerView.ViewName, tableAttribute.iconFocus));

            }
            // The red point shows when at least one attribute is low. A prisoner with no matching
            // entity never has any, because the list stays empty.
            rect.gameObject.FindByType<Image>("RedPoint").enabled = lowStateList.Count > 0;
            
            // Without an entity the lowest property defaults to 1, which falls in the ≥ 0.7 case
            // and shows the green icon. A value of 0.3 shows yellow and 0.1 shows red.
            var state = entityPrison?.GetLowestProperty()??1;
            var propPoint = rect.gameObject.FindByType<Image>("Pressure");
            propPoint.sprite = state switch
            {
                >= 0.2f and < 0.7f =>
                    AtlasMgr.GetSprite("icon_huangyuan"),
                >= 0.7f => AtlasMgr.GetSprite("icon_lvyuan"),
                < 0.2f => AtlasMgr.GetSprite("icon_hongyuan"),
                _ => AtlasMgr.GetSprite("icon_lvyuan")
            };
            var addEvent = rect.gameObject.FindByType<EventAdaptor>("Btn");
            var entityPrison1 = EntityManager.GetPrisonEntityByData(prisonDataItem, out patientIndex);
            addEvent.ClearEvent();
            // The click closes this window before emitting the follow event, with the entity and
            // index from the lookup and a normal camera zoom.
            addEvent.onPointerClick += (_, _) =>
            {
                AudioT.PlayGeneralAudio(4u, AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.StaffViewController);
                EventCollection.FollowPatientEvent.patient = entityPrison1;
                EventCollection.FollowPatientEvent.index = patientIndex;
                EventCollection.FollowPatientEvent.zoomType = CameraZoomType.NormalZoom;
                EventEmitter.Emit(EventCollection.FollowPatientEvent);
            };
        }
        
        void RefreshPatientLowCount(int type)
        {
            // Uses the same tab-to-rank mapping as ChangePatientType; the language id array is
            // indexed by the tab index itself, 0–3.
            var type1 = type == 3 ? 0 : type + 1;
            var count = _prisonModel.GetCountInPatientLowAttributeOrBuffInType(type1);
            uint[] patientTypeName = { 31301, 31302, 31303, 31304 };
            _uiStaffManagerView.tx_patientLowCount.text = string.Format(LanguageUtility.ToWords(32030),
                LanguageUtility.ToWords(patientTypeName[type]), count);
            _uiStaffManagerView.tx_patientNull.text = string.Format(LanguageUtility.ToWords(31313), LanguageUtility.ToWords(patientTypeName[type]));
        }

        void SetPatientScroll(bool recalculate = true)
        {
            _uiStaffManagerView.scrollex_patients.SetItemCountFunc(() => _patientPrisonDatas.Count);
            _uiStaffManagerView.scrollex_patients.SetItemNameFunc(_ => "PatientItem");
            _uiStaffManagerView.scrollex_patients.SetItemPadding(new Vector2(0, 10));
            _uiStaffManagerView.scrollex_patients.SetUpdateFunc(RefreshPatientItem);
            _uiStaffManagerView.scrollex_patients.UpdateData(recalculate);
            // The empty-list placeholder is shown only when the selected tab has no prisoners.
            _uiStaffManagerView.go_nullPatient.SetActivate(_patientPrisonDatas.Count == 0);
        }

        void ShowPatientManagerView()
        {
            ClickPatientTypeTab(_currentPatient, true);
            _uiStaffManagerView.go_patientPage.SetActivate(true);
            // These listeners live only while the prisoner page is shown; HidePatientManagerView
            // removes them when the staff page is chosen.
            EventEmitter.Register(typeof(PatientCheckDoneEvent), NotifyUpdatePatientData);
            EventEmitter.Register(typeof(PrisonGraduateEvent), NotifyUpdatePatientData);
            EventEmitter.Register(typeof(NpcAttributeChangedEvent), NotifyUpdatePatientData);
        }

        void HidePatientManagerView()
        {
            _uiStaffManagerView.go_patientPage.SetActivate(false);
            EventEmitter.Unregister(typeof(PatientCheckDoneEvent), NotifyUpdatePatientData);
            EventEmitter.Unregister(typeof(PrisonGraduateEvent), NotifyUpdatePatientData);
            EventEmitter.Unregister(typeof(NpcAttributeChangedEvent), NotifyUpdatePatientData);
        }
        
        /// <summary>
        /// 监听体检完成
        /// </summary>
        /// <param name="evt"></param>
        void NotifyUpdatePatientData(Event evt)
        {
            // Checks and graduations change which prisoners are listed, so the current tab is
            // reloaded with a full recalculation.
            if (evt is PatientCheckDoneEvent)
            {
                ChangePatientType(_currentPatient);
            }
            if (evt is PrisonGraduateEvent )
            {
                ChangePatientType(_currentPatient);
            }
            // Attribute changes reload without recalculation, and only when at least one published
            // attribute belongs to a patient; one reload covers all of them, hence the break.
            if (evt is NpcAttributeChangedEvent e)
            {
                foreach (var t in e.PublishedAttributes)
                {
                    if (t.characterType == eCharacterType.Patient)
                    {
                        ChangePatientType(_currentPatient, false);
                        break;
                    }
                }
            }
        }
        #endregion


        public override void OnExited()
        {
            base.OnExited();
            // On page 1 HidePatientManagerView was not called, so the prisoner listeners are still
            // registered and must be removed here.
            if (_currentPage == 1)
            {
                EventEmitter.Unregister(typeof(PatientCheckDoneEvent), NotifyUpdatePatientData);
                EventEmitter.Unregister(typeof(PrisonGraduateEvent), NotifyUpdatePatientData);
                EventEmitter.Unregister(typeof(NpcAttributeChangedEvent), NotifyUpdatePatientData);
            }
            if (_uiStaffManagerView is { IsShowed: true})
            {
                // The staff item callback is detached before hiding; OpenStaffPatientView rebinds
                // it on the next open through InitStaffScrollRect.
                _uiStaffManagerView.scrollex_staff.SetUpdateFunc(null);
                UIManager.HideView(_uiStaffManagerView.Uuid);
            }
            // Indices go back to the first page, the first staff row and the first prisoner tab,
            // so a plain reopen is not affected by an earlier jump.
            _jumpIndex = 0;
            _currentPage = 0;
            _currentPatient = 0;
            ClearData();
        }
        
        private void InitStaffManagerRedDot()
        {
            // Binds each tab's red-dot image to its point id, then sets its initial visibility
            // from the current point status.
            RedPointMgr.Bind("StaffManagerStaffRedPoint", _uiStaffManagerView.img_staffRd);
            _uiStaffManagerView.img_staffRd.enabled = RedPointMgr.GetPointStatusByID("StaffManagerStaffRedPoint");
            RedPointMgr.Bind("StaffManagerPatientRedPoint", _uiStaffManagerView.img_patientRd);
            _uiStaffManagerView.img_patientRd.enabled = RedPointMgr.GetPointStatusByID("StaffManagerPatientRedPoint");
        }
    }
}
