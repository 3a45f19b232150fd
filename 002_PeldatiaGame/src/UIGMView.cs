/*
 * A view with id GM, shown on the GM layer and cached forever, that binds buttons and two text
 * inputs from its prefab hierarchy. OnInited looks up each control by path under ViewRoot and
 * stores it in a property that only this class can set. Other code reads these properties to
 * attach behaviour, since no click handling is written here.
 */
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class UIGMView : View
    {
        /// <summary>
        /// FOREVER cache priority keeps this view cached.
        /// </summary>
        public override eCachePriority CachePriority => eCachePriority.FOREVER;
        public override eVIEW_ID ViewId => eVIEW_ID.GM;
        public override eUILayerType LayerType => eUILayerType.GM;

        public override string[] UGUIAtalsNames
        {
            get
            {
                // Returns null rather than a list of atlas names.
                return null;
            }
        }

        public EventAdaptor BtnClose { get; private set; }
        public EventAdaptor BtnCash { get; private set; }
        public EventAdaptor BtnDiamond { get; private set; }
        public EventAdaptor BtnStar { get; private set; }
        public EventAdaptor BtnTimeAdd { get; private set; }
        public EventAdaptor BtnTimeRed { get; private set; }
        public EventAdaptor BtnExp { get; private set; }
        public EventAdaptor BtnTime2x { get; private set; }
        public EventAdaptor BtnTime4x { get; private set; }
        public EventAdaptor BtnTimeNormal { get; private set; }
        public EventAdaptor BtnDark { get; private set; }
        public EventAdaptor BtnUI { get; private set; }
        public EventAdaptor BtnSnack { get; private set; }
        public EventAdaptor BtnPet { get; private set; }
        public EventAdaptor BtnPetExp { get; private set; }
        public EventAdaptor BtnPiggy { get; private set; }
        public EventAdaptor BtnActivity { get; private set; }
        public EventAdaptor BtnAd { get; private set; }
        public TMP_InputField InputItem { get; private set; }
        public TMP_InputField InputItem2 { get; private set; }
        public EventAdaptor BtnSure { get; private set; }
        public EventAdaptor BtnCompany { get; private set; }
        public EventAdaptor BtnFull { get; private set; }
        public EventAdaptor BtnHistory { get; private set; }
        public EventAdaptor BtnVIT { get; private set; }
        public EventAdaptor BtnMenu { get; private set; }
        public EventAdaptor BtnChest { get; private set; }
        public EventAdaptor BtnRiot { get; private set; }
        public EventAdaptor BtnPurchaseCash { get; private set; }
        public EventAdaptor BtnPurchaseDiamond { get; private set; }
        public EventAdaptor BtnSubAtt { get; private set; }
        public EventAdaptor BtnCG { get; private set; }


        public override void OnInited()
        {
            // The base initialization runs before the lookups, which read ViewRoot.
            base.OnInited();

            // The strings must match the prefab's object paths. Most buttons sit under "Content/",
            // while BtnClose, BtnSure and both inputs are found at the root, so renaming or moving
            // an object in the prefab means changing the matching string here.
            BtnClose = ViewRoot.FindByType<EventAdaptor>("BtnClose");
            BtnCash = ViewRoot.FindByType<EventAdaptor>("Content/BtnCash");
            BtnDiamond = ViewRoot.FindByType<EventAdaptor>("Content/BtnDiamond");
            BtnStar = ViewRoot.FindByType<EventAdaptor>("Content/BtnStar");
            BtnTimeAdd = ViewRoot.FindByType<EventAdaptor>("Content/BtnTimeAdd");
            BtnTimeRed = ViewRoot.FindByType<EventAdaptor>("Content/BtnTimeRed");
            BtnExp = ViewRoot.FindByType<EventAdaptor>("Content/BtnExp");
            BtnTime2x = ViewRoot.FindByType<EventAdaptor>("Content/BtnTime2x");
            BtnTime4x = ViewRoot.FindByType<EventAdaptor>("Content/BtnTime4x");
            BtnTimeNormal = ViewRoot.FindByType<EventAdaptor>("Content/BtnTimeNormal");
            BtnDark = ViewRoot.FindByType<EventAdaptor>("Content/BtnDark");
            BtnUI = ViewRoot.FindByType<EventAdaptor>("Content/BtnUI");
            BtnSnack = ViewRoot.FindByType<EventAdaptor>("Content/BtnSnack");
            BtnPet = ViewRoot.FindByType<EventAdaptor>("Content/BtnPet");
            BtnPetExp = ViewRoot.FindByType<EventAdaptor>("Content/BtnPetExp");
            BtnPiggy = ViewRoot.FindByType<EventAdaptor>("Content/BtnPiggy");
            BtnActivity = ViewRoot.FindByType<EventAdaptor>("Content/BtnActivity");
            BtnAd = ViewRoot.FindByType<EventAdaptor>("Content/BtnAd");
            BtnCompany = ViewRoot.FindByType<EventAdaptor>("Content/BtnCompany");
            BtnFull = ViewRoot.FindByType<EventAdaptor>("Content/BtnFull");
            BtnHistory = ViewRoot.FindByType<EventAdaptor>("Content/BtnHistory");
            BtnVIT = ViewRoot.FindByType<EventAdaptor>("Content/BtnVIT");
            BtnMenu = ViewRoot.FindByType<EventAdaptor>("Content/BtnMenu");
            BtnChest = ViewRoot.FindByType<EventAdaptor>("Content/BtnChest");
            BtnRiot = ViewRoot.FindByType<EventAdaptor>("Content/BtnRiot");
            BtnPurchaseCash = ViewRoot.FindByType<EventAdaptor>("Content/BtnPurchaseCash");
            BtnPurchaseDiamond = ViewRoot.FindByType<EventAdaptor>("Content/BtnPurchaseDiamond");
            // Both inputs are TextMeshPro fields; their paths "ItemInput" and "ItemInput2" differ
            // from the property names.
            InputItem = ViewRoot.FindByType<TMP_InputField>("ItemInput");
            InputItem2 = ViewRoot.FindByType<TMP_InputField>("ItemInput2");
            BtnSure = ViewRoot.FindByType<EventAdaptor>("BtnSure");
            // This path is "Content/SubAtt", without the Btn prefix that the property name
            // carries.
            BtnSubAtt = ViewRoot.FindByType<EventAdaptor>("Content/SubAtt");
            BtnCG  = ViewRoot.FindByType<EventAdaptor>("Content/BtnCG");
        }
    }
}
