/*
 * Drives the daily report screen from results DailyReportModel has already stored. OnStartup
 * fetches the models and opens the view. The view is created asynchronously the first time and
 * reused afterwards, and each open refreshes every section. Keyword, attribute and mail rows are
 * cloned from hidden template objects and kept in lists, so each section can destroy its clones
 * before rebuilding. The mail section is rebuilt again whenever the view reports Showed. OnExited
 * hides the view, destroys all clones and emits OpenDailyReportEvent with open set to false.
 */
using Peldatia.Framework;
using UnityEngine;
using Peldatia.Game;
using System.Linq;
using Peldatia.Game.Tables;
using UnityEngine.EventSystems;
using Peldatia.FirmWare;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using static Peldatia.Game.EnumDefine;

namespace Peldatia.Game
{
    public class DailyReportController : Controller
    {
        private UIDailyReportView _uiDailyReportView;
        private DailyReportModel _dailyReportModel;
        private SceneModel _sceneModel;

        /// <summary>
        /// Registered as a persistent event, so the Showed notification is handled independently of
        /// OnStartup.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            EventEmitter.Register(typeof(SomeViewStatusChange), OnViewShowed);
        }

        /// <summary>
        /// 系统启动
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            _dailyReportModel = GamePlayer.GetModel<DailyReportModel>();
            _sceneModel = GamePlayer.GetModel<SceneModel>();
            OpenDailyReportView();
            GameAnalytics.NewBusinessEvent("bulletin_click", $"{{\"click_entry\":{startupParam}}}");
        }

        /// <summary>
        /// 系统退出
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            if (_uiDailyReportView != null && _uiDailyReportView.IsShowed) UIManager.HideView(_uiDailyReportView.Uuid);
            ClearKeywords();
            ClearAttributes();
            ClearMail();
            // open=false on the shared event tells listeners the report has closed.
            // DailyReportModel sets it to true when a report is recorded.
            EventCollection.OpenDailyReportEvent.open = false;
            EventEmitter.Emit(EventCollection.OpenDailyReportEvent);
        }

        /// <summary>
        /// A cached view is refreshed and shown. On first use it is created through a callback, and
        /// only then is the close handler attached, which keeps the handler from being added again
        /// on later opens.
        /// </summary>
        private void OpenDailyReportView()
        {
            if (_uiDailyReportView != null)
            {
                RefreshDailyReportView();
                UIManager.ShowView(_uiDailyReportView.Uuid);
                return;
            }
            UIManager.CreateView(eVIEW_ID.DAILYREPORT_VIEW, (view) =>
            {
                _uiDailyReportView = view as UIDailyReportView;
                InitDailyReportView();
                RefreshDailyReportView();
                UIManager.ShowView(_uiDailyReportView.Uuid);
            });
        }

        /// <summary>
        /// Reacts only to the daily report view becoming Showed. It recreates the mail rows and
        /// forces an immediate layout rebuild of the mail container.
        /// </summary>
        private void OnViewShowed(Event @event)
        {
            var @SomeViewStatusChange = (@event as SomeViewStatusChange);
            if (@SomeViewStatusChange == null) { return; }
            if (@SomeViewStatusChange.ViewId != eVIEW_ID.DAILYREPORT_VIEW || @SomeViewStatusChange.status != SomeViewStatusChange.Status.Showed)
            {
                return;
            }
            ClearMail();
            SetMail();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_uiDailyReportView.tran_mail.GetComponent<RectTransform>());
        }

        private void InitDailyReportView()
        {
            _uiDailyReportView.btn_close.onPointerClick += (TempObj, data) =>
            {
                // Plays general audio 4 on the UI channel, then exits this system through
                // ControllerManager.
                AudioT.PlayGeneralAudio(4,AudioChannel.Ui);
                ControllerManager.ExitSystem(SystemEntry.DailyReportController);
            };
        }

        /// <summary>
        /// Each Clear runs before its Set, so repeated refreshes replace rows instead of piling up
        /// duplicates. Weather is also re-rolled on every refresh.
        /// </summary>
        private void RefreshDailyReportView()
        {
            SetDate();
            ClearKeywords();
            SetKeywords();
            ClearAttributes();
            SetAttributes();
            SetEvent();
            SetCheckOut();
            ClearMail();
            SetMail();
        }

        private void SetDate()
        {
            string hospitalName = _sceneModel.CurSceneCfg.name.ToWords();
            // Only the first element of the game-time tuple, the day count, is used.
            var (days, _, _) = GameTimerManager.Instance.GetGameTime();
            _uiDailyReportView.tx_hospital.text = string.Format(LanguageUtility.ToWords(90014), hospitalName);
            _uiDailyReportView.tx_days.text = $"<color=#FFDB4A>{days}</color>{LanguageUtility.ToWords(80017)}";
            string weatherSpriteName = tGlobal.GetRandomWeather();
            _uiDailyReportView.img_weather.sprite = AtlasMgr.GetSprite(_uiDailyReportView.ViewName, weatherSpriteName);
        }

        private List<GameObject> _dailyReportKeywords = new List<GameObject>();
        /// <summary>
        /// Keywords are ordered by ascending tKeywords priority. One hidden clone is made per
        /// keyword before any is filled, the template itself is hidden, and each clone is then
        /// filled and shown. Judgment 1 colours the row green; any other value colours it red.
        /// </summary>
        private void SetKeywords()
        {
            var keywordIndexs = new List<uint>(_dailyReportModel.GetLast4Keywords()).OrderBy(x => tKeywords.FindItemByID(x).priority).ToList();
            for (int i = 0; i < keywordIndexs.Count; i++)
            {
                GameObject newKeyword = _uiDailyReportView.go_keyword.Clone();
                newKeyword.SetActivate(false);
                _dailyReportKeywords.Add(newKeyword);
            }
            _uiDailyReportView.go_keyword.SetActivate(false);
            for (int i = 0; i < keywordIndexs.Count; i++)
            {
                var keyword = tKeywords.FindItemByID(keywordIndexs[i]);
                var keywordObj = _dailyReportKeywords[i];
                keywordObj.FindByType<TextMeshProUGUI>("Keyword").text = keyword.name.ToWords();
                keywordObj.GetComponent<Image>().color = GameKits.GetColor(keyword.judgment == 1 ? "#2dca1d" : "#d73232");
                keywordObj.SetActivate(true);
            }
        }

        private void ClearKeywords()
        {
            foreach (var keywordObj in _dailyReportKeywords)
            {
                keywordObj.DestorySync();
            }
            _dailyReportKeywords.Clear();
        }

        private List<GameObject> _dailyReportAttributes = new List<GameObject>();
        /// <summary>
        /// Always clones three slots but fills at most three, taking keywords in priority order and
        /// skipping those whose attribute is AddCash. Example: four keywords with one AddCash fill
        /// three slots. Two keywords fill two and leave one hidden.
        /// </summary>
        private void SetAttributes()
        {
            var keywords = new List<uint>(_dailyReportModel.GetLast4Keywords()).OrderBy(x => tKeywords.FindItemByID(x).priority).ToList();
            for (int i = 0; i < 3; i++)
            {
                GameObject newAttribute = _uiDailyReportView.go_attributes.Clone();
                newAttribute.SetActivate(false);
                _dailyReportAttributes.Add(newAttribute);
            }
            _uiDailyReportView.go_attributes.SetActivate(false);
            var index = 0;
            for (int i = 0; i < keywords.Count; i++)
            {
                var keyword = tKeywords.FindItemByID(keywords[i]);
                var attri = tAttribute.FindItemByID(keyword.type);
                if (attri.type == Attributes.AddCash)
                {//超融怪不显示，因为策划说的
                    continue;
                }
                var attriObj = _dailyReportAttributes[index];
                // Judgment 0 uses the attribute's iconFocus and shows the Down arrow. Judgment 1
                // uses iconAct and shows Up.
                attriObj.FindByType<Image>("Icon").sprite = AtlasMgr.GetSprite(_uiDailyReportView.ViewName, keyword.judgment == 0 ? attri.iconFocus : attri.iconAct);
                attriObj.FindByType<Image>("Up").enabled = keyword.judgment == 1;
                attriObj.FindByType<Image>("Down").enabled = keyword.judgment == 0;
                attriObj.SetActivate(true);
                index++;
                if (index>=3)
                {
                    break;
                }
            }
        }

        private void ClearAttributes()
        {
            foreach (var attributeObj in _dailyReportAttributes)
            {
                attributeObj.DestorySync();
            }
            _dailyReportAttributes.Clear();
        }

        /// <summary>
        /// The stored event and message id are read back. Rows without a condition show the message
        /// as is. Otherwise the recorded count is formatted into it, e.g. a "{0}" placeholder with
        /// count 2 shows 2.
        /// </summary>
        private void SetEvent()
        {
            var eventId = _dailyReportModel.GetEventShowInDailyReport();
            var recordCount = _dailyReportModel.GetEventRecordCount(eventId);
            var tEvent = tEvents.FindItemByID(eventId);
            var eventMessageId = _dailyReportModel.GetEventMessageId();
            if (tEvent.conditionType == eConditionType.None)
            {
                _uiDailyReportView.tx_news.text = eventMessageId.ToWords();
            }
            else
            {
                _uiDailyReportView.tx_news.text = string.Format(eventMessageId.ToWords(), recordCount);
            }
        }

        private void SetCheckOut()
        {
            var checkOutCount = _dailyReportModel.GetWaitingCheckoutCount();
            // Shows the number of patients the model counted as ready for checkout at the last
            // record.
            _uiDailyReportView.tx_checkOut.text = string.Format(LanguageUtility.ToWords(90019), checkOutCount);
        }

        private List<GameObject> _dailyReportMails = new List<GameObject>();
        /// <summary>
        /// Same clone-then-fill pattern as keywords. Good mails get a green background and the Good
        /// icon; others get red and the Bad icon. Each row's rect is updated immediately after
        /// activation.
        /// </summary>
        private void SetMail()
        {
            var mails = _dailyReportModel.GetMailBoxMessages();
            for (int i = 0; i < mails.Count; i++)
            {
                GameObject newMail = _uiDailyReportView.go_mail.Clone();
                newMail.SetActivate(false);
                _dailyReportMails.Add(newMail);
            }
            _uiDailyReportView.go_mail.SetActivate(false);
            for (int i = 0; i < mails.Count; i++)
            {
                var mailObj = _dailyReportMails[i];
                var messageId = mails[i].messageId;
                var isGood = mails[i].isGood;
                mailObj.FindByType<TextMeshProUGUI>("TxMail").text = messageId.ToWords();
                mailObj.FindByPath("Good").SetActivate(isGood);
                mailObj.FindByPath("Bad").SetActivate(!isGood);
                mailObj.GetComponent<Image>().color = GameKits.GetColor(isGood ? "#539d49" : "#984747");
                mailObj.SetActivate(true);
                mailObj.GetComponent<RectTransform>().ForceUpdateRectTransforms();
            }
        }
        private void ClearMail()
        {
            foreach (var mailObj in _dailyReportMails)
            {
                mailObj.DestorySync();
            }
            _dailyReportMails.Clear();
        }
    }
}
