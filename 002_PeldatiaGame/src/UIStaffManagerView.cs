/*
 * Binds a two-page staff manager view. A staff page holds a scroll list with count and income
 * texts. A patient page holds type tabs, a scroll list, an empty-state node and a count text. A
 * tab bar switches between the pages, and each tab has a nested image. OnInited calls the base
 * first and then resolves every field by path under ViewRoot, using the "Statistics" atlas.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UIStaffManagerView : View
    {
        public EventAdaptor btn_close;
        public GameObject go_staffPage;
        public ScrollRectEx scrollex_staff;
        public TextMeshProUGUI tx_count;
        public TextMeshProUGUI tx_income;
        public GameObject go_patientPage;
        public Transform tran_patientTypeTab;
        public EventAdaptor btn_low;
        public EventAdaptor btn_sp;
        public ScrollRectEx scrollex_patients;
        public GameObject go_nullPatient;
        public TextMeshProUGUI tx_patientNull;
        public TextMeshProUGUI tx_patientLowCount;
        public Transform tran_tabRoot;
        public EventAdaptor btn_staffTab;
        public Image img_staffRd;
        public EventAdaptor btn_patientTab;
        public Image img_patientRd;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.STAFF_MANAGER_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public override string[] UGUIAtalsNames => new string[] {"Statistics"};

        public override void OnInited()
        {
            base.OnInited();
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			// Staff page subtree: the page object, its scroll list and its two texts.
			go_staffPage = ViewRoot.FindByPath("Go_StaffPage");
			scrollex_staff = ViewRoot.FindByType<ScrollRectEx>("Go_StaffPage/ScrollEx_Staff");
			tx_count = ViewRoot.FindByType<TextMeshProUGUI>("Go_StaffPage/Tx_Count");
			tx_income = ViewRoot.FindByType<TextMeshProUGUI>("Go_StaffPage/Tx_Income");
			// Patient page subtree. The two type buttons sit under Tran_PatientTypeTab, and the
			// empty-state text sits inside Go_NullPatient.
			go_patientPage = ViewRoot.FindByPath("Go_PatientPage");
			tran_patientTypeTab = ViewRoot.FindByType<Transform>("Go_PatientPage/Tran_PatientTypeTab");
			btn_low = ViewRoot.FindByType<EventAdaptor>("Go_PatientPage/Tran_PatientTypeTab/Btn_Low");
			btn_sp = ViewRoot.FindByType<EventAdaptor>("Go_PatientPage/Tran_PatientTypeTab/Btn_Sp");
			scrollex_patients = ViewRoot.FindByType<ScrollRectEx>("Go_PatientPage/ScrollEx_Patients");
			go_nullPatient = ViewRoot.FindByPath("Go_PatientPage/Go_NullPatient");
			tx_patientNull = ViewRoot.FindByType<TextMeshProUGUI>("Go_PatientPage/Go_NullPatient/Tx_PatientNull");
			tx_patientLowCount = ViewRoot.FindByType<TextMeshProUGUI>("Go_PatientPage/Tx_PatientLowCount");
			// Tab bar at the view root, outside both pages. Each tab's image is a child of its
			// button, so it moves and hides with the button.
			tran_tabRoot = ViewRoot.FindByType<Transform>("Tran_TabRoot");
			btn_staffTab = ViewRoot.FindByType<EventAdaptor>("Tran_TabRoot/Btn_StaffTab");
			img_staffRd = ViewRoot.FindByType<Image>("Tran_TabRoot/Btn_StaffTab/Img_StaffRd");
			btn_patientTab = ViewRoot.FindByType<EventAdaptor>("Tran_TabRoot/Btn_PatientTab");
			img_patientRd = ViewRoot.FindByType<Image>("Tran_TabRoot/Btn_PatientTab/Img_PatientRd");
        }
    }
}
