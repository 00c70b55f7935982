/*
 * The constructor copies and opens the file and lists its tests. The caller then sets each chosen
 * test's client and device and passes the tests to ImportSelectedTestsToPatPlusDatabaseEngine. On
 * a worker thread, ImportTest handles one test at a time: it opens the client's file, finds or
 * makes the device, inserts the Test, updates the next test date through CalculateCycle, and adds
 * a Value with its details for each measurement type. The val6 connection stays open for all of
 * this until CloseConnections.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using DataTypes.MeterDatabaseSchemaTypes;
using Helpers;
using Helpers.Parsers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MVVM.DataProviders.TelbetorReader
{
    /// <summary>
    /// Reads the tests of a .val6 file (the meter's memory: a test in each bank and cell, with the
    /// value tables of a .client file) and saves the chosen ones to the devices of a client. The file
    /// is read from a copy, fileName + "_temp", which the caller deletes.
    /// </summary>
    public class ImportDataFromVAL6ToDatabase : DatabaseController
    {
        private readonly SQLiteConnection _val6Connection;

        public ImportDataFromVAL6ToDatabase(string fileName)
        {
            // The true argument overwrites an existing _temp file; a missing source file throws
            // here, before any connection is opened.
            File.Copy(fileName, fileName + "_temp", true);
            _val6Connection = EstablishConnectionWithClientFile(fileName + "_temp");
            VAL6DataExtendeds = new ObservableCollection<VAL6DataExtended>();

            // The order is by bank, then cell: bank 1 cell 2 comes before bank 2 cell 1.
            using (var command = new SQLiteCommand("SELECT TESk_1_ID, TES_Bank, TES_Cell, TES_Barcode, TES_DateTime FROM Tests ORDER BY TES_Bank, TES_Cell", _val6Connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int bank = Convert.ToInt32(reader["TES_Bank"]);
                    // MemoryType is the localized bank and cell words with their numbers;
                    // ImportTest later stores it as the test's Description.
                    VAL6DataExtendeds.Add(new VAL6DataExtended
                    {
                        Id = Convert.ToInt32(reader["TESk_1_ID"]),
                        Bank = bank,
                        MemoryType = $"{Resource.Bank} {bank} {Resource.Cell} {reader["TES_Cell"]}",
                        barcode = Convert.ToString(reader["TES_Barcode"]),
                        Date = Convert.ToDateTime(reader["TES_DateTime"])
                    });
                }
            }
            // One entry per bank present: banks 1, 1, 2 give two entries, and a file with no tests
            // gives an empty list.
            bankNumbers = VAL6DataExtendeds.Select(x => x.Bank).Distinct().ToList();
        }

        public ObservableCollection<VAL6DataExtended> VAL6DataExtendeds { get; }

        public List<int> bankNumbers { get; }

        /// <summary>
        /// True only when every test passed to the last import was saved.
        /// </summary>
        public bool DataImportedCorrectly { get; private set; }

        /// <summary>
        /// Saves each test to its device (made under the client when it is new), with the inspector
        /// chosen, and moves the model's progress bar.
        /// </summary>
        public async Task ImportSelectedTestsToPatPlusDatabaseEngine(List<VAL6DataExtended> tests, int inspectorId, ImportDataFromVAL6Model model)
        {
            // The loop runs on a thread-pool thread, and the result is assigned after the await.
            DataImportedCorrectly = await Task.Run(() =>
            {
                try
                {
                    // Each test commits on its own, so a failure at the third test keeps the first
                    // two and skips the rest.
                    for (int i = 0; i < tests.Count; i++)
                    {
                        ImportTest(tests[i], inspectorId);
                        // Percent done, set from the worker thread: 4 tests give 25, 50, 75, 100.
                        // An empty list leaves it unchanged and still returns true.
                        model.ProgressBarValue = 100.0 * (i + 1) / tests.Count;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the loop becomes false here instead of reaching the
                    // caller.
                    Logger.LogError(ex, string.Empty, true);
                    return false;
                }
            });
        }

        public void CloseConnections()
        {
            DisposeConnection(_val6Connection);
        }

        private void ImportTest(VAL6DataExtended test, int inspectorId)
        {
            // One client connection is opened per test. Only the Commit at the end keeps its
            // writes, because disposing an uncommitted transaction rolls them back.
            using (var clientConnection = EstablishConnectionWithClientFile(Path.Combine(Constants.PathToPatAnalyzeClients, test.ClientHeader.clientFileName)))
            using (var clientCommand = clientConnection.CreateCommand())
            using (var transaction = clientConnection.BeginTransaction())
            using (var val6Command = new SQLiteCommand("SELECT * FROM Tests WHERE TESk_1_ID = @p0", _val6Connection))
            {
                val6Command.Parameters.AddWithValue("@p0", test.Id);
                using (var reader = val6Command.ExecuteReader())
                {
                    reader.Read();
                    // The device comes first, because GetDeviceId clears the command's parameters
                    // and may insert the device.
                    int treeId = GetDeviceId(clientCommand, test.SelectedDeviceId);
                    DateTime date = Convert.ToDateTime(reader["TES_DateTime"]);
                    Domain.Settings.Meter meter = MeterTools.Assembly(Convert.ToString(reader["TES_Meter"]));
                    var settings = Database.DatabaseConnection.DbSettings.SettingsControllerManager;
                    // The meter is looked up by serial number in the settings and added there when
                    // unknown; its Id goes into the Test row.
                    int meterId = settings.MeterControllers.GetMeterBySerialNo(meter.SerialNo)?.Id ?? settings.MeterControllers.AddMeter(meter);

                    clientCommand.Parameters.Clear();
                    clientCommand.Parameters.AddWithValue("@p0", treeId);
                    clientCommand.Parameters.AddWithValue("@p1", meterId);
                    clientCommand.Parameters.AddWithValue("@p2", inspectorId);
                    clientCommand.Parameters.AddWithValue("@p3", Convert.ToInt32(reader["TES_Evaluate"]));
                    clientCommand.Parameters.AddWithValue("@p4", string.Empty);
                    clientCommand.Parameters.AddWithValue("@p5", test.MemoryType);
                    clientCommand.Parameters.AddWithValue("@p6", date);
                    // last_insert_rowid in the same command text gives the new Test's Id, which
                    // the cycle update and the Value rows need.
                    int testId = Convert.ToInt32(Scalar(clientCommand, "INSERT INTO Test(TreeId,MeterId,InspectorId,Evaluation,Sequence,Description,TestDate) VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6);SELECT last_insert_rowid()"));
                    // This runs on clientCommand inside this transaction and counts the next test
                    // date from this test's date; it clears the parameters set above.
                    new CalculateCycle().BeginCalculateCycle(clientCommand, testId, date);

                    // Empty pieces are skipped, so "RPE;RISO;" gives RPE and RISO.
                    foreach (string name in Convert.ToString(reader["TES_TestList"]).Split(';').Where(x => x != string.Empty))
                    {
                        VALUE_TYPES type = name.TryParseEnum<VALUE_TYPES>();
                        // A result of -1 is skipped; that name gets no Value and the test still
                        // imports.
                        if ((int)type != -1)
                            ImportValues(clientCommand, testId, test.Id, type);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// The device's row; a device that the client lacks is made under the client (the root).
        /// </summary>
        private int GetDeviceId(SQLiteCommand clientCommand, TreeHeader device)
        {
            // -100 marks a device the client file lacks; any other Id is an existing row and is
            // used as it is.
            if (device.Id != -100)
                return device.Id;

            clientCommand.Parameters.Clear();
            clientCommand.Parameters.AddWithValue("@p1", (int)TREE_TYPES.DEVICE);
            clientCommand.Parameters.AddWithValue("@p2", device.ID);
            // A device with this ShortName, for example one made by an earlier, already committed
            // test of the same import, is reused.
            object id = Scalar(clientCommand, "SELECT Id FROM Tree WHERE Type = @p1 AND ShortName = @p2");
            if (id != null)
                return Convert.ToInt32(id);

            clientCommand.Parameters.AddWithValue("@p0", (int)TREE_TYPES.CLIENT);
            clientCommand.Parameters.AddWithValue("@p3", device.Name);
            // The parent is the CLIENT row with the lowest Id, and TreeIndex and State start at 0.
            // @p1 and @p2 stay from the lookup above.
            return Convert.ToInt32(Scalar(clientCommand, "INSERT INTO Tree(ParentId,Type,Name,ShortName,TreeIndex,State) " +
                "VALUES((SELECT Id FROM Tree WHERE Type = @p0 ORDER BY Id LIMIT 1),@p1,@p3,@p2,0,0);SELECT last_insert_rowid()"));
        }

        /// <summary>
        /// A Value of the type with the details read from the row of the type's table for the test.
        /// </summary>
        private void ImportValues(SQLiteCommand clientCommand, int testId, int val6TestId, VALUE_TYPES type)
        {
            clientCommand.Parameters.Clear();
            clientCommand.Parameters.AddWithValue("@p0", testId);
            clientCommand.Parameters.AddWithValue("@p1", (int)type);
            // The new Value's Id keys every detail written below.
            int valueId = Convert.ToInt32(Scalar(clientCommand, "INSERT INTO Value(TestId,Type) VALUES(@p0,@p1);SELECT last_insert_rowid()"));

            ValueDetailsParser parser = new ValueDetailsParser();
            // The table is named after the type, for example `RPE`, and its rows for this test are
            // matched by TES_ID.
            using (var command = new SQLiteCommand("SELECT * FROM `" + type + "` WHERE TES_ID = @p0", _val6Connection))
            {
                command.Parameters.AddWithValue("@p0", val6TestId);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        for (int j = 0; j < reader.FieldCount; j++)
                        {
                            string column = reader.GetName(j);
                            // NULL cells and the two id columns are not stored.
                            if (reader.IsDBNull(j) || column == METER_VALUE_TYPES.VALk_1_ID.ToString() || column == METER_VALUE_TYPES.TES_ID.ToString())
                                continue;
                            VALUE_DETAILS_TYPES key = parser.ParseValue(column.TryParseEnum<METER_VALUE_TYPES>());
                            clientCommand.Parameters.Clear();
                            clientCommand.Parameters.AddWithValue("@p0", valueId);
                            // A column that the parser maps to Default keeps its own name as the
                            // key.
                            clientCommand.Parameters.AddWithValue("@p1", key == VALUE_DETAILS_TYPES.Default ? column : key.ToString());
                            // Values are stored as text via ToString, so numbers and dates take
                            // the running thread's culture.
                            clientCommand.Parameters.AddWithValue("@p2", reader.GetValue(j).ToString());
                            ExecuteNonQuery(clientCommand, "INSERT INTO ValueDetails(ValueId,Key,Value) VALUES(@p0,@p1,@p2)");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the text with the command's current parameters and gives the first column of the
        /// first row, or null when no row comes back.
        /// </summary>
        private static object Scalar(SQLiteCommand command, string commandText)
        {
            command.CommandText = commandText;
            return command.ExecuteScalar();
        }
    }
}
