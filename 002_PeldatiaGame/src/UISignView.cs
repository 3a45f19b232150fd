/*
 * Binds the sign view's widgets: a close button, a background image, a language button and seven
 * day slots under one item root. OnInited calls the base first and then resolves every field by
 * its path under ViewRoot. The view sits on the full-screen layer and lists the "Offline" and
 * "Shop" atlases.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UISignView : View
    {
        public EventAdaptor btn_close;
        public RawImage raw_bg;
        public Transform tran_signItemRoot;
        public GameObject go_day1;
        public GameObject go_day2;
        public GameObject go_day3;
        public GameObject go_day4;
        public GameObject go_day5;
        public GameObject go_day6;
        public GameObject go_day7;
        public EventAdaptor btn_lang;

        public override eCachePriority CachePriority => eCachePriority.GAME;

        public override eVIEW_ID ViewId => eVIEW_ID.SIGN_VIEW;

        public override eUILayerType LayerType => eUILayerType.FullScreen;

        /// <summary>
        /// A new array is created on each access.
        /// </summary>
        public override string[] UGUIAtalsNames =>  new string[] { "Offline","Shop"};

        public override void OnInited()
        {
            base.OnInited();
            // Paths are relative to ViewRoot and must match the prefab hierarchy exactly.
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
			raw_bg = ViewRoot.FindByType<RawImage>("Raw_Bg");
			tran_signItemRoot = ViewRoot.FindByType<Transform>("Content/Tran_SignItemRoot");
			// The day slots are children of the Tran_SignItemRoot node bound above, but each is
			// looked up by its full path from ViewRoot.
			go_day1 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day1");
			go_day2 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day2");
			go_day3 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day3");
			go_day4 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day4");
			go_day5 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day5");
			go_day6 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day6");
			go_day7 = ViewRoot.FindByPath("Content/Tran_SignItemRoot/Go_Day7");
			btn_lang = ViewRoot.FindByType<EventAdaptor>("Content/Btn_Lang");
        }
    }
}
