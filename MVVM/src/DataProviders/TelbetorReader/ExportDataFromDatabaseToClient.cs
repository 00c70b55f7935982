/*
 * Copies data into a new SQLite file: any existing file at the target path is deleted, the Tree,
 * Tests and Config tables are created, and then they are filled. ExportClient drives the order. It
 * opens the target connection into _sqlConnection, which every create and insert step writes
 * through, and disposes it at the end. Tree rows are read from the PATDB file through GetTreeValue
 * and GetTreeDetailsValues, and GetValueTreeDetails spreads their detail keys over the fixed Value
 * columns. Tests, values and config come from the DatabaseConnection controllers. Each step logs
 * its own exception and resets the cursor, so later steps still run after an earlier one fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Database;
using Domain.Client;
using Helpers;
using Helpers.ExtensionMethod;

namespace MVVM.DataProviders.TelbetorReader
{
	/// <summary>
	/// Instances keep state between calls: the export connection, the PATDB connection and the
	/// canCreate flag.
	/// </summary>
	public class ExportDataFromDatabaseToClient : DatabaseController
	{
		#region Fields

		/// <summary>
		/// Set to false when an existing export file cannot be deleted. Nothing here sets it back
		/// to true, so later ExportClient calls on the same instance return false without writing.
		/// </summary>
		private bool canCreate = true;
		/// <summary>
		/// Connection to the export file. It must be opened by ExportClient before any Create* or
		/// InsertDataTo* method runs, because they all write through it.
		/// </summary>
		private SQLiteConnection _sqlConnection;
		/// <summary>
		/// Reassigned by every PATDB read, and each read disposes it when its using block ends, so
		/// it holds no open connection between calls.
		/// </summary>
		private SQLiteConnection _sqlitePatDbConnection;
		#endregion

		#region Publiс methods

		/// <summary>
		/// Export database to Client file
		/// </summary>
		public bool ExportClient(string path)
		{
			// The old file is removed first because CREATE TABLE fails on a file that already has
			// these tables.
			try
			{
				if (File.Exists(path))
					File.Delete(path);
			}
			catch (Exception e)
			{
				Logger.LogError(e);
				canCreate = false;
			}

			// Tables are created before any rows are inserted. Each step logs and swallows its own
			// exception; true is returned only when the file could be deleted and the Tree rows
			// were written.
			if (canCreate)
			{
				// The wait cursor is restored at the end of the export or in any step's catch
				// block.
				Cursor.Current = Cursors.WaitCursor;
				_sqlConnection = EstablishConnectionWithClientFile(path);
				// The tables must exist before the insert methods run. If creating one fails, only
				// the logged error remains and its inserts fail later.
				CreateTreeTable();
				CreateTestTable();
				CreateConfigTable();
				var stopWatch = Stopwatch.StartNew();
				// Only the Tree insert decides the return value. Failures in the Tests or Config
				// steps are logged but still give true.
				bool treeExported = InsertDataToTableTree();
				InsertDataToTableTests();
				stopWatch.Stop();
				var time = stopWatch.ElapsedMilliseconds;
				// Config is written last, after both data tables.
				InsertDataToTableConfig();

				DisposeConnection(_sqlConnection);
				Cursor.Current = Cursors.Default;

				return treeExported;
			}

			return false;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Create tablle Tree
		/// </summary>
		private void CreateTreeTable()
		{
			try
			{
				// TRE_Value12 is the only value column declared DateTime. TRE_XMLData is not
				// filled by InsertDataToTableTree and stays null.
				using (var command = new SQLiteCommand("CREATE TABLE `Tree` " +
				                                       "(TREk_1_ID INTEGER PRIMARY KEY," +
				                                       "TRE_ParentID INTEGER," +
				                                       "TRE_ShortName TEXT," +
				                                       "TRE_ElementType INT," +
				                                       "TRE_Index INT," +
				                                       "TRE_Name TEXT," +
				                                       "TRE_State INT," +
				                                       "TRE_Value1 TEXT," +
				                                       "TRE_Value2 TEXT," +
				                                       "TRE_Value3 TEXT," +
				                                       "TRE_Value4 TEXT," +
				                                       "TRE_Value5 TEXT," +
				                                       "TRE_Value6 TEXT," +
				                                       "TRE_Value7 TEXT," +
				                                       "TRE_Value8 TEXT," +
				                                       "TRE_Value9 TEXT," +
				                                       "TRE_Value10 TEXT," +
				                                       "TRE_Value11 TEXT," +
				                                       "TRE_Value12 DateTime," +
				                                       "TRE_Value13 TEXT," +
				                                       "TRE_Value14 TEXT," +
				                                       "TRE_Value15 TEXT," +
				                                       "TRE_Value16 TEXT," +
				                                       "TRE_Value17 TEXT," +
				                                       "TRE_XMLData TEXT)", _sqlConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}
		}

		/// <summary>
		/// Create table Test
		/// </summary>
		private void CreateTestTable()
		{
			try
			{
				// TES_Evaluate defaults to 0. TES_Method and TES_NetType are not in the insert
				// used by InsertDataToTableTests, so they stay null.
				using (var command = new SQLiteCommand("CREATE TABLE `Tests` " +
				                                       "(TESk_1_ID INTEGER PRIMARY KEY," +
				                                       "TRE_ID INTEGER," +
				                                       "TES_DateTime DateTime," +
				                                       "TES_Evaluate INT DEFAULT 0," +
				                                       "TES_Meter TEXT," +
				                                       "TES_Inspector TEXT," +
				                                       "TES_Description TEXT," +
				                                       "TES_Method TEXT," +
				                                       "TES_NetType TEXT," +
				                                       "TES_TestList TEXT)", _sqlConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}
		}

		/// <summary>
		/// Create table Config
		/// </summary>
		private void CreateConfigTable()
		{
			try
			{
				using (var command = new SQLiteCommand("CREATE TABLE `Config` " +
				                                       "(CONk_1_ID INTEGER PRIMARY KEY," +
				                                       "CON_Key TEXT," +
				                                       "CON_Value TEXT)", _sqlConnection))
				{
					command.ExecuteNonQuery();
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}
		}

		/// <summary>
		/// Insert data to table Tree; true when the rows were written
		/// </summary>
		private bool InsertDataToTableTree()
		{
			try
			{
				using (DatabaseConnection db = new DatabaseConnection())
				{
					var manager = db.DbClient.ClientControllerManager;
					// Reads every node from the PATDB TREE table into memory before writing
					// anything.
					var listOfTree = GetTreeValue();
					// All Tree inserts run in one transaction. If any insert throws, Commit is
					// skipped and the method returns false, so ExportClient reports failure.
					var transaction = _sqlConnection.BeginTransaction();
				
					for (var i = 0; i < listOfTree.Count; i++)
					{
						var id = listOfTree[i].Id;
						// Opens a new PATDB connection and queries TreeDetails once for each node.
						var treeDetailsValue = GetTreeDetailsValues(id);
						using (var command = new SQLiteCommand(_sqlConnection))
						{
							command.CommandText += "INSERT INTO Tree (TREk_1_ID,TRE_ParentID, TRE_ShortName,TRE_ElementType,TRE_Index,TRE_Name,TRE_State,TRE_Value1,TRE_Value2,TRE_Value3,TRE_Value4,TRE_Value5,TRE_Value6,TRE_Value7,TRE_Value8,TRE_Value9,TRE_Value10,TRE_Value11,TRE_Value12,TRE_Value13,TRE_Value14,TRE_Value15,TRE_Value16,TRE_Value17)" +
							                       "VALUES(@id, @parentId,@shortName,@typ,@treeIndex,@name,@state,@value1,@value2,@value3,@value4,@value5,@value6,@value7,@value8,@value9,@value10,@value11,@value12,@value13,@value14,@value15,@value16,@value17)";

							command.Parameters.Add(new SQLiteParameter("@id", listOfTree[i].Id));
							// A node without a parent is stored with parent id -1.
							command.Parameters.Add(new SQLiteParameter("@parentId", !listOfTree[i].ParentId.HasValue ? -1 : listOfTree[i].ParentId));
							command.Parameters.Add(new SQLiteParameter("@shortName", listOfTree[i].ShortName));
							command.Parameters.Add(new SQLiteParameter("@typ", listOfTree[i].Type));
							command.Parameters.Add(new SQLiteParameter("@treeIndex", listOfTree[i].TreeIndex));
							command.Parameters.Add(new SQLiteParameter("@name", listOfTree[i].Name));
							command.Parameters.Add(new SQLiteParameter("@state", listOfTree[i].State));
							// Each number is cast to the detail enum that matches this node's
							// type, and the enum member's name is the TreeDetails key whose value
							// fills the column. Value1 to Value11 use 7 to 17 and Value13 to
							// Value17 use 19 to 23, while Value12 is looked up with 100.
							command.Parameters.Add(new SQLiteParameter("@value1", GetValueTreeDetails(7, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value2", GetValueTreeDetails(8, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value3", GetValueTreeDetails(9, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value4", GetValueTreeDetails(10, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value5", GetValueTreeDetails(11, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value6", GetValueTreeDetails(12, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value7", GetValueTreeDetails(13, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value8", GetValueTreeDetails(14, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value9", GetValueTreeDetails(15, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value10", GetValueTreeDetails(16, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value11", GetValueTreeDetails(17, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value12", GetValueTreeDetails(100, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value13", GetValueTreeDetails(19, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value14", GetValueTreeDetails(20, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value15", GetValueTreeDetails(21, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value16", GetValueTreeDetails(22, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							command.Parameters.Add(new SQLiteParameter("@value17", GetValueTreeDetails(23, treeDetailsValue, (DataTypes.Enums.TREE_TYPES)listOfTree[i].Type)));
							// Each command must join the transaction, or it would run outside the
							// batch being committed.
							command.Transaction = transaction;

							command.ExecuteNonQuery();
						}
					}
					// Reached only when every row has been inserted.
					transaction.Commit();
				}
				return true;
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
				return false;
			}
		}

		/// <summary>
		/// Insert the tests into table Tests and their values into one table per value type, named
		/// like VALUE_TYPES, with a column for each detail key.
		/// </summary>
		private void InsertDataToTableTests()
		{
			try
			{
				using (DatabaseConnection db = new DatabaseConnection())
				using (var command = new SQLiteCommand(_sqlConnection))
				{
					var manager = db.DbClient.ClientControllerManager;
					var settings = DatabaseConnection.DbSettings.SettingsControllerManager;
					// Values, their details and the tests are all loaded fully before any table is
					// written.
					var values = manager.ValueControllers.GetValues().ToList();
					var details = manager.ValueDetailsControllers.GetValueDetails().ToList();
					// The tests are numbered in date order, the order the import reads them in: it
					// takes a test only when it is newer than the last one it stored.
					var tests = manager.TestControllers.GetTests().ToList().OrderBy(x => x.TestDate).ToList();
					// Creates one table for each distinct value type, named by casting the type to
					// VALUE_TYPES. A number that is not a defined member names the table with its
					// digits.
					foreach (var group in values.GroupBy(x => x.Type))
					{
						// The columns are the distinct detail keys of any value in this group, in
						// first-seen order. A group whose values have no details gets only
						// VALk_1_ID and TES_ID.
						var keys = details.Where(d => group.Any(v => v.Id == d.ValueId)).Select(d => d.Key).Distinct().ToList();
						// Key names are placed in the SQL inside backticks, not as parameters, so
						// each key becomes a TEXT column name.
						ExecuteNonQuery(command, $"CREATE TABLE `{(DataTypes.Enums.VALUE_TYPES)group.Key}` (VALk_1_ID INTEGER PRIMARY KEY, TES_ID INTEGER{string.Concat(keys.Select(k => $", `{k}` TEXT"))})");
						foreach (var value in group)
						{
							// The same command object is reused for every row, so its parameters
							// are cleared before new ones are added.
							command.Parameters.Clear();
							command.Parameters.AddWithValue("@p0", value.Id);
							// TES_ID holds the test's 1-based position in the date-sorted list,
							// not its database Id. For example, a value of the third-oldest test
							// gets 3, and a value whose test is absent gets 0, because FindIndex
							// returns -1.
							command.Parameters.AddWithValue("@p1", tests.FindIndex(x => x.Id == value.TestId) + 1);
							for (int i = 0; i < keys.Count; i++)
								command.Parameters.AddWithValue("@p" + (i + 2), details.FirstOrDefault(d => d.ValueId == value.Id && d.Key == keys[i])?.Value);
							ExecuteNonQuery(command, $"INSERT INTO `{(DataTypes.Enums.VALUE_TYPES)group.Key}` (VALk_1_ID, TES_ID{string.Concat(keys.Select(k => $", `{k}`"))}) " +
								$"VALUES (@p0, @p1{string.Concat(keys.Select((k, i) => $", @p{i + 2}"))})");
						}
					}

					// Tests are written after all value tables, with the same numbering that the
					// value rows used for TES_ID.
					foreach (var test in tests)
					{
						var meter = settings.MeterControllers.GetMeterById(test.MeterId);
						command.Parameters.Clear();
						// The primary key is the position plus one, which matches the TES_ID
						// written for that test's values above.
						command.Parameters.AddWithValue("@p0", tests.IndexOf(test) + 1);
						command.Parameters.AddWithValue("@p1", test.TreeId);
						command.Parameters.AddWithValue("@p2", test.TestDate);
						command.Parameters.AddWithValue("@p3", test.Evaluation);
						// Stored as "Name (SerialNo)", or as an empty string when no meter is
						// found.
						command.Parameters.AddWithValue("@p4", meter == null ? string.Empty : $"{meter.Name} ({meter.SerialNo})");
						command.Parameters.AddWithValue("@p5", settings.PersonControllers.GetPersonById(test.InspectorId)?.Name ?? string.Empty);
						command.Parameters.AddWithValue("@p6", test.Description);
						// Lists the type name of each of this test's values, each followed by a
						// semicolon. For example, values of types A and B give "A;B;", and a test
						// with no values gives an empty string.
						command.Parameters.AddWithValue("@p7", string.Concat(values.Where(v => v.TestId == test.Id).Select(v => (DataTypes.Enums.VALUE_TYPES)v.Type + ";")));
						ExecuteNonQuery(command, "INSERT INTO Tests (TESk_1_ID, TRE_ID, TES_DateTime, TES_Evaluate, TES_Meter, TES_Inspector, TES_Description, TES_TestList) " +
							"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)");
					}
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}
		}

		private DataTable GetTreeDetailsFromDb(int id)
		{
			var dt = new DataTable();
			var sqlString = "select * from TreeDetails Where TreeId = @treeId";
			using (_sqlConnection = EstablishConnectionWithPATDBFile())
			using (var Command = new SQLiteCommand(sqlString, _sqlConnection))
			{
				Command.Parameters.Add(new SQLiteParameter("@treeId", id));
				var adapter = new SQLiteDataAdapter(Command);
				adapter.Fill(dt);
			}
			return dt;
		}

		public List<Tree> GetTreeValue()
		{
			// Reads every row of the PATDB TREE table in the order SQLite returns it, since the
			// query has no ORDER BY.
			var treeList = new List<Tree>();

			using (_sqlitePatDbConnection = EstablishConnectionWithPATDBFile())
			using (var command = _sqlitePatDbConnection.CreateCommand())
			{
				command.CommandText = "SELECT Id, ParentId, Type, Name, ShortName, TreeIndex, State FROM TREE";

				var reader = command.ExecuteReader();

				while (reader.Read())
				{
					// A blank ParentId, TreeIndex or State becomes null through GetValueOrNull. Id
					// and Type are converted directly, so a DBNull or non-numeric value throws
					// and ends the whole export of the tree.
					var tree = new Tree
					{
						Id = Convert.ToInt32(reader["Id"]),
						ParentId = reader["ParentId"].ToString().GetValueOrNull<int>(),
						Type = Convert.ToInt32(reader["Type"]),
						Name = reader["Name"].ToString(),
						ShortName = reader["ShortName"].ToString(),
						TreeIndex = reader["TreeIndex"].ToString().GetValueOrNull<int>(),
						State = reader["State"].ToString().GetValueOrNull<int>()

					};
					treeList.Add(tree);
				}
			}

			return treeList;
		}

		/// <summary>
		/// Get the value from the table TreeDetails
		/// </summary>
		public List<TreeDetails> GetTreeDetailsValues(int treeId)
		{
			// Every column except the ids is read with ToString, so a null Value becomes an empty
			// string.
			var treeList = new List<TreeDetails>();

			// Each call opens and disposes its own PATDB connection. During the Tree export this
			// happens once for each node.
			using (_sqlitePatDbConnection = EstablishConnectionWithPATDBFile())
			using (var command = _sqlitePatDbConnection.CreateCommand())
			{
				command.CommandText = "SELECT Id, TreeId, Key, Value FROM TreeDetails WHERE TreeId = @treeId";
				command.Parameters.Add(new SQLiteParameter("@treeId", treeId));

				var reader = command.ExecuteReader();

				while (reader.Read())
				{
					var tree = new TreeDetails
					{
						Id = Convert.ToInt32(reader["Id"]),
						TreeId = Convert.ToInt32(reader["TreeId"]),
						Key = reader["Key"].ToString(),
						Value = reader["Value"].ToString()
					};
					treeList.Add(tree);
				}
			}

			return treeList;
		}

		private SQLiteConnection CreatePATDBConnection()
		{
			SQLiteConnection connection = null;
			using (connection = _sqlitePatDbConnection = EstablishConnectionWithPATDBFile())
				return connection;
		}

		/// <summary>
		/// Get value a Name
		/// </summary>
		/// <returns>Name</returns>
		public string GetName()
		{
			// Reads the Name of tree node 1 from the application database. Any exception during
			// the lookup is logged and the empty string is returned.
			var name = string.Empty;

			try
			{
				using (var db = new DatabaseConnection())
				{
					name = db.DbClient.ClientControllerManager.TreeControllers.GetTreeById(1).Name.ToString();
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}

			return name;
		}

		/// <summary>
		/// Get value a ShortName
		/// </summary>
		/// <returns>ShortName</returns>
		public string GetShortName()
		{
			// Same lookup as GetName, but returns the ShortName of tree node 1, or the empty
			// string after a logged exception.
			var shortname = string.Empty;

			try
			{
				using (var db = new DatabaseConnection())
				{
					shortname = db.DbClient.ClientControllerManager.TreeControllers.GetTreeById(1).ShortName.ToString();
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}

			return shortname;
		}

		/// <summary>
		/// Insert the value into the table Config
		/// </summary>
		private void InsertDataToTableConfig()
		{
			try
			{
				using (var db = new DatabaseConnection())
				{
					// When the application database has no config rows, two default rows with ids
					// 1 and 2 are written. Otherwise every config row is copied with its own Id.
					var resultConfig = db.DbClient.ClientControllerManager.ConfigControllers.GetConfig().ToArray();
					if (resultConfig.Length == 0)
					{
						using (var command = new SQLiteCommand(_sqlConnection))
						{
							command.CommandText = "INSERT INTO Config (CONk_1_ID,CON_Key,CON_Value) VALUES (@id,@key,@value)";
							command.Parameters.Add(new SQLiteParameter("@id", 1));
							command.Parameters.Add(new SQLiteParameter("@key", "FileVersion"));
							command.Parameters.Add(new SQLiteParameter("@value", "2"));

							command.ExecuteNonQuery();

							// Parameters are cleared so the second row's @id, @key and @value
							// replace the first row's instead of being added next to them.
							command.Parameters.Clear();
							command.CommandText = "INSERT INTO Config (CONk_1_ID,CON_Key,CON_Value) VALUES (@id,@key,@value)";
							command.Parameters.Add(new SQLiteParameter("@id", 2));
							command.Parameters.Add(new SQLiteParameter("@key", "FileModel"));
							command.Parameters.Add(new SQLiteParameter("@value", "PAT-8xx"));

							command.ExecuteNonQuery();
						}

						GC.Collect();
						GC.WaitForPendingFinalizers();
					}
					else
					{
						for (var i = 0; i < resultConfig.Length; i++)
						{
							using (var command = new SQLiteCommand(_sqlConnection))
							{
								command.CommandText = "INSERT INTO Config (CONk_1_ID,CON_Key,CON_Value) VALUES (@id,@key,@value)";
								// Ids are copied unchanged. Two config rows with the same Id break
								// the primary key, the exception is caught below, and the rows
								// after it are not written.
								command.Parameters.Add(new SQLiteParameter("@id", resultConfig[i].Id));
								command.Parameters.Add(new SQLiteParameter("@key", resultConfig[i].TypeOfSettings));
								command.Parameters.Add(new SQLiteParameter("@value", resultConfig[i].ValueOfSettings));

								command.ExecuteNonQuery();
							}

							GC.Collect();
							GC.WaitForPendingFinalizers();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogError(exception);
			}
		}

		/// <summary>
		/// Get the value from tree details
		/// </summary>
		/// <param name="enumValue">Enum value</param>
		/// <param name="treeDetails">All entries in the table TreeDetails</param>
		/// <param name="type">All entries in the table Tree</param>
		private string GetValueTreeDetails(int enumValue, List<TreeDetails> treeDetails, DataTypes.Enums.TREE_TYPES type)
		{
			// Picks the detail enum by node type: DEVICE uses the device enum, CLIENT the client
			// enum, and every other type the localization enum. The chosen member's name is
			// matched against the detail Key. A number that is not a defined member turns into its
			// own digits, so the key would have to be that text.
			TreeDetails treeDetail = null;

			if (type == DataTypes.Enums.TREE_TYPES.DEVICE)
			{
				var enumName = (DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES)enumValue;
				treeDetail = treeDetails.AsParallel().Where(x => x.Key == enumName.ToString()).FirstOrDefault() ?? null;
			}
			else
				if (type == DataTypes.Enums.TREE_TYPES.CLIENT)
			{
				var enumName = (DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES)enumValue;
				treeDetail = treeDetails.AsParallel().Where(x => x.Key == enumName.ToString()).FirstOrDefault() ?? null;
			}
			else
			{
				var enumName = (DataTypes.Enums.TREE_DETAILS_LOCALIZATION_TYPES)enumValue;
				treeDetail = treeDetails.AsParallel().Where(x => x.Key == enumName.ToString()).FirstOrDefault() ?? null;
				// The detail holds the contact person's id; the meter gets the name.
				if (enumName == DataTypes.Enums.TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON && treeDetail != null && int.TryParse(treeDetail.Value, out int personId))
					return DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(personId)?.Name ?? string.Empty;
			}

			// A key this node has no detail for gives an empty column value, not null.
			if (treeDetail == null)
				return String.Empty;

			return treeDetail.Value;
		}

		#endregion


	}
}
