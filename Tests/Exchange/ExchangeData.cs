/*
 * Builds a small client in the program's own stores and turns the current client back into text,
 * so that an exchange test can compare what it imports or restores with what was put in.
 * CreateClient first puts a meter and a person into the settings store, then writes a tree of
 * three nodes into the client store, with details and one test that points at that meter and
 * person. Describe reads all of these back through the same controllers and returns them as one
 * sorted list of lines. A test can call Describe before and after an exchange and compare the two
 * lists. QuietClientImport lets the .client import run without a window.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using MVVM.DataProviders.TelbetorReader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tests.Exchange
{
    /// <summary>
    /// A client made the way the program stores one, and what of it an exchange carries.
    /// </summary>
    internal static class ExchangeData
    {
        /// <summary>
        /// A fixed time shared by the meter, the test and the asserts, so the "s" format in
        /// Describe always gives the same text.
        /// </summary>
        public static readonly DateTime TestDate = new DateTime(2024, 3, 4, 10, 0, 0);

        /// <summary>
        /// Client ACME with the localization Room and in it the device D1, tested once with meter
        /// M100 by inspector Jan, one RPE value.
        /// </summary>
        public static void CreateClient(string fileName = "acme.db")
        {
            // Opened first because the settings controllers read on the next line hang off
            // DbSettings, which only exists once a connection is established.
            DatabaseConnection.EstablishConnection();
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            // The ids returned here are the only link from the client's test back to the settings
            // store; Describe resolves them again through GetMeterById and GetPersonById.
            int meterId = settings.MeterControllers.AddMeter(new Meter { Name = "PAT-800", SerialNo = "M100", TestDate = TestDate });
            int inspectorId = settings.PersonControllers.AddPerson(new Person { Name = "Jan", Type = (int)PERSON_TYPES.INSPECTOR });

            // Set before the client connection is opened. The other tests find the result as this
            // file name in PathToPatAnalyzeClients, and PatPlusTests sets the same property to
            // read another client.
            Constants.ClientIdName = fileName;
            using (var db = new DatabaseConnection())
            {
                var manager = db.DbClient.ClientControllerManager;
                // Each AddTree returns the new node's id, which becomes the next node's ParentId.
                // This gives the chain client, then object, then device, which Describe prints as
                // /ACME/Room/D1.
                int client = manager.TreeControllers.AddTree(new Domain.Client.Tree { Type = (int)TREE_TYPES.CLIENT, ShortName = "ACME", Name = "Acme Ltd" });
                int room = manager.TreeControllers.AddTree(new Domain.Client.Tree { ParentId = client, Type = (int)TREE_TYPES.OBJECT, ShortName = "Room", Name = "Room 1" });
                int device = manager.TreeControllers.AddTree(new Domain.Client.Tree { ParentId = room, Type = (int)TREE_TYPES.DEVICE, ShortName = "D1", Name = "Drill" });
                // Details are stored as key/value pairs, with the key being an enum name as text;
                // Describe prints them as "path KEY=value".
                manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = client, Key = TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString(), Value = "Main St 1" });
                manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = room, Key = TREE_DETAILS_LOCALIZATION_TYPES.CITY.ToString(), Value = "Gdansk" });
                manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), Value = "SN-1" });
                manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = device, Key = TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString(), Value = "Bosch" });
                // The test hangs off the device node and carries the meter and inspector ids from
                // the settings store, not copies of their data.
                int test = manager.TestControllers.AddTest(new Test { TreeId = device, MeterId = meterId, InspectorId = inspectorId, Evaluation = (int)EVALUATION.PASS, Description = "yearly", TestDate = TestDate });
                // A value row only carries its type; the measured number and the verdict are
                // separate detail rows keyed by VALUE_DETAILS_TYPES names.
                int value = manager.ValueControllers.AddValue(new Value { TestId = test, Type = (int)VALUE_TYPES.RPE });
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = VALUE_DETAILS_TYPES.VAL_RPE_RPE.ToString(), Value = "0.05" });
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = value, Key = VALUE_DETAILS_TYPES.Verdict.ToString(), Value = "1" });
            }
        }

        /// <summary>
        /// The current client as lines of text: its tree with the filled details, the tests with
        /// their meter and inspector, and the values.
        /// </summary>
        public static List<string> Describe()
        {
            // Read before the client connection opens; it is used inside the lambdas to turn
            // stored person and meter ids back into names and serial numbers.
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            using (var db = new DatabaseConnection())
            {
                var manager = db.DbClient.ClientControllerManager;
                var trees = manager.TreeControllers.GetTrees().ToList();
                // Declared as null first so the lambda can call itself. For the device, path(3)
                // gives path(2) + "/D1", which gives path(1) + "/Room/D1", and finally
                // "/ACME/Room/D1". A null ParentId ends the recursion with "". Single throws if an
                // id is missing from the list or appears twice.
                Func<int?, string> path = null;
                path = id => id == null ? "" : path(trees.Single(t => t.Id == id).ParentId) + "/" + trees.Single(t => t.Id == id).ShortName;
                // One line per node, as "path type name", where type is the stored int. For
                // example: "/ACME/Room 2 Room 1", if OBJECT is 2.
                var lines = trees.Select(t => $"{path(t.Id)} {t.Type} {t.Name}").ToList();
                // Details with an empty Value are skipped. A CONTACT_PERSON detail holds a person
                // id, so it is shown as that person's name; int.Parse throws if such a value is
                // not a number.
                lines.AddRange(manager.TreeDetailsControllers.GetTreeDetails().ToList().Where(d => d.Value != "").Select(d => $"{path(d.TreeId)} {d.Key}=" +
                    (d.Key == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString() ? settings.PersonControllers.GetPersonById(int.Parse(d.Value)).Name : d.Value)));
                foreach (var test in manager.TestControllers.GetTests().ToList())
                {
                    // The ?. operator prints an empty field when the meter or person id no longer
                    // resolves, instead of throwing. The "s" format writes the date in sortable
                    // ISO form, such as 2024-03-04T10:00:00.
                    lines.Add($"{path(test.TreeId)} test {test.TestDate:s} {test.Evaluation} {test.Description} {settings.MeterControllers.GetMeterById(test.MeterId)?.SerialNo} {settings.PersonControllers.GetPersonById(test.InspectorId)?.Name}");
                    // The values are matched to their test by TestId, and the details to their
                    // value by ValueId. Each detail becomes "path VALUETYPE KEY=value", with the
                    // int type cast back to its enum name.
                    foreach (var value in manager.ValueControllers.GetValues().Where(v => v.TestId == test.Id).ToList())
                        lines.AddRange(manager.ValueDetailsControllers.GetValueDetails().Where(d => d.ValueId == value.Id).ToList().Select(d => $"{path(test.TreeId)} {(VALUE_TYPES)value.Type} {d.Key}={d.Value}"));
                }
                // Sorted so that two descriptions compare equal no matter what order the
                // controllers return the rows in.
                lines.Sort();
                return lines;
            }
        }
    }

    /// <summary>
    /// The .client import with its closing count kept instead of shown in a window.
    /// </summary>
    internal class QuietClientImport : ImportDataFromClientToDatabase
    {
        /// <summary>
        /// Hands the .client file path straight to the base import.
        /// </summary>
        public QuietClientImport(string path) : base(path)
        {
        }

        /// <summary>
        /// Holds whatever ImportCountings held when the base import asked for its summary to be
        /// shown; it stays null until then.
        /// </summary>
        public string Countings { get; private set; }

        /// <summary>
        /// Replaces the window the base would show, so the import can run without a user.
        /// </summary>
        protected override void DisplayImportCountings()
        {
            Countings = ImportCountings;
        }
    }
}
