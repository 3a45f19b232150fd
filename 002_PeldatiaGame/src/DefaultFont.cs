using System;
using Peldatia.Base;
using Peldatia.FirmWare;
using TMPro;

namespace Peldatia.Game
{
    /// <summary>
    /// The default TextMesh Pro font, loaded as one of InitialState's start-up tasks the way
    /// LanguageUtility loads font_number, and registered for the texts. The task reports the
    /// loader's result code.
    /// </summary>
    public static class DefaultFont
    {
        private const string FontPath = "UI/Font/font_default.asset";

        public static void LoadDefaultFont(Action<int> callback)
        {
            LoaderMgr.LoadAsync(FontPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI, true, (code, asset) =>
            {
                if (asset is TMP_FontAsset font)
                {
                    MaterialReferenceManager.AddFontAsset(font);
                }
                callback(code);
            });
        }
    }
}
