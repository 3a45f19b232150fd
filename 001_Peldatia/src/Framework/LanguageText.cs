/*
 * The UI counterpart of Language3DText: a TextMeshProUGUI that swaps in the table words for its
 * lang id. It registers with LanguageData.LanguageTexts in Awake, so table loads and language
 * switches refresh it, and it removes itself when destroyed.
 */
using Peldatia.FirmWare;
using TMPro;
using UnityEngine;

namespace Peldatia.Framework;

public class LanguageText : TextMeshProUGUI
{
    [SerializeField, HideInInspector]
    private uint _lang = 0;

    public uint lang
    {
        get { return _lang; }
        set
        {
            _lang = value;
            Refresh();
        }
    }

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            // Editor下，有些界面会尝试恢复text，所以这里添加这一句，否则或许会多出来NA这些
            if (value == null)
            {
                base.text = value;
                return;
            }

            if (_lang == -1)
            {
                base.text = value;
                return;
            }

            // 就是0的时候，怎么也要设置text的值进去
             string languageName = LanguageData.ToLanguageName(_lang.ToString());
            // When the id has no entry, including lang 0 with no row 0, the given text is kept;
            // otherwise the table words replace it.
            if (languageName == _lang.ToString())
            {
                base.text = value;
            }
            else
            {
                base.text = languageName;
            }
        }
    }

    /// <summary>
    /// Skips the lookup. A later Refresh replaces this text if the id has words.
    /// </summary>
    public void ForceSetTextOnEditor(string text)
    {
        base.text = text;
    }

    public string GetLanguage()
    {
        if (_lang == 0 || _lang == -1)
        {
            return null;
        }
        else
        {
            return LanguageData.ToLanguageName(_lang.ToString());
        }
    }

    /// <summary>
    /// Reassigns the current text so the setter looks the id up again against the current table.
    /// </summary>
    public void Refresh()
    {
        this.text = this.text;
    }

    protected override void Awake()
    {
        base.Awake();

        LanguageData.LanguageTexts.Add(this);
        Refresh();
    }

    protected override void OnDestroy()
    {
        // Awake adds the text once, so the search stops at the first match from the end.
        for (int i = LanguageData.LanguageTexts.Count - 1; i >= 0; --i)
        {
            if(LanguageData.LanguageTexts[i] == this) 
            {
                LanguageData.LanguageTexts.RemoveAt(i);
                break;
            }
        }

        base.OnDestroy();
    }
}
