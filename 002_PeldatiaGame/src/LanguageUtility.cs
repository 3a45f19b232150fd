/*
 * Localization helpers: registers the number font with TextMeshPro once and turns language ids
 * into text.
 */
using Peldatia.Base;
using Peldatia.FirmWare;
using UnityEngine;
using Peldatia.Framework;
using Peldatia.FirmWare;
using TMPro;

namespace Peldatia.Game
{
    public static class LanguageUtility
    {
        private static bool isLoadFontNumber;

        public static void LoadFontNumber(string sceneName,System.Action<int> callback)
        {
            // After the first successful load the callback runs at once with 0; if the asset comes
            // back null the callback is never called, and a later call tries the load again.
            if (isLoadFontNumber)
            {
                callback.Invoke(0);
                return;
            }

            LoaderMgr.LoadAsync("UI/Font/font_number.asset", LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI, true, (code, asset) =>
            {
              if (asset != null)  
              {
                  TMP_FontAsset font = asset as TMP_FontAsset;
                  MaterialReferenceManager.AddFontAsset(font);
                  isLoadFontNumber = true;
                  callback.Invoke(0);
              }
            });
        }

        public static string ToWords(this uint id)
        {
            // Id 0 gives the literal "No Id"; an id missing from LanguageData logs an error and
            // gives an empty string.
            if (id == 0)
            {
                return "No Id";
            }

            var t = LanguageData.FindItemByID(id);
            if (t != null)
            {
                return t.words;
            }

            ULogger.Error(0, "tLanguage item id = {0} not found.", id);
            return string.Empty;
        }

        /// <summary>
        /// int转uint
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string ToWords(this int id)
        {
            if (id == 0)
            {
                return "No Id";
            }

            // Negative ids wrap on the cast, e.g. -1 becomes 4294967295.
            return ((uint)id).ToWords();
        }

        /// <summary>
        /// 金币数值字体替换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToFontNumber(this string str)
        {
            // The font tag names font_number; LoadFontNumber is what registers that asset with
            // MaterialReferenceManager.
            return "<font=\"font_number\">" +str + "</font>";
        }
    }
}
