/*
 * Holds the id-to-words table that every localized text reads, and the live lists of those texts.
 * Init loads the shipped table asynchronously once, ChangeLanguage builds a table synchronously,
 * and both then refresh every registered LanguageText and Language3DText. ToLanguageName returns
 * its input unchanged when there is no table, the input is not a uint, or the id is missing.
 */
using System;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.Builder;
using Peldatia.FirmWare;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Framework;

public class LanguageData
{
    static Dictionary<uint, tLanguage> _lanTable;
    static string _tLanguagePath = "language/language.bytes";

    static readonly List<LanguageText> _languageTexts = new List<LanguageText>();
    static readonly List<Language3DText> _language3DTexts = new List<Language3DText>();

    internal static List<LanguageText> LanguageTexts
    {
        get { return _languageTexts; }
    }

    internal static List<Language3DText> language3DTexts
    {
        get { return _language3DTexts; }
    }

    //call after manager awake
    public static void Init(Action<int> callback = null)
    {
        // Once a table exists the callback gets −1 and nothing is reloaded; a completed load
        // reports 0. A second call made while the first load is pending starts another load.
        if (_lanTable != null)
        {
            if (callback != null) callback(-1);
            return;
        }

        LoaderMgr.LoadAsync(_tLanguagePath, LoadingSetting.Instance.GetLoadDatas, LoaderMgr.Channel.Data, LoaderMgr.Priority.TABLE, false, (_, o) =>
        {
            var textAsset = o as TextAsset;
            // A missing asset or a null JSON result still yields an empty table, so Init counts as
            // done and the texts keep their own strings.
            var items = textAsset == null ? null : JsonConvert.DeserializeObject<List<tLanguage>>(textAsset.text);

            _lanTable = new Dictionary<uint, tLanguage>();
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item != null)
                        _lanTable[item.id] = item;
                }
            }

            foreach (var text in LanguageTexts)
            {
                text.Refresh();
            }

            foreach (var text in language3DTexts)
            {
                text.Refresh();
            }
            if (callback != null) callback(0);
        });
    }

    /// <summary>
    /// Switches at once to the language of the given index and refreshes the texts: 0 is the
    /// shipped table, any other index lays the words of language/language_{index} over it, so ids
    /// that table lacks keep the shipped words. Returns false, changing nothing, when there is no
    /// such table.
    /// </summary>
    public static bool ChangeLanguage(int index)
    {
        var table = new Dictionary<uint, tLanguage>();
        var paths = index == 0 ? new[] { _tLanguagePath } : new[] { _tLanguagePath, $"language/language_{index}.bytes" };
        foreach (var path in paths)
        {
            var textAsset = LoaderMgr.LoadSync(path, LoadingSetting.Instance.GetLoadDatas, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
                return false;
            // A later path overwrites ids from an earlier one, and a null JSON result counts as an
            // empty list.
            foreach (var item in JsonConvert.DeserializeObject<List<tLanguage>>(textAsset.text) ?? new List<tLanguage>())
            {
                if (item != null)
                    table[item.id] = item;
            }
        }

        _lanTable = table;
        foreach (var text in LanguageTexts)
        {
            text.Refresh();
        }

        foreach (var text in language3DTexts)
        {
            text.Refresh();
        }
        return true;
    }

    internal static Dictionary<uint, tLanguage> LanTable
    {
        get { return _lanTable; }
    }

    /// <summary>
    /// Returns null when no table is loaded or the id has no row.
    /// </summary>
    public static tLanguage FindItemByID(uint itemId)
    {
        if (_lanTable != null && _lanTable.ContainsKey(itemId))
        {
            return _lanTable[itemId];
        }
        return null;
    }

    /// <summary>
    /// With a table holding id 12, "12" gives its words, while "abc" or "13" come back unchanged.
    /// </summary>
    public static string ToLanguageName(string name)
    {
        if (_lanTable == null)
            return name;

        tLanguage aLanguage;
        if (uint.TryParse(name, out uint idd) == true)
        {
            if (_lanTable.TryGetValue(idd, out aLanguage))
            {
                return aLanguage.words;
            }
        }
        return name;
    }

    [Serializable]
    [UnityEngine.Scripting.Preserve]
    public class tLanguage
    {
        public uint id;
        public string words;
        /// <summary>
        /// Json.NET keeps this −1 for rows that omit areaID, because the object is constructed
        /// before the fields are filled.
        /// </summary>
        public int areaID = -1;
    }
}
