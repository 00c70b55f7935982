/*
 * Checks what ExportModel puts in an export sheet: column headers from BuildHeaders and one row
 * per test from BuildRow. The constructor selects a fresh client file named "export"; each test
 * stores a client, devices, tests and details through the controllers, closes that connection,
 * then builds headers and rows from a new one. The header string is split back into labels, so a
 * row cell is found by its column's label through Array.IndexOf. The last test also runs
 * CalculateCycle over a plain SQLite connection under a changed CurrentCulture, which it restores
 * afterwards.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using LangDictionary.Properties;
using MVVM.DataProviders;
using MVVM.Dictionary;
using MVVM.Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tests.Excel
{
    using Tree = Domain.Client.Tree;

    public class ExcelExportTests
    {
        public ExcelExportTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
            // Every DatabaseConnection opened in these tests works on this one client file.
            Constants.ClientIdName = "export" + Constants.ClientFileExtension;
        }

        [Fact]
        public void TheSheetGetsAColumnPerCheckedBoxAndARowPerTestOfTheClientsDevices()
        {
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                int client = manager.TreeControllers.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, ShortName = "CL1", Name = "Client One" });
                foreach (string id in new[] { "D1", "D2" })
                {
                    // D1 and D2 each hang directly under the client, with a serial number and a
                    // failed test dated 6 May 2026.
                    int device = manager.TreeControllers.AddTree(new Tree { ParentId = client, Type = (int)TREE_TYPES.DEVICE, ShortName = id, Name = id + " name" });
                    manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), Value = "SN-" + id });
                    manager.TestControllers.AddTest(new Test { TreeId = device, Evaluation = (int)EVALUATION.FAIL, TestDate = new DateTime(2026, 5, 6) });
                }
            }

            var model = new ExportModel();
            // TestTypItemSource is replaced by what ValidElement returns for it before the headers
            // are built; the other tests keep the lists as constructed.
            model.TestTypItemSource = model.ValidElement(model.TestTypItemSource, false);
            // BuildHeaders gives quoted labels joined by commas with a trailing comma, as in
            // 'A','B',: the trailing comma is trimmed, then the outer quotes, and splitting on ','
            // leaves the bare labels.
            string[] columns = model.BuildHeaders().TrimEnd(',').Trim('\'').Split(new[] { "','" }, StringSplitOptions.None);
            List<List<string>> rows;
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // GetTests is materialized before the indexed Select; BuildRow gets the index, and
                // the second row's number "2" shows that numbering starts at 1.
                rows = manager.TestControllers.GetTests().ToList().Select((test, i) => model.BuildRow(test, i, manager)).ToList();
            }

            Assert.Equal(new[] { Resource.No, Resource.ClientID, Resource.ClientName, Resource.Localization, Resource.DateExport, Resource.TestNextDate, Resource.ID, Resource.Name, Resource.SerialNumber },
                columns.Take(9));
            Assert.Equal(Resource.TestDate, columns.Last());
            // Three columns plus one per entry of the element, element description and test lists.
            Assert.Equal(3 + model.ElementItemSource.Count + model.ElementDescriptionItemSource.Count + model.TestItemSource.Count, columns.Length);
            Assert.Equal(2, rows.Count);
            // Each row has exactly as many cells as there are columns, so cells line up with
            // labels by index.
            Assert.All(rows, row => Assert.Equal(columns.Length, row.Count));
            // The second row's fixed cells: number, client short name and name, localization as
            // client/device short names, today as export date, an empty next test date (no CYCLE
            // detail is stored), then device id, name and serial number.
            Assert.Equal(new[] { "2", "CL1", "Client One", "CL1/D2", DateTime.Now.ToString(Constants.DateFormat), "", "D2", "D2 name", "SN-D2" }, rows[1].Take(9));
            Assert.Equal(VerdictDictionary.GetValueName(EVALUATION.FAIL), rows[1][Array.IndexOf(columns, Resource.Verdict)]);
            // The test date 6 May 2026 is written day.month.year.
            Assert.Equal("06.05.2026", rows[1].Last());
        }

        [Fact]
        public void AMeasurementColumnCarriesTheValueTheMeterSaved()
        {
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                int client = manager.TreeControllers.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, ShortName = "CL1", Name = "Client One" });
                int device = manager.TreeControllers.AddTree(new Tree { ParentId = client, Type = (int)TREE_TYPES.DEVICE, ShortName = "D1", Name = "Drill" });
                int test = manager.TestControllers.AddTest(new Test { TreeId = device, Evaluation = (int)EVALUATION.PASS, TestDate = new DateTime(2026, 5, 6) });
                int rpe = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)VALUE_TYPES.RPE });
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = rpe, Key = VALUE_DETAILS_TYPES.VAL_RPE_RPE.ToString(), Value = "0.05 Ohm" });
                int visual = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)VALUE_TYPES.VISUAL });
                // One passed test with an RPE value whose detail text is "0.05 Ohm" and a visual
                // value whose Verdict detail holds PASS as its integer.
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = visual, Key = VALUE_DETAILS_TYPES.Verdict.ToString(), Value = ((int)EVALUATION.PASS).ToString() });
            }

            var model = new ExportModel();
            string[] columns = model.BuildHeaders().TrimEnd(',').Trim('\'').Split(new[] { "','" }, StringSplitOptions.None);
            List<string> row;
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                row = model.BuildRow(manager.TestControllers.GetTests().Single(), 0, manager);
            }

            // The measurement text is copied as stored, unit included.
            Assert.Equal("0.05 Ohm", row[Array.IndexOf(columns, "RPE")]);
            // A visual verdict stored as a number is written as its verdict name.
            Assert.Equal(VerdictDictionary.GetValueName(EVALUATION.PASS), row[Array.IndexOf(columns, Resource.VisualTest)]);
            // A measurement column the test has no value for gets an empty string.
            Assert.Equal("", row[Array.IndexOf(columns, "IPE")]);
        }

        /// <summary>
        /// Saving a test sets the device's next test date from its test period, here under a
        /// current culture other than the one of the language setting (en-GB) the export reads with.
        /// </summary>
        [Theory]
        [InlineData("", 14, "11/14/2027")]
        [InlineData("en-US", 1, "11/1/2027")]
        public void TheNextTestDateColumnCarriesTheStoredDate(string currentCulture, int day, string nextTestDate)
        {
            var culture = CultureInfo.CurrentCulture;
            // The empty name selects the invariant culture; the finally block puts back the saved
            // culture even when an assert fails, so later tests are not affected.
            CultureInfo.CurrentCulture = new CultureInfo(currentCulture);
            try
            {
                int test;
                using (var connection = new DatabaseConnection())
                {
                    var manager = connection.DbClient.ClientControllerManager;
                    int client = manager.TreeControllers.AddTree(new Tree { Type = (int)TREE_TYPES.CLIENT, ShortName = "CL1", Name = "Client One" });
                    int device = manager.TreeControllers.AddTree(new Tree { ParentId = client, Type = (int)TREE_TYPES.DEVICE, ShortName = "D1", Name = "Drill" });
                    // The device's CYCLE is 18 and its test falls on the given day of May 2026;
                    // the expected next dates, in November 2027, are eighteen months later.
                    manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(), Value = "18" });
                    test = manager.TestControllers.AddTest(new Test { TreeId = device, Evaluation = (int)EVALUATION.PASS, TestDate = new DateTime(2026, 5, day) });
                }
                // CalculateCycle takes a plain SQLite command, so the selected client file is
                // opened directly from the clients folder.
                using (var connection = new SQLiteConnection("Data Source=" + Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName))
                using (var command = connection.OpenAndReturn().CreateCommand())
                    new CalculateCycle().BeginCalculateCycle(command, test, new DateTime(2026, 5, day));

                var model = new ExportModel();
                string[] columns = model.BuildHeaders().TrimEnd(',').Trim('\'').Split(new[] { "','" }, StringSplitOptions.None);
                using (var connection = new DatabaseConnection())
                {
                    var manager = connection.DbClient.ClientControllerManager;
                    // The expected text differs by the day: "11/14/2027" for a test on 14 May and
                    // "11/1/2027" for one on 1 May.
                    Assert.Equal(nextTestDate, model.BuildRow(manager.TestControllers.GetTests().Single(), 0, manager)[Array.IndexOf(columns, Resource.TestNextDate)]);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
