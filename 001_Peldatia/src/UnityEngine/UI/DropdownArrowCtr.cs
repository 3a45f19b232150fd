using TMPro;
using UnityEngine;

namespace UnityEngine.UI
{
    public partial class DropdownArrowCtr : MonoBehaviour
    {
        public RectTransform arrow;
        public TMP_Dropdown dropdown;

        // Start is called before the first frame update
        private void Start()
        {
            // dropdown must be assigned before Start or this call throws.
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }


        private void OnDestroy()
        {
            // Removing the listener stops the dropdown from calling into this destroyed component.
            dropdown?.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }
    }
}
