/*
 * Reads and writes key-value rows of the settings database's Setting table through
 * SettingsDbCommand. Lookups use SETTING_TYPES member names as keys, while AddSetting and
 * UpdateSetting store whatever Key string the Setting carries.
 */
using DataTypes.Enums;
using Domain.Settings;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Database.Controllers.Settings
{
    public class SettingControllers
    {
        private const string Select = "SELECT Id, Key, Value FROM Setting";

        public List<Setting> GetAllSettings()
        {
            return SettingsDbCommand.Read(Select, Map);
        }

        /// <summary>
        /// The setting stored under the member's name, or null.
        /// </summary>
        public Setting GetSettingByType(SETTING_TYPES type)
        {
            // If a key occurs more than once, ORDER BY Id with FirstOrDefault returns the row with
            // the lowest Id.
            return SettingsDbCommand.Read(Select + " WHERE Key = @p0 ORDER BY Id", Map, type.ToString()).FirstOrDefault();
        }

        public int AddSetting(Setting setting)
        {
            setting.Id = SettingsDbCommand.Execute("INSERT INTO Setting (Key, Value) VALUES (@p0, @p1)", setting.Key, setting.Value);
            return setting.Id;
        }

        public void UpdateSetting(Setting setting)
        {
            SettingsDbCommand.Execute("UPDATE Setting SET Key = @p0, Value = @p1 WHERE Id = @p2", setting.Key, setting.Value, setting.Id);
        }

        public void UpdateSettingByName(Setting setting)
        {
            // Unlike UpdateSetting, this matches on Key, so every row with that key gets the new
            // value, a missing key changes nothing, and the setting's Id is ignored.
            SettingsDbCommand.Execute("UPDATE Setting SET Value = @p0 WHERE Key = @p1", setting.Value, setting.Key);
        }

        public void RemoveSetting(Setting setting)
        {
            SettingsDbCommand.Execute("DELETE FROM Setting WHERE Id = @p0", setting.Id);
        }

        private static Setting Map(SQLiteDataReader reader)
        {
            return new Setting
            {
                Id = SettingsDbCommand.Number(reader, "Id"),
                Key = SettingsDbCommand.Text(reader, "Key"),
                Value = SettingsDbCommand.Text(reader, "Value")
            };
        }
    }
}
