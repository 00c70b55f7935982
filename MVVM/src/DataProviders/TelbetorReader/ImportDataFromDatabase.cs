using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using Database;
using Database.Controllers.Settings;
using DataTypes;
using Domain.Settings;
using Helpers;


namespace MVVM.DataProviders.TelbetorReader
{
    /// <summary>
    /// Copies the meters and inspectors that imported tests refer to into the configuration, then
    /// rewrites the tests' MeterId and InspectorId to the configuration ids. All of this work runs
    /// from the constructor.
    /// </summary>
    public class ImportDataFromDatabase: DatabaseController
    {
        private string _clientName;

        private SQLiteConnection _sqlLiteConnectionConfigurator;
        private SQLiteConnection _sqlLiteConnectionClient;
        public ImportDataFromDatabase(string clientName, string folderName)
        {
            // The constructor does the whole import. Errors are logged inside and never reach the
            // caller.
            InitImportData(clientName, folderName);
        }

        private void InitImportData(string clientName, string folderName)
        {
            var tempPath = System.IO.Path.GetTempPath();

            try
            {
                _clientName = clientName;

                // Any client file with this name already in the clients folder is deleted before
                // the import starts.
                if (System.IO.File.Exists(Constants.PathToPatAnalyzeClients + "\\" + clientName))
                {
                    System.IO.File.Delete(Constants.PathToPatAnalyzeClients + "\\" + clientName);
                }

                // Both databases are read from the extracted folder under the system temp path.
                // Configuration.db is read, and the client file under PatAnalyzeClients is the one
                // updated.
                _sqlLiteConnectionConfigurator = EstablishConnectionWithClientFile(System.IO.Path.Combine(tempPath, folderName) + "\\Configuration.db");
                _sqlLiteConnectionClient = EstablishConnectionWithClientFile(System.IO.Path.Combine(tempPath, folderName, "PatAnalyzeClients") + "\\" + clientName);

                // The connections are disposed only after every select and update has finished.
                // Nothing later in this class may use them.
                AddInspectorMetersToNewDB();
                DisposeConnection(_sqlLiteConnectionConfigurator);
                DisposeConnection(_sqlLiteConnectionClient);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Add inspector and meters to database.
        /// </summary>
        private bool AddInspectorMetersToNewDB()
        {

            // The steps must run in this order. Test ids are collected first, so only meters and
            // persons that some test uses are read. Those are then matched against the
            // configuration, and only then are the tests rewritten with the resolved ids. Each
            // step logs its own errors and returns false, but that result is ignored, so later
            // steps work with whatever was collected.
            try
            {
                //List with ALL meters.
                var metersList = new Dictionary<int, Meter>();

                //List with ALL inspectors
                Dictionary<int, string> inspectorList = new Dictionary<int, string>();

                //Liste of meter Id from tests..
                Dictionary<int, string> listWithMeterIdInTest = new Dictionary<int, string>();

                //List of inspector Id from tests.
                Dictionary<int, string> listWithInspectorIdInTest = new Dictionary<int, string>();
                // These map an id in the imported file to an id in the configuration. For example,
                // a meter 5 in the file that matches configuration meter 12 gives the entry 5 ->
                // 12.
                Dictionary<int, int> refrenceOfTestMetersId = new Dictionary<int, int>();
                Dictionary<int, int> refrenceOfTestInspectorsId = new Dictionary<int, int>();
                //SQL Script to get value. 
                string sqlSelectFromMeter = "SELECT  Id, SerialNo, Name FROM Meter ";
                string sqlSelectFromPerson = "SELECT  Id, Name FROM Person ";
                string sqlSelectFromTestMeters = "SELECT MeterId FROM Test WHERE MeterId IS NOT NULL";
                string sqlSelectFromTestInspectors = "SELECT InspectorId FROM Test WHERE InspectorId IS NOT NULL";

                //Tet to update UPDATE Test Set MeterId = 234 where MeterId == 324;
                string sqlUpdateTheTestMeterId = "Update Test Set MeterId = ";
                // The meter update is paired with sqlInspectorWereId, which holds " where MeterId
                // == ", and the inspector update is paired with sqlMeterWhereId. Each UPDATE
                // therefore filters on its own column.
                string sqlUpdateTheTestInspectorsId = "Update Test Set InspectorId = ";

                //Strings for update test
                string sqlMeterWhereId = " where InspectorId == ";
                string sqlInspectorWereId = " where MeterId == ";
                //Gets all  meters Id from test.

              
                SelectValueFromTests(listWithMeterIdInTest, sqlSelectFromTestMeters, _sqlLiteConnectionClient);

                //Gets Id of inspector from test.
                SelectValueFromTests(listWithInspectorIdInTest, sqlSelectFromTestInspectors, _sqlLiteConnectionClient);

                //Get values and Id of all existing meters from Config.db.
                SelectValueFromTables(metersList, sqlSelectFromMeter, _sqlLiteConnectionConfigurator, listWithMeterIdInTest);

                //Get values and Id of all existing inpesctors from Config.db.
                SelectValueFromTables(inspectorList, sqlSelectFromPerson, _sqlLiteConnectionConfigurator, listWithInspectorIdInTest);

                //Start by checking if meters allready exist
                CheckIfMetersExsist(metersList, refrenceOfTestMetersId);
                //Start by checking if inspector allready exist
                CheckIfInspectorExsist(inspectorList, refrenceOfTestInspectorsId);

                //After add we get back wich id they got. And then we use the update querry, we get a refrence on how each test shuld be update.
                UpdateTest(refrenceOfTestMetersId, sqlUpdateTheTestMeterId, sqlInspectorWereId);
                // Each pair becomes two statements, for example "Update Test Set MeterId = -12 where
                // MeterId == 5", then "Update Test Set MeterId = 12 where MeterId == -12".
                UpdateTest(refrenceOfTestInspectorsId, sqlUpdateTheTestInspectorsId, sqlMeterWhereId);

                // This is also reached when a step logged an error and returned false.
                return true;

            }
            catch (Exception e)
            {

                Logger.LogError(e);
                return false;
            }

        }
        /// <summary>
        /// Selects a value from a table. Depends on list it will select
        /// only values at given index (foreign key).
        /// </summary>
        /// <param name="list"></param>
        /// <param name="commandText"></param>
        /// <param name="connection"></param>
        /// <param name="compareList"></param>
        /// <returns></returns>
        private bool SelectValueFromTables(Dictionary<int, string> list, string commandText, SQLiteConnection connection, Dictionary<int, string> compareList)
        {
            try
            {
                // Keeps the base query so that each loop pass appends exactly one where clause.
                // The base query ends with a space, so "where" is not joined to the table name.
                var tmpString = commandText;
                foreach (var element in compareList)
                {
                    // Runs one query per id, for example "SELECT  Id, Name FROM Person where Id
                    // ==7". If compareList is empty, no query runs and list stays empty.
                    commandText += "where Id ==" + element.Key;

                    var readerPosition = 0;
                    using (var cmd = new SQLiteCommand(commandText, connection))
                    {
                        //Executing the SQL query
                        SQLiteDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            if (reader.HasRows)
                            {

                                // Skips rows whose Id column is NULL.
                                if (!reader.IsDBNull(readerPosition))
                                {
                                    // Ids are converted with Convert.ToInt16. An id outside the
                                    // Int16 range throws, which is logged, and the remaining ids
                                    // are not read.
                                    if (!list.ContainsKey(Convert.ToInt16(reader.GetValue(0))))
                                    {
                                        // The value stored for a person is the Name column.
                                        // Inspectors are later matched on this name.
                                        list.Add(Convert.ToInt16(reader.GetValue(0)), reader.GetValue(1).ToString());
                                    }

                                }
                            }
                        }
                        // Restores the base query before the next id is appended.
                        commandText = tmpString;
                    }
                }

                return true;

            }
            catch (Exception e)
            {

                Logger.LogError(e);
                return false;
            }

        }
        /// <summary>
        /// Selects a value from a table. Depends on list it will select
        /// only values at given index (foreign key).
        /// </summary>
        /// <param name="list"></param>
        /// <param name="commandText"></param>
        /// <param name="connection"></param>
        /// <param name="compareList"></param>
        /// <returns></returns>
        private bool SelectValueFromTables(Dictionary<int, Meter> list, string commandText, SQLiteConnection connection, Dictionary<int, string> compareList)
        {
            try
            {
                var tmpString = commandText;
                foreach (var element in compareList)
                {
                    // Builds the same per-id query as the Person overload, using the Meter base
                    // query.
                    commandText += "where Id ==" + element.Key;

                    using (var cmd = new SQLiteCommand(commandText, connection))
                    {
                        //Executing the SQL query
                        SQLiteDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            if (reader.HasRows)
                            {

                                // The reader returns DBNull rather than null for SQL NULL. This
                                // check alone therefore does not skip a NULL Id.
                                if (reader.GetValue(0) != null)
                                {
                                    if (!list.ContainsKey(Convert.ToInt16(reader.GetValue(0))))
                                    {
                                        // Column 1 is SerialNo and column 2 is Name, matching the
                                        // select order. Meters are later matched on SerialNo.
                                        Meter meter = new Meter() { 

                                            Name = reader.GetValue(2).ToString(), 
                                            SerialNo = reader.GetValue(1).ToString()
                                        };
                                        list.Add(Convert.ToInt16(reader.GetValue(0)), meter);
                                    }

                                }
                            }
                        }
                        commandText = tmpString;
                    }
                }

                return true;

            }
            catch (Exception e)
            {

                Logger.LogError(e);
                return false;
            }

        }
        /// <summary>
        /// Selects association IDs from Tests, which has a valid Meter/Inspector Id.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="commandText"></param>
        /// <param name="connection"></param>
        /// <returns>Returns true if it succeded to selects values from SQLiteConnection.</returns>
        private bool SelectValueFromTests(Dictionary<int, string> list, string commandText, SQLiteConnection connection)
        {
            try
            {
                // The query already excludes NULL ids. Repeated ids across tests are stored once,
                // and the value stored is always an empty string, because only the key is used.
                using (var cmd = new SQLiteCommand(commandText, connection))
                {
                    //Executing the SQL query
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        if (reader.HasRows)
                        {
                            // Convert.ToInt16 throws for ids outside the Int16 range. The
                            // exception is logged, and the method returns false with the ids read
                            // so far.
                            if (!list.ContainsKey(Convert.ToInt16(reader.GetValue(0))))
                            {
                                list.Add(Convert.ToInt16(reader.GetValue(0)), "");
                            }

                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {

                Logger.LogError(e);
                return false;
            }
        }
        /// <summary>
        /// Checks if meters exsist in configruation.db. If a meter dosnt exist, it 
        /// will create a new one and add its new Id to newMeters dictionary.
        /// </summary>
        /// <param name="meters"></param>
        /// <param name="newMeters">Dictionary with new Id's</param>
        /// <returns></returns>
        private bool CheckIfMetersExsist(Dictionary<int, Meter> meters, Dictionary<int, int> newMeters)
        {
            try
            {
                // Matches on SerialNo only. A meter with the same serial but a different name
                // reuses the configuration meter and keeps that meter's name.
                MeterControllers meterControllers = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers;
                //Selecting alle meters from configuration
                List<Meter> configurationMeters = meterControllers.GetAllMeters();
                foreach (var meter in meters)
                {
                    //If configurationMeters at that position returns null that means, that that meters
                    //dosnt exist in configuration, and it should be created there and assigned a new ID.
                    Meter configMeter = configurationMeters.Where(x => x.SerialNo == meter.Value.SerialNo).FirstOrDefault();
                    if (configMeter == null)
                    {
                        //Creating new Meter, to which we are going to assigne a new Id
                        Meter newMember = new Meter() { SerialNo = meter.Value.SerialNo, Name = meter.Value.Name };
                        //updating list with new IDs.
                        int newId = meterControllers.AddMeter(newMember);
                        // Keys come from a dictionary, so Add never sees a duplicate here. Within
                        // one run, two file meters with the same serial that is not yet in the
                        // configuration each add a new meter, because configurationMeters is read
                        // once, before the loop.
                        newMeters.Add(meter.Key, newId);
                    }
                    else
                    {
                        //If exists just assigning that id to the given Id.
                        newMeters.Add(meter.Key, configMeter.Id);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return false;
            }
        }
        /// <summary>
        /// Checks if inspector exsist in configruation.db. If a inspector dosnt exist, it 
        /// will create a new one and add its new Id to newInspector dictionary.
        /// </summary>
        /// <param name="inspectors"></param>
        /// <param name="newInspector">Dictionary with new ids</param>
        /// <returns></returns>
        private bool CheckIfInspectorExsist(Dictionary<int, string> inspectors, Dictionary<int, int> newInspector)
        {
            try
            {
                // Matches on exact Name equality. The list of configuration persons is read once,
                // before any persons are added.
                PersonControllers personController = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers;
                //Selecting all inspectors.
                List<Person> inspectorConfig = personController.GetAllPersons();
                foreach (var insp in inspectors)
                {
                    //If inspectorConfig returns null, it means inspector dosnt exist in configuration.db,
                    // and it needs to be created with its new id.
                    Person inspectorNull = inspectorConfig.Where(x => x.Name == insp.Value).FirstOrDefault();
                    if (inspectorNull == null)
                    {
                        Person newInspectorResult = new Person() { Name = insp.Value };
                        // AddPerson returns the new configuration id, which the tests are
                        // rewritten to.
                        int newId = personController.AddPerson(newInspectorResult);
                        newInspector.Add(insp.Key, newId);
                    }
                    else
                    {
                        //If exists just assigning that id to the given Id.
                        newInspector.Add(insp.Key, inspectorNull.Id);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return false;
            }
        }
        /// <summary>
        /// Is used to update existing tests in a created database, with new ids for meter or inspectors.
        /// </summary>
        /// <param name="updateList"></param>
        /// <param name="commandUpdate"></param>
        /// <param name="commandWhere"></param>
        /// <returns></returns>
        private bool UpdateTest(Dictionary<int, int> updateList, string commandUpdate, string commandWhere)
        {
            try
            {
                // Uses the client connection only, so only the imported file's Test table is
                // changed. One command object is reused, with its text replaced for each pair.
                using (var cmd = new SQLiteCommand(_sqlLiteConnectionClient))
                {
                    foreach (var item in updateList)
                    {
                        // Numbers are joined straight into the SQL string. This works because both
                        // key and value are ints. Each pair first moves its rows to the negative
                        // of the new id, which no row holds, so that a later pair whose old id is
                        // this new id does not move them on again.
                        cmd.CommandText = commandUpdate + (-item.Value) + commandWhere + item.Key;
                        cmd.ExecuteNonQuery();
                    }
                    foreach (var item in updateList)
                    {
                        cmd.CommandText = commandUpdate + item.Value + commandWhere + (-item.Value);
                        cmd.ExecuteNonQuery();
                    }
                    // An empty updateList runs no statements and still returns true.
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return false;
            }
        }
    }
}
