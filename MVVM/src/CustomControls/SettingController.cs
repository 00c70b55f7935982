using Database;
using Domain.Settings;
using System.Linq;

namespace MVVM.CustomControls
{
    public class SettingController
    {
        /// <summary>
        /// Adds the setting when its key is not stored yet, else updates the stored value.
        /// </summary>
        public void SaveUpdateSetting(Setting setting)
        {
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
            if (settings.GetAllSettings().Any(x => x.Key == setting.Key))
                settings.UpdateSettingByName(setting);
            else
                settings.AddSetting(setting);
        }
    }
}
