/*
 * Sets up the settings database, Configuration.db. The constructor creates the file if it is
 * missing, sets its attributes, creates the tables, builds the controller manager and then seeds
 * defaults. The order matters because seeding reads and writes through that manager. Seeding first
 * runs a schema version check, which may add columns to the Person table and records the version
 * as a setting. Default settings and an admin person are written only when SAVE_DIRECTORY is
 * absent; the tree sort setting is checked on its own.
 */
using Database.Builder;
using Database.Controllers;
using DataTypes;
using DataTypes.Enums;
using Helpers.ExtensionMethod;
using LangDictionary.Properties;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace Database.Contexts
{
    public class SettingsDb
    {
        /// <summary>
        /// Assigned in InitControllers and stays null until the constructor reaches that step.
        /// </summary>
        public SettingsControllerManager SettingsControllerManager { get; set; }

        public SettingsDb()
        {
            CreateDatabaseIfNotExist();
            SetPermissions();
            CreateTables();
            InitControllers();
            Seed();
        }

        /// <summary>
        /// SQLiteConnection.CreateFile makes an empty database file. The existence check keeps it
        /// from replacing a file that already holds data.
        /// </summary>
        private void CreateDatabaseIfNotExist()
        {
            var pathFile = Constants.PathToPatAnalyze + @"\\Configuration.db";
            if (!File.Exists(pathFile))
            {
                SQLiteConnection.CreateFile(pathFile);
            }
        }

        private void CreateTables()
        {
            new TableSettingsBuilder();
        }

        private void SetPermissions()
        {
            ApplicationDataAndAccesInSystem.SetFileAttributes(Constants.PathToPatAnalyze + @"\\Configuration.db");
        }

        private void InitControllers()
        {
            SettingsControllerManager = new SettingsControllerManager();
        }

        /// <summary>
        /// Traced cases: with no DATABASE_VERSION row, the Person columns are added, the version is
        /// stored as "1" and the method returns. With "1", the columns are added only if Person has
        /// no Address column, and the version then becomes "2"; if Address exists, the version
        /// stays "1". Any other value leaves everything as it is.
        /// </summary>
        private void CheckDatabaseVersionAndUpdate()
        {
            var columnName = new List<string>();

            var settingDatabaseVersion = SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.DATABASE_VERSION);

            using (var connect = new SQLiteConnection(@"Data Source=" + Constants.PathToPatAnalyze + @"\\Configuration.db", true))
            {
                // The column list is read once up front, but only the version "1" branch uses it.
                columnName = connect.GetSQLiteColumnName("Person");

                if (settingDatabaseVersion == null)
                {
                    UpdateDatabase();
                    // Settings are key/value strings, so the version is stored as the text "1",
                    // and the later check is a string comparison.
                    var databaseVers = new Domain.Settings.Setting
                    {
                        Key = SETTING_TYPES.DATABASE_VERSION.ToString(),
                        Value = "1"
                    };

                    SettingsControllerManager.SettingControllers.AddSetting(databaseVers);
                    return;
                }

                if (settingDatabaseVersion.Value == "1")
                {
                    if (!columnName.Contains("Address"))
                    {
                        UpdateDatabase();
                        settingDatabaseVersion.Value = "2";
                        SettingsControllerManager.SettingControllers.UpdateSetting(settingDatabaseVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Adds Address, PermissionsNumber, TermOfValidity and Attachment to Person in a single
        /// command, with the statements run one after another. It uses its own connection, separate
        /// from the one held by the caller.
        /// </summary>
        private void UpdateDatabase()
        {
            using (SQLiteConnection connect = new SQLiteConnection(@"Data Source=" + Constants.PathToPatAnalyze + @"\\Configuration.db", true))
            {
                connect.Open();
                using (SQLiteCommand command = new SQLiteCommand("ALTER TABLE Person ADD COLUMN Address TEXT ;ALTER TABLE Person ADD COLUMN PermissionsNumber TEXT ;ALTER TABLE Person ADD COLUMN TermOfValidity DATETIME ;ALTER TABLE Person ADD Attachment TEXT ;", connect))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The version check runs first, so on a fresh database the new Person columns exist before
        /// the admin person is added below.
        /// </summary>
        private void Seed()
        {
            CheckDatabaseVersionAndUpdate();

            // SAVE_DIRECTORY marks the whole default block. If it exists, nothing below is added,
            // even a setting that is missing on its own.
            if (SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SAVE_DIRECTORY) == null)
            {
                var pathToSave = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.SAVE_DIRECTORY.ToString(),
                    Value = ""
                };

                SettingsControllerManager.SettingControllers.AddSetting(pathToSave);

                var smFile = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.SAVE_TO_SM_FILE.ToString(),
                    Value = ""
                };

                SettingsControllerManager.SettingControllers.AddSetting(smFile);

                // Report names are copied from the localized Resource strings at seeding time and
                // stay in that language afterwards.
                var generalReport = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.GeneralReportName.ToString(),
                    Value = Resource.GeneralReport
                };

                SettingsControllerManager.SettingControllers.AddSetting(generalReport);

                var detReport = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.DetailReportName.ToString(),
                    Value = Resource.DetailedReport
                };

                SettingsControllerManager.SettingControllers.AddSetting(detReport);

                var qtReport = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.PATReportName.ToString(),
                    Value = Resource.PATReport
                };

                SettingsControllerManager.SettingControllers.AddSetting(qtReport);

                // The second PAT report name is the first name with " II" appended.
                var qtIIReport = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.PATReportName2.ToString(),
                    Value = Resource.PATReport + " II"
                };

                SettingsControllerManager.SettingControllers.AddSetting(qtIIReport);

                var summaryReport = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.SummaryReportName.ToString(),
                    Value = Resource.SummaryReport
                };

                SettingsControllerManager.SettingControllers.AddSetting(summaryReport);

                var autoSaveInfo = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.AUTOSAVE_INFORMATION.ToString(),
                    Value = "true"
                };

                SettingsControllerManager.SettingControllers.AddSetting(autoSaveInfo);

                var language = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.LANGUAGE.ToString(),
                    Value = LANGUAGE_TYPES.EN.ToString()
                };

                SettingsControllerManager.SettingControllers.AddSetting(language);

                // Type holds the enum's integer value, while the settings store enum names as
                // text.
                var person = new Domain.Settings.Person
                {
                    Name = "admin",
                    Login = "admin",
                    Password = "211ff15622db977c2dbe610751ab8ef0",
                    Type = (int)PERSON_TYPES.Admin
                };

                SettingsControllerManager.PersonControllers.AddPerson(person);

                // Stores the current time converted to UTC, formatted with the current culture's
                // default date format.
                var lastStartAplication = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.LAST_START_APLICATION.ToString(),
                    Value = DateTime.Now.ToUniversalTime().ToString()
                };

                SettingsControllerManager.SettingControllers.AddSetting(lastStartAplication);

                var isClientWarnings = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.IS_CLIENT_WARNINGS.ToString(),
                    Value = false.ToString()
                };

                SettingsControllerManager.SettingControllers.AddSetting(isClientWarnings);

                // Stored as the text "14", so readers must parse it back into a number.
                var endSertificateIn = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.END_SERTIFICATE_IN.ToString(),
                    Value = "14"
                };

                SettingsControllerManager.SettingControllers.AddSetting(endSertificateIn);

                SettingsControllerManager.SettingControllers.AddSetting(new Domain.Settings.Setting { Key = SETTING_TYPES.LAST_CLIENT_ID.ToString(), Value = "" });
                SettingsControllerManager.SettingControllers.AddSetting(new Domain.Settings.Setting { Key = SETTING_TYPES.LOC_TREE_VIEW.ToString(), Value = TREE_VIEW_TYPES.ONLY_ID.ToString() });
            }

            // This is checked apart from the block above, so a database that already has
            // SAVE_DIRECTORY but lacks this key still gets it.
            if (SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE) == null)
            {
                var sortSettings = new Domain.Settings.Setting
                {
                    Key = SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE.ToString(),
                    Value = SORT_TREE_ELEMENTS_TYPE.AS_WERE_ADDED.ToString()
                };

                SettingsControllerManager.SettingControllers.AddSetting(sortSettings);
            }
        }
    }
}
