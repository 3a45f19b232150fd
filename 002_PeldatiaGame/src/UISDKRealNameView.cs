/*
 * Full-screen real-name view with an agree button, name and ID inputs, and two overlay panels:
 * UnReal with a confirm button, and AgeOutTime with quit and back buttons.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISDKRealNameView : View
    {
        public override eCachePriority CachePriority => eCachePriority.NORMAL;
        public override eVIEW_ID ViewId => eVIEW_ID.REALNAME_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public EventAdaptor AgreeBtn { get; set; }

        public GameObject UnReal { get; set;}

        public EventAdaptor BtnSure { get; set; }

        public InputField InputName { get; set; }

        public InputField InputID { get; set; }

        public GameObject AgeOutTime { get; set; }

        public EventAdaptor BtnQuit { get; set; }

        public EventAdaptor BtnBack { get; set; }
        public override void OnInited()
        {
            base.OnInited();
            AgreeBtn = ViewRoot.FindByType<EventAdaptor>("Anchor/Agree");
            // Both overlays start hidden, so the view opens on the Anchor form until code
            // activates one of them.
            UnReal = ViewRoot.transform.Find("UnReal").gameObject;
            UnReal.gameObject.SetActive(false);
            // These lookup paths are relative to the view root and must match the prefab's node
            // names.
            BtnSure = ViewRoot.FindByType<EventAdaptor>("UnReal/BtnSure");
            InputName = ViewRoot.FindByType<InputField>("Anchor/InputName");
            InputID = ViewRoot.FindByType<InputField>("Anchor/InputID");
            AgeOutTime = ViewRoot.transform.Find("AgeOutTime").gameObject;
            AgeOutTime.gameObject.SetActive(false);
            BtnQuit = ViewRoot.FindByType<EventAdaptor>("AgeOutTime/BtnQuit");
            BtnBack = ViewRoot.FindByType<EventAdaptor>("AgeOutTime/BtnBack");
        }
    }
}
