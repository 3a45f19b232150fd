/*
 * Wrappers that look up the child components of a detail-view tab button and of a low-attribute
 * row, and for tabs switch the selected look.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.FirmWare;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class PatientDtTab
	{
		public GameObject root;
		public EventAdaptor btn;
		public Image btnImg;
		public Image btnIcon;
		public PatientDtTab(GameObject obj)
		{
			this.root = obj;
			this.btn = obj.GetComponent<EventAdaptor>();
			this.btnImg = obj.GetComponent<Image>();
			this.btnIcon = obj.FindByType<Image>("icon");
		}

		/// <summary>
		/// The selected tab gets the first background and a white icon, while others are tinted. It
		/// also becomes the last sibling, so it draws above the other tabs.
		/// </summary>
		public void DoSelect(string atlasName ,bool select)
		{
			btnImg.SetSprite(AtlasMgr.GetSprite(atlasName, select ? "ui_statistics_bg_tap1" : "ui_statistics_bg_tap2"));
			btnIcon.color = select ? Color.white : GameKits.GetColor("#8a8179");
			if (select)
			{
				root.transform.SetAsLastSibling();
			}
		}
	}

    public class PatientLowItem
    {
        public GameObject root;
        public Image icon;
        public TextMeshProUGUI text;

        /// <summary>
        /// Looks up the children named "icon" and "text" inside the cloned row.
        /// </summary>
        public PatientLowItem(GameObject obj)
        {
            root = obj;
            icon = obj.FindByType<Image>("icon");
            text = obj.FindByType<TextMeshProUGUI>("text");
        }
    }
}
