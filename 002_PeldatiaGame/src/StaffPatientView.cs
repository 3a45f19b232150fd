/*
 * Two tab types change their look when selected. StaffPatientPageTab swaps its background between
 * two atlas sprites, and PatientTypeTab shows a "Selected" child and recolors its label. Both find
 * their parts once, in the constructor.
 */
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class StaffPatientPageTab : PageTabBase
    {
        private Image _tabBg;
        public StaffPatientPageTab(GameObject tab) : base(tab)
        {
            // Cached here so that each select or unselect call only assigns a sprite.
            _tabBg = tab.GetComponent<Image>();
        }
        public override void OnSelect()
        {
            _tabBg.sprite = AtlasMgr.GetSprite("ui_common_btn_bule05");
        }

        public override void OnUnselect()
        {
            _tabBg.sprite = AtlasMgr.GetSprite("ui_common_btn_bule03");
        }
    }

    public class PatientTypeTab : PageTabBase
    {
        private GameObject _selectImg;
        private TextMeshProUGUI _name;

        public PatientTypeTab(GameObject tab) : base(tab)
        {
            _selectImg = tab.FindByPath("Selected");
            // The "Selected" child and the "Name" label must exist under the tab object.
            _name = tab.FindByType<TextMeshProUGUI>("Name");
        }
        public override void OnSelect()
        {
            _selectImg.SetActivate(true);
            _name.color = GameKits.GetColor("#81420f");
        }

        public override void OnUnselect()
        {
            _selectImg.SetActivate(false);
            // Unselecting sets the label back to white.
            _name.color = Color.white;
        }

        public void SetName(string name)
        {
            _name.text = name;
        }
    }
}
