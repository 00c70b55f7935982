/*
 * Checks the spreadsheet import: sheet rows are mapped onto client and device fields and written
 * into one client file per client id, while rejected rows or fields leave a message in a Notepad
 * report. Sheet builds a DataTable whose columns carry Mapping's names, MappedModel ticks and maps
 * the matching rows of the model's client and device panels, and Import runs
 * InsertRowsToPatAnalyzeDb over the table. ReadClient finds the client's file, makes it current
 * through Constants.ClientIdName and loads its trees and details, which Detail and Devices query.
 * The last test also compares a stored device with a sheet version and feeds a merge decision into
 * a second import.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using MVVM.CustomControls;
using MVVM.DataProviders.TelbetorReader.ImportFromXLS.ExcelImport;
using MVVM.ExcelModel;
using MVVM.Managers;
using MVVM.Models;
using MVVM.ViewModels;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Excel
{
    using Tree = Domain.Client.Tree;

    public class ExcelImportTests
    {
        /// <summary>
        /// The fields the user maps on the import screen, to the sheet's column names.
        /// </summary>
        private static readonly Dictionary<XLSTypes, string> Mapping = new Dictionary<XLSTypes, string>
        {
            { XLSTypes.ClientId, "Client ID" },
            { XLSTypes.ClientName, "Client name" },
            { XLSTypes.ClientCity, "City" },
            { XLSTypes.DeviceId, "Device ID" },
            { XLSTypes.DeviceName, "Device name" },
            { XLSTypes.DeviceManufacturer, "Manufacturer" },
            { XLSTypes.DeviceCycle, "Cycle" }
        };

        public ExcelImportTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        /// <summary>
        /// The sheet as ExcelConnection reads it: the header row names the columns of Mapping.
        /// </summary>
        private static DataTable Sheet(params object[][] rows)
        {
            var sheet = new DataTable();
            // Columns are added in Mapping's order and the row arrays are positional, so every row
            // lists client id, client name, city, device id, device name, manufacturer and cycle
            // in that order.
            foreach (string column in Mapping.Values)
                sheet.Columns.Add(column);
            foreach (object[] row in rows)
                sheet.Rows.Add(row);
            return sheet;
        }

        private static ImportFromXLSModel MappedModel()
        {
            var model = new ImportFromXLSModel("clients.xls");
            foreach (KeyValuePair<XLSTypes, string> field in Mapping)
            {
                // Single searches both panels together, so each mapped field has to exist exactly
                // once across them.
                XLSrow row = model.ClientXLSPanel.XLSRowBuilder.XLSrows.Concat(model.DeviceXLSPanel.XLSRowBuilder.XLSrows).Single(x => x.type == field.Key);
                row.IsImport = true;
                row.SelectedXLSColumnHeader = field.Value;
            }
            return model;
        }

        /// <summary>
        /// The import as ImportDataFromXLS runs it once the sheet is open; the row's work runs at once.
        /// </summary>
        private static Task Import(ImportFromXLSModel model, DataTable sheet, Notepad raport)
        {
            var clients = new ClientIdManager();
            // A fresh manager is built and ExistedClientIdInDirectory called on it for every
            // import, before the rows are inserted.
            clients.ExistedClientIdInDirectory();
            // The sheet goes in as a data reader, with its row count passed alongside.
            return model.InsertRowsToPatAnalyzeDb(sheet.CreateDataReader(), sheet.Rows.Count, clients, raport, action => { action(); return Task.CompletedTask; });
        }

        private static string ClientPath(string clientId)
        {
            var clients = new ClientIdManager();
            clients.ExistedClientIdInDirectory();
            // Gives string.Empty for a client id with no file, as the CL3 case shows.
            return clients.GetPath(clientId);
        }

        private static (List<Tree> Trees, List<TreeDetails> Details) ReadClient(string clientId)
        {
            // Changes the shared ClientIdName, so any later DatabaseConnection in the test opens
            // this client's file.
            Constants.ClientIdName = Path.GetFileName(ClientPath(clientId));
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // Both lists are materialized before the connection is disposed.
                return (manager.TreeControllers.GetTrees().ToList(), manager.TreeDetailsControllers.GetTreeDetails().ToList());
            }
        }

        private static string Detail((List<Tree> Trees, List<TreeDetails> Details) client, string shortName, object key)
        {
            int id = client.Trees.Single(x => x.ShortName == shortName).Id;
            // Null means the detail is not stored; SingleOrDefault also throws if the tree holds
            // the key twice, so a duplicate write fails the test.
            return client.Details.SingleOrDefault(x => x.TreeId == id && x.Key == key.ToString())?.Value;
        }

        private static string[] Devices((List<Tree> Trees, List<TreeDetails> Details) client)
        {
            // Sorted device short names, so comparisons don't depend on storage order.
            return client.Trees.Where(x => x.Type == (int)TREE_TYPES.DEVICE).Select(x => x.ShortName).OrderBy(x => x).ToArray();
        }

        [Fact]
        public async Task ANewClientWithTwoDevicesIsImportedAndARowBreakingARuleIsReportedNotWritten()
        {
            var raport = new Notepad();
            // The third row's device id breaks a rule, so that row is reported and not stored,
            // while the first two create the CL1 file.
            await Import(MappedModel(), Sheet(
                new object[] { "CL1", "Client One", "Krakow", "D1", "Drill", "Bosch", "12" },
                new object[] { "CL1", "Client One", "Krakow", "D2", "Saw", "", "24" },
                new object[] { "CL1", "Client One", "Krakow", "DEVICE-ID-TOO-LONG", "Lamp", "", "" }), raport);

            var client = ReadClient("CL1");
            Tree root = client.Trees.Single(x => x.Type == (int)TREE_TYPES.CLIENT);
            Assert.Equal("Client One", root.Name);
            Assert.Equal("Krakow", Detail(client, "CL1", TREE_DETAILS_LOCALIZATION_TYPES.CITY));
            Assert.Equal(new[] { "D1", "D2" }, Devices(client));
            // Devices hang directly under the client root, with no localization level between
            // them.
            Assert.All(client.Trees.Where(x => x.Type == (int)TREE_TYPES.DEVICE), x => Assert.Equal(root.Id, x.ParentId));
            Assert.Equal("Drill", client.Trees.Single(x => x.ShortName == "D1").Name);
            Assert.Equal("Bosch", Detail(client, "D1", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            Assert.Equal("24", Detail(client, "D2", TREE_DETAILS_DEVICE_TYPES.CYCLE));
            // An empty sheet cell writes no detail row at all.
            Assert.Null(Detail(client, "D2", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            // The rejected row left a message in the report.
            Assert.True(raport.IsMessageInNotepad);
        }

        [Fact]
        public async Task RowsOfTwoClientsGoToTheirOwnFilesAndAFieldBreakingItsRuleIsLeftEmpty()
        {
            var raport = new Notepad();
            // CL1's cycle of 500 is dropped while the rest of its row is kept; both CL2 rows go
            // into one file; CL3 has no client name.
            await Import(MappedModel(), Sheet(
                new object[] { "CL1", "Client One", "Krakow", "D1", "Drill", "Bosch", "500" },
                new object[] { "CL2", "Client Two", "", "E1", "Heater", "Bosch", "6" },
                new object[] { "CL2", "Client Two", "", "E2", "Fan", "", "" },
                new object[] { "CL3", null, "", "F1", "Press", "", "" }), raport);

            var first = ReadClient("CL1");
            Assert.Equal(new[] { "D1" }, Devices(first));
            Assert.Equal("Bosch", Detail(first, "D1", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            // The rejected cycle is absent, not stored as an empty value.
            Assert.Null(Detail(first, "D1", TREE_DETAILS_DEVICE_TYPES.CYCLE));
            Assert.Equal(new[] { "E1", "E2" }, Devices(ReadClient("CL2")));
            // No file exists for CL3; its row went to the report instead.
            Assert.Equal(string.Empty, ClientPath("CL3"));
            Assert.True(raport.IsMessageInNotepad);
        }

        [Fact]
        public async Task ADeviceStoredWithoutDetailsTakesTheSheetValuesOfTheNextImport()
        {
            // The first import stores D2 with no manufacturer or cycle; the second sheet brings
            // both.
            await Import(MappedModel(), Sheet(new object[] { "CL1", "Client One", "Krakow", "D2", "Saw", "", "" }), new Notepad());
            await Import(MappedModel(), Sheet(new object[] { "CL1", "Client One", "Krakow", "D2", "Saw", "Hilti", "24" }), new Notepad());

            var client = ReadClient("CL1");
            // No merge decision is given here; with nothing stored for these fields, the sheet
            // values are written.
            Assert.Equal("Hilti", Detail(client, "D2", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            Assert.Equal("24", Detail(client, "D2", TREE_DETAILS_DEVICE_TYPES.CYCLE));
        }

        [Theory]
        [InlineData(XLS_MERGE_TYPES.XLS, "Makita")]
        [InlineData(XLS_MERGE_TYPES.DATABASE, "Bosch")]
        public async Task AChangedDeviceFieldOfAnExistingClientIsListedAndResolvedToTheChosenSide(XLS_MERGE_TYPES side, string manufacturer)
        {
            // The first import stores D1 with manufacturer Bosch and D2 without one.
            await Import(MappedModel(), Sheet(
                new object[] { "CL1", "Client One", "Krakow", "D1", "Drill", "Bosch", "12" },
                new object[] { "CL1", "Client One", "Krakow", "D2", "Saw", "", "24" }), new Notepad());

            List<Variance> variances;
            var manager = new ImportXLSManager();
            using (var connection = manager.EstablishConnectionWithClientFile(ClientPath("CL1")))
            using (var command = connection.CreateCommand())
            {
                // Loads the stored D1 through a command on CL1's file; the sheet version differs
                // from it only in manufacturer.
                ImportXLSDevice stored = manager.CheckIfDeviceExistInDb(null, 0, command, manager, Mapping, new ImportXLSDevice { DeviceId = "D1" });
                var fromSheet = new ImportXLSDevice { DeviceId = "D1", DeviceName = "Drill", DeviceManufacturer = "Makita", DeviceCycle = "12" };
                variances = stored.DetailedCompare(fromSheet, Mapping);
            }
            // Only the manufacturer differs, so there is exactly one variance, holding the file's
            // value and the sheet's value.
            Variance variance = Assert.Single(variances);
            Assert.Equal(XLSTypes.DeviceManufacturer, variance.NameOfTrait);
            Assert.Equal("Bosch", variance.ValueFromDataBase);
            Assert.Equal("Makita", variance.ValueFromXLS);

            // The answer given in the merge window, kept for the next conflicts of this field.
            var merge = new MergeChangesXLSViewModel();
            (side == XLS_MERGE_TYPES.XLS ? merge.KeepXLSValueCommand : merge.KeepDatabaseValueCommand).Execute(null);
            // The command sets the view model's dialog result, which becomes the decision for
            // manufacturer conflicts; IsUsedInAllNextConflict applies it to every later conflict
            // of that field.
            ImportFromXLSModel model = MappedModel();
            model.conflictDecision.Add(new ResolveConflictDecision { NameOfTrait = variance.NameOfTrait, Decision = merge._model._dialogResult, IsUsedInAllNextConflict = true, Value = variance.ValueFromXLS });

            // The second import brings Makita for D1 and Hilti for D2.
            await Import(model, Sheet(
                new object[] { "CL1", "Client One", "Krakow", "D1", "Drill", "Makita", "12" },
                new object[] { "CL1", "Client One", "Krakow", "D2", "Saw", "Hilti", "24" }), new Notepad());

            var client = ReadClient("CL1");
            // D1 follows the chosen side, Makita from the sheet or Bosch kept from the file; D2
            // had no stored manufacturer, so Hilti is written either way, and no device is added.
            Assert.Equal(manufacturer, Detail(client, "D1", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            Assert.Equal("Hilti", Detail(client, "D2", TREE_DETAILS_DEVICE_TYPES.MANUFACTURER));
            Assert.Equal(new[] { "D1", "D2" }, Devices(client));
        }
    }
}
