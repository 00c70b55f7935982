/*
 * Checks the settings database that a SettingsDb builds under the program's data folder. The first
 * construction creates Configuration.db, seeds default settings and one admin person, and gives
 * Person the extra columns; a second construction over the same file adds no settings and no
 * second person. The other test writes settings, persons and meters through one manager's
 * controllers and reads each change back. Each test starts from an emptied data folder, so the
 * first SettingsDb always meets a missing file.
 */
using Database.Contexts;
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using Helpers.ExtensionMethod;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Storage
{
    public class ConfigurationDatabaseTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so Reset runs before each one and no
        /// database survives from an earlier test.
        /// </summary>
        public ConfigurationDatabaseTests()
        {
            TestFolder.Reset();
        }

        [Fact]
        public void FirstStartCreatesAndSeedsTheDatabaseOnce()
        {
            var settingsDb = new SettingsDb();

            Assert.True(File.Exists(Path.Combine(Constants.PathToPatAnalyze, "Configuration.db")));
            var settings = settingsDb.SettingsControllerManager.SettingControllers;
            // The language is stored as text; parsing it into LANGUAGE_TYPES checks that it names
            // the member EN.
            Assert.Equal(LANGUAGE_TYPES.EN, (LANGUAGE_TYPES)Enum.Parse(typeof(LANGUAGE_TYPES), settings.GetSettingByType(SETTING_TYPES.LANGUAGE).Value));
            Assert.Equal(LangDictionary.Properties.Resource.GeneralReport, settings.GetSettingByType(SETTING_TYPES.GeneralReportName).Value);
            Assert.Equal(SORT_TREE_ELEMENTS_TYPE.AS_WERE_ADDED.ToString(), settings.GetSettingByType(SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE).Value);
            Assert.Equal("1", settings.GetSettingByType(SETTING_TYPES.DATABASE_VERSION).Value);
            var admin = settingsDb.SettingsControllerManager.PersonControllers.GetAllPersons().Single();
            Assert.Equal("admin", admin.Login);
            Assert.Equal((int)PERSON_TYPES.Admin, admin.Type);
            // A separate raw connection reads the table's schema straight from the file, not
            // through the controllers' model.
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(Constants.PathToPatAnalyze, "Configuration.db")))
            {
                var columns = connection.GetSQLiteColumnName("Person");
                Assert.Contains("Address", columns);
                Assert.Contains("PermissionsNumber", columns);
                Assert.Contains("TermOfValidity", columns);
                Assert.Contains("Attachment", columns);
            }
            // Counted before the second construction: a repeated seed would raise the count, and a
            // second admin would fail Assert.Single.
            int settingCount = settings.GetAllSettings().Count;

            var secondStart = new SettingsDb();

            Assert.Equal(settingCount, secondStart.SettingsControllerManager.SettingControllers.GetAllSettings().Count);
            Assert.Single(secondStart.SettingsControllerManager.PersonControllers.GetAllPersons());
        }

        [Fact]
        public void SettingsPersonsAndMetersAreStoredAndFound()
        {
            var manager = new SettingsDb().SettingsControllerManager;

            // Adds, updates by key name, then updates the fetched entity and removes it. Each step
            // is read back through GetSettingByType, so each write must reach the store. After
            // removal the lookup is expected to return null, not throw.
            manager.SettingControllers.AddSetting(new Setting { Key = SETTING_TYPES.MARGIN_LEFT.ToString(), Value = "10" });
            Assert.Equal("10", manager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT).Value);
            manager.SettingControllers.UpdateSettingByName(new Setting { Key = SETTING_TYPES.MARGIN_LEFT.ToString(), Value = "20" });
            var margin = manager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT);
            Assert.Equal("20", margin.Value);
            margin.Value = "30";
            manager.SettingControllers.UpdateSetting(margin);
            Assert.Equal("30", manager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT).Value);
            manager.SettingControllers.RemoveSetting(margin);
            Assert.Null(manager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT));

            var validity = new DateTime(2027, 3, 4);
            // AddPerson returns the new id, which the later lookups are compared against.
            int inspectorId = manager.PersonControllers.AddPerson(new Person { Name = "Anna", Type = (int)PERSON_TYPES.INSPECTOR, TermOfValidity = validity });
            Assert.Equal(inspectorId, manager.PersonControllers.GetPersonByNameAndType("Anna", PERSON_TYPES.INSPECTOR).Id);
            // The same name with another type finds nothing, so the lookup matches on both name
            // and type.
            Assert.Null(manager.PersonControllers.GetPersonByNameAndType("Anna", PERSON_TYPES.USER));
            var inspector = manager.PersonControllers.GetPersonById(inspectorId);
            Assert.Equal(validity, inspector.TermOfValidity);
            inspector.Address = "Main Street 1";
            manager.PersonControllers.UpdatePerson(inspector);
            Assert.Equal("Main Street 1", manager.PersonControllers.GetPersonById(inspectorId).Address);

            // The meter is then found both by its serial number and by the id that AddMeter
            // returned.
            int meterId = manager.MeterControllers.AddMeter(new Meter { SerialNo = "SN-42", Name = "Tester", Cycle = 12, TestDate = validity });
            Assert.Equal(meterId, manager.MeterControllers.GetMeterBySerialNo("SN-42").Id);
            Assert.Equal("Tester", manager.MeterControllers.GetMeterById(meterId).Name);
        }
    }
}
