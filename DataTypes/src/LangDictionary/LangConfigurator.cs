/*
 * Maps a LANGUAGE_TYPES value to a culture name and applies it to the resource strings and to the
 * current thread's UI culture. GetCulture reads back the last culture set by any instance, because
 * _culture is static and starts as en-GB.
 */
using DataTypes;
using DataTypes.Enums;
using System.Globalization;
using System.Threading;

namespace LangDictionary
{
    /// <summary>
    /// Switches the program's strings to a language; a language without its own strings falls
    /// back to English.
    /// </summary>
    public class LangConfigurator
    {
        private static CultureInfo _culture = new CultureInfo(Constants.CultureInfoEN);

        public LangConfigurator(LANGUAGE_TYPES language)
        {
            _culture = new CultureInfo(GetCultureName(language));
            Properties.Resource.Culture = _culture;
            // Only the thread that builds the configurator gets the new UI culture; other threads
            // keep theirs.
            Thread.CurrentThread.CurrentUICulture = _culture;
        }

        public static string GetCulture()
        {
            return _culture.Name;
        }

        private static string GetCultureName(LANGUAGE_TYPES language)
        {
            switch (language)
            {
                case LANGUAGE_TYPES.PL: return Constants.CultureInfoPL;
                case LANGUAGE_TYPES.DE: return Constants.CultureInfoDE;
                case LANGUAGE_TYPES.NL: return Constants.CultureInfoNL;
                case LANGUAGE_TYPES.CS: return Constants.CultureInfoCS;
                default: return Constants.CultureInfoEN;
            }
        }
    }
}
