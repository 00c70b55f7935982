/*
 * Runs a procedure on a device with a prepared two-measurement report, which stores a test, then
 * lists that test's values through a ValueModel, checks the detail texts and deletes one value.
 * The stored test is read back over a fresh DatabaseConnection. The ValueModel hears of the test
 * only through the main window model's test-selected observer. So InitObserver must run before the
 * ValueModel is built, and the test must be set before Send.
 */
using Database;
using DataTypes.Devices;
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.Dictionary;
using MVVM.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;

namespace Tests.TestsArea
{
    /// <summary>
    /// The values and value details of a stored test as their screens list them, and the deletion
    /// of a value.
    /// </summary>
    public class ValuesAndGalleryTests
    {
        public ValuesAndGalleryTests()
        {
            // Reset runs first, so Prepare and the procedure work on an empty data folder.
            TestFolder.Reset();
            ProcedureTests.Prepare();
        }

        [Fact]
        public void TheValuesOfAStoredTestAreListedWithTheirNamesUnitsAndVerdicts()
        {
            Tree device = ProcedureTests.MakeDevice("12");
            // PEARTH passes with 0.05 against the upper limit 0.30; RISO fails with 0.2 against
            // the lower limit 1.0. The whole report is Fail.
            ProcedureTests.OpenProcedure(device, ProcedureTests.Report("Fail", new[]
            {
                ProcedureTests.Measurement("PEARTH", "Pass", new JProperty(PropertyName.MEASURE_RPE, "0.05"), new JProperty(PropertyName.MEASURE_LIMIT_UP, "0.30"),
                    new JProperty(PropertyName.MEASURE_GLOBAL_FLAGS, new JArray("Rpe200mA")), new JProperty(PropertyName.MEASURE_DATE, "1778000000")),
                ProcedureTests.Measurement("RISO", "Fail", new JProperty(PropertyName.MEASURE_RISO, "0.2"), new JProperty(PropertyName.MEASURE_LIMIT_DOWN, "1.0"))
            })).StartCommand.Execute(null);
            Test test;
            using (var connection = new DatabaseConnection())
                test = connection.DbClient.ClientControllerManager.TestControllers.GetTests().Single();

            // The main window's observers, without its window: selecting a test tells the values.
            var mainWindowModel = (MainWindowModel)FormatterServices.GetUninitializedObject(typeof(MainWindowModel));
            // GetUninitializedObject skips the constructor, so InitObserver is the only setup this
            // model gets.
            mainWindowModel.InitObserver();
            var values = new ValueModel(mainWindowModel);
            mainWindowModel.GetObserverTestSelected.GetTestSelected = test;
            mainWindowModel.GetObserverTestSelected.Send();

            // Each type is split into a basis and a subscript, as RPE becomes R and PE. Pass
            // becomes Resource.Positive and Fail becomes Resource.Negative.
            Assert.Equal(new[] { ("RPE", "R", "PE", "0.05", "0.30", Resource.Positive), ("RISO", "R", "ISO", "0.2", "1.0", Resource.Negative) },
                values.ValueExtendeds.Select(v => (v.Type, v.Basis, v.Subscript, v.ValueTested, v.ValueLimited, v.Verdict)));
            // MEASURE_DATE holds seconds since 1970-01-01, so the expected date is that epoch plus
            // 1778000000 seconds.
            Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(1778000000), values.ValueExtendeds[0].Date);

            // The details window names each reading and formats it with the value's verdict.
            using (var connection = new DatabaseConnection())
            {
                int rpeId = values.ValueExtendeds[0].Id;
                var details = connection.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == rpeId).ToList();
                var verdict = details.Single(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString());
                // The first five details of RPE are expected in stored order. With the flag
                // Rpe200mA the IN reading is expected as 200 mA. The measurement type has no text,
                // and the verdict text comes from the Verdict detail passed in.
                Assert.Equal(new[] { ("RPE", "0.05 Ω"), (Resource.Limit + " RPE", "0.30 Ω"), (Resource.MeasurementType, null), ("IN", "200 mA"), (Resource.Verdict, Resource.Positive) },
                    details.Take(5).Select(d => (ValueDetailsDictionary.GetValueDetailsName(d.Key.ParseEnum<VALUE_DETAILS_TYPES>()), ValueDetailsDictionary.ValueDetalisDictionary(d, verdict))));
            }

            // Deleting RISO at index 1 leaves only RPE. The database is read over a new connection
            // to show the deletion was stored, not only dropped from the list.
            values.SelectedValue = values.ValueExtendeds[1];
            values.DeleteValue();
            Assert.Equal("RPE", values.ValueExtendeds.Single().Type);
            using (var connection = new DatabaseConnection())
                Assert.Equal((int)VALUE_TYPES.RPE, connection.DbClient.ClientControllerManager.ValueControllers.GetValues().Single().Type);
        }
    }
}
