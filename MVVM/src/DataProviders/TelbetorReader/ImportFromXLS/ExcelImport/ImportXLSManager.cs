/*
 * Copies spreadsheet-imported clients and devices into SQLite client databases, where each entity
 * is a Tree row and its attributes are key/value TreeDetails rows keyed by enum names.
 * CreateClientDbIfNotExist creates a new client file for an id unknown to ClientIdManager. The two
 * dictionary builders map import fields to detail keys, CreateDeviceIfNotExist inserts a device
 * and its details, and the two CheckIf methods read stored values back as one pivoted row. The
 * device methods share a caller-supplied SQLiteCommand and clear and refill its parameters before
 * each statement; the client lookup binds none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DataTypes;
using Database;
using Domain.Client;
using MVVM.ExcelModel;
using Helpers.ExtensionMethod;
using MVVM.Managers;
using System.Data.SQLite;
using Helpers;
using DataTypes.Enums;
using System.ComponentModel;
using System.IO;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS.ExcelImport
{
    public class ImportXLSManager : DatabaseController
    {
        public string CreateClientDbIfNotExist(ImportClient importXLSClient, ClientIdManager clientIdManager)
        {
            // Only an id with no entry in clientIdWithPath gets a new file; for a known id nothing
            // is written and the empty string is returned, so callers must treat empty as "already
            // exists".
            if (!clientIdManager.clientIdWithPath.ContainsKey(importXLSClient.ClientId))
            {
                // The global Constants.ClientIdName is saved here. It is replaced with a name
                // built from the sanitized client id, the current date-time and the client file
                // extension while the block below runs, and it is restored before returning.
                string clientFilElementName = Constants.ClientIdName;
                Constants.ClientIdName = string.Format("{0}_{1}{2}", importXLSClient.ClientId.RemoveSpecialCharacters(), DateTime.Now.ToString().RemoveSpecialCharactersInDate(), Constants.ClientFileExtension);

                //Save Client
                string clientIdWithPath = Path.Combine(Constants.PathToPatAnalyzeClients, Constants.ClientIdName);
                using (DatabaseConnection databaseConnection = new DatabaseConnection())
                {
                    // The tree takes the spreadsheet id as ShortName and the client name as Name;
                    // the detail rows are built after AddTree and use tree.Id as it stands then.
                    Domain.Client.Tree tree = new Domain.Client.Tree() { ShortName = importXLSClient.ClientId, Name = importXLSClient.ClientName };
                    databaseConnection.DbClient.ClientControllerManager.TreeControllers.AddTree(tree);

                    // The five detail keys are enum names such as ADDRESS and POSTAL_CODE, the
                    // same literals that CheckIfClientExistInDb pivots on.
                    TreeDetails clientTreeDetailsAddress = new TreeDetails() { Key = TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString(), TreeId = tree.Id, Value = importXLSClient.ClientAddress };
                    TreeDetails clientTreeDetailsZipCode = new TreeDetails() { Key = TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE.ToString(), TreeId = tree.Id, Value = importXLSClient.ClientZipCode };
                    TreeDetails clientTreeDetailsCity = new TreeDetails() { Key = TREE_DETAILS_CLIENT_TYPES.CITY.ToString(), TreeId = tree.Id, Value = importXLSClient.ClientCity };
                    TreeDetails clientTreeDetailsEmail = new TreeDetails() { Key = TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString(), TreeId = tree.Id, Value = importXLSClient.ClientEmail };
                    TreeDetails clientTreeDetailsPhoneNumber = new TreeDetails() { Key = TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER.ToString(), TreeId = tree.Id, Value = importXLSClient.ClientPhoneNumber };
                    databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(clientTreeDetailsAddress);
                    databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(clientTreeDetailsZipCode);
                    databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(clientTreeDetailsCity);
                    databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(clientTreeDetailsEmail);
                    databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(clientTreeDetailsPhoneNumber);

                }

                // Restoring the saved name keeps the change to the shared constant local to this
                // call.
                Constants.ClientIdName = clientFilElementName;
                return clientIdWithPath;
            }

            return string.Empty;

        }

        /// <summary>
        /// Keys are the TREE_DETAILS_DEVICE_TYPES names that CheckIfDeviceExistInDb pivots on. The
        /// extra "2" entry carries the device name, which CreateDeviceIfNotExist skips because the
        /// name goes into Tree.Name instead. Values are taken as they are, nulls included.
        /// </summary>
        public Dictionary<string, string> CreateDeviceInsertValueDictionary(ImportXLSDevice importXLSDevice)
        {
            //Create device valueInsert dictionary
            Dictionary<string, string> dictDeviceDetails = new Dictionary<string, string>
            {
                { TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString(), importXLSDevice.DeviceManufacturer },
                { TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString(), importXLSDevice.DeviceAutoprocedure },
                { TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(), importXLSDevice.DeviceCycle },
                { TREE_DETAILS_DEVICE_TYPES.MODEL.ToString(), importXLSDevice.DeviceModel },
                { TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), importXLSDevice.DeviceSerialNumer },
                { TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString(), importXLSDevice.DeviceYearOfProduction },
                { TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(), importXLSDevice.DeviceClass },
                { TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString(), importXLSDevice.DeviceVoltage },
                { TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString(), importXLSDevice.DeviceTension },
                { TREE_DETAILS_DEVICE_TYPES.POWER.ToString(), importXLSDevice.DevicePower },
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString(), importXLSDevice.DeviceDescription },
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString(), importXLSDevice.DeviceDescription1 },
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString(), importXLSDevice.DeviceDescription2 },
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString(), importXLSDevice.DeviceDescription3 },
                { "2", importXLSDevice.DeviceName },
            };

            return dictDeviceDetails;
        }

        /// <summary>
        /// Same shape for a client: enum-name keys for the five contact details, plus a "0" entry
        /// carrying the client name. All keys differ, so the initializer cannot throw on a
        /// duplicate key.
        /// </summary>
        public Dictionary<string, string> CreateClientInsertValueDictionary(ImportClient importXLClient)
        {
            //Create client valueInsert dictionary
            Dictionary<string, string> dictClientDetails = new Dictionary<string, string>
            {
                { TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString(), importXLClient.ClientEmail },
                { TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE.ToString(), importXLClient.ClientZipCode },
                { TREE_DETAILS_CLIENT_TYPES.CITY.ToString(), importXLClient.ClientCity },
                { TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString(), importXLClient.ClientAddress },
                { TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER.ToString(), importXLClient.ClientPhoneNumber },
                { "0", importXLClient.ClientName },
            };

            return dictClientDetails;
        }

        /// <summary>
        /// Inserts the device as a Tree row plus one TreeDetails row per kept detail, unless a Tree
        /// row already has its ShortName or its id is already in list; an existing device is left
        /// unchanged.
        /// </summary>
        public void CreateDeviceIfNotExist(SQLiteCommand cmd, ImportXLSDevice importXLSDeviceAfterValidation, ref List<string> list)
        {
            Dictionary<string, string> dictDeviceDetails = CreateDeviceInsertValueDictionary(importXLSDeviceAfterValidation);

            object deviceIdFromDb = null;
            // A null spreadsheet id is matched and stored as the empty string.
            string deviceId = importXLSDeviceAfterValidation.DeviceId ?? string.Empty;
            // cmd is shared with the caller and the other methods, so stale parameters are dropped
            // before each statement.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@deviceId", deviceId);
            ExecuteNonQuery(cmd, "SELECT DISTINCT ShortName FROM Tree WHERE ShortName = @deviceId");

            //Omit all empty values
            dictDeviceDetails = dictDeviceDetails.Where(k => k.Value != string.Empty).ToDictionary(x => x.Key, x => x.Value);

            // Any row marks the device as existing; with no rows, deviceIdFromDb stays null and
            // the insert path runs.
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    deviceIdFromDb = Convert.ToString(reader["ShortName"]);
                }
            }
            // If not create new just add new Device                    
            if (deviceIdFromDb == null)
            {
                // list is checked before inserting and extended right after the Tree insert, so an
                // id repeated within one run is inserted once.
                if (list.Contains(importXLSDeviceAfterValidation.DeviceId))
                {
                    return;
                }
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@deviceName", importXLSDeviceAfterValidation.DeviceName ?? string.Empty);
                cmd.Parameters.AddWithValue("@deviceId", deviceId);
                // Devices are inserted with Type '2', ParentId '1' and State '0'; ParentId '1' is
                // the Tree id that CheckIfClientExistInDb reads as the client.
                ExecuteNonQuery(cmd, "Insert Into Tree (Name, ShortName, Type, ParentId, State ) Values (@deviceName, @deviceId, '2', '1' , '0')");
                list.Add(importXLSDeviceAfterValidation.DeviceId);
                // The earlier filter drops empty-string values but keeps nulls, which the value
                // parameter turns into empty strings; for example, a device with a model and a
                // null class gets a MODEL row with the model and a CLASS row with ''.
                foreach (var item in dictDeviceDetails)
                {
                    // The name entry is skipped here because it is already stored in Tree.Name.
                    if (item.Key != "2")
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@deviceId", deviceId);
                        cmd.Parameters.AddWithValue("@key", item.Key);
                        cmd.Parameters.AddWithValue("@value", item.Value ?? string.Empty);
                        // TreeId is resolved from the ShortName, so this relies on the Tree insert
                        // above having run first on the same command.
                        ExecuteNonQuery(cmd, "Insert Or Replace Into TreeDetails (Id, TreeId, Key, Value) Values ((Select Id From TreeDetails Where TreeId = (Select Id From Tree Where ShortName = @deviceId " +
                            "And Key = @key)), (Select Id From Tree Where ShortName = @deviceId), @key, @value)");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the client stored as Tree id 1, with its details pivoted into one row. It returns
        /// null when that tree has no detail rows, because the inner join then yields nothing.
        /// </summary>
        public ImportClient CheckIfClientExistInDb(ImportClient importXLSClient, int iterationCounter, SQLiteCommand cmd, ImportXLSManager importXLSManager, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn)
        {
            ImportClient importXLSClientExistingInDB = null;


            // Each max(case ...) column picks the value of one key from the grouped detail rows;
            // with rows CITY='X' and EMAIL='Y', the result has City 'X', Email 'Y' and NULL for
            // the other keys.
            string selectCommendToGetClientFromDb = String.Format($@"SELECT Tree.ShortName, Tree.Name,
                                max(distinct case when `Key` = 'ADDRESS' then Value end) as [Address],
                                max(distinct case when `Key` = 'POSTAL_CODE' then Value end) as [ZipCode],
                                max(distinct case when `Key` = 'CITY' then Value end) as [City],
                                max(distinct case when `Key` = 'EMAIL' then Value end) as [Email],
                                max(distinct case when `Key` = 'PHONE_NUMBER' then Value end) as [PhoneNumber]
                                FROM TreeDetails
                                INNER JOIN Tree ON Tree.Id = TreeDetails.TreeId
                                WHERE TreeDetails.TreeId = 1
                                GROUP BY TreeDetails.TreeId");

            //? Check if client exist in DB
            importXLSManager.ExecuteNonQuery(cmd, selectCommendToGetClientFromDb);

            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A failure on a row is logged, and the client built before it, if any, is
                    // still returned.
                    try
                    {
                        // Columns are read by position in SELECT order; a NULL arrives as DBNull,
                        // whose ToString gives "", so a missing detail becomes an empty string.
                        importXLSClientExistingInDB = new ImportClient { ClientId = reader[0].ToString(), ClientName = reader[1].ToString(), ClientAddress = reader[2].ToString(), ClientZipCode = reader[3].ToString(), ClientCity = reader[4].ToString(), ClientEmail = reader[5].ToString(), ClientPhoneNumber = reader[6].ToString() };
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "", true);
                    }

                }
            }

            return importXLSClientExistingInDB;
        }

        /// <summary>
        /// Returns the stored device with the spreadsheet's id and its pivoted details (empty
        /// where it has no detail row), or null when no device has that id.
        /// </summary>
        public ImportXLSDevice CheckIfDeviceExistInDb(ImportClient importXLSClient, int iterationCounter, SQLiteCommand cmd, ImportXLSManager importXLSManager, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, ImportXLSDevice importXLSDevice)
        {
            ImportXLSDevice importXLSDeviceExistInDb = null;

            // The LEFT JOIN keeps a device that has no details, whose pivoted columns are then
            // NULL. The scalar subquery yields one Tree id for the ShortName, and grouping by that
            // id returns at most one row.
            string selectCommandToGetAllIteratedDevicesfromDb = "SELECT Tree.ShortName, Tree.Name, " +
                                    "max(distinct case when `Key` = 'MANUFACTURER' then Value end) as [Manufacturer], " +
                                    "max(distinct case when `Key` = 'AUTOPROCEDURE_NAME' then Value end) as [AutoTestMethod], " +
                                    "max(distinct case when `Key` = 'CYCLE' then Value end) as [TestInterval], " +
                                    "max(distinct case when `Key` = 'MODEL' then Value end) as [Model], " +
                                    "max(distinct case when `Key` = 'SERIAL_NUMBER' then Value end) as [SerialNumber], " +
                                    "max(distinct case when `Key` = 'YEAR_OF_MANUFACTURE' then Value end) as [MadeYear], " +
                                    "max(distinct case when `Key` = 'CLASS' then Value end) as [DeviceClass], " +
                                    "max(distinct case when `Key` = 'VOLTAGE' then Value end) as [NominalV], " +
                                    "max(distinct case when `Key` = 'NOMINAL_I' then Value end) as [NominalI], " +
                                    "max(distinct case when `Key` = 'POWER' then Value end) as [NominalP], " +
                                    "max(distinct case when `Key` = 'DESCRIPTION' then Value end) as [Description], " +
                                    "max(distinct case when `Key` = 'DESCRIPTION1' then Value end) as [Custom1], " +
                                    "max(distinct case when `Key` = 'DESCRIPTION2' then Value end) as [Custom2], " +
                                    "max(distinct case when `Key` = 'DESCRIPTION3' then Value end) as [Custom3] " +
                                    "FROM Tree " + 
                                    "LEFT JOIN TreeDetails ON Tree.Id = TreeDetails.TreeId " + 
                                    "WHERE Tree.Id = (Select Id From Tree Where ShortName = @deviceId) " +
                                    "GROUP BY Tree.Id";

            //? Check if device exist in DB
            cmd.Parameters.Clear();
            // A null id is looked up as the empty string, matching how CreateDeviceIfNotExist
            // stores it.
            cmd.Parameters.AddWithValue("@deviceId", importXLSDevice.DeviceId ?? string.Empty);
            importXLSManager.ExecuteNonQuery(cmd, selectCommandToGetAllIteratedDevicesfromDb);

            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    try
                    {
                        // Reader indexes follow the SELECT column order, and NULL columns become
                        // empty strings through DBNull.ToString.
                        importXLSDeviceExistInDb = new ImportXLSDevice
                        {
                            DeviceId = reader[0].ToString(),
                            DeviceName = reader[1].ToString(),
                            DeviceManufacturer = reader[2].ToString(),
                            DeviceAutoprocedure = reader[3].ToString(),
                            DeviceCycle = reader[4].ToString(),
                            DeviceModel = reader[5].ToString(),
                            DeviceSerialNumer = reader[6].ToString(),
                            DeviceYearOfProduction = reader[7].ToString(),
                            DeviceClass = reader[8].ToString(),
                            DeviceVoltage = reader[9].ToString(),
                            DeviceTension = reader[10].ToString(),
                            DevicePower = reader[11].ToString(),
                            DeviceDescription = reader[12].ToString(),
                            DeviceDescription1 = reader[13].ToString(),
                            DeviceDescription2 = reader[14].ToString(),
                            DeviceDescription3 = reader[15].ToString(),
                        };
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "", true);
                    }
                }
            }

            return importXLSDeviceExistInDb;
        }
    }
}
