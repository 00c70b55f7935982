/*
 * Drives a one-time import from PatPlus: it checks and stages the PatPlus files, rebuilds
 * configuration and client data from the staged copies, clears the staging folder and records in
 * the settings that the import happened. IsPatPlusFilesExists must run first because it creates
 * directoryManagement, which TryExport then reads; TryExport calls it itself. Configuration is
 * exported before clients, so the ids in the staged client files are already remapped when
 * ExportClient receives them.
 */
using DataTypes;
using Database;
using Domain.Settings;
using LangDictionary.Properties;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class ExportDataFromPatPlus
    {
        private IEnumerable<string> _clientFilePaths;
        private ExportDirectoryManagement directoryManagement;

        /// <summary>
        /// Metoda jest odpowiedzialna za start właściwego wykonania eksportu danych z pat plus do pat.
        /// </summary>
        /// <returns></returns>
        public bool TryExport()
        {
            if (!IsPatPlusFilesExists())
                return false;
            // Keeps only .tdbf files. The Where is lazy, so the result is re-read from
            // ClientFilePaths whenever it is enumerated.
            _clientFilePaths = directoryManagement.ClientFilePaths.Where(x => x.ToString().EndsWith(".tdbf"));
            CreateConfigurationDb();
            PatPlusFilesStructureValidate configurationValidate = new ConfigurationStructureValidate(Constants.PathToTelbetorPATplus + "\\Settings.spps");
            if (File.Exists(Constants.PathToTelbetorPATplus + "\\Settings.spps") && configurationValidate.IsStructureValid())
                BeginExport();
            else
            {
                // If the settings file is invalid or missing, the user is warned and false is
                // returned. The staged files stay in place, because DeleteFiles is reached only on
                // success.
                MessagePopupWindow window = new MessagePopupWindow(Resource.Warning,
                       "Import się nie powiódł. Plik konfiguracyjny jest uszkodzony lub nie istnieje.",
                       DataTypes.Enums.MESSAGE_POPUP_TYPES.YES);
                window.ShowDialog();
                return false;
            }
            directoryManagement.DeleteFiles();
            DatabaseConnection.EstablishConnection();
            // A missing setting is created with Id 0, which selects AddSetting below; an existing
            // setting is updated rather than added again.
            Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(DataTypes.Enums.SETTING_TYPES.HAD_EXPORT_FROM_PATPLUS)
                ?? new Setting { Key = DataTypes.Enums.SETTING_TYPES.HAD_EXPORT_FROM_PATPLUS.ToString() };
            setting.Value = "True";
            if (setting.Id == 0)
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(setting);
            else
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(setting);
            return true;
        }
        /// <summary>
        /// Metoda zwraca informację czy jest konieczny eksport klientów z sonela.
        /// </summary>
        /// <returns></returns>
        public bool IsPatPlusFilesExists()
        {
            directoryManagement = new ExportDirectoryManagement();
            if (!directoryManagement.IsPatPlusFilesExists())
                return false;
            return true;
        }

        private void CreateConfigurationDb()
        {
            // Opens and disposes the shared DatabaseConnection once, right before
            // ExportConfiguration opens Configuration.db directly.
            DatabaseConnection.EstablishConnection();
            DatabaseConnection.DisposeConnection();
        }
        private void BeginExport()
        {
            ExportConfiguration();
            ExportClients();
        }
        private void ExportConfiguration()
        {
            new ExportConfiguration(_clientFilePaths);
        }
        private void ExportClients()
        {
            new ExportClient(_clientFilePaths);
        }
    }
}
