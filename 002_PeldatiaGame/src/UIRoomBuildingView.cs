/*
 * Binds the room building screen's controls by hierarchy path under ViewRoot, and declares a
 * full-screen view with an empty UGUIAtalsNames array. Apart from Btn_Close, every control lives
 * under ContentBg. These are an icon, name and description, the Tran_Ability and Tran_Attribute
 * containers, a Tran_Requires group of power, water and time image-and-text pairs, and link and
 * build buttons with texts inside them.
 */
using Peldatia.Framework;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class UIRoomBuildingView : View
    {
        public EventAdaptor btn_close;
        public RawImage raw_icon;
        public Transform tran_ability;
        public GameObject go_ability;
        public Transform tran_attribute;
        public Transform tran_requires;
        public Image img_reqPower;
        public TextMeshProUGUI tx_power;
        public Image img_reqWater;
        public TextMeshProUGUI tx_water;
        public Image img_reqTime;
        public TextMeshProUGUI tx_time;
        public EventAdaptor btn_link;
        public TextMeshProUGUI tx_link;
        public EventAdaptor btn_build;
        public TextMeshProUGUI tx_value;
        public TextMeshProUGUI tx_name;
        public Image img_logo;
        public TextMeshProUGUI tx_desc;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.ROOM_BUILDING_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        public override string[] UGUIAtalsNames => new string[0];

        public override void OnInited()
        {
            base.OnInited();
            // All fields are reassigned here, so values set on them before OnInited are replaced.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            raw_icon = ViewRoot.FindByType<RawImage>("ContentBg/Raw_Icon");
            tran_ability = ViewRoot.FindByType<Transform>("ContentBg/Tran_Ability");
            // Tran_Ability is bound as a Transform and its child Go_Ability as a GameObject, so
            // both the container and the object inside it are reachable.
            go_ability = ViewRoot.FindByPath("ContentBg/Tran_Ability/Go_Ability");
            tran_attribute = ViewRoot.FindByType<Transform>("ContentBg/Tran_Attribute");
            tran_requires = ViewRoot.FindByType<Transform>("ContentBg/Tran_Requires");
            img_reqPower = ViewRoot.FindByType<Image>("ContentBg/Tran_Requires/Img_ReqPower");
            tx_power = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tran_Requires/Tx_Power");
            img_reqWater = ViewRoot.FindByType<Image>("ContentBg/Tran_Requires/Img_ReqWater");
            tx_water = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tran_Requires/Tx_Water");
            img_reqTime = ViewRoot.FindByType<Image>("ContentBg/Tran_Requires/Img_ReqTime");
            tx_time = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tran_Requires/Tx_Time");
            btn_link = ViewRoot.FindByType<EventAdaptor>("ContentBg/Btn_Link");
            // Tx_Link and Tx_Value are children of their buttons, so they share each button's
            // position and active state.
            tx_link = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Btn_Link/Tx_Link");
            btn_build = ViewRoot.FindByType<EventAdaptor>("ContentBg/Btn_Build");
            tx_value = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Btn_Build/Tx_Value"); 
            tx_name = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_Name");
            // Img_Logo is nested under the Tx_Name text object, so it follows that text's
            // transform.
            img_logo = ViewRoot.FindByType<Image>("ContentBg/Tx_Name/Img_Logo");
            tx_desc = ViewRoot.FindByType<TextMeshProUGUI>("ContentBg/Tx_Desc");
        }
    }
}
