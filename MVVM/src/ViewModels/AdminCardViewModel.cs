/*
 * Builds the company card tab. It creates an AdminCardModel, preselects the language stored in the
 * LANGUAGE setting, and binds three commands to that model. The language is applied only when
 * ChangeLanguageCommand runs, which passes whatever SelectedLanguage holds at that moment.
 */
using Database;
using DataTypes.Enums;
using Helpers;
using MVVM.Models;
using System.Collections.Generic;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The company card tab: the program's language, its data folder and the return to factory settings.
    /// </summary>
    public class AdminCardViewModel : ObservableObject
    {
        public AdminCardModel _adminCardModel;
        private LANGUAGE_TYPES _selectedLanguage;

        public AdminCardViewModel()
        {
            _adminCardModel = new AdminCardModel();
            // The stored setting may be absent, and the ?. then passes null to
            // EnumTools.TryParseEnum. Its result becomes the initial selection, whether the input
            // was null, unparsable or valid.
            SelectedLanguage = EnumTools.TryParseEnum<LANGUAGE_TYPES>(DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE)?.Value);
            // The lambda reads SelectedLanguage when it is executed, not when it is built, so the
            // choice the user has made by then is the one applied.
            ChangeLanguageCommand = new RelayCommand<object>(x => _adminCardModel.ChangeLanguage(SelectedLanguage));
            OpenSettingFolderCommand = new RelayCommand<object>(x => _adminCardModel.OpenSettingFolder());
            RestoreCommand = new RelayCommand<object>(x => _adminCardModel.RestoreToFactorySettings());
        }

        /// <summary>
        /// The languages that have their own culture in LangConfigurator.
        /// </summary>
        public List<LANGUAGE_TYPES> Languages { get; } = new List<LANGUAGE_TYPES> { LANGUAGE_TYPES.PL, LANGUAGE_TYPES.EN, LANGUAGE_TYPES.DE, LANGUAGE_TYPES.NL, LANGUAGE_TYPES.CS };
        public LANGUAGE_TYPES SelectedLanguage { get => _selectedLanguage; set => SetProperty(ref _selectedLanguage, value); }
        public ICommand ChangeLanguageCommand { get; }
        public ICommand OpenSettingFolderCommand { get; }
        public ICommand RestoreCommand { get; }
    }
}
