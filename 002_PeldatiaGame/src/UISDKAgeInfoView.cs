/*
 * Wraps an existing age-notice panel passed in by its owner instead of being a managed view.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISDKAgeInfoView
    {
        public GameObject Root { get; private set; }
        public EventAdaptor BtnClose { get; private set; }
        public Image ImgSprite { get; private set; }
        
        public void Init(GameObject root)
        {
            Root = root;
            // Init must receive the panel root before any property is read; the close button and
            // the image are both looked up at Content/BtnClose.
            BtnClose = root.FindByType<EventAdaptor>("Content/BtnClose");
            ImgSprite = root.FindByType<Image>("Content/BtnClose");
        }
        
    }
}
