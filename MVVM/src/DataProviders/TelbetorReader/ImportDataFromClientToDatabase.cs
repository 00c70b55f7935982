/*
 * Copies the contents of one or more client SQLite files into per-client database files. For each
 * path it opens the source, finds its client entry, picks or creates the target file and registers
 * the client, then walks the source Tree table from the roots down. Each tree element is matched
 * or inserted in the target Tree, its short name and name are length-checked and possibly
 * rewritten, and its detail columns are validated and stored as key/value TreeDetails rows. Test
 * rows under type-2 elements become Test, Value and ValueDetails rows. Config is copied once, and
 * all target writes of one import share one transaction.
 */
namespace MVVM.DataProviders.TelbetorReader
{
	using DataTypes;
	using DataTypes.Enums;
	using MeterDatabaseSchemaTypes = DataTypes.MeterDatabaseSchemaTypes;
	using Database;
	using Domain.Settings;
	using Helpers;
	using Helpers.ExtensionMethod;
	using Helpers.Parsers;
	using LangDictionary.Properties;
	using Managers;
	using MVVM.ExcelImport;
	using MVVM.Validations;
	using MVVM.WindowService;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Data.SQLite;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using MVVM.ExcelModel;

	/// <summary>
	/// Holds two connections at once: the source client file being read and the target file being
	/// written. ImportValues reaches the target through the field rather than through a parameter,
	/// so both must stay open for the whole import.
	/// </summary>
	public class ImportDataFromClientToDatabase : ImportDataExtension
	{
		/// <summary>
		/// The source client file currently being imported; it is replaced for each constructor
		/// path and disposed again at the end of BeginImportToEachTable.
		/// </summary>
		private SQLiteConnection _sqliteConnectionToMeterClient = null;
		/// <summary>
		/// The target file named by Constants.ClientIdName; it is opened per import in
		/// BeginImportToEachTable, and ImportValues begins its transactions on it.
		/// </summary>
		private SQLiteConnection _sqliteConnectionToPatAnalizeClient = null;

		private List<Domain.Client.Value> _values = new List<Domain.Client.Value>();
		private List<Tuple<int, int?, int>> treeIdContainer;
		private List<Domain.Client.TreeDetails> treeDetails;
		/// <summary>
		/// Collects replaced short names during one import; it is recreated at the start of
		/// ImportTreeAndConfigTable, so it only holds lines from the current client.
		/// </summary>
		private Notepad notepad;

		/// <summary>
		/// Length and value validators; throughout this class an Examine call that returns true is
		/// treated as a rejected value.
		/// </summary>
		private DeviceFieldValidation deviceFieldValidation = new DeviceFieldValidation();
		private ClientFieldValidation clientFieldValidation = new ClientFieldValidation();
		private ValidatorManager validatorManager = new ValidatorManager();
		private LocalizationFieldValidation localizationFieldValidation = new LocalizationFieldValidation();

		/// <summary>
		/// The whole import runs from the constructor: paths are handled in order, and each one
		/// replaces the previous source connection before CreateNewDatabase reads from it.
		/// Exceptions inside CreateNewDatabase are caught there, so later paths are still
		/// processed. With no paths nothing runs and DataImportedCorrectly stays false.
		/// </summary>
		public ImportDataFromClientToDatabase(params string[] pathsToClients)
		{
			for (int i = 0; i < pathsToClients.Count(); i++)
			{
				DisposeConnection(_sqliteConnectionToMeterClient);
				_sqliteConnectionToMeterClient = EstablishConnectionWithClientFile(pathsToClients[i]);
				CreateNewDatabase(pathsToClients[i]);
			}
		}

		/// <summary>
		/// Set to true only at the end of BeginImportToEachTable and never reset here, so with
		/// several paths it reports that at least one import reached its end.
		/// </summary>
		public bool DataImportedCorrectly { get; set; }

		/// <summary>
		/// Removes every entry whose TreeId matches; the lambda parameter shadows the field name
		/// but stands for each list element.
		/// </summary>
		private void RemoveTreeDetailsOnTreeID(int treeId)
		{
			treeDetails.RemoveAll(treeDetails => treeDetails.TreeId == treeId);
		}

		/// <summary>
		/// Finds which client the source file holds and which target file receives it, then starts
		/// the import. Constants.ClientIdName is shared state: it is cleared first and, on success,
		/// holds the target file name that BeginImportToEachTable opens.
		/// </summary>
		private void CreateNewDatabase(string pathToClient)
		{
			var isClientNameWrong = false;
			ImportClient importClient = null;
			ClientIdManager clientIdManager = new ClientIdManager();

			try
			{
				clientIdManager.ExistedClientIdInDirectory();
				using (SQLiteCommand _sqliteCommand = _sqliteConnectionToMeterClient.CreateCommand())
				{
					// Cleared so that a failed import does not leave the previous client's file
					// name in place.
					Constants.ClientIdName = "";
					// Selects the short name and name of every row whose element type is the
					// client type, sorted by short name.
					_sqliteCommand.CommandText = string.Format($"SELECT {MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_ShortName.ToString()}, {MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_Name.ToString()}"
																							+ $" FROM Tree WHERE {MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_ElementType.ToString()} = '{((int)TREE_TYPES.CLIENT).ToString()}'"
																							+ $" ORDER BY {MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_ShortName.ToString()} ");

					_sqliteCommand.CommandType = CommandType.Text;
					DataTable table = new DataTable();
					using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(_sqliteCommand))
					{
						adapter.Fill(table);
					}

					SQLiteDataReader reader = _sqliteCommand.ExecuteReader();
					// Each row overwrites importClient, so with several client rows the last in
					// short-name order wins; with none, importClient stays null and the ClientId
					// access below throws into the catch.
					while (reader.Read())
					{
						importClient = new ImportClient
						{
							ClientId = Convert.ToString(reader[MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_ShortName.ToString()]),
							ClientName = Convert.ToString(reader[MeterDatabaseSchemaTypes.METER_TREE_TYPES.TRE_Name.ToString()]),
						};
					}
				}

				// An empty short name, or one whose length ExamineShortName rejects, stops this
				// path after a warning and no import runs.
				if (importClient.ClientId == string.Empty)
				{
					isClientNameWrong = true;
					MessagePopupWindow wrongFileFormatWindow = new MessagePopupWindow(Resource.Warning, $"{Resource.WrongFileFormat} {importClient.ClientId}");
					wrongFileFormatWindow.ShowDialog();
				}
				else if (clientFieldValidation.ExamineShortName(importClient.ClientId.Length))
				{
					isClientNameWrong = true;
					MessagePopupWindow wrongFileFormatWindow = new MessagePopupWindow(Resource.Warning, $"{Resource.WrongFileFormat} {importClient.ClientId}");
					wrongFileFormatWindow.ShowDialog();
				}

				if (!isClientNameWrong)
				{
					// An empty path means the client is not registered yet: a new target file name
					// is built and a Tree entry for the client is added through
					// DatabaseConnection.
					if (clientIdManager.GetPath(importClient.ClientId) == string.Empty)
					{
						// The name joins the cleaned short name, an underscore, the cleaned text
						// of the current local time and the client file extension, so imports of
						// new clients at different times get different names.
						Constants.ClientIdName = $"{importClient.ClientId.RemoveSpecialCharacters()}_{DateTime.Now.ToString().RemoveSpecialCharactersInDate()}{Constants.ClientFileExtension}";

						Domain.Client.Tree tree = new Domain.Client.Tree
						{
							ShortName = importClient.ClientId,
							Name = importClient.ClientName
						};

						using (DatabaseConnection database = new DatabaseConnection())
						{
							database.DbClient.ClientControllerManager.TreeControllers.AddTree(tree);
						}

						// Records the new client id with its file name in this manager's mapping.
						clientIdManager.clientIdWithPath.Add(importClient.ClientId, Constants.ClientIdName);
					}
					else
						Constants.ClientIdName = new FileInfo(clientIdManager.GetPath(importClient.ClientId)).Name;

					// Stores the client identity in fields that the import steps run next can
					// read.
					_clientId = importClient.ClientId;
					_clientName = importClient.ClientName;
					BeginImportToEachTable();
				}
			}
			catch (Exception e)
			{
				// Any exception from the query, validation, registration or the import itself
				// lands here and is not rethrown, so the constructor continues with the next path.
				Logger.LogError(e, "", true);

				MessagePopupWindow wrongFileFormatWindow = new MessagePopupWindow(Resource.Warning, $"{Resource.WrongFileFormat}");
				wrongFileFormatWindow.ShowDialog();
			}
		}

		/// <summary>
		/// Runs one import against the target file: open it, copy tree and config in one
		/// transaction, report counts and renamed short names, then close both files. notepad is
		/// created inside ImportTreeAndConfigTable, so that call must come before the
		/// IsMessageInNotepad check.
		/// </summary>
		private void BeginImportToEachTable()
		{
			DisposeConnection(_sqliteConnectionToPatAnalizeClient);
			// The file path is the configured client directory joined with the file name
			// CreateNewDatabase left in Constants.ClientIdName.
			_sqliteConnectionToPatAnalizeClient = EstablishConnectionWithClientFile(Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName);
			// Each value's transaction in ImportValues becomes a savepoint inside the import's own.
			_sqliteConnectionToPatAnalizeClient.Flags |= SQLiteConnectionFlags.AllowNestedTransactions;

			ImportTreeAndConfigTable();
			DisplayImportCountings();

			// The notepad is shown only when at least one short name was replaced during this
			// import.
			if (notepad.IsMessageInNotepad)
				notepad.SaveAndDisplay();

			// If any earlier step throws, these lines are skipped and the exception reaches
			// CreateNewDatabase's catch, so DataImportedCorrectly is set only after a complete
			// import.
			DisposeConnection(_sqliteConnectionToMeterClient);
			DataImportedCorrectly = true;
			DisposeConnection(_sqliteConnectionToPatAnalizeClient);
			Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// All tree and config writes share one transaction on the target connection; Commit runs
		/// only after both steps succeed, and an exception leaves it uncommitted, so disposal rolls
		/// it back. The first command reads the source file while the second writes the target.
		/// </summary>
		private void ImportTreeAndConfigTable()
		{
			notepad = new Notepad();
			using (SQLiteCommand _sqliteCommand = _sqliteConnectionToMeterClient.CreateCommand())
			using (SQLiteCommand patAnalizeCommand = _sqliteConnectionToPatAnalizeClient.CreateCommand())
			using (SQLiteTransaction transaction = _sqliteConnectionToPatAnalizeClient.BeginTransaction())
			{
				//Dodanie odpowiednio Tree, TreeDetails, Test, Value, ValueDetails
				ImportTreeElements(_sqliteCommand, patAnalizeCommand, -1, -1);
				// Config is copied after the tree so that it is written inside the same
				// transaction.
				ImportConfigElements(_sqliteCommand, patAnalizeCommand);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Importuje pozycje z bazy klienta do bazy PAT Analyzer
		/// </summary>
		private void ImportTreeElements(SQLiteCommand cmd, SQLiteCommand patAnalizeCommand, int meterTreeParentId, int patAnalizeParentTreeId)
		{
			// Recursively copies one level of the source Tree: the children of meterTreeParentId
			// are matched to or created under patAnalizeParentTreeId, validated, given their
			// details, and then descended into. The first call passes -1 for both, meaning the
			// source root level and a target entry with no parent. Example: a client holding an
			// object holding a device is handled by three nested calls, and the device row then
			// calls ImportTest. The same two commands are reused at every depth, so each statement
			// sets CommandText again before running.
			int meterTreeId = 0;
			int patAnalizeTreeId = 0;
			int type = 0;
			string shortName = string.Empty;
			string name = string.Empty;

			// Empty TRE_Value12 cells of these children are turned into NULL in the source file
			// itself before they are read, so the import writes to the source as well.
			cmd.CommandText = "Update Tree set TRE_Value12 = NULL Where TRE_ParentID = '" + meterTreeParentId + "' And TRE_Value12 = ''";
			cmd.CommandType = CommandType.Text;
			cmd.ExecuteNonQuery();

			cmd.CommandText = "SELECT * FROM Tree WHERE TRE_ParentID = '" + meterTreeParentId + "'";
			cmd.CommandType = CommandType.Text;

			DataTable table = new DataTable();
			table.RowChanged += MeterTrees_RowChanged;

			using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
			{
				// With FillError continuing, rows that fail conversion are skipped instead of
				// aborting the fill.
				adapter.FillError += DataReader_FillError;
				adapter.Fill(table);
			}

			for (int i = 0; i < table.Rows.Count; i++)
			{
				meterTreeId = Convert.ToInt32(table.Rows[i]["TREk_1_ID"]);
				shortName = Convert.ToString(table.Rows[i]["TRE_ShortName"]);
				name = Convert.ToString(table.Rows[i]["TRE_Name"]);
				type = Convert.ToInt32(table.Rows[i]["TRE_ElementType"]);

				DataTable dataTable = new DataTable();
				// Below the root, a target element matches when it has the same parent id, short
				// name and type as the source row.
				patAnalizeCommand.CommandText = "SELECT DISTINCT Id " +
											  "FROM Tree WHERE ParentId = '" + patAnalizeParentTreeId + "' And ShortName = @param1 And Type = @param2";

				// At the root level the match ignores the parent and the source type and looks
				// only for a type-0 entry with this short name.
				if (patAnalizeParentTreeId.Equals(-1))
				{
					patAnalizeCommand.CommandText = "SELECT DISTINCT Id " +
											  "FROM Tree WHERE Type = '0' And ShortName = @param1";
				}
				else
				{
					patAnalizeCommand.Parameters.AddWithValue("@param2", type);
				}

				patAnalizeCommand.CommandType = CommandType.Text;
				patAnalizeCommand.Parameters.AddWithValue("@param1", shortName);

				using (SQLiteDataReader reader = patAnalizeCommand.ExecuteReader())
				{
					dataTable.Load(reader);
				}

				int count = dataTable.Rows.Count;

				// No match inserts a new row (NULL parent at the root, TreeIndex and State 0); a
				// match keeps the first id found and only refreshes its Name.
				if (count == 0)
				{
					patAnalizeCommand.CommandType = CommandType.Text;
					patAnalizeCommand.CommandText = "INSERT INTO Tree(ParentId,Type,Name,ShortName,TreeIndex,State) VALUES(@param1,@param2,@param3,@param4,@param5,@param6);SELECT CAST(last_insert_rowid() as int)";
					if (patAnalizeParentTreeId.Equals(-1))
						patAnalizeCommand.Parameters.AddWithValue("@param1", null);
					else
						patAnalizeCommand.Parameters.AddWithValue("@param1", patAnalizeParentTreeId);
					patAnalizeCommand.Parameters.AddWithValue("@param2", type);
					patAnalizeCommand.Parameters.AddWithValue("@param3", name);
					patAnalizeCommand.Parameters.AddWithValue("@param4", shortName);
					patAnalizeCommand.Parameters.AddWithValue("@param5", 0);
					patAnalizeCommand.Parameters.AddWithValue("@param6", 0);
					// ExecuteScalar returns the result of the trailing SELECT, which is the id of
					// the row just inserted.
					patAnalizeTreeId = int.Parse(patAnalizeCommand.ExecuteScalar().ToString());
				}
				else
				{
					patAnalizeTreeId = Convert.ToInt32(dataTable.Rows[0]["Id"]);
					patAnalizeCommand.CommandType = CommandType.Text;
					patAnalizeCommand.CommandText = "Update Tree set Name = @param1 Where Id = @param2;";
					patAnalizeCommand.Parameters.AddWithValue("@param1", name);
					patAnalizeCommand.Parameters.AddWithValue("@param2", patAnalizeTreeId);
					patAnalizeCommand.ExecuteNonQuery();
				}


				// Starts as CORRECT; only a rejected short name or name moves it to a WITH_CHANGES
				// value, which triggers the rewrite below.
				TREE_VALIDATION_TYPES treeValidation = TREE_VALIDATION_TYPES.CORRECT;
				switch (EnumTools.ParseEnum<TREE_TYPES>(type))
				{
					case TREE_TYPES.CLIENT:
						// A rejected short name is replaced by one built from the first three
						// letters of a localized word and the target id, and the old and new names
						// are written to the notepad.
						if (clientFieldValidation.ExamineShortName(shortName.Length))
						{
							string before = shortName;
							shortName = CreateTreeShortName(patAnalizeTreeId, Resource.Client.Substring(0, 3));
							notepad.AddLine(before, shortName, TREE_TYPES.MAIN_TREE_ELEMENT);
							treeValidation = TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
						}

						// A name of rejected length is not shortened but cleared.
						if (clientFieldValidation.ExamineName(name.Length))
						{
							name = string.Empty;
							treeValidation = TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
						}
						break;

					case TREE_TYPES.DEVICE:
						if (deviceFieldValidation.ExamineShortName(shortName.Length))
						{
							string before = shortName;
							shortName = CreateTreeShortName(patAnalizeTreeId, Resource.Device.Substring(0, 3));
							notepad.AddLine(before, shortName, TREE_TYPES.DEVICE);
							treeValidation = TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
						}

						if (deviceFieldValidation.ExamineName(name.Length))
						{
							name = string.Empty;
							treeValidation = TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
						}
						break;

					// Objects are checked with the localization name rule for both the short name
					// and the name, and a change is marked as DEVICE_WITH_CHANGES.
					case TREE_TYPES.MAIN_TREE_ELEMENT:
						if (localizationFieldValidation.ExamineName(shortName.Length))
						{
							string before = shortName;
							shortName = CreateTreeShortName(patAnalizeTreeId, Resource.Object.Substring(0, 3));
							notepad.AddLine(before, shortName, TREE_TYPES.MAIN_TREE_ELEMENT);
							treeValidation = TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
						}

						if (localizationFieldValidation.ExamineName(name.Length))
						{
							name = string.Empty;
							treeValidation = TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
						}
						break;
				}

				// Any WITH_CHANGES result writes the adjusted name and short name over the values
				// stored above; the other results keep them.
				switch (treeValidation)
				{
					case TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES:
					case TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES:
					case TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES:
						patAnalizeCommand.CommandType = CommandType.Text;
						patAnalizeCommand.CommandText = "Update Tree set Name = @param1 , ShortName = @param2 Where Id = @param3";
						patAnalizeCommand.Parameters.AddWithValue("@param1", name);
						patAnalizeCommand.Parameters.AddWithValue("@param2", shortName);
						patAnalizeCommand.Parameters.AddWithValue("@param3", patAnalizeTreeId);
						patAnalizeCommand.ExecuteNonQuery();
						break;
					case TREE_VALIDATION_TYPES.CORRECT:
						break;
					case TREE_VALIDATION_TYPES.DEVICE:
						break;
					case TREE_VALIDATION_TYPES.LOCALIZATION:
						break;
				}

				// The validation result is passed on so ImportTreeDetails can count the element as
				// changed even when all its detail fields pass.
				ImportTreeDetails(table.Rows[i], patAnalizeCommand, patAnalizeTreeId, EnumTools.ParseEnum<TREE_TYPES>(type), treeValidation);

				// Types 0 and 1 have their child elements walked recursively and type 2 has its
				// tests imported; any other type ends here. The next level uses this row's source
				// id and the resolved target id as parents.
				if (type.Equals(1) || type.Equals(0))
				{
					ImportTreeElements(cmd, patAnalizeCommand, meterTreeId, patAnalizeTreeId);
					// Forces a full collection and waits for finalizers after each subtree or test
					// import, and once more before returning, so this runs once per such element.
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
				else if (type.Equals(2))
				{
					ImportTest(cmd, patAnalizeCommand, meterTreeId, patAnalizeTreeId);
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}

			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Obsługa wczytania parametrów konfiguracyjnych
		/// </summary>
		private void ImportConfigElements(SQLiteCommand meterCommand, SQLiteCommand patAnalizeCommand)
		{
			// Copies the source Config table into the target only while the target Config is still
			// empty; otherwise nothing is written, so a repeated import of the same client keeps
			// the existing settings. Source ids are kept, so each new target row has the Id of the
			// source row it came from.
			meterCommand.CommandType = CommandType.Text;
			meterCommand.CommandText = "SELECT * FROM Config";

			DataTable meterConfigTable = new DataTable();
			meterConfigTable.RowChanged += MeterTrees_RowChanged;

			using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(meterCommand))
			{
				adapter.FillError += DataReader_FillError;
				adapter.Fill(meterConfigTable);
			}

			patAnalizeCommand.CommandType = CommandType.Text;
			patAnalizeCommand.CommandText = "SELECT * FROM Config";

			DataTable patConfigTable = new DataTable();
			patConfigTable.RowChanged += MeterTrees_RowChanged;

			using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(patAnalizeCommand))
			{
				adapter.FillError += DataReader_FillError;
				adapter.Fill(patConfigTable);
			}

			if (patConfigTable.Rows.Count == 0)
			{
				for (int i = 0; i < meterConfigTable.Rows.Count; i++)
				{
					int id = Convert.ToInt32(meterConfigTable.Rows[i]["CONk_1_ID"]);
					string key = Convert.ToString(meterConfigTable.Rows[i]["CON_Key"]);
					string value = Convert.ToString(meterConfigTable.Rows[i]["CON_Value"]);

					patAnalizeCommand.CommandType = CommandType.Text;
					patAnalizeCommand.CommandText = "INSERT INTO Config(Id,TypeOfSettings,ValueOfSettings) VALUES (@id,@key,@value)";
					patAnalizeCommand.Parameters.AddWithValue("@id", id);
					patAnalizeCommand.Parameters.AddWithValue("@key", key);
					patAnalizeCommand.Parameters.AddWithValue("@value", value);
					patAnalizeCommand.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Setting Continue makes the adapter skip the row that raised the error and keep filling.
		/// </summary>
		private void DataReader_FillError(object sender, FillErrorEventArgs e)
		{
			e.Continue = true;
		}

		/// <summary>
		/// Maps a per-element result onto one of four counters; CORRECT, CLIENT_WITH_CHANGES and
		/// other values leave every counter unchanged.
		/// </summary>
		private void IncrementImportedDeviceAndObjectsCounter(TREE_VALIDATION_TYPES type)
		{
			switch (type)
			{
				case TREE_VALIDATION_TYPES.DEVICE:
					_importedDevices++;
					break;
				case TREE_VALIDATION_TYPES.LOCALIZATION:
					_importedLocalizations++;
					break;
				case TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES:
					_withChangesImportedDevices++;
					break;
				case TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES:
					_withChangesImportedLocalizations++;
					break;
			}

		}

		/// <summary>
		/// Obsługa wczytwania szczegółów pomiarów
		/// </summary>
		private void ImportTreeDetails(DataRow meterDataRow, SQLiteCommand patAnalizeCommand, int patTreeId, TREE_TYPES type, TREE_VALIDATION_TYPES validationResult)
		{
			// Writes the detail columns of one source row as TreeDetails key/value rows for the
			// target element and updates the import counters. Clients and objects share the
			// localization fields TRE_Value1 to TRE_Value5 plus a contact person in TRE_Value6;
			// devices use TRE_Value2 to TRE_Value17; other types write nothing. Each field is
			// checked on its own: a passing field is stored under its enum name, while a failing
			// one is left out and marks the element as changed.
			switch (type)
			{
				#region Lokalizacja
				case TREE_TYPES.MAIN_TREE_ELEMENT:
				case TREE_TYPES.CLIENT:
					bool treeDetailsValidationOnLocalizationChangeDetected = false;
					// ExamineTreeValidations is called with MAIN_TREE_ELEMENT for clients too, so
					// clients are checked with the localization limits.
					TREE_VALIDATION_TYPES treeDetailsValidationResult = ExamineTreeValidations(TREE_TYPES.MAIN_TREE_ELEMENT,
																						Convert.ToString(meterDataRow["TRE_Value1"]),
																						TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS,
																						TREE_DETAILS_DEVICE_TYPES.None,
																						TREE_DETAILS_CLIENT_TYPES.None);

					// For localization fields both LOCALIZATION (empty or valid) and CORRECT count
					// as passing; only LOCALIZATION_WITH_CHANGES drops the value. Example: an
					// empty TRE_Value1 passes and is stored as an empty ADDRESS detail.
					if (treeDetailsValidationResult == TREE_VALIDATION_TYPES.LOCALIZATION
						|| treeDetailsValidationResult == TREE_VALIDATION_TYPES.CORRECT)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value1"]), TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS, patTreeId);
					}
					else
						treeDetailsValidationOnLocalizationChangeDetected = true;


					treeDetailsValidationResult = ExamineTreeValidations(TREE_TYPES.MAIN_TREE_ELEMENT,
																		 Convert.ToString(meterDataRow["TRE_Value2"]),
																		 TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE,
																		 TREE_DETAILS_DEVICE_TYPES.None,
																		 TREE_DETAILS_CLIENT_TYPES.None);

					if (treeDetailsValidationResult == TREE_VALIDATION_TYPES.LOCALIZATION
						|| treeDetailsValidationResult == TREE_VALIDATION_TYPES.CORRECT)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value2"]), TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE, patTreeId);
					}
					else
						treeDetailsValidationOnLocalizationChangeDetected = true;

					treeDetailsValidationResult = ExamineTreeValidations(TREE_TYPES.MAIN_TREE_ELEMENT,
																		 Convert.ToString(meterDataRow["TRE_Value3"]),
																		 TREE_DETAILS_LOCALIZATION_TYPES.CITY,
																		 TREE_DETAILS_DEVICE_TYPES.None,
																		 TREE_DETAILS_CLIENT_TYPES.None);

					if (treeDetailsValidationResult == TREE_VALIDATION_TYPES.LOCALIZATION
						|| treeDetailsValidationResult == TREE_VALIDATION_TYPES.CORRECT)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value3"]), TREE_DETAILS_LOCALIZATION_TYPES.CITY, patTreeId);
					}
					else
						treeDetailsValidationOnLocalizationChangeDetected = true;

					treeDetailsValidationResult = ExamineTreeValidations(TREE_TYPES.MAIN_TREE_ELEMENT,
																		 Convert.ToString(meterDataRow["TRE_Value4"]),
																		 TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER,
																		 TREE_DETAILS_DEVICE_TYPES.None,
																		 TREE_DETAILS_CLIENT_TYPES.None);

					if (treeDetailsValidationResult == TREE_VALIDATION_TYPES.LOCALIZATION
						|| treeDetailsValidationResult == TREE_VALIDATION_TYPES.CORRECT)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value4"]), TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER, patTreeId);
					}
					else
						treeDetailsValidationOnLocalizationChangeDetected = true;

					treeDetailsValidationResult = ExamineTreeValidations(TREE_TYPES.MAIN_TREE_ELEMENT,
																		 Convert.ToString(meterDataRow["TRE_Value5"]),
																		 TREE_DETAILS_LOCALIZATION_TYPES.EMAIL,
																		 TREE_DETAILS_DEVICE_TYPES.None,
																		 TREE_DETAILS_CLIENT_TYPES.None);

					if (treeDetailsValidationResult == TREE_VALIDATION_TYPES.LOCALIZATION
						|| treeDetailsValidationResult == TREE_VALIDATION_TYPES.CORRECT)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value5"]), TREE_DETAILS_LOCALIZATION_TYPES.EMAIL, patTreeId);
					}
					else
						treeDetailsValidationOnLocalizationChangeDetected = true;

					// Counters are only changed for objects; clients go through the same checks
					// without being counted.
					if (treeDetailsValidationOnLocalizationChangeDetected || validationResult == TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES)
					{
						if (type == TREE_TYPES.MAIN_TREE_ELEMENT)
							IncrementImportedDeviceAndObjectsCounter(TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES);
					}
					else
					{
						if (type == TREE_TYPES.MAIN_TREE_ELEMENT)
							IncrementImportedDeviceAndObjectsCounter(TREE_VALIDATION_TYPES.LOCALIZATION);
					}
					//# Person ContactPerson(0)
					int personId = 0;
					// A non-empty contact person name is resolved to an active client contact
					// person in the settings database by exact name, created there when none
					// exists, and the person id is stored as the CONTACT_PERSON detail.
					string contactPersonName = Convert.ToString(meterDataRow["TRE_Value6"]);
					if (!string.IsNullOrEmpty(contactPersonName))
					{
						var person = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons()
																.Where(x => x.Status == (int)PERSON_STATUSES.ACTIVE
																			&& x.Type == (int)PERSON_TYPES.CLIENT_CONTACT_PERSON
																			&& x.Name == contactPersonName)
																.FirstOrDefault();
						if (person != null)
						{
							personId = person.Id;
						}
						else
						{
							var cp = new Person
							{
								Name = contactPersonName,
								Status = (int)PERSON_STATUSES.ACTIVE,
								Type = (int)PERSON_TYPES.CLIENT_CONTACT_PERSON
							};
							personId = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(cp);
						}

						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(personId), TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON, patTreeId);
					}
					break;
				#endregion
				#region DEVICE_TYPES
				case TREE_TYPES.DEVICE:
					bool treeDetailsValidationOnDeviceChangeDetected = false;
					// For device fields only DEVICE (empty or valid) counts as passing; a
					// WITH_CHANGES result drops the value.
					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value2"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value2"]), TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value3"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.MANUFACTURER,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value3"]), TREE_DETAILS_DEVICE_TYPES.MANUFACTURER, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value4"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.MODEL,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value4"]), TREE_DETAILS_DEVICE_TYPES.MODEL, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					// A mode of "-1" is neither stored nor counted as a change.
					if (!Convert.ToString(meterDataRow["TRE_Value5"]).Equals("-1"))
					{
						if (ExamineTreeValidations(TREE_TYPES.DEVICE,
												   Convert.ToString(meterDataRow["TRE_Value5"]),
												   TREE_DETAILS_LOCALIZATION_TYPES.None,
												   TREE_DETAILS_DEVICE_TYPES.MODE,
												   TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
						{
							AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value5"]), TREE_DETAILS_DEVICE_TYPES.MODE, patTreeId);
						}
						else
							treeDetailsValidationOnDeviceChangeDetected = true;
					}

					// A year of "0" is likewise skipped without marking a change.
					if (!Convert.ToString(meterDataRow["TRE_Value6"]).Equals("0"))
					{
						if (ExamineTreeValidations(TREE_TYPES.DEVICE,
													Convert.ToString(meterDataRow["TRE_Value6"]),
													TREE_DETAILS_LOCALIZATION_TYPES.None,
													TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE,
													TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
						{
							AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value6"]), TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE, patTreeId);
						}
						else
							treeDetailsValidationOnDeviceChangeDetected = true;
					}

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
												Convert.ToString(meterDataRow["TRE_Value7"]),
												TREE_DETAILS_LOCALIZATION_TYPES.None,
												TREE_DETAILS_DEVICE_TYPES.OPERATOR_POINT_ADDRESS,
												TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value7"]), TREE_DETAILS_DEVICE_TYPES.OPERATOR_POINT_ADDRESS, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
												Convert.ToString(meterDataRow["TRE_Value8"]),
												TREE_DETAILS_LOCALIZATION_TYPES.None,
												TREE_DETAILS_DEVICE_TYPES.OPERATOR_POINT_NAME,
												TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value8"]), TREE_DETAILS_DEVICE_TYPES.OPERATOR_POINT_NAME, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
										  Convert.ToString(meterDataRow["TRE_Value9"]),
										  TREE_DETAILS_LOCALIZATION_TYPES.None,
										  TREE_DETAILS_DEVICE_TYPES.VOLTAGE,
										  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value9"]), TREE_DETAILS_DEVICE_TYPES.VOLTAGE, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
												Convert.ToString(meterDataRow["TRE_Value10"]),
												TREE_DETAILS_LOCALIZATION_TYPES.None,
												TREE_DETAILS_DEVICE_TYPES.PHASE,
												TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value10"]), TREE_DETAILS_DEVICE_TYPES.PHASE, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value11"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.FREQUENCY,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value11"]), TREE_DETAILS_DEVICE_TYPES.FREQUENCY, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value12"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.INTERVAL,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						// A valid interval whose text starts with "01.01.1970" is not stored and
						// counts as a change; any other value is stored twice, under INTERVAL and
						// INTERVAL_UTCTIME, with the same text.
						if (!(Convert.ToString(meterDataRow["TRE_Value12"]).StartsWith("01.01.1970")))
						{
							AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value12"]), TREE_DETAILS_DEVICE_TYPES.INTERVAL, patTreeId);
							AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value12"]), TREE_DETAILS_DEVICE_TYPES.INTERVAL_UTCTIME, patTreeId);
						}
						else
							treeDetailsValidationOnDeviceChangeDetected = true;
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;


					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value13"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.AUTOTEST_METHOD,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value13"]), TREE_DETAILS_DEVICE_TYPES.AUTOTEST_METHOD, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value14"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.MEASUREMENT_METHOD_TYPE,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value14"]), TREE_DETAILS_DEVICE_TYPES.MEASUREMENT_METHOD_TYPE, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
											  Convert.ToString(meterDataRow["TRE_Value15"]),
											  TREE_DETAILS_LOCALIZATION_TYPES.None,
											  TREE_DETAILS_DEVICE_TYPES.NOMINAL_I,
											  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value15"]), TREE_DETAILS_DEVICE_TYPES.NOMINAL_I, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
										  Convert.ToString(meterDataRow["TRE_Value16"]),
										  TREE_DETAILS_LOCALIZATION_TYPES.None,
										  TREE_DETAILS_DEVICE_TYPES.NOMINALV,
										  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value16"]), TREE_DETAILS_DEVICE_TYPES.NOMINALV, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					if (ExamineTreeValidations(TREE_TYPES.DEVICE,
										  Convert.ToString(meterDataRow["TRE_Value17"]),
										  TREE_DETAILS_LOCALIZATION_TYPES.None,
										  TREE_DETAILS_DEVICE_TYPES.POWER,
										  TREE_DETAILS_CLIENT_TYPES.None) == TREE_VALIDATION_TYPES.DEVICE)
					{
						AddTreeDetailsToPatAnalyzeDatabase(patAnalizeCommand, Convert.ToString(meterDataRow["TRE_Value17"]), TREE_DETAILS_DEVICE_TYPES.POWER, patTreeId);
					}
					else
						treeDetailsValidationOnDeviceChangeDetected = true;

					// The device counts as changed when any detail was dropped or its name or
					// short name was rewritten.
					if (treeDetailsValidationOnDeviceChangeDetected || validationResult == TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES)
					{
						IncrementImportedDeviceAndObjectsCounter(TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES);
					}
					else
					{
						IncrementImportedDeviceAndObjectsCounter(TREE_VALIDATION_TYPES.DEVICE);
					}
					break;
					#endregion
			}
		}

		/// <summary>
		/// Upserts one detail: the subselect finds the Id of an existing row with the same TreeId
		/// and key, so INSERT OR REPLACE overwrites that row; when none exists the Id is NULL and a
		/// new row is inserted. Example: storing MODEL twice for tree 7 leaves one MODEL row
		/// holding the second value. The key is the enum member's name.
		/// </summary>
		private void AddTreeDetailsToPatAnalyzeDatabase(SQLiteCommand patAnalizeCommand, string value, TREE_DETAILS_DEVICE_TYPES type, int TreeId)
		{
			patAnalizeCommand.CommandType = CommandType.Text;
			patAnalizeCommand.CommandText = "INSERT OR REPLACE INTO TreeDetails (Id,TreeId,Key,Value) "
											+ "Values ( (Select Id From TreeDetails Where Key = @param2 And TreeId = @param1) , @param1,@param2,@param3);";
			patAnalizeCommand.Parameters.AddWithValue("@param1", TreeId);
			patAnalizeCommand.Parameters.AddWithValue("@param2", Convert.ToString(type));
			patAnalizeCommand.Parameters.AddWithValue("@param3", value);
			patAnalizeCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Same statement as the device overload, keyed by the name of a localization enum member.
		/// </summary>
		private void AddTreeDetailsToPatAnalyzeDatabase(SQLiteCommand patAnalizeCommand, string value, TREE_DETAILS_LOCALIZATION_TYPES type, int TreeId)
		{
			patAnalizeCommand.CommandType = CommandType.Text;
			patAnalizeCommand.CommandText = "INSERT OR REPLACE INTO TreeDetails (Id,TreeId,Key,Value) "
											+ "Values ( (Select Id From TreeDetails Where Key = @param2 And TreeId = @param1) , @param1,@param2,@param3);";
			patAnalizeCommand.Parameters.AddWithValue("@param1", TreeId);
			patAnalizeCommand.Parameters.AddWithValue("@param2", Convert.ToString(type));
			patAnalizeCommand.Parameters.AddWithValue("@param3", value);
			patAnalizeCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Subscribed to the DataTables filled in this class; it takes no action on row changes.
		/// </summary>
		private void MeterTrees_RowChanged(object sender, DataRowChangeEventArgs e)
		{
		}

		/// <summary>
		/// Checks one detail value against the rule for its field and returns the element's base
		/// result (LOCALIZATION or DEVICE) when the value is empty or passes, or the matching
		/// WITH_CHANGES value when it fails. The CLIENT branch returns CORRECT for a passing
		/// non-empty value, and tree types without a case return CORRECT. Fields without a case,
		/// such as OPERATOR_POINT_ADDRESS or INTERVAL for devices, always pass.
		/// </summary>
		private TREE_VALIDATION_TYPES ExamineTreeValidations(TREE_TYPES treeType, string value, TREE_DETAILS_LOCALIZATION_TYPES localizationType, TREE_DETAILS_DEVICE_TYPES deviceType, TREE_DETAILS_CLIENT_TYPES clientType)
		{
			var validationType = TREE_VALIDATION_TYPES.LOCALIZATION;

			switch (treeType)
			{
				case TREE_TYPES.CLIENT:
					validationType = TREE_VALIDATION_TYPES.LOCALIZATION;
					{
						if (value.Equals(string.Empty) || value.Equals(null))
						{
							return validationType;
						}
						else
						{
							switch (clientType)
							{
								case TREE_DETAILS_CLIENT_TYPES.ADDRESS:
									// value.Count() is the number of characters, so these checks
									// are on text length only.
									if (clientFieldValidation.ExamineAddress(value.Count()))
									{
										return TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_CLIENT_TYPES.CITY:
									if (clientFieldValidation.ExamineCity(value.Count()))
									{
										return TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_CLIENT_TYPES.POSTAL_CODE:
									if (clientFieldValidation.ExamineZipCode(value.Count()))
									{
										return TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER:
									if (clientFieldValidation.ExaminePhoneNumber(value.Count()))
									{
										return TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_CLIENT_TYPES.EMAIL:
									if (clientFieldValidation.ExamineEmail(value.Count()))
									{
										return TREE_VALIDATION_TYPES.CLIENT_WITH_CHANGES;
									}
									break;
								default:
									break;
							}
						}

						return TREE_VALIDATION_TYPES.CORRECT;
					}
				case TREE_TYPES.MAIN_TREE_ELEMENT:
					validationType = TREE_VALIDATION_TYPES.LOCALIZATION;
					{
						if (value.Equals(string.Empty) || value.Equals(null))
						{
							return validationType;
						}
						else
						{
							switch (localizationType)
							{
								case TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS:
									if (localizationFieldValidation.ExamineAddress(value.Count()))
									{
										return TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_LOCALIZATION_TYPES.CITY:
									if (localizationFieldValidation.ExamineCity(value.Count()))
									{
										return TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE:
									if (localizationFieldValidation.ExamineZipCode(value.Count()))
									{
										return TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER:
									if (localizationFieldValidation.ExaminePhoneNumber(value.Count()))
									{
										return TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_LOCALIZATION_TYPES.EMAIL:
									if (localizationFieldValidation.ExamineEmail(value.Count()))
									{
										return TREE_VALIDATION_TYPES.LOCALIZATION_WITH_CHANGES;
									}
									break;
								default:
									break;
							}

						}
						return validationType;
					}
				case TREE_TYPES.DEVICE:
					validationType = TREE_VALIDATION_TYPES.DEVICE;
					{
						if (value.Equals(string.Empty) || value.Equals(null))
						{
							return validationType;
						}
						else
						{
							switch (deviceType)
							{
								case TREE_DETAILS_DEVICE_TYPES.MANUFACTURER:
									if (deviceFieldValidation.ExamineManufacturer(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.POWER:
									// Any text other than digits counts as a change.
									if (!RegexUtil.regexNumbers.IsMatch(value) || deviceFieldValidation.ExamineNominalP(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.OPERATOR_POINT_NAME:
									// The text must first match the numbers pattern; int.Parse
									// only runs when it does, because || stops at the first true
									// operand, and the parsed number rather than the length goes
									// to the validator. Mode and year of manufacture use the same
									// year rule.
									if (!RegexUtil.regexNumbers.IsMatch(value) || deviceFieldValidation.ExamineInterval(int.Parse(value)))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.MODEL:
									if (deviceFieldValidation.ExamineModel(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER:
									if (deviceFieldValidation.ExamineSerialNumber(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.MODE:
									if (!RegexUtil.regexNumbers.IsMatch(value) || deviceFieldValidation.ExamineMadeYear(int.Parse(value)))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE:
									if (!RegexUtil.regexNumbers.IsMatch(value) || deviceFieldValidation.ExamineMadeYear(int.Parse(value)))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.VOLTAGE:
									// Voltage, phase and frequency lengths are passed to
									// ExamineNominalI, ExamineNominalV and ExamineNominalP in that
									// order.
									if (deviceFieldValidation.ExamineNominalI(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.PHASE:
									if (deviceFieldValidation.ExamineNominalV(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								case TREE_DETAILS_DEVICE_TYPES.FREQUENCY:
									if (deviceFieldValidation.ExamineNominalP(value.Count()))
									{
										return TREE_VALIDATION_TYPES.DEVICE_WITH_CHANGES;
									}
									break;
								default:
									break;
							}
						}
						return validationType;
					}
				default:
					return TREE_VALIDATION_TYPES.CORRECT;
			}
		}

		/// <summary>
		/// Builds a short name from the first three characters of text, zeros padding the number to
		/// five digits, and the number. Example: text "Abcd" and number 42 give "Abc00042". A
		/// number of more than five digits makes the padding count negative, which
		/// StringBuilder.Append rejects with an exception, as it does text shorter than three
		/// characters.
		/// </summary>
		private string CreateTreeShortName(int number, string text)
		{
			StringBuilder build = new StringBuilder();
			build.Append(text, 0, 3);
			build.Append('0', (5 - number.ToString().Length));
			build.Append(number);

			return build.ToString();
		}

		/// <summary>
		/// Looks the name up in the source file's sqlite_master and returns true as soon as one row
		/// is found.
		/// </summary>
		protected bool CheckIfTableExists(string tableName)
		{
			SQLiteCommand command = new SQLiteCommand("SELECT name FROM sqlite_master "
																  + "WHERE type='table' AND name=@tableName;", _sqliteConnectionToMeterClient);
			command.Parameters.AddWithValue("@tableName", tableName);
			SQLiteDataReader reader = command.ExecuteReader();

			while (reader.Read())
			{
				command.Dispose();
				return true;
			}

			command.Dispose();
			return false;
		}

		/// <summary>
		/// Wytworzenie pozycji Test do importu
		/// </summary>
		private bool ImportTest(SQLiteCommand meterCommand, SQLiteCommand patAnalyzeCommand, int meterTreeId, int patTreeId)
		{
			// Copies the tests of one source element into the Test table of its target element and
			// returns false when the source has no Tests table. Rows whose TES_DateTime does not
			// parse are skipped. A test is inserted only when the target element has no test with
			// a readable date or the last such test is dated earlier; otherwise it is treated as
			// already imported.
			if (!CheckIfTableExists("Tests"))
			{
				return false;
			}

			DateTime dateOfTest = new DateTime();
			int testId = 0;
			meterCommand.CommandText = "SELECT * FROM Tests WHERE TRE_ID = '" + meterTreeId + "'";
			meterCommand.CommandType = CommandType.Text;
			DataTable meterTestTable = new DataTable();

			using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(meterCommand))
			{
				adapter.FillError += DataReader_FillError;
				adapter.Fill(meterTestTable);
			}

			for (int i = 0; i < meterTestTable.Rows.Count; i++)
			{
				if (DateTime.TryParse(meterTestTable.Rows[i]["TES_DateTime"].ToString(), out dateOfTest))
				{
					CalculateCycle calculateCycle = new CalculateCycle();
					patAnalyzeCommand.CommandType = CommandType.Text;
					patAnalyzeCommand.CommandText = "SELECT * FROM Test WHERE TreeId = '" + patTreeId + "' ";

					DataTable patAnalyzeTable = new DataTable();
					using (SQLiteDataReader reader = patAnalyzeCommand.ExecuteReader())
					{
						patAnalyzeTable.Load(reader);
					}

					// count stays -1 when the target element has no test with a readable date;
					// otherwise it holds the comparison of the last such row, in reader order,
					// with the imported date. Example: existing tests on days 10 then 30 and an
					// imported test on day 20 give 1 from the day-30 row, so nothing is inserted;
					// with the rows in the other order the result is -1 and the test is inserted.
					int count = -1;
					// Tracks the latest date among the imported test and the existing ones; it is
					// handed to BeginCalculateCycle.
					DateTime temporaryNextCycleDate = dateOfTest;


					for (int j = 0; j < patAnalyzeTable.Rows.Count; j++)
					{
						DateTime temporaryTestDate = new DateTime();
						if (DateTime.TryParse(Convert.ToString(patAnalyzeTable.Rows[j]["TestDate"]), out temporaryTestDate))
						{
							if (temporaryNextCycleDate < temporaryTestDate)
								temporaryNextCycleDate = temporaryTestDate;

							count = DateTime.Compare(temporaryTestDate, dateOfTest);
						}
					}

					if (count == -1)
					{
						int meterId = 0;
						int inspectorId = 0;
						// The meter text is turned into a Meter by MeterTools.Assembly and
						// resolved by serial number in the settings database, being added there
						// when unknown; the inspector below is resolved by name and type the same
						// way.
						Domain.Settings.Meter meter = MeterTools.Assembly(Convert.ToString(meterTestTable.Rows[i]["TES_Meter"]));
						var temporaryMeter = Database.DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterBySerialNo(meter.SerialNo);
						if (temporaryMeter == null)
							meterId = Database.DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.AddMeter(meter);
						else
							meterId = temporaryMeter.Id;
						string inspector = Convert.ToString(meterTestTable.Rows[i]["TES_Inspector"]);
						var temporaryInspector = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonByNameAndType(inspector, PERSON_TYPES.INSPECTOR);
						if (temporaryInspector == null)
							inspectorId = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(new Domain.Settings.Person { Name = inspector, Status = (int)PERSON_STATUSES.ACTIVE, Type = (int)PERSON_TYPES.INSPECTOR });
						else
							inspectorId = temporaryInspector.Id;


						patAnalyzeCommand.CommandType = CommandType.Text;
						// Sequence is stored as an empty string, and the trailing SELECT returns
						// the new test's id.
						patAnalyzeCommand.CommandText = "INSERT INTO Test(TreeId,MeterId,InspectorId,Evaluation,Sequence,Description,TestDate) VALUES(@param1,@param2,@param3,@param4,@param5,@param6,@param7);SELECT CAST(last_insert_rowid() as int)";
						patAnalyzeCommand.Parameters.AddWithValue("@param1", patTreeId);
						patAnalyzeCommand.Parameters.AddWithValue("@param2", meterId);
						patAnalyzeCommand.Parameters.AddWithValue("@param3", inspectorId);
						patAnalyzeCommand.Parameters.AddWithValue("@param4", Convert.ToInt32(meterTestTable.Rows[i]["TES_Evaluate"]));
						patAnalyzeCommand.Parameters.AddWithValue("@param5", string.Empty);
						patAnalyzeCommand.Parameters.AddWithValue("@param6", Convert.ToString(meterTestTable.Rows[i]["TES_Description"]));
						patAnalyzeCommand.Parameters.AddWithValue("@param7", dateOfTest);
						testId = int.Parse(patAnalyzeCommand.ExecuteScalar().ToString());

						// Called after the insert because it needs the new testId.
						calculateCycle.BeginCalculateCycle(patAnalyzeCommand, testId, temporaryNextCycleDate);

						//Dodanie elementow do kolumny testList, z ktorych powstana rzeczywiste Value

						string testList = Convert.ToString(meterTestTable.Rows[i]["TES_TestList"]);
						if (testList != string.Empty)
						{
							// TES_TestList holds value-type names separated by semicolons; empty
							// parts, such as after a trailing semicolon, are skipped. Example:
							// "A;B;" gives two Value rows when both names parse.
							List<string> tempTestList = testList.Split(';').ToList();
							for (int j = 0; j < tempTestList.Count(); j++)
							{
								// Each entry has its own try, so a failing value type is logged
								// and the rest of the list is still imported.
								try
								{
									if (tempTestList[j] != string.Empty)
									{
										int valueType = -1;
										VALUE_TYPES temporaryValueType = EnumTools.TryParseEnum<VALUE_TYPES>(tempTestList[j]);
										// Entries whose parsed value type is -1 produce no Value
										// row.
										valueType = ((int)temporaryValueType != -1) ? (int)temporaryValueType : -1;
										if (valueType != -1)
										{
											int valueId = 0;
											patAnalyzeCommand.CommandType = CommandType.Text;
											patAnalyzeCommand.CommandText = "INSERT INTO Value(TestId,Type) VALUES(@param1,@param2);SELECT CAST(last_insert_rowid() as int)";
											patAnalyzeCommand.Parameters.AddWithValue("@param1", testId);
											patAnalyzeCommand.Parameters.AddWithValue("@param2", valueType);
											valueId = int.Parse(patAnalyzeCommand.ExecuteScalar().ToString());

											ImportValues(meterCommand, patAnalyzeCommand, valueId, Convert.ToInt32(meterTestTable.Rows[i]["TESk_1_ID"]),
																	valueType);
										}
									}
								}
								catch (Exception ex)
								{
									Logger.LogError(ex, "", true);
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Wytworzenie petli do importu Values
		/// </summary>
		private void ImportValues(SQLiteCommand meterCommand, SQLiteCommand patAnalyzeCommand, int valueId, int meterTestId, int valueType)
		{

			// Reads the source table named after the value type's enum member for rows of this
			// test, and stores each non-null column except the row id and the test id as a
			// ValueDetails key/value row under valueId. The transaction is begun on the target
			// connection while ImportTreeAndConfigTable's transaction is still open.
			meterCommand.CommandText = "SELECT * FROM " + Helpers.EnumTools.ParseEnum<VALUE_TYPES>(valueType) + " WHERE TES_ID = '" + meterTestId + "'";
			meterCommand.CommandType = CommandType.Text;

			using (SQLiteTransaction transaction = _sqliteConnectionToPatAnalizeClient.BeginTransaction())
			{
				ValueDetailsParser valueParser = new ValueDetailsParser();
				using (SQLiteDataReader reader = meterCommand.ExecuteReader())
				{
					try
					{
						while (reader.Read())
						{
							for (int j = 0; j < reader.FieldCount; j++)
							{
								if (!reader.IsDBNull(j))
								{
									if (reader.GetName(j) != MeterDatabaseSchemaTypes.METER_VALUE_TYPES.VALk_1_ID.ToString() && reader.GetName(j) != MeterDatabaseSchemaTypes.METER_VALUE_TYPES.TES_ID.ToString())
									{
										string typeOfValue = reader.GetName(j);
										// The column name is mapped through ValueDetailsParser;
										// when the parser yields Default the raw column name is
										// kept as the key.
										typeOfValue = valueParser.ParseValue(Helpers.EnumTools.TryParseEnum<MeterDatabaseSchemaTypes.METER_VALUE_TYPES>(typeOfValue)).ToString() == "Default"
																						? typeOfValue : valueParser.ParseValue(Helpers.EnumTools.TryParseEnum<MeterDatabaseSchemaTypes.METER_VALUE_TYPES>(typeOfValue)).ToString();
										string value = string.Empty;

										// VAL_DateTime values are read as DateTime and converted
										// to universal time before being stored as text; other
										// columns are stored with ToString.
										if (Helpers.EnumTools.TryParseEnum<MeterDatabaseSchemaTypes.METER_VALUE_TYPES>(reader.GetName(j)) == MeterDatabaseSchemaTypes.METER_VALUE_TYPES.VAL_DateTime)
										{
											var timeValue = reader.GetValue(j);

											DateTime timeValueUtc = reader.GetDateTime(j).ToUniversalTime();
											value = timeValueUtc.ToString();
										}
										else
											value = reader.GetValue(j).ToString();

										patAnalyzeCommand.CommandType = CommandType.Text;
										patAnalyzeCommand.CommandText = "INSERT INTO ValueDetails(ValueId,Key,Value) VALUES(@param1,@param2,@param3)";
										patAnalyzeCommand.Parameters.AddWithValue("@param1", valueId);
										patAnalyzeCommand.Parameters.AddWithValue("@param2", typeOfValue);
										patAnalyzeCommand.Parameters.AddWithValue("@param3", value);
										patAnalyzeCommand.ExecuteNonQuery();
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// On any error the reader is closed before the rollback, so this value's
						// details are undone while the Value row inserted by ImportTest stays; the
						// method returns without rethrowing.
						if (!reader.IsClosed)
							reader.Close();

						transaction.Rollback();
						Logger.LogError(ex, "Brak wyliczenia w enumie, nowa kolumna w bazie", false);
						return;
					}
				}
				transaction.Commit();
			}
		}

		/// <summary>
		/// Opens its own connection to path with UTC date settings and returns the ShortName of the
		/// last client-type row in its Tree table, or null when there is none.
		/// </summary>
		private string GetClientId(string path)
		{
			string clientId = null;
			using (SQLiteConnection meterConnection = new SQLiteConnection("Data Source=" + path + "; Version=3;datetimeformat=UniversalTime;datetimekind=Utc", true))
			using (SQLiteCommand cmd = meterConnection.CreateCommand())
			{
				cmd.CommandText = "SELECT DISTINCT ShortName FROM Tree WHERE Type = '" + ((int)TREE_TYPES.CLIENT).ToString() + "'";
				cmd.CommandType = CommandType.Text;
				meterConnection.Open();

				SQLiteDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					clientId = Convert.ToString(reader["ShortName"]);
				}
			}

			return clientId;
		}

		/// <summary>
		/// Returns the sqlite_sequence counter for the Tree table, the largest AUTOINCREMENT id
		/// handed out so far, or 0 when the table has no entry there; the stored Int64 is narrowed
		/// to int.
		/// </summary>
		private int GetNextTreeIdFromDb(SQLiteConnection _sqLiteConnetion)
		{
			SQLiteCommand uniqueId = _sqLiteConnetion.CreateCommand();
			uniqueId.CommandText = "SELECT seq FROM sqlite_sequence where name=@Tree";
			SQLiteParameter sqlParam = new SQLiteParameter("@Tree", DbType.String);
			sqlParam.Value = "Tree".Trim();
			uniqueId.Parameters.Add(sqlParam);
			object lastid = uniqueId.ExecuteScalar();
			uniqueId.Dispose();
			if (lastid != null)
				return (int)(Int64)lastid;
			return 0;
		}
	}
}
