using Peldatia.Framework;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Text lookup for the native layer, through the language table.
    /// </summary>
    public static class Language
    {
        public const string InvalidExchangeCode = "Invalid_exchange_code";

        public static string GetText(int id)
        {
            return LanguageData.ToLanguageName(id.ToString());
        }

        /// <summary>
        /// A key that is not a table id comes back unchanged.
        /// </summary>
        public static string GetText(string key)
        {
            return LanguageData.ToLanguageName(key);
        }
    }
}
