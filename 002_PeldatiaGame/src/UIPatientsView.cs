/*
 * Binds the patients screen's controls to public fields by hierarchy path under ViewRoot, and
 * declares its view identity, cache priority, full-screen layer and the "Statistics" entry of
 * UGUIAtalsNames. The controls fall into three sibling branches, Go_PatientsRoot, Go_SpecialRoot
 * and Go_Tips. Each branch is bound as a GameObject, together with the buttons, texts and
 * ScrollRectEx lists under it. Nothing is shown, hidden or filled here, and the fields only hold
 * components after OnInited.
 */
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.FirmWare;
namespace Peldatia.Game
{
    public class UIPatientsView : View
    {
        public EventAdaptor btn_close;
        public GameObject go_patientsRoot;
        public EventAdaptor btn_special;
        public Image img_speacialRd;
        public Slider slider_patients;
        public Image img_patientsFill;
        public Image img_moodIcon;
        public TextMeshProUGUI tx_patientsCount;
        public TextMeshProUGUI tx_graduationCount;
        public EventAdaptor btn_tips;
        public ScrollRectEx scrollex_state;
        public GameObject go_specialRoot;
        public EventAdaptor btn_return;
        public TextMeshProUGUI tx_count;
        public ScrollRectEx scrollex_special;
        public GameObject go_tips;
        public EventAdaptor btn_closeTips;
        public ScrollRectEx scrollex_tips;
        public GameObject go_pagePoint;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.PATIENTS_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        /// <summary>
        /// A new one-element array is created on every read of this property.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[1]
        {
                "Statistics"
        };

        public override void OnInited()
        {
            base.OnInited();
            // Every field is reassigned here, so values set earlier on these public fields do not
            // survive initialization.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            go_patientsRoot = ViewRoot.FindByPath("Go_PatientsRoot");
            btn_special = ViewRoot.FindByType<EventAdaptor>("Go_PatientsRoot/Btn_Special");
            // Img_SpeacialRd lives under Btn_Special, so it is positioned and activated along with
            // that button.
            img_speacialRd = ViewRoot.FindByType<Image>("Go_PatientsRoot/Btn_Special/Img_SpeacialRd");
            slider_patients = ViewRoot.FindByType<Slider>("Go_PatientsRoot/Top/Slider_Patients");
            // The path includes the space in "Fill Area", the slider's intermediate child, which
            // is not bound to a field itself.
            img_patientsFill = ViewRoot.FindByType<Image>("Go_PatientsRoot/Top/Slider_Patients/Fill Area/Img_PatientsFill");
            img_moodIcon = ViewRoot.FindByType<Image>("Go_PatientsRoot/Top/Img_MoodIcon");
            tx_patientsCount = ViewRoot.FindByType<TextMeshProUGUI>("Go_PatientsRoot/Top/Tx_PatientsCount");
            tx_graduationCount = ViewRoot.FindByType<TextMeshProUGUI>("Go_PatientsRoot/Top/Tx_GraduationCount");
            btn_tips = ViewRoot.FindByType<EventAdaptor>("Go_PatientsRoot/Btn_Tips");
            scrollex_state = ViewRoot.FindByType<ScrollRectEx>("Go_PatientsRoot/ScrollEx_State");
            go_specialRoot = ViewRoot.FindByPath("Go_SpecialRoot");
            btn_return = ViewRoot.FindByType<EventAdaptor>("Go_SpecialRoot/Btn_Return");
            tx_count = ViewRoot.FindByType<TextMeshProUGUI>("Go_SpecialRoot/SpecialRoot/Tx_Count");
            scrollex_special = ViewRoot.FindByType<ScrollRectEx>("Go_SpecialRoot/SpecialRoot/ScrollEx_Special");
            go_tips = ViewRoot.FindByPath("Go_Tips");
            btn_closeTips = ViewRoot.FindByType<EventAdaptor>("Go_Tips/Btn_CloseTips");
            // The last segment is the lower-case scrollex_tips, unlike the ScrollEx_ names above.
            // It sits under TweenRoot, an intermediate object that is not bound to a field.
            scrollex_tips = ViewRoot.FindByType<ScrollRectEx>("Go_Tips/TweenRoot/scrollex_tips");
            go_pagePoint = ViewRoot.FindByPath("Go_Tips/TweenRoot/Go_pagePoint");
        }
    }
}
