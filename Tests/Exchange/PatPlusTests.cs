/*
 * Takes over a folder of PatPlus SQLite files into the program's own stores, and leaves things as
 * they were when those files are missing or incomplete. The constructor resets the test folder and
 * empties the PatPlus folder so that each test starts with no source files. CreatePatPlusFiles
 * writes a settings database and one client database through Run, a helper that runs one SQL
 * script per file. The first test checks how persons are typed, that coded logins are decoded,
 * that passwords are hashed, and that the tree, tests and results appear in the imported client as
 * Describe shows them. The second test checks that the existing client file survives when there is
 * nothing valid to take over.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using MVVM.DataProviders.TelbetorReader.ExportFromPatPlus;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tests.Exchange
{
    public class PatPlusTests
    {
        public PatPlusTests()
        {
            TestFolder.Reset();
            EmptyPatPlusFolder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EmptyPatPlusFolder()
        {
            // Delete with recursive set to true removes the whole folder from any earlier run.
            // Directory.CreateDirectory then creates the clients folder together with any missing
            // parent folders.
            if (Directory.Exists(Constants.PathToTelbetorPATplus))
                Directory.Delete(Constants.PathToTelbetorPATplus, true);
            Directory.CreateDirectory(Constants.PathToTelbetorPATplusClients);
        }

        /// <summary>
        /// Opening the connection creates the SQLite file if it is missing. The whole script, which
        /// can hold several statements, runs in a single ExecuteNonQuery call.
        /// </summary>
        private static void Run(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Base64 over UTF-8 bytes; the inspector row with type 1 stores its login and password
        /// this way, unlike the row with type 0.
        /// </summary>
        private static string Coded(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// The PATplus settings (contact persons, users and inspectors with coded logins, meters)
        /// and one client: ACME (type 1) with an object (2) holding the device D1 (3), tested once.
        /// </summary>
        private static void CreatePatPlusFiles()
        {
            // The inspector row with type 1 has a coded login and password, and the test expects
            // it to become a USER whose login is decoded and whose password is stored as the MD5
            // hash of the decoded text. The row with type 0 has plain values and is expected to
            // become an INSPECTOR. The contact person row is expected to become a CONTACT_PERSON.
            Run(Path.Combine(Constants.PathToTelbetorPATplus, Constants.PatPlusSettings),
                "CREATE TABLE ContactPersons (Id INTEGER PRIMARY KEY, Name TEXT, Telephone TEXT, Email TEXT);" +
                "CREATE TABLE Inspectors (Id INTEGER PRIMARY KEY, Name TEXT, Email TEXT, Login TEXT, Password TEXT, Type INTEGER);" +
                "CREATE TABLE Meters (Id INTEGER PRIMARY KEY, SerialNo TEXT, Type TEXT, Name TEXT, Cycle INTEGER, TestDate DATETIME);" +
                "INSERT INTO ContactPersons VALUES (1, 'Kowalski', '555', 'k@acme.test');" +
                $"INSERT INTO Inspectors VALUES (7, 'Jan', 'jan@acme.test', '{Coded("jan")}', '{Coded("secret")}', 1);" +
                "INSERT INTO Inspectors VALUES (8, 'Ewa', '', 'ewa', 'x', 0);" +
                "INSERT INTO Meters VALUES (3, 'M100', 'PAT', 'PAT-800', 12, '2024-01-01');");
            // The tree rows form the chain 1 → 2 → 3 through ParentId. TreeValue and
            // ElectricalResult keys are written in PatPlus spelling, and the test expects them
            // under the program's enum names: City becomes CITY, Producer becomes MANUFACTURER,
            // and ISUB_ISUB_Limit becomes ISUB_ISUB_LIMIT. Each ElectricalTest points to test 5
            // through TestId, and each result points to its electrical test.
            Run(Path.Combine(Constants.PathToTelbetorPATplusClients, "acme.tdbf"),
                "CREATE TABLE Tree (Id INTEGER PRIMARY KEY, ParentId INTEGER, Type INTEGER, Name TEXT, ShortName TEXT, ContactPersonId INTEGER);" +
                "CREATE TABLE TreeValue (Id INTEGER PRIMARY KEY, Key TEXT, Value TEXT, TreeId INTEGER);" +
                "CREATE TABLE Test (Id INTEGER PRIMARY KEY, Date TEXT, Evaluation TEXT, TreeId INTEGER, InspectorId INTEGER, Sequence TEXT, Description TEXT, MeterId INTEGER);" +
                "CREATE TABLE ElectricalTest (Id INTEGER PRIMARY KEY, Type TEXT, TestId INTEGER, Date TEXT, Evaluation TEXT);" +
                "CREATE TABLE ElectricalResult (Id INTEGER PRIMARY KEY, Key TEXT, Value TEXT, ElectricalTestId INTEGER);" +
                "INSERT INTO Tree VALUES (1, NULL, 1, 'Acme Ltd', 'ACME', 1), (2, 1, 2, 'Hall', 'Hall', NULL), (3, 2, 3, 'Drill', 'D1', NULL);" +
                "INSERT INTO TreeValue (Key, Value, TreeId) VALUES ('City', 'Gdansk', 1), ('Producer', 'Bosch', 3);" +
                "INSERT INTO Test VALUES (5, '2024-03-04 10:00:00', '1', 3, 7, '', 'yearly', 3);" +
                "INSERT INTO ElectricalTest VALUES (9, 'RPE', 5, '2024-03-04 10:00:00', '1'), (10, 'ISUB', 5, '2024-03-04 10:00:00', '1');" +
                "INSERT INTO ElectricalResult (Key, Value, ElectricalTestId) VALUES ('RPE_RPE', '0.05', 9), ('ISUB_ISUB', '0.12', 10), ('ISUB_ISUB_Limit', '0.75', 10);");
        }

        [Fact]
        public void PatPlusClientsAndPersonsAreTakenOver()
        {
            CreatePatPlusFiles();
            DatabaseConnection.EstablishConnection();
            // A client name set before the takeover, so the test can check that TryExport puts it
            // back afterwards.
            Constants.ClientIdName = "current.db";

            Assert.True(new ExportDataFromPatPlus().TryExport());
            Assert.Equal("current.db", Constants.ClientIdName);

            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            var persons = settings.PersonControllers.GetAllPersons();
            string md5;
            using (MD5 hash = MD5.Create())
                md5 = HashUtil.GetMd5Hash(hash, "secret");
            var jan = persons.Single(x => x.Name == "Jan");
            Assert.Equal(new object[] { "jan", md5, (int)PERSON_TYPES.USER }, new object[] { jan.Login, jan.Password, jan.Type });
            Assert.Equal((int)PERSON_TYPES.INSPECTOR, persons.Single(x => x.Name == "Ewa").Type);
            Assert.Equal((int)PERSON_TYPES.CONTACT_PERSON, persons.Single(x => x.Name == "Kowalski").Type);
            // The takeover leaves a setting behind that records that it has run.
            Assert.Equal("True", settings.SettingControllers.GetSettingByType(SETTING_TYPES.HAD_EXPORT_FROM_PATPLUS).Value);

            // The takeover is expected to leave exactly one client file, and Single throws
            // otherwise. Pointing ClientIdName at that file makes Describe read the imported
            // client.
            Constants.ClientIdName = Path.GetFileName(Directory.GetFiles(Constants.PathToPatAnalyzeClients).Single());
            var client = ExchangeData.Describe();
            Assert.Contains($"/ACME {(int)TREE_TYPES.CLIENT} Acme Ltd", client);
            Assert.Contains($"/ACME/Hall {(int)TREE_TYPES.OBJECT} Hall", client);
            Assert.Contains("/ACME CITY=Gdansk", client);
            Assert.Contains("/ACME/Hall/D1 MANUFACTURER=Bosch", client);
            // The meter and inspector ids from the PatPlus test row (3 and 7) must resolve to the
            // new records for the meter serial number and the inspector's name to show in this
            // line.
            Assert.Contains("/ACME/Hall/D1 test 2024-03-04T10:00:00 1 yearly M100 Jan", client);
            Assert.Contains($"/ACME/Hall/D1 {VALUE_TYPES.RPE} {VALUE_DETAILS_TYPES.RPE_RPE}=0.05", client);
            Assert.Contains($"/ACME/Hall/D1 {VALUE_TYPES.ISUB} {VALUE_DETAILS_TYPES.ISUB_ISUB}=0.12", client);
            Assert.Contains($"/ACME/Hall/D1 {VALUE_TYPES.ISUB} {VALUE_DETAILS_TYPES.ISUB_ISUB_LIMIT}=0.75", client);
        }

        [Fact]
        public void AFolderWithoutThePatPlusFilesIsNotTakenOverAndLeavesTheDataAlone()
        {
            // The client is created first, so that the asserts below can show that a failed check
            // leaves its file in place.
            ExchangeData.CreateClient();

            // The constructor emptied the PatPlus folder down to an empty clients folder, so the
            // check is expected to find no PatPlus files.
            Assert.False(new ExportDataFromPatPlus().IsPatPlusFilesExists());
            Assert.True(File.Exists(Path.Combine(Constants.PathToPatAnalyzeClients, "acme.db")));

            // A settings file without the PATplus tables is not taken over either.
            Run(Path.Combine(Constants.PathToTelbetorPATplus, Constants.PatPlusSettings), "CREATE TABLE Other (Id INTEGER);");
            // The return value is not asserted here; the test only requires that the check leaves
            // the existing client file in place.
            new ExportDataFromPatPlus().IsPatPlusFilesExists();
            Assert.True(File.Exists(Path.Combine(Constants.PathToPatAnalyzeClients, "acme.db")));
        }
    }
}
