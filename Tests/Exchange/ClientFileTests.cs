/*
 * Round trips of a client's data through exchange files. Each test builds the client with
 * ExchangeData.CreateClient and keeps ExchangeData.Describe() as the expected lines. It then
 * writes a file and calls TestFolder.Reset and DatabaseConnection.EstablishConnection before
 * importing, so the lines read after the import come from a freshly set up database. Other tests
 * check that a value with unreadable readings drops out alone and that format checks refuse other
 * shapes. The .cpadb test moves client and configuration into a configuration whose persons and
 * meters carry other ids.
 */
using Database;
using DataTypes;
using Helpers;
using MVVM.DataProviders.TelbetorReader;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Exchange
{
    public class ClientFileTests
    {
        /// <summary>
        /// Created again by the constructor after each TestFolder.Reset.
        /// </summary>
        private readonly string _exchangeFolder = Path.Combine(TestFolder.Root, "exchange");

        /// <summary>
        /// xUnit builds a new instance per test, so every test starts from a reset test folder.
        /// </summary>
        public ClientFileTests()
        {
            TestFolder.Reset();
            Directory.CreateDirectory(_exchangeFolder);
        }

        [Fact]
        public void AClientExportedToAClientFileComesBackWhole()
        {
            ExchangeData.CreateClient();
            // The contact person lives in the settings while tree 2 holds only its id as text, so
            // the round trip has to keep that reference pointing at the right person.
            int contactPerson = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(
                new Domain.Settings.Person { Name = "Kowalski", Type = (int)DataTypes.Enums.PERSON_TYPES.CONTACT_PERSON });
            using (var db = new DatabaseConnection())
            {
                var manager = db.DbClient.ClientControllerManager;
                manager.TreeDetailsControllers.AddTreeDetails(new Domain.Client.TreeDetails
                    { TreeId = 2, Key = DataTypes.Enums.TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString(), Value = contactPerson.ToString() });
                manager.TreeDetailsControllers.AddTreeDetails(new Domain.Client.TreeDetails { TreeId = 3, Key = DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString(), Value = "2015" });
                manager.TreeDetailsControllers.AddTreeDetails(new Domain.Client.TreeDetails { TreeId = 3, Key = DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.POWER.ToString(), Value = "1200" });
                // An older test stored after the newer one.
                var test = manager.TestControllers.GetTests().Single();
                // Copies meter, inspector and evaluation from the only stored test, since Single()
                // throws unless there is exactly one; only the description and a date one year
                // before ExchangeData.TestDate differ.
                manager.TestControllers.AddTest(new Domain.Client.Test { TreeId = 3, MeterId = test.MeterId, InspectorId = test.InspectorId, Evaluation = test.Evaluation, Description = "older", TestDate = ExchangeData.TestDate.AddYears(-1) });
            }
            // Taken before the export; the same call after the import must give equal lines.
            var expected = ExchangeData.Describe();
            string file = Path.Combine(_exchangeFolder, "acme.client");
            Assert.True(new ExportDataFromDatabaseToClient().ExportClient(file));

            // The file is read back into a freshly set up database, not the one it came from.
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
            Assert.True(new CorrectClientFormatImport(file).CheckIsDbFormatCorrect());
            var import = new QuietClientImport(file);

            Assert.True(import.DataImportedCorrectly);
            Assert.StartsWith("ACME_", Constants.ClientIdName);
            Assert.Equal(expected, ExchangeData.Describe());
            Assert.Contains("1 (", import.Countings);
        }

        [Fact]
        public void AValueWhoseReadingsCannotBeReadIsLeftOutAndTheRestOfTheClientIsImported()
        {
            ExchangeData.CreateClient();
            string file = Path.Combine(_exchangeFolder, "acme.client");
            Assert.True(new ExportDataFromDatabaseToClient().ExportClient(file));
            // The exported file is an SQLite database: a VAL_DateTime column is added to its RPE
            // table and set on every row to text that is not a date, so each RPE value's readings
            // cannot be read.
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand("ALTER TABLE RPE ADD COLUMN VAL_DateTime TEXT; UPDATE RPE SET VAL_DateTime = 'not a date'", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }

            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
            var import = new QuietClientImport(file);

            // The import still succeeds: the test of D1 is there, but no line mentions an RPE
            // value.
            Assert.True(import.DataImportedCorrectly);
            var lines = ExchangeData.Describe();
            Assert.Contains(lines, l => l.StartsWith("/ACME/Room/D1 test "));
            Assert.DoesNotContain(lines, l => l.Contains(" RPE "));
        }

        [Fact]
        public void OnlyAFileOfTheMetersShapeIsTakenForAClientFile()
        {
            string otherShape = Path.Combine(_exchangeFolder, "other.client");
            // An SQLite database with Tree, Tests and Config tables that still must not pass as a
            // client file, and beside it a text file that is no database at all.
            using (var connection = new SQLiteConnection("Data Source=" + otherShape))
            using (var command = new SQLiteCommand("CREATE TABLE Tree (Id INTEGER, ShortName TEXT); CREATE TABLE Tests (Id INTEGER); CREATE TABLE Config (Id INTEGER)", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            string notADatabase = Path.Combine(_exchangeFolder, "text.client");
            File.WriteAllText(notADatabase, "client ACME");

            Assert.False(new CorrectClientFormatImport(otherShape).CheckIsDbFormatCorrect());
            Assert.False(new CorrectClientFormatImport(notADatabase).CheckIsDbFormatCorrect());
            Assert.False(new CorrectVAL6FormatImport(otherShape).CheckIsDbFormatCorrect());
        }

        /// <summary>
        /// ExportData zips the client and the configuration; ImportClient unpacks a .cpadb to the
        /// temp folder, lets ImportDataFromDatabase point the tests at meters and persons of the
        /// configuration in use and moves each client of PatAnalyzeClients into the clients' folder.
        /// </summary>
        [Fact]
        public void ACpadbFromExportDataIsImportedIntoAnotherConfiguration()
        {
            ExchangeData.CreateClient();
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
            // A second inspector and meter, used by a second test on tree 3 one day after
            // ExchangeData.TestDate, so the import must map two different ids of each kind.
            int ewa = settings.PersonControllers.AddPerson(new Domain.Settings.Person { Name = "Ewa" });
            int meter = settings.MeterControllers.AddMeter(new Domain.Settings.Meter { Name = "PAT-800", SerialNo = "M200" });
            using (var db = new DatabaseConnection())
                db.DbClient.ClientControllerManager.TestControllers.AddTest(new Domain.Client.Test { TreeId = 3, MeterId = meter, InspectorId = ewa, Evaluation = 1, Description = "second", TestDate = ExchangeData.TestDate.AddDays(1) });
            var expected = ExchangeData.Describe();
            // Kept to be put back at the end, before Describe reads the client again.
            string clientFile = Constants.ClientIdName;
            // Maps each source file to its entry in the archive: the client under
            // PatAnalyzeClients/, the configuration at the root; the unpacking below looks for
            // clients in that folder.
            var dataBases = new Dictionary<string, string>
            {
                { Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName, "PatAnalyzeClients/" + Constants.ClientIdName },
                { Constants.PathToPatAnalyze + "\\Configuration.db", "Configuration.db" }
            };
            string cpadb = Path.Combine(_exchangeFolder, "acme_export.cpadb");
            DatabaseConnection.DisposeConnection();
            Assert.True(ZipFileController.CreateFileFromFiles(dataBases, cpadb));

            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
            // The new configuration gets Ewa and M200 before Jan and M100, so these names and
            // serials hold other ids than the tests in the archive carry.
            foreach (string name in new[] { "Ewa", "Jan" })
                DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(new Domain.Settings.Person { Name = name });
            foreach (string serial in new[] { "M200", "M100" })
                DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.AddMeter(new Domain.Settings.Meter { Name = "PAT-800", SerialNo = serial });
            string folderName = Path.GetFileNameWithoutExtension(cpadb);
            // Unpacked into a temp folder named after the archive; a folder left by an earlier run
            // is deleted first so only this archive's files are in it.
            string sumTempPath = Path.Combine(Path.GetTempPath(), folderName);
            if (Directory.Exists(sumTempPath))
                Directory.Delete(sumTempPath, true);
            Assert.True(ZipFileController.UnZipFile(cpadb, sumTempPath));
            var clients = Directory.GetFiles(Path.Combine(sumTempPath, "PatAnalyzeClients")).Select(Path.GetFileName).ToList();
            foreach (var name in clients)
            {
                // The constructor does the remapping for each client, given its file name and the
                // temp folder's name, and only then is the file moved; File.Move throws if a file
                // of that name already exists there.
                new ImportDataFromDatabase(name, folderName);
                File.Move(Path.Combine(sumTempPath, "PatAnalyzeClients") + "\\" + name, Constants.PathToPatAnalyzeClients + "\\" + name);
            }

            // Exactly one client, under its original file name, came out of the archive.
            Assert.Equal(new[] { clientFile }, clients);
            Constants.ClientIdName = clientFile;
            // Here Ewa and M200 hold the ids Jan and M100 had, and the other way round: each test
            // keeps its inspector and meter only if no id is moved on twice.
            Assert.Equal(expected, ExchangeData.Describe());
        }
    }
}
