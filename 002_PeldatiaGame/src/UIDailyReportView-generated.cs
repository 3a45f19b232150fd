/*
 * Binds the daily report screen's widgets from ViewRoot and names the DailyReport and Statistics
 * atlases for this full-screen view. Under TweenRoot the widgets are grouped by section: event
 * keywords, attributes and news; date, weather and hospital; the mail lists; and the checkout
 * text. Each Go_ object is looked up as a child of the Tran_ transform bound just before it, so
 * each pair shares a parent path.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UIDailyReportView : View
    {
        #region 成员变量
        public EventAdaptor btn_close;
        public UnityEngine.Transform tran_keywords;
        public GameObject go_keyword;
        public UnityEngine.Transform tran_attributes;
        public GameObject go_attributes;
        public TMPro.TextMeshProUGUI tx_news;
        public UnityEngine.UI.Image img_weather;
        public TMPro.TextMeshProUGUI tx_hospital;
        public TMPro.TextMeshProUGUI tx_days;
        public UnityEngine.Transform tran_mail1;
        public GameObject go_mail1;
        public UnityEngine.Transform tran_mail;
        public GameObject go_mail;
        public TMPro.TextMeshProUGUI tx_checkOut;
        #endregion

        #region View重载方法
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.DAILYREPORT_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.FullScreen; }
        /// <summary>
        /// Each read returns a fresh two-element array holding both atlas names in this order.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] {
            "DailyReport","Statistics"
        };
        #endregion
        
        #region 自动生成
        /// <summary>
        /// All paths are relative to ViewRoot; only btn_close sits directly under it, and every
        /// other widget is nested under TweenRoot.
        /// </summary>
        public override void OnInited() {     
            base.OnInited();
    
            this.btn_close = this.ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            this.tran_keywords = this.ViewRoot.FindByType<UnityEngine.Transform>("TweenRoot/EventTween/Tran_Keywords");
            this.go_keyword = this.ViewRoot.FindByPath("TweenRoot/EventTween/Tran_Keywords/Go_Keyword");
            this.tran_attributes = this.ViewRoot.FindByType<UnityEngine.Transform>("TweenRoot/EventTween/Tran_Attributes");
            this.go_attributes = this.ViewRoot.FindByPath("TweenRoot/EventTween/Tran_Attributes/Go_Attributes");
            this.tx_news = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("TweenRoot/EventTween/Tx_News");
            this.img_weather = this.ViewRoot.FindByType<UnityEngine.UI.Image>("TweenRoot/DateTween/Img_Weather");
            this.tx_hospital = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("TweenRoot/DateTween/Tx_Hospital");
            this.tx_days = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("TweenRoot/DateTween/Tx_Days");
            this.tran_mail1 = this.ViewRoot.FindByType<UnityEngine.Transform>("TweenRoot/MailTween/Tran_Mail1");
            this.go_mail1 = this.ViewRoot.FindByPath("TweenRoot/MailTween/Tran_Mail1/Go_Mail1");
            // This path includes the node name Scroll View, with a space, and its Viewport child.
            // As a result tran_mail lives inside the scrolled content, while tran_mail1 sits
            // directly under MailTween.
            this.tran_mail = this.ViewRoot.FindByType<UnityEngine.Transform>("TweenRoot/MailTween/Scroll View/Viewport/Tran_Mail");
            this.go_mail = this.ViewRoot.FindByPath("TweenRoot/MailTween/Scroll View/Viewport/Tran_Mail/Go_Mail");
            this.tx_checkOut = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("TweenRoot/CheckOutTween/Tx_CheckOut");
        }
        #endregion
    }
}
