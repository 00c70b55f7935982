/*
 * Converts a language enum value to its display name and its culture string, and converts a
 * display name back to the enum. For the five listed languages, GetLanguageType turns each
 * GetLanguageName result back into the same value.
 */
using DataTypes.Enums;
using System.Collections.Generic;

namespace MVVM.Dictionary
{
    public static class LanguageDictionary
    {
        #region Fields
        // _languageWithCultureInfo
        public static readonly Dictionary<LANGUAGE_TYPES, string> _languageWithCultureInfo = new Dictionary<LANGUAGE_TYPES, string>() {
             {LANGUAGE_TYPES.POLISH, DataTypes.Constants.CultureInfoPL },
              {LANGUAGE_TYPES.ENGLISH, DataTypes.Constants.CultureInfoEN },
              {LANGUAGE_TYPES.DEUTSCH, DataTypes.Constants.CultureInfoDE },
              { LANGUAGE_TYPES.NL, DataTypes.Constants.CultureInfoNL } ,
              { LANGUAGE_TYPES.CZECH, DataTypes.Constants.CultureInfoCS } };


        public static string GetLanguageName(LANGUAGE_TYPES languageType)
        {
            // Unlisted values, such as DEFAUT_NAN, return an empty string rather than null.
            switch (languageType)
            {
                case LANGUAGE_TYPES.POLISH:
                    return "Polski";

                case LANGUAGE_TYPES.ENGLISH:
                    return "English";

                case LANGUAGE_TYPES.DEUTSCH:
                    return "Deutsch";

                case LANGUAGE_TYPES.NL:
                    return "Nederlands";

                case LANGUAGE_TYPES.CZECH:
                    return "Czech";

                default:
                    return "";
            }
        }

        public static LANGUAGE_TYPES GetLanguageType(string typeName)
        {
            // Matching is exact and case-sensitive. Besides the names GetLanguageName returns,
            // "polish" and "angielski" are also accepted. Null or any other text gives DEFAUT_NAN,
            // so "english" gives DEFAUT_NAN.
            switch (typeName)
            {
                case "Polski":
                case "polish":
                    return LANGUAGE_TYPES.POLISH;

                case "angielski":
                case "English":
                    return LANGUAGE_TYPES.ENGLISH;

                case "Deutsch":
                    return LANGUAGE_TYPES.DEUTSCH;

                case "Nederlands":
                    return LANGUAGE_TYPES.NL;

                case "Czech":
                    return LANGUAGE_TYPES.CZECH;

                default:
                    return LANGUAGE_TYPES.DEFAUT_NAN;
            }
        }

        public static string GetCultureInfo(LANGUAGE_TYPES language)
        {
            string val;
            // TryGetValue keeps an unmapped language from throwing and gives string.Empty instead.
            if (!_languageWithCultureInfo.TryGetValue(language, out val))
                return string.Empty;
            return val;
        }

        #endregion Fields
    }
}
