/*
 * A world-space TextMeshPro whose text is replaced by the table words for its lang id whenever an
 * entry exists. It registers with LanguageData in Awake, so loading or switching the table
 * refreshes it, and it unregisters when destroyed.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using TMPro;
using UnityEngine;

namespace Peldatia.Framework;

public class Language3DText : TextMeshPro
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
            if (value == null)
            {
                base.text = value;
                return;
            }

            // An id above 999999 skips the lookup. Otherwise ToLanguageName returns the id
            // unchanged when it has no entry, and then the given text is kept.
            if (lang > 999999)
            {
                base.text = value;
            }
            else
            {
                string languageName = LanguageData.ToLanguageName(_lang.ToString());
                base.text = languageName == _lang.ToString() ? value : languageName;
            }
        }
    }

    public string GetLanguage()
    {
        if (_lang == 0)
        {
            return null;
        }
        else
        {
            return LanguageData.ToLanguageName(_lang.ToString());
        }
    }

    /// <summary>
    /// Assigning the current text reruns the setter. Once table words have replaced the text, a new
    /// table that lacks the id keeps the previous words.
    /// </summary>
    public void Refresh()
    {
        this.text = this.text;
    }

    protected override void Awake()
    {
        base.Awake();

        LanguageData.language3DTexts.Add(this);
        Refresh();
    }

    protected override void OnDestroy()
    {
        LanguageData.language3DTexts.Remove(this);

        base.OnDestroy();
    }
}
