/*
 * Runs the automatic test procedure of a device from start to finish and checks what lands in the
 * client database. Before each test the constructor resets the test folder and shared static
 * state. A test then builds a client, room and device tree, writes a JSON report into the meter
 * folder and opens StartAutoprocedureViewModel. It runs the start command and reads back the
 * tests, values and value details to see how report fields become stored keys, verdict numbers and
 * a next test date. The meter folder must exist before the view model is built, because the view
 * model finds meters only when it is created.
 */
using DaslFetcher.DataProviders;
using Database;
using DataTypes;
using DataTypes.Devices;
using DataTypes.Enums;
using Domain.Client;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Models;
using MVVM.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.TestsArea
{
    /// <summary>
    /// The automatic procedure of a device, run through its window's view model against the meter
    /// stand-in (a folder holding the meter's report), and what it saves.
    /// </summary>
    public class ProcedureTests
    {
        /// <summary>
        /// The folder's last segment, "meter", is what the tests later expect as the found meter's
        /// Name and as the saved meter's SerialNo.
        /// </summary>
        private static readonly string MeterFolder = Path.Combine(TestFolder.Root, "meter");

        /// <summary>
        /// xUnit builds a new instance for every test method, so this reset runs before each test;
        /// the Single and Empty assertions below rely on every test starting from the same state.
        /// </summary>
        public ProcedureTests()
        {
            TestFolder.Reset();
            Prepare();
        }

        /// <summary>
        /// The configuration database, a current client, no meter folder yet and a logged-in user.
        /// </summary>
        internal static void Prepare()
        {
            DatabaseConnection.EstablishConnection();
            // Sets the current client file name, which is static and process-wide, so it must be
            // set again before each test touches the client database.
            Constants.ClientIdName = "C1_1" + Constants.ClientFileExtension;
            // Removing the folder means no meter is found until OpenProcedure creates it again;
            // the no-meter case in the retry test depends on this.
            if (Directory.Exists(MeterFolder))
                Directory.Delete(MeterFolder, true);
            // The environment variable is process-wide, so every fetcher or view model created
            // later looks in this folder.
            Environment.SetEnvironmentVariable(Fetcher.MeterFolderSetting, MeterFolder);
            // The saved test's inspector is later looked up and compared with this name.
            MainWindowModel._currentUser = new Domain.Settings.Person { Name = "Tester" };
        }

        /// <summary>
        /// A device under a client and a localization, with its test period in months (or none).
        /// </summary>
        internal static Tree MakeDevice(string testPeriod)
        {
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // Each AddTree returns the new row's id, which becomes the parent of the next
                // node, giving a client → object → device chain.
                int client = manager.TreeControllers.AddTree(new Tree { ShortName = "C1", Name = "Client", Type = (int)TREE_TYPES.CLIENT });
                int room = manager.TreeControllers.AddTree(new Tree { ShortName = "Room", Name = "Room", ParentId = client, Type = (int)TREE_TYPES.OBJECT });
                int device = manager.TreeControllers.AddTree(new Tree { ShortName = "D1", Name = "Drill", ParentId = room, Type = (int)TREE_TYPES.DEVICE });
                // With a null period no CYCLE detail is written, and the test without a period
                // expects no next test date.
                if (testPeriod != null)
                    manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(), Value = testPeriod });
                // The device is read back from the database so that the returned tree carries its
                // assigned Id.
                return manager.TreeControllers.GetTreeById(device);
            }
        }

        /// <summary>
        /// Adds the given properties first, then sets the type and a one-element results array; an
        /// indexer assignment replaces any property of the same name.
        /// </summary>
        internal static JObject Measurement(string type, string result, params object[] properties)
        {
            var measurement = new JObject(properties) { ["measureType"] = type, [PropertyName.MEASURE_RESULTS] = new JArray(result) };
            // An empty global-flags array is added only when the caller gave none, so passed flags
            // such as "Rpe200mA" are kept.
            if (measurement[PropertyName.MEASURE_GLOBAL_FLAGS] == null)
                measurement[PropertyName.MEASURE_GLOBAL_FLAGS] = new JArray();
            return measurement;
        }

        /// <summary>
        /// Null not-measured or skipped lists become empty arrays, so all four keys are always in
        /// the serialized report.
        /// </summary>
        internal static string Report(string evaluate, JObject[] measured, JObject[] notMeasured = null, JObject[] skipped = null)
        {
            return new JObject
            {
                ["evaluate"] = evaluate,
                ["measurement"] = new JArray(measured),
                ["notMeasuredMeasurement"] = new JArray(notMeasured ?? new JObject[0]),
                ["skippedMeasurement"] = new JArray(skipped ?? new JObject[0])
            }.ToString();
        }

        /// <summary>
        /// Opens the procedure window for the device as the device panel does (row 3 of its
        /// details is the procedure), with the report (if any) placed in the meter's folder; the
        /// window searches the meters as it opens.
        /// </summary>
        internal static StartAutoprocedureViewModel OpenProcedure(Tree device, string report)
        {
            // The folder is created before the view model exists, so the view model's meter search
            // finds it.
            Directory.CreateDirectory(MeterFolder);
            // With a null report no file is written, which leaves the procedure without a report
            // to read.
            if (report != null)
                File.WriteAllText(Path.Combine(MeterFolder, "report.json"), report);
            // Details are matched by position: entries 0, 1 and 3 come back as shortName, name and
            // autoProcedures in the request the procedure writes.
            var details = new ObservableCollection<Detail>(new[] { "D1", "Drill", "Acme", "PROC-7" }.Select(v => new Detail { Value = v }));
            return new StartAutoprocedureViewModel(device, details);
        }

        [Fact]
        public void AProcedureReportIsSavedAsATestOfTheDeviceItWasStartedOn()
        {
            Tree device = MakeDevice("12");
            // One reading passes and one fails under an overall "Fail"; the flags "Rpe200mA" and
            // "Riso500V" are expected back as "200 mA" and "500 V", and only the first measurement
            // carries a date.
            string report = Report("Fail", new[]
            {
                Measurement("PEARTH", "Pass", new JProperty(PropertyName.MEASURE_RPE, "0.05"), new JProperty(PropertyName.MEASURE_LIMIT_UP, "0.30"),
                    new JProperty(PropertyName.MEASURE_GLOBAL_FLAGS, new JArray("Rpe200mA")), new JProperty(PropertyName.MEASURE_DATE, "1778000000")),
                Measurement("RISO", "Fail", new JProperty(PropertyName.MEASURE_RISO, "0.2"), new JProperty(PropertyName.MEASURE_LIMIT_DOWN, "1.0"),
                    new JProperty(PropertyName.MEASURE_GLOBAL_FLAGS, new JArray("Riso500V")))
            });
            bool saved = false, closed = false;

            var viewModel = OpenProcedure(device, report);
            viewModel.TestSaved += (s, e) => saved = true;
            viewModel.ClosedWindow += (s, e) => closed = true;
            // The meter is named after its folder, so "meter" here confirms that the search in the
            // constructor found MeterFolder.
            Assert.Equal("meter", viewModel.SelectedMeter.Name);
            // The assertions right after this call expect the whole flow, including both events
            // and the database writes, to be done when Execute returns.
            viewModel.StartCommand.Execute(null);

            Assert.True(saved && closed);
            // The procedure request is written as Procedure.txt in the meter folder, next to the
            // report.
            var sent = JObject.Parse(File.ReadAllText(Path.Combine(MeterFolder, "Procedure.txt")));
            Assert.Equal(("D1", "Drill", "PROC-7"), ((string)sent["shortName"], (string)sent["name"], (string)sent["autoProcedures"]));
            // A name holding a double quote must come back unchanged after the settings JSON is
            // parsed, so the quote has to be escaped when serialized.
            Assert.Equal("12\" saw", (string)JObject.Parse(new RemoteProcedure { Name = "12\" saw" }.ProcedureSettings)["name"]);
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                var test = manager.TestControllers.GetTests().Single(x => x.TreeId == device.Id);
                Assert.Equal((int)EVALUATION.FAIL, test.Evaluation);
                // The meter saved with the test has the folder name as its serial number.
                Assert.Equal("meter", DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(test.MeterId).SerialNo);
                Assert.Equal("Tester", DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(test.InspectorId).Name);
                // The next test date is the test date plus the 12-month CYCLE, stored date-only in
                // yyyy-MM-dd form.
                Assert.Equal(test.TestDate.AddMonths(12).ToString("yyyy-MM-dd"), manager.TreeDetailsControllers.GetTreeDetails()
                    .Single(x => x.TreeId == device.Id && x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()).Value);

                var values = manager.ValueControllers.GetValues().Where(x => x.TestId == test.Id).ToList();
                // Values are stored in report order, RPE first and then RISO, so values[0] and
                // values[1] below match them.
                Assert.Equal(new[] { (int)VALUE_TYPES.RPE, (int)VALUE_TYPES.RISO }, values.Select(x => x.Type));
                var details = manager.ValueDetailsControllers.GetValueDetails().ToList();
                var rpe = details.Where(x => x.ValueId == values[0].Id).ToDictionary(x => x.Key, x => x.Value);
                var riso = details.Where(x => x.ValueId == values[1].Id).ToDictionary(x => x.Key, x => x.Value);
                // A passing result is stored as verdict "1", and the flag's current is split into
                // number and unit.
                Assert.Equal(("0.05", "0.30", "200 mA", "1"), (rpe["VAL_RPE_RPE"], rpe["VAL_RPE_RPE_Limit"], rpe["VAL_RPE_In"], rpe["Verdict"]));
                // The report's date is a count of seconds after the start of 1970, stored as
                // local-format text with seconds.
                Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(1778000000).ToString("yyyy-MM-dd HH:mm:ss"), rpe["DateTime"]);
                // A failing result is stored as verdict "-1", and the RISO limit comes from the
                // lower limit.
                Assert.Equal(("0.2", "1.0", "500 V", "-1"), (riso["VAL_RISO_RISO"], riso["VAL_RISO_RISO_Limit"], riso["VAL_RISO_Un"], riso["Verdict"]));
            }
        }

        [Fact]
        public void AMeterPickedEarlierNoLongerReachesTheProcedure()
        {
            string otherFolder = Path.Combine(TestFolder.Root, "other meter");
            Directory.CreateDirectory(MeterFolder);
            Directory.CreateDirectory(otherFolder);
            var first = new DaslFetcher.Meters.Meter(MeterFolder);
            var model = new StartAutoProcedureModel();
            int errors = 0;
            // Counts the connection errors the model raises across the three calls below.
            model.ConnectionErrorReceived += () => errors++;

            model.startProcedure(first, "{}");
            model.startProcedure(new DaslFetcher.Meters.Meter(otherFolder), "{}");
            // Drives the first meter directly after the model has moved to the second meter.
            first.RemoteControll("{}");

            Assert.Equal(2, errors);
        }

        [Fact]
        public void AnInsulationReadingBetweenPEAndWIsSavedUnderTheInsulationKeys()
        {
            Tree device = MakeDevice("12");
            // The measure type "RISOWPE" gets its own value type but is stored with the same RISO
            // keys as a plain insulation reading.
            OpenProcedure(device, Report("Pass", new[] { Measurement("RISOWPE", "Pass", new JProperty(PropertyName.MEASURE_RISO, "0.2"),
                new JProperty(PropertyName.MEASURE_LIMIT_DOWN, "1.0"), new JProperty(PropertyName.MEASURE_GLOBAL_FLAGS, new JArray("Riso500V"))) })).StartCommand.Execute(null);

            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                var value = manager.ValueControllers.GetValues().Single();
                Assert.Equal((int)VALUE_TYPES.RISO_PEW, value.Type);
                var riso = manager.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == value.Id).ToDictionary(x => x.Key, x => x.Value);
                // Sorting ordinally makes the check independent of storage order; exactly these
                // five keys are stored, DateTime included, although this report gives no date.
                Assert.Equal(new[] { "DateTime", "VAL_RISO_RISO", "VAL_RISO_RISO_Limit", "VAL_RISO_Un", "Verdict" }, riso.Keys.OrderBy(x => x, StringComparer.Ordinal));
                Assert.Equal(("0.2", "1.0", "500 V"), (riso["VAL_RISO_RISO"], riso["VAL_RISO_RISO_Limit"], riso["VAL_RISO_Un"]));
            }
        }

        [Fact]
        public void WithoutAMeterOrItsReportNothingIsSavedAndARetrySavesTheReportOnce()
        {
            Tree device = MakeDevice("12");
            // Prepare deleted the meter folder, so no meter is found, and running start must
            // neither throw nor save anything.
            var noMeter = new StartAutoprocedureViewModel(device, new ObservableCollection<Detail>());
            Assert.Empty(noMeter.Meters);
            noMeter.StartCommand.Execute(null);

            // The folder now exists but holds no report file.
            var noReport = OpenProcedure(device, null);
            noReport.StartCommand.Execute(null);
            Assert.Equal(Resource.ProcedureFailed, noReport.Status);

            // A report without measurement arrays also ends in ProcedureFailed.
            var badReport = OpenProcedure(device, "{ \"evaluate\": \"Pass\" }");
            badReport.StartCommand.Execute(null);
            Assert.Equal(Resource.ProcedureFailed, badReport.Status);
            // None of the three failed attempts left a test in the database.
            using (var connection = new DatabaseConnection())
                Assert.Empty(connection.DbClient.ClientControllerManager.TestControllers.GetTests());

            // Started again on the same meter once its report is there, the report is saved once.
            File.WriteAllText(Path.Combine(MeterFolder, "report.json"), Report("Pass", new[] { Measurement("PEARTH", "Pass", new JProperty(PropertyName.MEASURE_RPE, "0.1")) }));
            // The retry uses the earlier no-report view model, whose meter now holds a valid
            // report; exactly one test must result.
            noReport.StartCommand.Execute(null);
            using (var connection = new DatabaseConnection())
                Assert.Single(connection.DbClient.ClientControllerManager.TestControllers.GetTests());
        }

        /// <summary>
        /// Measurements the procedure did not reach keep their own verdicts, "---" readings and
        /// the configured limits; a device without a test period gets no next test date.
        /// </summary>
        [Fact]
        public void NotMeasuredAndSkippedMeasurementsKeepTheirVerdictsAndLimits()
        {
            // No period means no CYCLE detail, so no next test date may be written.
            Tree device = MakeDevice(null);
            // Entries the procedure did not reach carry configured limits and plain FLAGS instead
            // of measured limits; Measurement still adds an empty global-flags array.
            var notMeasured = Measurement("PEARTH", "Fail", new JProperty(PropertyName.CONFIG_LIMIT_UPPER, "0.3"), new JProperty(PropertyName.FLAGS, new JArray("Rpe10A")));
            var skipped = Measurement("RISO", "Fail", new JProperty(PropertyName.CONFIG_LIMIT_LOWER, "2.0"), new JProperty(PropertyName.FLAGS, new JArray("Riso250V")));

            // Nothing was measured; the two entries come only from the not-measured and skipped
            // lists.
            OpenProcedure(device, Report("Pass", new JObject[0], new[] { notMeasured }, new[] { skipped })).StartCommand.Execute(null);

            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                var test = manager.TestControllers.GetTests().Single();
                Assert.Equal((int)EVALUATION.PASS, test.Evaluation);
                var all = manager.ValueDetailsControllers.GetValueDetails().ToList();
                // Builds one key/value dictionary per stored value, in value order: the
                // not-measured RPE first, then the skipped RISO.
                var details = manager.ValueControllers.GetValues().Where(x => x.TestId == test.Id).ToList()
                    .Select(v => all.Where(x => x.ValueId == v.Id).ToDictionary(x => x.Key, x => x.Value)).ToList();
                // A not-measured entry stores "---" as its reading and verdict "0" although its
                // result says Fail; "Rpe10A" becomes "10 A".
                Assert.Equal(("---", "0.3", "10 A", "0"), (details[0]["VAL_RPE_RPE"], details[0]["VAL_RPE_RPE_Limit"], details[0]["VAL_RPE_In"], details[0]["Verdict"]));
                // A skipped entry stores verdict "2", with its limit taken from the configured
                // lower limit.
                Assert.Equal(("---", "2.0", "250 V", "2"), (details[1]["VAL_RISO_RISO"], details[1]["VAL_RISO_RISO_Limit"], details[1]["VAL_RISO_Un"], details[1]["Verdict"]));
                // No NextTestDate detail exists for any tree.
                Assert.Empty(manager.TreeDetailsControllers.GetTreeDetails().Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()));
            }
        }

        /// <summary>
        /// An RCD's steps fill the trip time of their multiple and phase (PrcdPhase180 is the
        /// positive half-wave), the trip current, and the Idn from the first step's last flag.
        /// </summary>
        [Fact]
        public void RcdStepsFillTheTripTimesByMultipleAndPhase()
        {
            Tree device = MakeDevice("6");
            // Steps 1 and 4 carry the PrcdPhase180 flag and the others do not; the multiple flag
            // (M2, M1 or IA) picks which key gets the step's time or current.
            var steps = new JArray(
                new JObject { [PropertyName.MEASURE_GLOBAL_FLAGS] = new JArray("PrcdM2", "PrcdPhase180", "Prcd30mA"), [PropertyName.MEASURE_RCD_TIME] = "25" },
                new JObject { [PropertyName.MEASURE_GLOBAL_FLAGS] = new JArray("PrcdM2", "Prcd30mA"), [PropertyName.MEASURE_RCD_TIME] = "27" },
                new JObject { [PropertyName.MEASURE_GLOBAL_FLAGS] = new JArray("PrcdM1", "Prcd30mA"), [PropertyName.MEASURE_RCD_TIME] = "41" },
                new JObject { [PropertyName.MEASURE_GLOBAL_FLAGS] = new JArray("PrcdIA", "PrcdPhase180", "Prcd30mA"), [PropertyName.MEASURE_RCD_TIME] = "0", [PropertyName.MEASURE_RCD_IA] = "21" });

            OpenProcedure(device, Report("Pass", new[] { Measurement("RCD", "Pass", new JProperty(PropertyName.MEASURE_STEP, steps)) })).StartCommand.Execute(null);

            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                var value = manager.ValueControllers.GetValues().Single();
                Assert.Equal((int)VALUE_TYPES.RCD, value.Type);
                var rcd = manager.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == value.Id).ToDictionary(x => x.Key, x => x.Value);
                // The combination no step covered, 1x with the positive half-wave, is still stored
                // as a key, but with a null value.
                Assert.Equal(("25", "27", "41", null), (rcd["VAL_RCD_taSinPositive2x"], rcd["VAL_RCD_taSinNegative2x"], rcd["VAL_RCD_taSinNegative1x"], rcd["VAL_RCD_taSinPositive1x"]));
                // Idn is taken as "30mA" without a space, unlike the spaced currents of the other
                // value types, and the method is stored as "Normal".
                Assert.Equal(("21", "30mA", "Normal", "1"), (rcd["VAL_RCD_IaSinPositive"], rcd["VAL_RCD_Idn"], rcd["VAL_RCD_Metod"], rcd["Verdict"]));
            }
        }
    }
}
