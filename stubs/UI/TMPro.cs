// Stands in for TextMesh Pro: TMP_Text and its UI (TextMeshProUGUI) and world (TextMeshPro) forms,
// TMP_InputField, TMP_Dropdown, TMP_FontAsset, TMP_TextInfo and MaterialReferenceManager. Texts and
// field values are kept, the laid-out character count is worked out, and events fire; no mesh is drawn.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex("<[^<>]+>");
        protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public float lineSpacing { get; set; }
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        /// <summary>Lays the text out now: the character count is the text less its rich-text tags.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            textInfo.characterCount = string.IsNullOrEmpty(m_text) ? 0 : s_Tag.Replace(m_text, "").Length;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }
        string m_Text = "";
        internal bool m_Editing;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();

        /// <summary>Null becomes empty; listeners hear only a change.</summary>
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) onValueChanged.Invoke(value);
        }

        /// <summary>Ends an edit in progress: onEndEdit hears the text.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Editing) return;
            m_Editing = false;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
    }

    public class TMP_FontAsset : ScriptableObject { }

    public static class MaterialReferenceManager
    {
        public static void AddFontAsset(TMP_FontAsset fontAsset) { }
    }
}
