/*
 * Report tests over one small client. The constructor resets the test folder, stores English as
 * the language, adds two inspectors and clears the static ReportPages.Texts and
 * ReportPages.Placed, which collect what the reports draw. It then stores a client, a room and two
 * devices with three tests. PrintWindow opens a PrintModel over the room and its devices for whole
 * years. Each test adds the data it needs and renders a report with ShowPreViewRaport or
 * PrintRaport. It then checks the drawn texts, their pages and positions, or the report's page
 * count.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.Print;
using System;
using System.Linq;
using Xunit;

namespace Tests.Print
{
    public class ReportTests
    {
        /// <summary>
        /// The room, read back from the database; PrintWindow prints it together with its devices.
        /// </summary>
        private readonly Tree _localization;
        /// <summary>
        /// Id of the inspector who did the drill's failed 2025 test.
        /// </summary>
        private readonly int _inspectorTwo;
        /// <summary>
        /// Id of the kettle's test, to which several tests add extra values.
        /// </summary>
        private readonly int _kettleTest;

        /// <summary>
        /// A client with a localization and two devices: the drill passed on 10-03-2026 (inspector
        /// one) and failed on 10-01-2025 (inspector two), the kettle failed on 12-03-2026 at 10:30
        /// (inspector one); each test has a visual test and a protective conductor measurement.
        /// </summary>
        public ReportTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            // Language stored as English before any print window is opened.
            settings.SettingControllers.AddSetting(new Setting { Key = SETTING_TYPES.LANGUAGE.ToString(), Value = LANGUAGE_TYPES.ENGLISH.ToString() });
            int inspectorOne = settings.PersonControllers.AddPerson(new Person { Name = "Inspector One", Type = (int)PERSON_TYPES.INSPECTOR });
            _inspectorTwo = settings.PersonControllers.AddPerson(new Person { Name = "Inspector Two", Type = (int)PERSON_TYPES.INSPECTOR });
            // These collections are static, so each test starts by clearing what earlier tests
            // drew.
            ReportPages.Texts.Clear();
            ReportPages.Placed.Clear();

            // The client's file name, set before the client's tree is stored.
            Constants.ClientIdName = "C1_1" + Constants.ClientFileExtension;
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                int client = manager.TreeControllers.AddTree(new Tree { ShortName = "C1", Name = "Acme Ltd", Type = (int)TREE_TYPES.CLIENT });
                int room = manager.TreeControllers.AddTree(new Tree { ShortName = "WS", Name = "Workshop", ParentId = client, Type = (int)TREE_TYPES.OBJECT });
                int drill = AddDevice(manager, room, "DRL-01", "Drill", "S-100", "I");
                int kettle = AddDevice(manager, room, "KTL-02", "Kettle", "S-200", "II");
                // Under the default 2026 range only the drill's 2026 test and the kettle's test
                // print; the 2025 test needs fromYear 2025.
                AddTest(manager, drill, new DateTime(2026, 3, 10), EVALUATION.PASS, inspectorOne);
                AddTest(manager, drill, new DateTime(2025, 1, 10), EVALUATION.FAIL, _inspectorTwo);
                _kettleTest = AddTest(manager, kettle, new DateTime(2026, 3, 12, 10, 30, 0), EVALUATION.FAIL, inspectorOne);
                // Read back after storing, so the room carries its stored id and fields.
                _localization = manager.TreeControllers.GetTreeById(room);
            }
        }

        /// <summary>
        /// A device under parent with serial number and safety class details; returns its tree id.
        /// </summary>
        private static int AddDevice(Database.Controllers.ClientControllerManager manager, int parent, string id, string name, string serial, string safetyClass)
        {
            int device = manager.TreeControllers.AddTree(new Tree { ShortName = id, Name = name, ParentId = parent, Type = (int)TREE_TYPES.DEVICE });
            manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), Value = serial });
            manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(), Value = safetyClass });
            return device;
        }

        private static int AddTest(Database.Controllers.ClientControllerManager manager, int device, DateTime date, EVALUATION evaluation, int inspector)
        {
            int test = manager.TestControllers.AddTest(new Test { TreeId = device, TestDate = date, Evaluation = (int)evaluation, InspectorId = inspector });
            // The verdict's integer as text, reused for the Plug item and for the Verdict detail.
            string verdict = ((int)evaluation).ToString();
            int visual = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)VALUE_TYPES.VISUAL });
            manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = visual, Key = VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT.ToString(), Value = "Cable\u00011\u0002Plug\u0001" + verdict + "\u0002" });
            manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = visual, Key = VALUE_DETAILS_TYPES.Verdict.ToString(), Value = verdict });
            // One RPE reading per test: 0.12 for a pass and 0.45 otherwise, both against the limit
            // 0.30.
            AddReading(manager, test, VALUE_TYPES.RPE, VALUE_DETAILS_TYPES.VAL_RPE_RPE, evaluation == EVALUATION.PASS ? "0.12" : "0.45", "0.30", evaluation);
            return test;
        }

        /// <summary>A measured value with its reading, the reading's limit and its verdict, stored as SaveTestInDB stores them.</summary>
        private static int AddReading(Database.Controllers.ClientControllerManager manager, int test, VALUE_TYPES type, VALUE_DETAILS_TYPES key, string reading, string limit, EVALUATION verdict)
        {
            // The reading goes under key, its limit under key + "_Limit" and the value's verdict
            // under Verdict; the returned value id lets a caller add more readings to the same
            // value.
            int value = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)type });
            manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = key.ToString(), Value = reading });
            manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = key + "_Limit", Value = limit });
            manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = VALUE_DETAILS_TYPES.Verdict.ToString(), Value = ((int)verdict).ToString() });
            return value;
        }

        /// <summary>The print window over the localization with its devices, for the years given.</summary>
        private PrintModel PrintWindow(RAPORT_TYPES type, int fromYear = 2026, int toYear = 2026)
        {
            // GetCurrentLanguage and GetResearchType are called before the window is used, and
            // IncludeChildObject brings the room's devices into the print.
            var model = new PrintModel(_localization, type);
            model.GetCurrentLanguage();
            model.GetResearchType();
            model.IncludeChildObject = true;
            // Whole years, from 1 January of fromYear to 31 December of toYear, so the defaults
            // cover 2026 only.
            model.StartDate = new DateTime(fromYear, 1, 1);
            model.EndDate = new DateTime(toYear, 12, 31);
            return model;
        }

        [Theory]
        [InlineData("general")]
        [InlineData("detail")]
        [InlineData("pat")]
        [InlineData("pat2")]
        [InlineData("summary")]
        public void EachReportDrawsTheClientAndTheSelectedDevicesOnItsPages(string kind)
        {
            // Picks the report class for kind; only pat and pat2 have their own RAPORT_TYPES, the
            // others use None.
            IPrintRaport report = kind == "general" ? new GeneralReport() : kind == "detail" ? new DetailReport() : kind == "pat" ? new PatReport()
                : kind == "pat2" ? new PatReport2() : (IPrintRaport)new SummaryReport();
            RAPORT_TYPES type = kind == "pat" ? RAPORT_TYPES.PAT : kind == "pat2" ? RAPORT_TYPES.RAPORTPAT2 : RAPORT_TYPES.None;

            PrintWindow(type).ShowPreViewRaport(report);

            // Read by reflection because report is typed as IPrintRaport, while Pages is a public
            // field of each concrete report.
            int pages = (int)report.GetType().GetField("Pages").GetValue(report);
            Assert.Contains("Acme Ltd", ReportPages.Texts);
            switch (kind)
            {
                case "summary":
                    Assert.Equal(1, pages);
                    break;
                case "pat":
                case "pat2":
                    // One page per test (PAT II: its footer on the next); the device's fields come
                    // from the print window's choice.
                    Assert.Equal(kind == "pat" ? 2 : 4, pages);
                    Assert.Contains("Drill", ReportPages.Texts);
                    Assert.Contains("Kettle", ReportPages.Texts);
                    Assert.Contains("S-100", ReportPages.Texts);
                    Assert.Contains("S-200", ReportPages.Texts);
                    // The visual test's items, as items (no comment: the tests have none).
                    Assert.Contains("Plug", ReportPages.Texts);
                    Assert.DoesNotContain(Resource.Comment, ReportPages.Texts);
                    break;
                default:
                    // General and detail reports fit both devices on one page and show their short
                    // names.
                    Assert.Equal(1, pages);
                    Assert.Contains("DRL-01", ReportPages.Texts);
                    Assert.Contains("KTL-02", ReportPages.Texts);
                    break;
            }
        }

        [Fact]
        public void PassFailDatesAndInspectorLeaveOutTheTestsTheyShould()
        {
            DateTime passed = new DateTime(2026, 3, 10), old = new DateTime(2025, 1, 10), kettle = new DateTime(2026, 3, 12);
            // Clears the texts, applies filter to a window from fromYear to 2026 and prints a
            // general report. It returns those of the three test dates that were drawn in
            // Constants.DateFormat.
            DateTime[] Printed(Action<PrintModel> filter, int fromYear = 2026)
            {
                ReportPages.Texts.Clear();
                PrintModel model = PrintWindow(RAPORT_TYPES.None, fromYear);
                filter(model);
                model.ShowPreViewRaport(new GeneralReport());
                return new[] { passed, old, kettle }.Where(d => ReportPages.Texts.Contains(d.ToString(Constants.DateFormat))).ToArray();
            }

            // With no filter over 2026 the two 2026 tests print; passed only leaves the drill's
            // pass, failed only the kettle, as the failed 2025 test lies outside the range.
            Assert.Equal(new[] { passed, kettle }, Printed(m => { }));
            Assert.Equal(new[] { passed }, Printed(m => { m.AllChecked = false; m.PositiveChecked = true; }));
            Assert.Equal(new[] { kettle }, Printed(m => { m.AllChecked = false; m.NegativeChecked = true; }));
            // From 2025 all three tests print.
            Assert.Equal(new[] { passed, old, kettle }, Printed(m => { }, 2025));
            // The kettle, tested at 10:30 on the last day of the range.
            Assert.Equal(new[] { passed, kettle }, Printed(m => m.EndDate = kettle));
            // Inspector two over 2025 to 2026 leaves only the test that inspector did.
            Assert.Equal(new[] { old }, Printed(m => { m.InspectorChecked = true; m.SelectedInspector = m.InspectorList.Single(p => p.Id == _inspectorTwo); }, 2025));
        }

        [Fact]
        public void PatTwoShowsEachStoredReadingWithItsNameUnitValueLimitAndVerdict()
        {
            // Adds a passed ISUB reading 0.20 with limit 0.50 to the kettle's test, beside its RPE
            // reading 0.45.
            using (var connection = new DatabaseConnection())
                AddReading(connection.DbClient.ClientControllerManager, _kettleTest, VALUE_TYPES.ISUB, VALUE_DETAILS_TYPES.VAL_ISUB_ISUB, "0.20", "0.50", EVALUATION.PASS);

            PrintWindow(RAPORT_TYPES.RAPORTPAT2).ShowPreViewRaport(new PatReport2());

            // A row is drawn as name, short name, unit, measured value, limit and verdict.
            string[] Row(string measured) => ReportPages.Texts.Skip(ReportPages.Texts.IndexOf(measured) - 3).Take(6).ToArray();
            // The drill's 0.12 passes against 0.30 and the kettle's 0.45 fails. Measured values
            // and limits are drawn with a trailing space, the limit after "< ", and the unit in
            // brackets: Ω for RPE, mA for ISUB.
            Assert.Equal(new[] { Resource.ValueRPE, Resource.ShortCutValueRPE, "[\u03a9]", "0.12 ", "< 0.30 ", Resource.Positive }, Row("0.12 "));
            Assert.Equal(new[] { Resource.ValueRPE, Resource.ShortCutValueRPE, "[\u03a9]", "0.45 ", "< 0.30 ", Resource.Negative }, Row("0.45 "));
            Assert.Equal(new[] { Resource.ValueISUB, Resource.ShortCutValueISUB, "[mA]", "0.20 ", "< 0.50 ", Resource.Positive }, Row("0.20 "));
        }

        [Fact]
        public void PatTwoGivesEachRowOfAKindItsOwnLimitAndItsValuesVerdict()
        {
            // Beside the kettle's 0.45 (limit 0.30, fail), a second protective conductor value that
            // passed, with two readings: 0.21 (limit 0.40) and 0.25 (limit 0.50).
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                int value = AddReading(manager, _kettleTest, VALUE_TYPES.RPE, VALUE_DETAILS_TYPES.VAL_RPE_RPE, "0.21", "0.40", EVALUATION.PASS);
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = "R2", Value = "0.25" });
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = "R2_Limit", Value = "0.50" });
            }

            PrintWindow(RAPORT_TYPES.RAPORTPAT2).ShowPreViewRaport(new PatReport2());

            // The measured value, the limit and the verdict of a row.
            string[] Cells(string measured) => ReportPages.Texts.Skip(ReportPages.Texts.IndexOf(measured)).Take(3).ToArray();
            // Each row takes its limit from its own _Limit key and its verdict from the value it
            // belongs to. The second value passed, so both of its rows show Positive, and its R2
            // reading is drawn without the trailing space.
            Assert.Equal(new[] { "0.45 ", "< 0.30 ", Resource.Negative }, Cells("0.45 "));
            Assert.Equal(new[] { "0.21 ", "< 0.40 ", Resource.Positive }, Cells("0.21 "));
            Assert.Equal(new[] { "0.25", "< 0.50", Resource.Positive }, Cells("0.25"));
        }

        [Fact]
        public void PatTwoPutsTheFooterOnTheNextPageWhenItDoesNotFitBelowTheTable()
        {
            PrintWindow(RAPORT_TYPES.RAPORTPAT2).ShowPreViewRaport(new PatReport2());

            // The drill's table ends about 930 units down, less than a footer's height above the
            // page's end; the signatures come on the next page and nothing runs below the paper.
            int tablePage = ReportPages.Placed.First(x => x.Text == "0.12 ").Page;
            Assert.Equal(tablePage + 1, ReportPages.Placed.First(x => x.Text == Resource.PATRaport2Sings).Page);
            Assert.Equal(tablePage + 1, ReportPages.Placed.First(x => x.Text == Resource.PATRaport2Client).Page);
            // Every placed text has to end at or above 1169, the page's bottom as this test takes
            // it.
            Assert.All(ReportPages.Placed, x => Assert.True(x.Bottom <= 1169, x.Text + " ends at " + x.Bottom));
        }

        [Fact]
        public void TheDetailedReportKeepsEveryReadingAcrossAPageBreak()
        {
            // Forty readings, 1.10 to 1.49, which push the kettle's values past one page.
            string[] readings = Enumerable.Range(10, 40).Select(i => "1." + i).ToArray();
            using (var connection = new DatabaseConnection())
                foreach (string reading in readings)
                    AddReading(connection.DbClient.ClientControllerManager, _kettleTest, VALUE_TYPES.RPE, VALUE_DETAILS_TYPES.VAL_RPE_RPE, reading, "0.30", EVALUATION.FAIL);
            var report = new DetailReport();

            PrintWindow(RAPORT_TYPES.None).ShowPreViewRaport(report);

            Assert.True(report.Pages > 1);
            // Each reading is drawn with its unit Ω, so none is lost at the page break.
            Assert.All(readings, reading => Assert.Contains(reading + " \u03a9", ReportPages.Texts));
        }

        [Fact]
        public void TheSummaryCountsDevicesByTheirLastVerdictAndTestsByTheirClass()
        {
            // From 2025 all three tests count.
            PrintWindow(RAPORT_TYPES.None, 2025).ShowPreViewRaport(new SummaryReport());

            // Devices: the drill last passed, the kettle failed. Tests: one passed, two failed.
            Assert.Equal("1", ReportPages.After(Resource.TestedDevices, Resource.Positive));
            Assert.Equal("1", ReportPages.After(Resource.TestedDevices, Resource.Negative));
            Assert.Equal("2", ReportPages.After(Resource.TestedDevices, Resource.SumTestedDevices));
            Assert.Equal("1", ReportPages.After(Resource.ConductedTest, Resource.Positive));
            Assert.Equal("2", ReportPages.After(Resource.ConductedTest, Resource.Negative));
            Assert.Equal("2", ReportPages.After(Resource.MeasurementsList, Resource.Class + " I"));
            Assert.Equal("1", ReportPages.After(Resource.MeasurementsList, Resource.Class + " II"));
            Assert.Equal("0", ReportPages.After(Resource.MeasurementsList, Resource.Class + " III"));
        }

        [Fact]
        public void TheSummaryShowsEachProcedureOnceWhenItsTableRunsOnAnotherPage()
        {
            // A device saved without a procedure (its empty name comes first), then ten devices
            // with procedures Proc00 to Proc09, each with a passed automatic test.
            string[] names = Enumerable.Range(0, 10).Select(i => "Proc0" + i).ToArray();
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // Eleven devices under the room: the first with an empty procedure name and no
                // test, then ten procedure devices, each with a passed test on 1 March 2026.
                foreach (string name in names.Prepend(""))
                {
                    int device = AddDevice(manager, _localization.Id, "P-" + name, "Tool", "S-" + name, "I");
                    manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString(), Value = name });
                    if (name != "")
                        AddTest(manager, device, new DateTime(2026, 3, 1), EVALUATION.PASS, _inspectorTwo);
                }
            }
            var report = new SummaryReport();

            PrintWindow(RAPORT_TYPES.None).ShowPreViewRaport(report);

            Assert.True(report.Pages > 1);
            // Each procedure name is drawn exactly once, although its table continues on another
            // page.
            Assert.All(names, name => Assert.Single(ReportPages.Texts, name));
            int sum = ReportPages.Texts.IndexOf(Resource.AutoProcedureSum);
            // The three texts after the AutoProcedureSum label must be 10, 10 and 0.
            Assert.Equal(new[] { "10", "10", "0" }, ReportPages.Texts.Skip(sum + 1).Take(3));
        }

        [Theory]
        [InlineData(4)] // page 1 ends with the kettle's comment
        [InlineData(3)] // page 1 ends right after the kettle's test
        public void TheDetailedReportGoesOnAfterTheCommentOrTestThatEndedThePage(int count)
        {
            // A four-line comment on the kettle's test; with 4 or 3 added readings the first page
            // ends at the comment or just after the test, as the inline data notes.
            const string comment = "Cord worn\nnear the plug\nto be replaced\nbefore use";
            string[] readings = Enumerable.Range(10, count).Select(i => "1." + i).ToArray();
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                foreach (string reading in readings)
                    AddReading(manager, _kettleTest, VALUE_TYPES.RPE, VALUE_DETAILS_TYPES.VAL_RPE_RPE, reading, "0.30", EVALUATION.FAIL);
                Test test = manager.TestControllers.GetTestById(_kettleTest);
                test.Description = comment;
                manager.TestControllers.UpdateTest(test);
            }
            var report = new DetailReport();

            PrintWindow(RAPORT_TYPES.None).ShowPreViewRaport(report);

            // Exactly two pages, with the comment and each reading drawn once, so nothing is
            // repeated or dropped where the page changes.
            Assert.Equal(2, report.Pages);
            Assert.Single(ReportPages.Texts, comment);
            Assert.All(readings, reading => Assert.Single(ReportPages.Texts, reading + " \u03a9"));
        }

        [Fact]
        public void TheDetailedReportDrawsEveryVisualTaskItemAndDateInEachJob()
        {
            // Visual tasks of three items each come last: one in the drill's test, two in a row in
            // the kettle's, the first of these with a date.
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // The drill's 2026 test, found by its date.
                int drillTest = manager.TestControllers.GetTests().ToList().Single(x => x.TestDate == new DateTime(2026, 3, 10)).Id;
                // Each task's Comment holds three items with result 1, separated as in AddTest's
                // visual text; only the first kettle task gets a Date detail.
                foreach (var (test, item) in new[] { (drillTest, "Drill "), (_kettleTest, "Kettle "), (_kettleTest, "Lid ") })
                {
                    int value = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)VALUE_TYPES.VISUAL_TASK });
                    manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = VALUE_DETAILS_TYPES.Comment.ToString(),
                        Value = item + "cable\u00011\u0002" + item + "plug\u00011\u0002" + item + "housing\u00011\u0002" });
                    if (item == "Kettle ")
                        manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = VALUE_DETAILS_TYPES.Date.ToString(), Value = "2026-03-11" });
                }
            }
            // Items taken from all three tasks, with the Date 2026-03-11 expected as 11.03.2026.
            string[] items = { "Drill plug", "Kettle plug", "11.03.2026", "Lid cable", "Lid plug" };

            // The same preview runs twice with the texts cleared in between, so every item must
            // appear in the second job too.
            for (int job = 0; job < 2; job++)
            {
                ReportPages.Texts.Clear();
                PrintWindow(RAPORT_TYPES.None).ShowPreViewRaport(new DetailReport());

                Assert.Contains("Acme Ltd", ReportPages.Texts);
                Assert.All(items, item => Assert.Contains(item, ReportPages.Texts));
            }
        }

        [Theory]
        [InlineData(1)]  // nineteen values of one reading each
        [InlineData(19)] // one value of nineteen readings
        public void ThePatReportDrawsEachMeasurementRowOnOnePageOnly(int readingsPerValue)
        {
            string[] readings = Enumerable.Range(1, 19).Select(i => "7." + i.ToString("00")).ToArray();
            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // With readingsPerValue 1 each reading gets its own RPE value; with 19 one value
                // holds all nineteen.
                for (int i = 0; i < readings.Length; i += readingsPerValue)
                {
                    int value = manager.ValueControllers.AddValue(new Value { TestId = _kettleTest, Type = (int)VALUE_TYPES.RPE });
                    foreach (string reading in readings.Skip(i).Take(readingsPerValue))
                    {
                        // The keys are RPE plus the reading, each with its own _Limit key; no
                        // Verdict detail is stored here.
                        manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = "RPE" + reading, Value = reading });
                        manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = "RPE" + reading + "_Limit", Value = "0.30" });
                    }
                }
            }
            var report = new PatReport();

            PrintWindow(RAPORT_TYPES.PAT).ShowPreViewRaport(report);

            // Each reading must be drawn exactly once, never again on a following page.
            Assert.All(readings, reading => Assert.Single(ReportPages.Texts, reading));
        }

        [Fact]
        public void TheReportNumberOfTheHeadingGrowsByOnePerPrintedReport()
        {
            // Report numbering is on, with the stored first number set to 12.
            var heading = new HeadingModel { NumberingRaports = true };
            heading.RaportNumbering[0].Value = "12";
            heading.Save();

            // Each printed report raises the stored number by one, and a new HeadingModel reads it
            // back.
            PrintWindow(RAPORT_TYPES.None).PrintRaport(new GeneralReport());
            Assert.Equal("13", new HeadingModel().RaportNumbering[0].Value);
            PrintWindow(RAPORT_TYPES.None).PrintRaport(new GeneralReport());
            Assert.Equal("14", new HeadingModel().RaportNumbering[0].Value);
            // A preview shows the next number but keeps the stored one.
            PrintWindow(RAPORT_TYPES.None).ShowPreViewRaport(new GeneralReport());
            Assert.Equal("14", new HeadingModel().RaportNumbering[0].Value);
        }
    }
}
