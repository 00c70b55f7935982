using Database;
using Domain.Settings;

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
            if (settings.GetSettingByType(Helpers.EnumTools.ParseEnum<DataTypes.Enums.SETTING_TYPES>(setting.Key)) == null)
                settings.AddSetting(setting);
            else
                settings.UpdateSettingByName(setting);
        }
    }
}
