/*
 * Imports tests from a .val6 meter memory file into an existing client and checks where each test
 * lands. CreateVal6File writes three tests with one RPE value each: bank 1 cell 1 has a barcode,
 * and bank 2 holds cells 1 and 2. Each test builds an ImportDataFromVAL6Model over that file,
 * picks the inspector and client, ticks the records to import and awaits Ok. The result is read
 * back with Describe, and the count of " test " lines includes the one test that CreateClient
 * already made.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using MVVM.DataProviders.TelbetorReader;
using MVVM.Models;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Exchange
{
    public class Val6Tests
    {
        public Val6Tests()
        {
            TestFolder.Reset();
        }

        /// <summary>
        /// A .val6 file: the meter's memory with a test in bank 1 cell 1 (with a barcode) and in
        /// bank 2 cells 1 and 2, each with an RPE value.
        /// </summary>
        private static string CreateVal6File()
        {
            string file = Path.Combine(TestFolder.Root, "memory.val6");
            Directory.CreateDirectory(TestFolder.Root);
            // The old file is removed because the CREATE TABLE statements below would fail on
            // tables that already exist. File.Delete does nothing when the file is missing.
            File.Delete(file);
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand(connection))
            {
                connection.Open();
                // RPE rows point to their test through TES_ID. The third test has TES_Evaluate and
                // VAL_Verdict set to -1, so a failed result can be told apart in the output.
                command.CommandText = "CREATE TABLE Tests (TESk_1_ID INTEGER PRIMARY KEY, TES_Bank INTEGER, TES_Cell INTEGER, TES_Barcode TEXT, TES_DateTime DATETIME, TES_Evaluate INTEGER, TES_Meter TEXT, TES_TestList TEXT);" +
                    "CREATE TABLE RPE (VALk_1_ID INTEGER PRIMARY KEY, TES_ID INTEGER, VAL_RPE_RPE TEXT, VAL_Verdict TEXT);" +
                    "INSERT INTO Tests VALUES (1, 1, 1, 'BC-7', '2024-03-04 10:00:00', 1, 'PAT-800 (M100)', 'RPE;'), (2, 2, 1, '', '2024-03-05 10:00:00', 1, 'PAT-800 (M100)', 'RPE;')," +
                    " (3, 2, 2, '', '2024-03-06 10:00:00', -1, 'PAT-800 (M100)', 'RPE;');" +
                    "INSERT INTO RPE (TES_ID, VAL_RPE_RPE, VAL_Verdict) VALUES (1, '0.01', '1'), (2, '0.02', '1'), (3, '0.9', '-1');";
                command.ExecuteNonQuery();
            }
            return file;
        }

        [Fact]
        public async Task TheTestsOfTheChosenBankAreSavedToTheClient()
        {
            ExchangeData.CreateClient();
            string file = CreateVal6File();
            Assert.True(new CorrectVAL6FormatImport(file).CheckIsDbFormatCorrect());

            var model = new ImportDataFromVAL6Model(file);
            // BankNumbers lists each bank once: two tests in bank 2 still give { 1, 2 }.
            Assert.Equal(new[] { 1, 2 }, model.BankNumbers);
            model.SelectedInspector = model.InspectorsList.Single(x => x.Name == "Jan");
            model.SelectedClient = model.ClientsList.Single(x => x.ID == "ACME");
            // Only bank 2 is ticked, so the test with the barcode in bank 1 must stay out of the
            // client.
            foreach (var record in model.VAL6DataExtendeds)
                record.Check = record.Bank == 2;
            await model.Ok();

            Assert.True(model.DataImportedCorrectly);
            var client = ExchangeData.Describe();
            // A record with no barcode and no chosen device is expected under a new device named
            // from its bank and cell ("Dev_B_2_C_1"), directly under the client. Its description
            // reads "Bank 2 Cell 1".
            Assert.Contains("/ACME/Dev_B_2_C_1 test 2024-03-05T10:00:00 1 Bank 2 Cell 1 M100 Jan", client);
            Assert.Contains("/ACME/Dev_B_2_C_2 test 2024-03-06T10:00:00 -1 Bank 2 Cell 2 M100 Jan", client);
            Assert.Contains($"/ACME/Dev_B_2_C_2 {VALUE_TYPES.RPE} {VALUE_DETAILS_TYPES.VAL_RPE_RPE}=0.9", client);
            Assert.Contains($"/ACME/Dev_B_2_C_2 {VALUE_TYPES.RPE} {VALUE_DETAILS_TYPES.Verdict}=-1", client);
            Assert.DoesNotContain(client, x => x.Contains("BC-7"));
            // Three tests: the one made by CreateClient plus the two ticked in bank 2.
            Assert.Equal(3, client.Count(x => x.Contains(" test ")));
        }

        [Fact]
        public async Task ATestGoesToTheDevicePickedInTheNameColumn()
        {
            ExchangeData.CreateClient();
            string file = CreateVal6File();
            // The file is cut down to the first test with its barcode cleared, so the device
            // chosen by name is the only way to place it.
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand("DELETE FROM Tests WHERE TESk_1_ID > 1; UPDATE Tests SET TES_Barcode = '';", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            var model = new ImportDataFromVAL6Model(file);
            model.SelectedInspector = model.InspectorsList.Single();
            model.SelectedClient = model.ClientsList.Single();
            var record = model.SelectedItem = model.VAL6DataExtendeds.Single();
            // Picking the existing "Drill" device sends the test to /ACME/Room/D1 rather than to a
            // new Dev_B_… node.
            record.SelectedDeviceName = record.DeviceHeadersList.Single(x => x.Name == "Drill");
            record.Check = true;
            await model.Ok();

            var client = ExchangeData.Describe();
            Assert.Contains("/ACME/Room/D1 test 2024-03-04T10:00:00 1 Bank 1 Cell 1 M100 Jan", client);
            // Two tests: the original and the imported one. No new device is made.
            Assert.Equal(2, client.Count(x => x.Contains(" test ")));
        }

        [Fact]
        public async Task ATestWithABarcodeGoesToTheDeviceOfThatId()
        {
            ExchangeData.CreateClient();
            using (var db = new DatabaseConnection())
                db.DbClient.ClientControllerManager.TreeControllers.AddTree(new Domain.Client.Tree { ParentId = 1, Type = (int)TREE_TYPES.DEVICE, ShortName = "BC-7", Name = "Kettle" });
            var model = new ImportDataFromVAL6Model(CreateVal6File());
            model.SelectedInspector = model.InspectorsList.Single();
            model.SelectedClient = model.ClientsList.Single();
            foreach (var record in model.VAL6DataExtendeds)
                record.Check = record.Bank == 1;
            await model.Ok();

            var client = ExchangeData.Describe();
            // The device added above is still there and unchanged. The test below is expected on
            // it because its ShortName matches the record's barcode.
            Assert.Contains($"/ACME/BC-7 {(int)TREE_TYPES.DEVICE} Kettle", client);
            Assert.Contains("/ACME/BC-7 test 2024-03-04T10:00:00 1 Bank 1 Cell 1 M100 Jan", client);
            Assert.Equal(2, client.Count(x => x.Contains(" test ")));
        }
    }
}
