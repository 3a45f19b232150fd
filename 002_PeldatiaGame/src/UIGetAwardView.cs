/*
 * Full-screen award popup that binds its icon image, number text and close target from the Content
 * subtree when initialised. Icons, Des and index are public slots for the caller to fill, the view
 * uses the Shop atlas, and the whole Content object serves as BtnClose.
 */
using System;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UIGetAwardView : View
    {
        public List<string> Icons {get;set;}=new List<string>(4);
        public List<string> Des {get;set;}=new List<string>(4);
        public int index;
        public override eCachePriority CachePriority => eCachePriority.GAME;
        public override eVIEW_ID ViewId => eVIEW_ID.GETAWARD_VIEW;
        public override eUILayerType LayerType => eUILayerType.FullScreen;
        public override string[] UGUIAtalsNames => new string[] { "Shop" };

        public Image ImgIcon { get; private set; }
        public TextMeshProUGUI TmpNum { get; private set; }
        public Action Act_Close { get; set; }

        public EventAdaptor BtnClose { get; private set; }

        public override void OnInited()
        {
            base.OnInited();
            ImgIcon = this.ViewRoot.FindByType<Image>("Content/ImgIcon");
            TmpNum = this.ViewRoot.FindByType<TextMeshProUGUI>("Content/TmpNum");
            BtnClose = this.ViewRoot.FindByType<EventAdaptor>("Content");
        }
    }
}
