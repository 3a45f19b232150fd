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


        /// <summary>
        /// Picking a value closes the list, so the arrow turns back to its closed pose.
        /// </summary>
        private void OnDropdownValueChanged(int index)
        {
            arrow.localRotation = Quaternion.identity;
        }

        private void OnDestroy()
        {
            // Removing the listener stops the dropdown from calling into this destroyed component.
            dropdown?.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }
    }
}
