/*
 * Maps the language stored in the application settings to the code passed to the meter reader
 * forms. The setting is read once in the constructor, so a later change in the settings needs a
 * new instance.
 */
using DataTypes.Enums;
using Helpers;

namespace MVVM.DataProviders.TelbetorReader
{
    public class TelbetorReaderLang
    {
        #region Members

        private LANGUAGE_TYPES _language;

        #endregion

        #region Constructor

        public TelbetorReaderLang()
        {
            _language = EnumTools.TryParseEnum<LANGUAGE_TYPES>(Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE).Value);
        }

        #endregion

        #region Public methods

        public string GetLang()
        {
            // Any language value without its own case falls through to "PL", the same as Polish.
            switch (_language)
            {
                case LANGUAGE_TYPES.EN:
                    return "EN";
                case LANGUAGE_TYPES.NL:
                    return "NL";
                case LANGUAGE_TYPES.DE:
                    return "DE";
                case LANGUAGE_TYPES.CS:
                    return "CS";
                case LANGUAGE_TYPES.PL:
                default:
                    return "PL";
            }
        }
        #endregion
    }
}
