/*
 * Full-screen terms view whose agree, decline, user-agreement, privacy and two read buttons are
 * all found under its Anchor node at initialisation. The startup controller wires the agree and
 * decline buttons and destroys the view after agreement.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISDKStartUpView : View
    {
        public override eCachePriority CachePriority => eCachePriority.NORMAL;
        public override eVIEW_ID ViewId => eVIEW_ID.SDKSTARTUP_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;

        public EventAdaptor AgreeBtn { get; set; }

        public EventAdaptor DisAgreeBtn { get; set; }

        public EventAdaptor UserAgreeMent { get; set; }

        public EventAdaptor PrivacyAgreement { get; set; }

        public EventAdaptor BtnRead1 { get; set; }
        
        public EventAdaptor BtnRead2 { get; set; }

        public override void OnInited()
        {
            base.OnInited();
            // Each path is relative to the view root and must match the prefab's node names.
            AgreeBtn = ViewRoot.FindByType<EventAdaptor>("Anchor/Agree");
            DisAgreeBtn = ViewRoot.FindByType<EventAdaptor>("Anchor/DisAgree");
            UserAgreeMent = ViewRoot.FindByType<EventAdaptor>("Anchor/UserBtn");
            PrivacyAgreement = ViewRoot.FindByType<EventAdaptor>("Anchor/PrivacyBtn");
            BtnRead1 = ViewRoot.FindByType<EventAdaptor>("Anchor/Read1");
            BtnRead2 = ViewRoot.FindByType<EventAdaptor>("Anchor/Read2");
        }
    }
}
