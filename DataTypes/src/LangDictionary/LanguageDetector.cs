using DataTypes.Enums;

namespace LangDictionary
{
    public static class LanguageDetector
    {
        /// <summary>
        /// Two letters of a language, as the licence library takes them; an unknown language gives
        /// English.
        /// </summary>
        public static string GetLangLetters(LANGUAGE_TYPES language)
        {
            switch (language)
            {
                case LANGUAGE_TYPES.PL: return "PL";
                case LANGUAGE_TYPES.DE: return "DE";
                case LANGUAGE_TYPES.NL: return "NL";
                case LANGUAGE_TYPES.CS: return "CS";
                default: return "EN";
            }
        }
    }
}
