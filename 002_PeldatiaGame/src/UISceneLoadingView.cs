/*
 * Binds a loading screen's name, description, progress slider and icon from the Content node under
 * ViewRoot once base initialisation has run. The view requests the Map atlas.
 */
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UISceneLoadingView : View
    {
        public TextMeshProUGUI  tx_name;
        public TextMeshProUGUI  tx_desc;
        public Slider           slider_map;
        public Image            img_icon;
        public override eCachePriority CachePriority { get { return eCachePriority.GAME; } }

        public override eVIEW_ID   ViewId => eVIEW_ID.SCENE_LOAD_VIEW;
        /// <summary>
        /// The Announcement layer sets this view apart from the FullScreen room and shop views and
        /// the Tip-layer setting view.
        /// </summary>
        public override eUILayerType LayerType => eUILayerType.Announcement;
        public override string[] UGUIAtalsNames => new string[] { "Map" };
        public override void OnInited()
        {
            base.OnInited();
            tx_name = ViewRoot.FindByType<TextMeshProUGUI>("Content/Tx_Name");
            tx_desc = ViewRoot.FindByType<TextMeshProUGUI>("Content/Tx_Desc");
            slider_map = ViewRoot.FindByType<Slider>("Content/Slider_Map");
            img_icon = ViewRoot.FindByType<Image>("Content/Img_Icon");
        }
    }
}
