/*
 * Checks that the settings tabs write their values under the SETTING_TYPES keys that other code
 * reads, and that reopening a tab shows the saved values. Read returns null when no setting of
 * that type exists. The tests cover report heading and numbering, the company card language and
 * the device schedule with its day window.
 */
using Database;
using Database.Contexts;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using LangDictionary;
using MVVM.Models;
using System;
using System.Linq;
using Xunit;

namespace Tests.Settings
{
    public class SettingsTabsTests
    {
        public SettingsTabsTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        private static string Read(SETTING_TYPES type)
        {
            return DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(type)?.Value;
        }

        [Fact]
        public void HeadingAndNumberingAreSavedUnderTheKeysTheReportsRead()
        {
            var heading = new HeadingModel();
            // Index 1 of the report names and index 3 of the numbering rows map to the PAT keys,
            // as the reads below show.
            heading.RaportName[1].Value = "PAT protocol";
            heading.NumberingRaports = true;
            heading.RaportNumbering[3].Value = "12";

            heading.Save();

            Assert.Equal("PAT protocol", Read(SETTING_TYPES.PATReportName));
            Assert.True(Convert.ToBoolean(Read(SETTING_TYPES.NumberingReports)));
            Assert.Equal("12", Read(SETTING_TYPES.NumberPATReport));
            // A new model reloads from the database, so these checks show that Save persisted the
            // values.
            var again = new HeadingModel();
            Assert.Equal("PAT protocol", again.RaportName[1].Value);
            Assert.True(again.NumberingRaports);
            Assert.Equal("12", again.RaportNumbering[3].Value);
        }

        [Fact]
        public void TheLanguageOfTheCompanyCardIsTheOneTheProgramStartsWith()
        {
            // The confirmation popup after the save is read through.
            Record.Exception(() => new AdminCardModel().ChangeLanguage(LANGUAGE_TYPES.DE));
            // The active language is set back to English; the stored setting must still say DE.
            new LangConfigurator(LANGUAGE_TYPES.EN);

            Assert.Equal(LANGUAGE_TYPES.DE, Read(SETTING_TYPES.LANGUAGE).TryParseEnum<LANGUAGE_TYPES>());
        }

        [Fact]
        public void TheScheduleListsTheDevicesDueWithinTheSetDays()
        {
            Constants.ClientIdName = "client_1" + Constants.ClientFileExtension;
            using (var context = new ClientDataContext())
            {
                var trees = context.ClientControllerManager.TreeControllers;
                int clientId = trees.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, Name = "Client" });
                // Offsets of 5, 30 and -2 days from now give one device due soon, one due later
                // and one already past its date.
                foreach (var device in new[] { Tuple.Create("Soon", 5), Tuple.Create("Later", 30), Tuple.Create("Overdue", -2) })
                {
                    int id = trees.AddTree(new Tree { ParentId = clientId, Type = (int)TREE_TYPES.DEVICE, Name = device.Item1 });
                    context.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(new TreeDetails
                    {
                        TreeId = id,
                        Key = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(),
                        Value = DateTime.Now.AddDays(device.Item2).ToString()
                    });
                }
            }

            var schedule = new ScheduleModel();
            // The default window takes the overdue and the 5-day device but not the 30-day one,
            // and lists them by next test date, earliest first.
            Assert.Equal(new[] { "Overdue", "Soon" }, schedule.Devices.Select(x => x.Device.Name));
            schedule.Days = "40";
            // Changing Days alone does not rebuild the list; Refresh does, and with 40 days the
            // 30-day device joins at the end.
            schedule.Refresh();
            Assert.Equal(new[] { "Overdue", "Soon", "Later" }, schedule.Devices.Select(x => x.Device.Name));
            schedule.Save();
            // Save stores the day window under END_SERTIFICATE_IN.
            Assert.Equal("40", Read(SETTING_TYPES.END_SERTIFICATE_IN));
        }
    }
}
