/*
 * Binds a full-screen room detail screen to its prefab by looking up each widget the view exposes.
 * OnInited calls base.OnInited first, then fills each public field from a path string under
 * ViewRoot. The fields hold whatever they held before until that call runs. A node renamed or
 * moved in the prefab has to be mirrored in its path string here. The hierarchy has three root
 * areas: Go_InfoBg holds the header, the per-room panels, the furniture details and the furniture
 * list; Go_ProduceBg holds production; Btn_CloseTips carries the attribute tips.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UIRoomInfoView : View
    {
        public EventAdaptor btn_close;
        public GameObject go_infoBg;
        public Slider slider_room;
        public Transform tran_effect;
        public EventAdaptor btn_tips;
        public EventAdaptor btn_produce;
        public TextMeshProUGUI tx_produce;
        public EventAdaptor btn_link;
        public TextMeshProUGUI tx_link;
        public Image img_roomIcon;
        public GameObject go_money;
        public TextMeshProUGUI tx_money;
        public GameObject go_power;
        public TextMeshProUGUI tx_power;
        public GameObject go_water;
        public TextMeshProUGUI tx_water;
        public TextMeshProUGUI tx_roomName;
        public Transform tran_roomBar;
        public GameObject go_restaurant;
        public TextMeshProUGUI tx_resIncome;
        public TextMeshProUGUI tx_resHeal;
        public TextMeshProUGUI tx_resFood;
        public TextMeshProUGUI tx_resStatus;
        public GameObject go_laundry;
        public TextMeshProUGUI tx_laundryIncome;
        public TextMeshProUGUI tx_laundrySanity;
        public TextMeshProUGUI tx_laundryComfort;
        public TextMeshProUGUI tx_laundryStatus;
        public GameObject go_battle;
        public Slider slider_battle;
        public TextMeshProUGUI tx_guardNum;
        public TextMeshProUGUI tx_prisonNum;
        public GameObject go_guard;
        public TextMeshProUGUI tx_guaHeal;
        public TextMeshProUGUI tx_guaSpeed;
        public TextMeshProUGUI tx_guaWatch;
        public TextMeshProUGUI tx_guaAttack;
        public TextMeshProUGUI tx_guaStatus;
        public RectTransform rtran_bg;
        public Image img_furIcon;
        public TextMeshProUGUI tx_legend;
        public Image img_legend;
        public EventAdaptor btn_furUpgrade;
        public TextMeshProUGUI tx_value;
        public EventAdaptor btn_next;
        public TextMeshProUGUI tx_furName;
        public TextMeshProUGUI tx_furDesc;
        public Transform tran_ability;
        public GameObject go_ability0;
        public Transform tran_power;
        public TextMeshProUGUI tx_furPower;
        public Transform tran_water;
        public TextMeshProUGUI tx_furWater;
        public ScrollRectEx scrollex_fur;
        public EventAdaptor btn_left;
        public EventAdaptor btn_right;
        public GameObject go_produceBg;
        public EventAdaptor btn_lang;
        public GameObject go_busy;
        public TextMeshProUGUI tx_busy;
        public Transform tran_produceAttr;
        public GameObject go_produceAttr;
        public TextMeshProUGUI tx_produceName;
        public TextMeshProUGUI tx_produceDesc;
        public ScrollRectEx scrollex_produce;
        public EventAdaptor btn_closeTips;
        public RectTransform rtran_tipsBg;
        public Transform tran_attribute;
        public GameObject go_attribute;
        public TextMeshProUGUI tx_tipsDesc;
        /// <summary>
        /// GAME is the cache priority returned by every view in these files, so this view shares
        /// one cache tier with the loading, setting and shop views.
        /// </summary>
        public override eCachePriority CachePriority { get { return eCachePriority.GAME; } }
        public override eVIEW_ID   ViewId => eVIEW_ID.ROOM_INFO_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        /// <summary>
        /// One atlas, Furniture, is listed. The property is expression-bodied, so each read
        /// allocates a new array.
        /// </summary>
        public override string[] UGUIAtalsNames => new string[] { "Furniture" };
        public override void OnInited()
        {
            // base.OnInited runs ahead of every lookup, so the base class finishes its own
            // initialisation before any code here reads ViewRoot.
            base.OnInited();
            // Btn_Close is resolved at the root rather than inside Go_InfoBg, so deactivating
            // go_infoBg leaves the close button active.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            go_infoBg = ViewRoot.FindByPath("Go_InfoBg");
            slider_room = ViewRoot.FindByType<Slider>("Go_InfoBg/Top/Slider_Room");
            // Tran_Effect sits inside the slider's Fill Area/Fill children, so it lives within the
            // slider's fill object rather than beside the slider.
            tran_effect = ViewRoot.FindByType<Transform>("Go_InfoBg/Top/Slider_Room/Fill Area/Fill/Tran_Effect");
            btn_tips = ViewRoot.FindByType<EventAdaptor>("Go_InfoBg/Top/Btn_Tips");
            btn_produce = ViewRoot.FindByType<EventAdaptor>("Go_InfoBg/Top/Btn_Produce");
            tx_produce = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Btn_Produce/Tx_Produce");
            btn_link = ViewRoot.FindByType<EventAdaptor>("Go_InfoBg/Top/Btn_Link");
            tx_link = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Btn_Link/Tx_Link");
            img_roomIcon = ViewRoot.FindByType<Image>("Go_InfoBg/Top/Img_RoomIcon");
            // Money, power and water are each resolved as a container GameObject under Top/Ability
            // plus the TextMeshProUGUI inside it.
            go_money = ViewRoot.FindByPath("Go_InfoBg/Top/Ability/Go_Money");
            tx_money = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Ability/Go_Money/Tx_Money");
            go_power = ViewRoot.FindByPath("Go_InfoBg/Top/Ability/Go_Power");
            tx_power = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Ability/Go_Power/Tx_Power");
            go_water = ViewRoot.FindByPath("Go_InfoBg/Top/Ability/Go_Water");
            tx_water = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Ability/Go_Water/Tx_Water");
            tx_roomName = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Top/Tx_RoomName");
            // Tran_RoomBar holds four sibling panels: restaurant, laundry, battle and guard. Each
            // has its own text fields, and those labels are found through the full path from
            // Go_InfoBg, not relative to the panel fields.
            tran_roomBar = ViewRoot.FindByType<Transform>("Go_InfoBg/Tran_RoomBar");
            go_restaurant = ViewRoot.FindByPath("Go_InfoBg/Tran_RoomBar/Go_Restaurant");
            tx_resIncome = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Restaurant/Tx_ResIncome");
            tx_resHeal = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Restaurant/Tx_ResHeal");
            tx_resFood = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Restaurant/Tx_ResFood");
            tx_resStatus = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Restaurant/Tx_ResStatus");
            go_laundry = ViewRoot.FindByPath("Go_InfoBg/Tran_RoomBar/Go_Laundry");
            tx_laundryIncome = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Laundry/Tx_LaundryIncome");
            tx_laundrySanity = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Laundry/Tx_LaundrySanity");
            tx_laundryComfort = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Laundry/Tx_LaundryComfort");
            tx_laundryStatus = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Laundry/Tx_LaundryStatus");
            go_battle = ViewRoot.FindByPath("Go_InfoBg/Tran_RoomBar/Go_Battle");
            // The battle panel is the only room panel with a slider; its two counts sit beside it
            // under Go_Battle.
            slider_battle = ViewRoot.FindByType<Slider>("Go_InfoBg/Tran_RoomBar/Go_Battle/Slider_Battle");
            tx_guardNum = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Battle/Tx_GuardNum");
            tx_prisonNum = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Battle/Tx_PrisonNum");
            go_guard = ViewRoot.FindByPath("Go_InfoBg/Tran_RoomBar/Go_Guard");
            tx_guaHeal = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Guard/Tx_GuaHeal");
            tx_guaSpeed = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Guard/Tx_GuaSpeed");
            tx_guaWatch = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Guard/Tx_GuaWatch");
            tx_guaAttack = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Guard/Tx_GuaAttack");
            tx_guaStatus = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Tran_RoomBar/Go_Guard/Tx_GuaStatus");
            rtran_bg = ViewRoot.FindByType<RectTransform>("Go_InfoBg/Rtran_Bg");
            img_furIcon = ViewRoot.FindByType<Image>("Go_InfoBg/Mid/Info/Img_FurIcon");
            tx_legend = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Tx_Legend");
            // Img_Legend is a child of the Tx_Legend text object, so it moves and hides together
            // with that text.
            img_legend = ViewRoot.FindByType<Image>("Go_InfoBg/Mid/Info/Tx_Legend/Img_Legend");
            btn_furUpgrade = ViewRoot.FindByType<EventAdaptor>("Go_InfoBg/Mid/Info/Btn_FurUpgrade");
            // Tx_Value is the label nested inside Btn_FurUpgrade, not a sibling of the button.
            tx_value = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Btn_FurUpgrade/Tx_Value");
            btn_next = ViewRoot.FindByType<EventAdaptor>("Go_InfoBg/Mid/Info/Btn_Next");
            tx_furName = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Tx_FurName");
            tx_furDesc = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Tx_FurDesc");
            tran_ability = ViewRoot.FindByType<Transform>("Go_InfoBg/Mid/Info/Tran_Ability");
            // Go_Ability0 is a child of Tran_Ability and is resolved apart from its container. The
            // same container-plus-child pair recurs for Tran_ProduceAttr/Go_ProduceAttr and
            // Tran_Attribute/Go_Attribute.
            go_ability0 = ViewRoot.FindByPath("Go_InfoBg/Mid/Info/Tran_Ability/Go_Ability0");
            tran_power = ViewRoot.FindByType<Transform>("Go_InfoBg/Mid/Info/Tran_Power");
            // Tx_FurPower and Tx_FurWater sit under an intermediate node called item that no field
            // holds, so that node must keep its name under both Tran_Power and Tran_Water.
            tx_furPower = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Tran_Power/item/Tx_FurPower");
            tran_water = ViewRoot.FindByType<Transform>("Go_InfoBg/Mid/Info/Tran_Water");
            tx_furWater = ViewRoot.FindByType<TextMeshProUGUI>("Go_InfoBg/Mid/Info/Tran_Water/item/Tx_FurWater");
            scrollex_fur = ViewRoot.FindByType<ScrollRectEx>("Go_InfoBg/Bottom/Scrollex_Fur");
            // Btn_Left and Btn_Right are looked up at the root, outside Go_InfoBg, so hiding the
            // info panel does not hide them.
            btn_left = ViewRoot.FindByType<EventAdaptor>("Btn_Left");
            btn_right = ViewRoot.FindByType<EventAdaptor>("Btn_Right");
            // Go_ProduceBg is a root-level sibling of Go_InfoBg, so the production widgets below
            // it do not depend on the info panel's active state.
            go_produceBg = ViewRoot.FindByPath("Go_ProduceBg");
            btn_lang = ViewRoot.FindByType<EventAdaptor>("Go_ProduceBg/Btn_Lang");
            go_busy = ViewRoot.FindByPath("Go_ProduceBg/Go_Busy");
            tx_busy = ViewRoot.FindByType<TextMeshProUGUI>("Go_ProduceBg/Go_Busy/Tx_Busy");
            tran_produceAttr = ViewRoot.FindByType<Transform>("Go_ProduceBg/Tran_ProduceAttr");
            go_produceAttr = ViewRoot.FindByPath("Go_ProduceBg/Tran_ProduceAttr/Go_ProduceAttr");
            tx_produceName = ViewRoot.FindByType<TextMeshProUGUI>("Go_ProduceBg/Tx_ProduceName");
            tx_produceDesc = ViewRoot.FindByType<TextMeshProUGUI>("Go_ProduceBg/Tx_ProduceDesc");
            scrollex_produce = ViewRoot.FindByType<ScrollRectEx>("Go_ProduceBg/Scrollex_Produce");
            // Rtran_TipsBg is a child of Btn_CloseTips, so deactivating the close button's object
            // also hides the tips panel, its attribute list and its description.
            btn_closeTips = ViewRoot.FindByType<EventAdaptor>("Btn_CloseTips");
            rtran_tipsBg = ViewRoot.FindByType<RectTransform>("Btn_CloseTips/Rtran_TipsBg");
            tran_attribute = ViewRoot.FindByType<Transform>("Btn_CloseTips/Rtran_TipsBg/Tran_Attribute");
            go_attribute = ViewRoot.FindByPath("Btn_CloseTips/Rtran_TipsBg/Tran_Attribute/Go_Attribute");
            tx_tipsDesc = ViewRoot.FindByType<TextMeshProUGUI>("Btn_CloseTips/Rtran_TipsBg/Tx_TipsDesc");
        }
    }
}
