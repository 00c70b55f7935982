using Database;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using System;
using System.IO;

namespace MVVM.Backups
{
    /// <summary>
    /// The backup made at start: while AUTOSAVE_INFORMATION is on, the data folder is zipped at
    /// every start into the folder that SAVE_DIRECTORY names (none while that is empty).
    /// </summary>
    public class AutomaticBackup
    {
        public AutomaticBackup()
        {
            try
            {
                var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
                string folder = settings.GetSettingByType(SETTING_TYPES.SAVE_DIRECTORY)?.Value;
                bool.TryParse(settings.GetSettingByType(SETTING_TYPES.AUTOSAVE_INFORMATION)?.Value, out bool isOn);
                if (!isOn || string.IsNullOrEmpty(folder))
                    return;

                Directory.CreateDirectory(folder);
                DatabaseConnection.DisposeConnection();
                ZipFileController.CreateFile(Constants.PathToPatAnalyze,
                    Path.Combine(folder, "BackUpTelbetorPatAnalyze_" + DateTime.Now.ToString("s").Replace(':', '_').Replace('.', '_') + ".cpadb"));
                DatabaseConnection.EstablishConnection();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
    }
}
