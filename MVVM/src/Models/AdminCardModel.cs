/*
 * Groups admin actions: opening the settings folder, storing a chosen language, and restoring
 * factory settings. Restoring asks for confirmation first. It then disposes the shared database
 * connection and deletes Configuration.db from the settings folder if the file exists. Finally it
 * starts a new instance of the application and shuts the current one down. A language change is
 * saved through SettingController and confirmed with a popup.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using LangDictionary;
using MVVM.CustomControls;
using MVVM.WindowService;
using Domain.Settings;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Resource = LangDictionary.Properties.Resource;

namespace MVVM.Models
{
    public class AdminCardModel
    {
        #region METHODS
        public void OpenSettingFolder()
        {
            // Process.Start on a folder path opens that folder in the shell's file browser.
            Process.Start(Constants.PathToPatAnalyze);
        }

        public void ChangeLanguage(LANGUAGE_TYPES language)
        {
            LangConfigurator langConfigurator = new LangConfigurator(language);
            SettingController settingController = new SettingController();
            Setting setting = new Setting() { Key = SETTING_TYPES.LANGUAGE.ToString(), Value = language.ToString() };

            settingController.SaveUpdateSetting(setting);

            MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Update, Resource.ChangeLanguage, MESSAGE_POPUP_TYPES.INFORMATION);
            messagePopupWindow.ShowDialog();
        }

        internal void RestoreToFactorySettings()
        {
            MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.ProgramRestore, MESSAGE_POPUP_TYPES.YES_OR_NO);

            // If the user declines, the method returns before anything is touched.
            if (!messagePopupWindow.ShowDialog()) return;

            try
            {
                // The connection is disposed first, so the database file is not held open when it
                // is deleted.
                DatabaseConnection.DisposeConnection();

                if (File.Exists(Constants.PathToPatAnalyze + "\\Configuration.db"))
                {
                    File.Delete(Constants.PathToPatAnalyze + "\\Configuration.db");
                }

                // The new process is started before the running one shuts down.
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the running instance stays up, with its
                // connection already disposed.
                Logger.LogError(ex);
            }
        }
        #endregion

    }
}
