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
        private readonly string _exchangeFolder = Path.Combine(TestFolder.Root, "exchange");

        public ClientFileTests()
        {
            TestFolder.Reset();
            Directory.CreateDirectory(_exchangeFolder);
        }

        [Fact]
        public void AClientExportedToAClientFileComesBackWhole()
        {
            ExchangeData.CreateClient();
            int contactPerson = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(
                new Domain.Settings.Person { Name = "Kowalski", Type = (int)DataTypes.Enums.PERSON_TYPES.CONTACT_PERSON });
            using (var db = new DatabaseConnection())
                db.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(new Domain.Client.TreeDetails
                    { TreeId = 2, Key = DataTypes.Enums.TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString(), Value = contactPerson.ToString() });
            var expected = ExchangeData.Describe();
            string file = Path.Combine(_exchangeFolder, "acme.client");
            Assert.True(new ExportDataFromDatabaseToClient().ExportClient(file));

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
        public void OnlyAFileOfTheMetersShapeIsTakenForAClientFile()
        {
            string otherShape = Path.Combine(_exchangeFolder, "other.client");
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
            var expected = ExchangeData.Describe();
            string clientFile = Constants.ClientIdName;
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
            DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(new Domain.Settings.Person { Name = "Other" });
            string folderName = Path.GetFileNameWithoutExtension(cpadb);
            string sumTempPath = Path.Combine(Path.GetTempPath(), folderName);
            if (Directory.Exists(sumTempPath))
                Directory.Delete(sumTempPath, true);
            Assert.True(ZipFileController.UnZipFile(cpadb, sumTempPath));
            var clients = Directory.GetFiles(Path.Combine(sumTempPath, "PatAnalyzeClients")).Select(Path.GetFileName).ToList();
            foreach (var name in clients)
            {
                new ImportDataFromDatabase(name, folderName);
                File.Move(Path.Combine(sumTempPath, "PatAnalyzeClients") + "\\" + name, Constants.PathToPatAnalyzeClients + "\\" + name);
            }

            Assert.Equal(new[] { clientFile }, clients);
            Constants.ClientIdName = clientFile;
            // "Other" took Jan's id in this configuration: the test names Jan only if it was moved on.
            Assert.Equal(expected, ExchangeData.Describe());
        }
    }
}
