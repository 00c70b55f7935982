/*
 * Imports client and device records from the first sheet of an Excel workbook into SQLite files,
 * one file per client. The constructor builds a client panel and a device panel of mapping rows,
 * ReadColumnHeaders gives both panels the sheet's column names, and AddXLSColumnToHiddenColumns
 * keeps the shared list of chosen headers in step as the user maps traits to columns.
 * ImportDataFromXLS checks the mapping, counts the rows, and reads them on a worker thread. Each
 * row is validated, its client file and device are created if needed, and differences between
 * stored and sheet values are resolved, asking the user when both sides hold a value. The rows of
 * one client file share one SQLite transaction, committed when the file changes and once more at
 * the end; transaction, conflictDecision and _traitWithSelectedXLSColumn are the state these steps
 * share.
 */
using DataTypes;
using DataTypes.Enums;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.DataProviders.TelbetorReader.ImportFromXLS;
using MVVM.DataProviders.TelbetorReader.ImportFromXLS.ExcelImport;
using MVVM.Managers;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using MVVM.ExcelModel;
using MVVM.Interfaces;
using System.Threading.Tasks;
using System.Linq;
using MVVM.ExcelImport;

namespace MVVM.Models
{
	public class ImportFromXLSModel : ObservableObject
    {
        /// <summary>
        /// The open transaction on the current client file. It is shared by
        /// InsertRowsToPatAnalyzeDb, DecideAboutTransactionCommit and the rollback path, and is
        /// replaced each time the import switches to another client file.
        /// </summary>
        private SQLiteTransaction transaction;
        protected XLS_MERGE_TYPES xlsMergeType;
        private double _progressBarValue;
        private bool _isEnabledValue = true;
        private VISIBILITY_TYPES _isVisibilityValue = VISIBILITY_TYPES.HIDDEN;
        private int _maxValueOfProgressBar = 100;
        /// <summary>
        /// Set to true once the reader loop of InsertRowsToPatAnalyzeDb finishes on a sheet that
        /// has rows. It stays false when the sheet is empty.
        /// </summary>
        public bool isDataImportedCorrectly = false;
        /// <summary>
        /// Maps each sheet header to its zero-based column position. ReadColumnHeaders fills it
        /// through CreateXLSHeaderDictionary.
        /// </summary>
        private Dictionary<string, int> _XLSHeadersDictionary;
        private string _path;
        private XLSBase _xlsDevice;
        private XLSBase _xlsClient;
        private XLSPanel _clientXLSPanel;
        private XLSPanel _deviceXLSPanel;
        private List<string> _clientPathList = new List<string>();
        /// <summary>
        /// The user's answers to value conflicts during one import run. It is cleared at the start
        /// of each run, and an answer marked for all next conflicts stops later prompts for the
        /// same trait.
        /// </summary>
        public List<ResolveConflictDecision> conflictDecision = new List<ResolveConflictDecision>();

        public CustomControl.CustomMenuButton ChangeClientButton;

        /// <summary>
        /// The screen gives the panels their icons and reads the sheet's headers
        /// (ReadColumnHeaders), so that the model is built without the sheet.
        /// </summary>
        public ImportFromXLSModel(string path)
        {
            // This is created before the panels because AddXLSColumnToHiddenColumns, which
            // GetXLSRows hands to both XLSBase objects, adds to and removes from this collection.
            HiddenXLSColumnHeaders = new ObservableCollection<string>();
            GetXLSPath(path);

            _xlsClient = new XLSClient();
            ClientXLSPanel = new XLSPanel();
            // The client rows and the device rows come from different XLSBase types but go through
            // the same wiring, so each panel gets its own row set.
            GetXLSRows(_xlsClient, ClientXLSPanel.XLSRowBuilder);

            _xlsDevice = new XLSDevice();
            DeviceXLSPanel = new XLSPanel();
            GetXLSRows(_xlsDevice, DeviceXLSPanel.XLSRowBuilder);
            
            isDataImportedCorrectly = false;

            this.ProgressBarValue = 0;
        }

        /// <summary>
        /// GetColumnHeadersFromXLS opens the file at the path. Both panels receive the same header
        /// list, so either panel can offer every column.
        /// </summary>
        public void ReadColumnHeaders()
        {
            ObservableCollection<string> xlsHeaders = GetColumnHeadersFromXLS();
            FillColumnHeadersWithData(_xlsClient, xlsHeaders);
            FillColumnHeadersWithData(_xlsDevice, xlsHeaders);
     
            // The header list still holds the blank first entry here. CreateXLSHeaderDictionary
            // skips that entry when it assigns positions.
            _XLSHeadersDictionary = CreateXLSHeaderDictionary(xlsHeaders);
        }

        /// <summary>
        /// Index 0 of the list is the blank entry added by GetColumnHeadersFromXLS, so the loop
        /// starts at 1 and subtracts one. For example, the list ["", "Id", "Name"] gives Id→0 and
        /// Name→1. Dictionary.Add throws if a header name appears twice.
        /// </summary>
        private Dictionary<string, int> CreateXLSHeaderDictionary(ObservableCollection<string> xlsHeaders)
        {
            Dictionary<string, int> XLSHeadersDictionary = new Dictionary<string, int>();
            for (int i = 1; i < xlsHeaders.Count; i++)
            {
                XLSHeadersDictionary.Add(xlsHeaders[i], i - 1);
            }

            return XLSHeadersDictionary;
        }

        /// <summary>
        /// Keeps HiddenXLSColumnHeaders in step with a selection change. Going from no header to a
        /// header adds the new one. Going from a header to a different one replaces it. Going from
        /// a header to none removes it. A null old header counts as none. Both XLSBase objects are
        /// refreshed after any change, even when the list did not change.
        /// </summary>
        public void AddXLSColumnToHiddenColumns(string oldHeader, string newHeader)
        {
            if (oldHeader == null)
                oldHeader = string.Empty;

            if (oldHeader == string.Empty && newHeader != string.Empty)
            {
                HiddenXLSColumnHeaders.Add(newHeader);
            }
            else if (oldHeader != string.Empty && newHeader != string.Empty)
            {
                HiddenXLSColumnHeaders.Remove(oldHeader);
                HiddenXLSColumnHeaders.Add(newHeader);
            }
            else if (oldHeader != string.Empty && newHeader == string.Empty)
            {
                HiddenXLSColumnHeaders.Remove(oldHeader);
            }

            // Both panels get the same list, so a header chosen in the client panel is also
            // reflected in the device panel, and the reverse.
            RefreshColumnHeaders(_xlsClient);
            RefreshColumnHeaders(_xlsDevice);
        }

        private void RefreshColumnHeaders(XLSBase _xlsBase)
        {
            _xlsBase.RefreshColumnHeaders(HiddenXLSColumnHeaders);
        }

        /// <summary>
        /// The headers currently chosen by some mapping row. Each change made through
        /// AddXLSColumnToHiddenColumns is passed to both XLSBase objects.
        /// </summary>
        public ObservableCollection<string> HiddenXLSColumnHeaders { get; set; }

        public void GetXLSPath(string path)
        {
            this._path = path;
        }

        public void InitXLSPanel(XLSPanel xlsPanel, object icon, string dataText)
        {
            xlsPanel.DataIcon = icon;
            xlsPanel.DataText = dataText;
        }

        /// <summary>
        /// Builds the panel's rows from the XLSBase and passes this model's
        /// AddXLSColumnToHiddenColumns to it as a callback, so that selection changes in the panel
        /// reach the shared header list.
        /// </summary>
        private void GetXLSRows(XLSBase xlsBase, XLSRowBuilder rowBuilder)
        {
            var rows = xlsBase.GetXLSRows();
            xlsBase.AlocateMemoryToColumnHeaders(AddXLSColumnToHiddenColumns);
            rowBuilder.XLSrows = rows;
        }

        private void FillColumnHeadersWithData(XLSBase xlsBase, ObservableCollection<string> input)
        {
            xlsBase.FillColumnHeadersWithData(input);
        }

        /// <summary>
        /// Returns the column names of the first sheet, led by one blank entry. If opening or
        /// reading the workbook fails, the error is logged and only the blank entry is returned.
        /// </summary>
        public ObservableCollection<string> GetColumnHeadersFromXLS()
        {
            ObservableCollection<string> row = new ObservableCollection<string>();
            // The blank entry comes first so that a header list offers an empty choice.
            // CreateXLSHeaderDictionary relies on this entry being at index 0.
            row.Add(string.Empty);
            ExcelConnection connection = new ExcelConnection(_path);

            using (var conn = connection.GetConnection())
            {
                try
                {
                    OleDbConnection excelConnection = connection.GetConnection();
                    string nameofExcelSheet = GetNameOfExcelSheet(connection);
                    object val = null;
                    DataTable dataTableOfExcelFile = new DataTable();

                    using (var cmd = excelConnection.CreateCommand())
                    {
                        // Only the column set is needed, so one row is enough. The names come from
                        // the DataTable columns that the adapter creates.
                        cmd.CommandText = String.Format("Select TOP 1 * FROM [{0}]", nameofExcelSheet);
                        var adap = new OleDbDataAdapter(cmd);
                        adap.Fill(dataTableOfExcelFile);
                    }
                    for (int i = 0; i < dataTableOfExcelFile.Columns.Count; i++)
                    {
                        // val is never assigned after null, so this test always passes and every
                        // column name is added.
                        if (!(val is System.DBNull))
                        {
                            row.Add(dataTableOfExcelFile.Columns[i].ColumnName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The third argument of LogError is passed as true here, as at every call in
                    // this file.
                    Logger.LogError(ex, "", true);
                }
            }
            return row;
        }

        /// <summary>
        /// Returns the first row of the given trait type, or null when the panel has none.
        /// </summary>
        private XLSrow GetXLSRow(XLSTypes type, XLSPanel XLSPanel)
        {
            return XLSPanel.XLSRowBuilder.XLSrows.Where(x => x.type == type).FirstOrDefault();
        }

        /// <summary>
        /// Only rows marked for import take part in mapping and import. The rest are ignored
        /// everywhere below.
        /// </summary>
        private List<XLSrow> GetOnlyImportRow(XLSPanel XLSPanel)
        {
            return XLSPanel.XLSRowBuilder.XLSrows.Where(x => x.IsImport == true).ToList();
        }

        private List<string> GetSelectedXLSColumnHeader(XLSPanel XLSPanel)
        {
            return XLSPanel.XLSRowBuilder.XLSrows.Where(x => x.IsImport == true).Select(y => y.SelectedXLSColumnHeader).ToList();
        }

        /// <summary>
        /// Maps each trait marked for import to the sheet header chosen for it, across both panels.
        /// InsertRowsToPatAnalyzeDb rebuilds it at the start of each run. The row readers index the
        /// data reader by these header names.
        /// </summary>
        private Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn { get; set; }

        #region Import

        /// <summary>
        /// Returns false without touching any data when an import row in either panel has no header
        /// chosen. Otherwise it runs the whole import, closes the window, and returns true.
        /// </summary>
        public async Task<bool> ImportDataFromXLS()
        {
            // Both panels must pass the check. One row marked for import with a blank or null
            // header is enough to stop the import.
            bool isDevicePanelHasEmptySelectedHeaderRow = IsImportWithEmptySelectedHeader(ClientXLSPanel);
            bool isClientPanelHasEmptySelectedHeaderRow = IsImportWithEmptySelectedHeader(DeviceXLSPanel);

            if (isDevicePanelHasEmptySelectedHeaderRow || isClientPanelHasEmptySelectedHeaderRow)
            {
                MessagePopupWindow warning = new MessagePopupWindow(Resource.Warning, Resource.XLSRowsSelected, MESSAGE_POPUP_TYPES.OK);
                warning.ShowDialog();
                return false;
            }

            ExcelConnection excelConnection = new ExcelConnection(_path);
            Notepad raportChanges = new Notepad();
            ClientIdManager idManager = new ClientIdManager();
            // Prepares the ClientIdManager. The import reads and extends that manager's
            // clientIdWithPath map and asks it for each client's path.
            idManager.ExistedClientIdInDirectory();
            // Only the first table that the OLE DB provider lists is imported. The same lookup is
            // used for counting the rows and for reading them.
            string sheetNameXLS = GetNameOfExcelSheet(excelConnection);

           // Runs to completion before the connection is closed and the window is dismissed, so
           // closing never interrupts the import.
           await GetDataFromXLSAndInsertToPatAnalyzeDb(excelConnection, sheetNameXLS, idManager, raportChanges);

            excelConnection.CloseConnection();
            // Raises the window-closed notification of the base class, the same one that Close
            // raises.
            base.OnClosedWindow();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            return true;
        }

        /// <summary>
        /// Counts the data rows of the sheet with COUNT(*). The result becomes the progress bar's
        /// maximum and is passed on as rowCount.
        /// </summary>
        private int GetNumberOfRowsInXLS(ExcelConnection connection, string sheetName)
        {
            int i = 1;
            using (var con = connection.GetConnection())
            {
                // ExecuteScalar returns an object, which is cast to int here. The starting value
                // of 1 only applies if the cast line is skipped.
                i = (int)new OleDbCommand(String.Format("SELECT COUNT(*) FROM [{0}]", sheetName), connection.GetConnection()).ExecuteScalar();
            }
            return i;
        }

        /// <summary>
        /// Reads the sheet row by row on a worker thread; writes and prompts run on the UI
        /// dispatcher.
        /// </summary>
        private async Task<bool> GetDataFromXLSAndInsertToPatAnalyzeDb(ExcelConnection excelConnection, string sheetNameXLS, ClientIdManager clientIdManager, Notepad raportChanges)
        {
            // The answers given in an earlier run must not decide conflicts in this one.
            conflictDecision.Clear();

            // The count is taken before reading starts because the progress bar needs its maximum
            // up front.
            int rowCount = GetNumberOfRowsInXLS(excelConnection, sheetNameXLS);
            // A fresh ExcelConnection is used for the read that follows, separate from the one
            // used for counting.
            excelConnection = new ExcelConnection(_path);

            // The reader loop runs on a thread-pool thread, so the UI stays responsive while rows
            // are read and validated.
            await Task.Run(async () =>
            {
                using (var conn = excelConnection.GetConnection())
                {
                    OleDbCommand cmd1 = new OleDbCommand(String.Format("SELECT * FROM [{0}]", sheetNameXLS), excelConnection.GetConnection());
                    
                    OleDbDataReader reader = cmd1.ExecuteReader();
                    // Each UI step is marshalled through Dispatcher.InvokeAsync and awaited, so
                    // the row loop waits for each row's writes before it reads the next row.
                    await InsertRowsToPatAnalyzeDb(reader, rowCount, clientIdManager, raportChanges, action => Application.Current.Dispatcher.InvokeAsync(action).Task);
                }
            });

            return true;
        }

        /// <summary>
        /// Imports the rows of the sheet as its reader gives them. The client part of each row is
        /// validated first, and the device part only when the client is valid. onUiThread runs the
        /// writes and prompts of each row on the UI thread, one row at a time.
        /// </summary>
        public async Task InsertRowsToPatAnalyzeDb(DbDataReader reader, int rowCount, ClientIdManager clientIdManager, Notepad raportChanges, Func<Action, Task> onUiThread)
        {
            // Rebuilt here from the current panel selections, because CreateImportXLSClient and
            // CreateImportXLSDevice read this field for every row.
            this._traitWithSelectedXLSColumn = GetDataFromPanelAndCreateTraitWithSelectedXLSColumnDictionary();
            CreatorImportXLSClientAndDevice importXLSValidation = new CreatorImportXLSClientAndDevice();
            ImportXLSDevice importXLSDeviceAfterValidation = null;
            ImportXLSManager importXLSManager = new ImportXLSManager();

            // This local name points to the manager's dictionary, so adding an entry here adds it
            // to clientIdManager.clientIdWithPath.
            Dictionary<string, string> _paths = clientIdManager.clientIdWithPath;

            // The client ID and name, and the device ID, are checked separately from the other
            // traits. The Except calls below take them out of the optional lists so that no trait
            // is counted twice.
            List<XLSTypes> requiedTraitInClientPanel = new List<XLSTypes>() { XLSTypes.ClientId, XLSTypes.ClientName };
            List<XLSTypes> requiedTraitInDevicePanel = new List<XLSTypes>() { XLSTypes.DeviceId };

            List<XLSTypes> nonrequiedAndSelectedTraitInClientPanelArray = GetDataFromPanelAndCreateImportTraitList(GetOnlyImportRow(_clientXLSPanel))
                                                                            .Except(requiedTraitInClientPanel)
                                                                            .ToList();

            List<XLSTypes> nonrequiedAndSelectedTraitInDevicePanelArray = GetDataFromPanelAndCreateImportTraitList(GetOnlyImportRow(_deviceXLSPanel))
                                                                            .Except(requiedTraitInDevicePanel)
                                                                            .ToList();

            // The maximum equals the number of data rows, and ProgressBarValue is set to the
            // zero-based row index, so the bar ends one step short of the maximum.
            this.MaxValueOfProgressBar = rowCount;
            // A placeholder with no connection string. The first valid row fails the path test
            // below and replaces it with a real client-file connection.
            SQLiteConnection sqliteConnection = new SQLiteConnection();
            SQLiteCommand cmd = sqliteConnection.CreateCommand();
            
            List<string> clientIdPathList = new List<string>();
            List<string> listOfDevices = new List<string>();
            int i = 0;


                    // For an empty sheet the loop and the report are skipped,
                    // isDataImportedCorrectly stays false, and only the commit and cleanup below
                    // run.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // i counts data rows from 0. Adding 1 for the header row and 1 for the
                            // sheet's one-based numbering gives the row number that the report
                            // shows; for example, i = 0 gives row 2.
                            int rowNumber = i + 2;

                            // The client part of the row is read first. The device part is read
                            // only if the client passes validation.
                            var importXLSClient = CreateImportXLSClient(ref reader);
                            Dictionary<XLSTypes, string> mergeDictionaryWithXLSDataRequiedTraits = CreateDictionaryWithTraitFromPanelAndValueFromXLS(importXLSClient, requiedTraitInClientPanel);
                            Dictionary<XLSTypes, string> mergeDictionaryWithXLSDataNonRequiedTraits = CreateDictionaryWithTraitFromPanelAndValueFromXLS(importXLSClient, nonrequiedAndSelectedTraitInClientPanelArray);
                            // Returns null when the client part fails validation. Validation
                            // messages go into raportChanges with rowNumber attached.
                            ImportClient importXLSClientAfterValidation = importXLSValidation.CheckImportXLSElement(ref reader, importXLSClient, mergeDictionaryWithXLSDataRequiedTraits, mergeDictionaryWithXLSDataNonRequiedTraits, _traitWithSelectedXLSColumn, ref raportChanges, rowNumber);
                            if (importXLSClientAfterValidation != null)
                            {
                                // Only a non-empty returned path is recorded for the client ID.
                                string pathClient = importXLSManager.CreateClientDbIfNotExist(importXLSClientAfterValidation, clientIdManager);
                                if(pathClient != string.Empty)
                                    _paths.Add(importXLSClientAfterValidation.ClientId, pathClient);
                               

                                // When the client is invalid this block is skipped, so
                                // importXLSDeviceAfterValidation may still hold an earlier row's
                                // device. The client null check further down keeps that device
                                // from being written.
                                var importXLSDevice = CreateImportXLSDevice(ref reader);
                                Dictionary<XLSTypes, string> importDeviceDictionaryWithXLSDataRequiedTraits = CreateDictionaryWithTraitFromPanelAndValueFromXLS(importXLSDevice, requiedTraitInDevicePanel);
                                Dictionary<XLSTypes, string> importDeviceDictionaryWithXLSDataNonRequiedTraits = CreateDictionaryWithTraitFromPanelAndValueFromXLS(importXLSDevice, nonrequiedAndSelectedTraitInDevicePanelArray);
                                importXLSDeviceAfterValidation = importXLSValidation.CheckImportXLSElement(ref reader, importXLSDevice, importDeviceDictionaryWithXLSDataRequiedTraits, importDeviceDictionaryWithXLSDataNonRequiedTraits, _traitWithSelectedXLSColumn, ref raportChanges, rowNumber);
                            }

                            // Awaiting here means the lambda runs before i++, so the captured i is
                            // still this row's index when the progress bar reads it.
                            await onUiThread(() =>
                              {
                                  this.ProgressBarValue = i;
                                  IsEnabledValue = false;
                                  IsVisibilityValue = VISIBILITY_TYPES.VISIBLE;


                                  try { 
                                      // A row is written only when both its client part and its
                                      // device part are valid. Other rows only move the progress
                                      // bar.
                                      if (importXLSDeviceAfterValidation != null && importXLSClientAfterValidation != null)
                                      { 
                                          string currentPath = clientIdManager.GetPath(importXLSClientAfterValidation.ClientId);
                                          clientIdPathList.Add(currentPath);
                                          int pathCount = clientIdPathList.Count();
                                          // This has to run before the connection switch below, so
                                          // that the commit lands on the previous client file's
                                          // transaction before that transaction is replaced.
                                          DecideAboutTransactionCommit(pathCount, rowNumber, rowCount, clientIdPathList);

                                          // The connection is reopened when the open connection
                                          // string does not contain this row's client path. This
                                          // covers the placeholder and every change of client
                                          // file. Rows for the same file reuse the open connection
                                          // and transaction.
                                          if (sqliteConnection.ConnectionString == null || !sqliteConnection.ConnectionString.Contains(currentPath))
                                          {
                                              cmd.Dispose();
                                              sqliteConnection.Dispose();
                                              sqliteConnection = importXLSManager.EstablishConnectionWithClientFile(currentPath);
                                              cmd = sqliteConnection.CreateCommand();
                                              // One transaction is started per switch to a client
                                              // file. Later rows of the same file write into it
                                              // until DecideAboutTransactionCommit or the final
                                              // commit ends it.
                                              transaction = sqliteConnection.BeginTransaction();
                                              cmd.Connection = sqliteConnection;
                                              cmd.Transaction = transaction;
                                          }
                                    
                                          // listOfDevices is passed by ref and carries across
                                          // rows, so CreateDeviceIfNotExist can see the devices
                                          // already handled in this run.
                                          importXLSManager.CreateDeviceIfNotExist(cmd, importXLSDeviceAfterValidation, ref listOfDevices);
                                          // The conflict step catches and logs its own exceptions,
                                          // so only failures from the device creation and the path
                                          // or connection steps reach the rollback below.
                                          ResolveAllConflict(importXLSClientAfterValidation, importXLSDeviceAfterValidation, i, cmd, importXLSManager, _traitWithSelectedXLSColumn);
                                      }
                                  }
                                  catch(Exception ex)
                                  {
                                          Logger.LogError(ex, "", true);

                                          // A failed row rolls back the open transaction, which
                                          // also discards the earlier uncommitted rows of the same
                                          // client file; the later rows of that file go into a new
                                          // one. If the rollback itself fails, that error is
                                          // logged separately.
                                          try
                                          {
                                              if(transaction != null)
                                              {
                                                    transaction.Rollback();
                                                    transaction = sqliteConnection.BeginTransaction();
                                                    cmd.Transaction = transaction;
                                              }
                                          }
                                          catch (Exception exRoll)
                                          {
                                              Logger.LogError(exRoll, string.Format("Rollback Exception Type '{0}'", exRoll.GetType()), true);
                                          }
                                  }
                              });
                            // The count advances for every row read, valid or not, so rowNumber
                            // stays aligned with the sheet.
                            i++;
                        }
                        // The report is shown only when validation or conflict handling wrote at
                        // least one message into it.
                        if (raportChanges.IsMessageInNotepad == true)
                        {
                            raportChanges.SaveAndDisplay();
                        }
                        isDataImportedCorrectly = true;
                    }
            // The rows of the last client file are committed once every row is written.
            if (transaction != null && transaction.Connection != null)
                transaction.Commit();
            // The reader and the SQLite connection are released only after the final commit has
            // used that connection.
            reader.Close();
            sqliteConnection.Dispose();
        }

        /// <summary>
        /// Count is the number of rows written so far. When the newest path differs from the
        /// previous one, the previous file's rows are committed: paths A, A, B commit when B
        /// arrives. The last file's rows are committed after the last row.
        /// </summary>
        private void DecideAboutTransactionCommit(int count, int rowNumber, int rowCount, List<string> clientIdPathList)
        {
            // It needs at least two rows written and a transaction that exists. With a single
            // path, or when the path stays the same, nothing is committed here.
            if (count >= 2 && clientIdPathList[count - 1] != clientIdPathList[count - 2] && transaction != null)
            {
                transaction.Commit();
            }
        }

        /// <summary>
        /// Fills each client field from the sheet column mapped to it, looking the column up by
        /// header name. Fields whose trait is not marked for import stay empty, and the ToString
        /// calls always produce non-null strings.
        /// </summary>
        private ImportClient CreateImportXLSClient(ref DbDataReader reader)
        {
            return new ImportClient()
            {
                ClientId = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientId) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientId]].ToString() : string.Empty,
                ClientName = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientName) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientName]].ToString() : string.Empty,
                ClientAddress = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientAddress) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientAddress]].ToString() : string.Empty,
                ClientZipCode = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientZipCode) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientZipCode]].ToString() : string.Empty,
                ClientCity = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientCity) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientCity]].ToString() : string.Empty,
                ClientEmail = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientEmail) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientEmail]].ToString() : string.Empty,
                ClientPhoneNumber = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.ClientPhoneNumber) ? reader[_traitWithSelectedXLSColumn[XLSTypes.ClientPhoneNumber]].ToString() : string.Empty,
            };

        }

        /// <summary>
        /// Works the same way as CreateImportXLSClient for the device fields. Unmapped traits
        /// become empty strings.
        /// </summary>
        private ImportXLSDevice CreateImportXLSDevice(ref DbDataReader reader)
        {
            return new ImportXLSDevice()
            {
                DeviceId = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceId) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceId]].ToString() : string.Empty,
                DeviceName = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceName) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceName]].ToString() : string.Empty,
                DeviceManufacturer = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceManufacturer) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceManufacturer]].ToString() : string.Empty,
                DeviceAutoprocedure = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceAutoprocedure) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceAutoprocedure]].ToString() : string.Empty,
                DeviceCycle = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceCycle) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceCycle]].ToString() : string.Empty,
                DeviceModel = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceModel) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceModel]].ToString() : string.Empty,
                DeviceSerialNumer = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceSerialNumer) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceSerialNumer]].ToString() : string.Empty,
                DeviceYearOfProduction = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceYearOfProduction) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceYearOfProduction]].ToString() : string.Empty,
                DeviceClass = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceClass) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceClass]].ToString() : string.Empty,
                DeviceVoltage = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceVoltage) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceVoltage]].ToString() : string.Empty,
                DeviceTension = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceTension) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceTension]].ToString() : string.Empty,
                DevicePower = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DevicePower) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DevicePower]].ToString() : string.Empty,
                DeviceDescription = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceDescription) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceDescription]].ToString() : string.Empty,
                DeviceDescription1 = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceDescription1) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceDescription1]].ToString() : string.Empty,
                DeviceDescription2 = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceDescription2) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceDescription2]].ToString() : string.Empty,
                DeviceDescription3 = _traitWithSelectedXLSColumn.ContainsKey(XLSTypes.DeviceDescription3) ? reader[_traitWithSelectedXLSColumn[XLSTypes.DeviceDescription3]].ToString() : string.Empty
            };
        }

        /// <summary>
        /// Compares the stored client with the sheet client, and then the stored device with the
        /// sheet device, writing any accepted sheet values through cmd inside the current
        /// transaction. Errors are logged here and are not passed on.
        /// </summary>
        private void ResolveAllConflict(ImportClient importXLSClient, ImportXLSDevice importXLSDevice, int iterationCounter, SQLiteCommand cmd, ImportXLSManager importXLSManager, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn)
        { 
            try
            {
                // The stored record is always placed at index 0 and the sheet record at index 1.
                // ResolveXLSDataConflict depends on that order.
                ImportClient clientFromDatabase = importXLSManager.CheckIfClientExistInDb(importXLSClient, iterationCounter, cmd, importXLSManager, _traitWithSelectedXLSColumn);
                List<ImportClient> ListToCompareWithMergeClients = new List<ImportClient>() { clientFromDatabase, importXLSClient };
                ResolveXLSDataConflict(ListToCompareWithMergeClients, clientFromDatabase, null, _traitWithSelectedXLSColumn, cmd, importXLSManager);
                
                // The device is null only when the caller passes null. InsertRowsToPatAnalyzeDb
                // never does, so both comparisons run for each written row.
                if (importXLSDevice != null)
                {
                    ImportXLSDevice deviceFromDatabase = importXLSManager.CheckIfDeviceExistInDb(importXLSClient, iterationCounter, cmd, importXLSManager, _traitWithSelectedXLSColumn, importXLSDevice);
                    List<ImportXLSDevice> ListToCompareWithMergeDevices = new List<ImportXLSDevice>() { deviceFromDatabase, importXLSDevice };
                    ResolveXLSDataConflict(ListToCompareWithMergeDevices, clientFromDatabase, deviceFromDatabase, _traitWithSelectedXLSColumn, cmd, importXLSManager);
                }
            }
            catch(Exception ex)
            {
                Logger.LogError(ex, "", true);
            }
        }

        /// <summary>
        /// Decides each differing trait. If the stored value is empty and the sheet value is not,
        /// the sheet value is taken without asking. If the sheet value is empty, the stored value
        /// is kept. If both hold values, the user's answer or an earlier answer decides. Only the
        /// values taken go into updateDbValueFromXLS.
        /// </summary>
        private void ResolveXLSDataConflict<T>(List<T> compareTwoClients, ImportClient clientSaveInDatabase, ImportXLSDevice deviceSaveInDatabase, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, SQLiteCommand cmd, ImportXLSManager importXLSManager) where T : IImportExcel
        {
           Dictionary<XLSTypes, string> updateDbValueFromXLS = new Dictionary<XLSTypes, string>();

            try
            {
                Type typeParameterType = typeof(T);

                Variance variance = new Variance();
                ImportClient clientUpdateFromXLS = null;
                ImportXLSDevice deviceUpdateFromXLS = null;
                bool message = true;

                // DetailedCompare receives the stored record first and the sheet record second,
                // along with the trait-to-header map. It returns one Variance per differing trait.
                List <Variance> listOfConflicts = ExtenstionMethodToDetailedCompare.DetailedCompare(compareTwoClients.ElementAt(0), compareTwoClients.ElementAt(1), _traitWithSelectedXLSColumn);
                if (listOfConflicts.Count != 0)
                {
                    foreach (Variance item in listOfConflicts)
                    {
                        variance.NameOfTrait = item.NameOfTrait;
                        variance.ValueFromDataBase = item.ValueFromDataBase;
                        variance.ValueFromXLS = item.ValueFromXLS;
                        string nameOfColumn = XLSImportDictionary.GetTrait(variance.NameOfTrait);

                        // For example, stored City "" and sheet City "X" adds City→"X" with no
                        // prompt.
                        if (variance.ValueFromDataBase.ToString() == string.Empty && variance.ValueFromXLS.ToString() != string.Empty)
                        {
                            updateDbValueFromXLS.Add(variance.NameOfTrait, variance.ValueFromXLS.ToString());
                        }
                        else if (variance.ValueFromDataBase.ToString() == string.Empty && variance.ValueFromXLS.ToString() == string.Empty)
                        {
                            // Both values empty, or only the sheet value empty: nothing is added,
                            // so the stored value is left as it is.
                            ;
                        }
                        else if (variance.ValueFromDataBase.ToString() != string.Empty && variance.ValueFromXLS.ToString() == string.Empty)
                        {
                            ;
                        }
                        else
                        {
                            // A trait covered by an earlier answer for all next conflicts is not
                            // asked again.
                            message = conflictDecision.Where(x => x.NameOfTrait == item.NameOfTrait && x.IsUsedInAllNextConflict == true).FirstOrDefault() == null;

                            GetDecisionOfConflict(message, typeParameterType, variance, nameOfColumn, variance.NameOfTrait, item, clientSaveInDatabase, deviceSaveInDatabase, updateDbValueFromXLS);
                        }
                    }

                    // The generic type is told apart by its type name. Any T other than
                    // ImportClient is handled as a device.
                    if (typeParameterType.Name == "ImportClient")
                    {
                        // The merge record holds only the accepted sheet values, and every other
                        // field is empty. The update methods drop empty entries, so only the
                        // accepted traits are written to the file.
                        clientUpdateFromXLS = CreateMergeImportClient(clientSaveInDatabase, updateDbValueFromXLS, variance.NameOfTrait);
                        UpdateDataForClient(clientUpdateFromXLS, cmd, importXLSManager, _traitWithSelectedXLSColumn);
                    }
                    else
                    {
                        deviceUpdateFromXLS = CreateMergeImportDevice(deviceSaveInDatabase, updateDbValueFromXLS);
                        UpdateDataForDevice(deviceUpdateFromXLS, cmd, importXLSManager);
                    }
                }
                // This empties the caller's two-item list after the comparison.
                compareTwoClients.Clear();
            }
            catch(Exception ex)
            {
                Logger.LogError(ex, "", true);
            }
        }

        /// <summary>
        /// With a prompt, the answer is recorded in conflictDecision and the sheet value is kept
        /// only when the sheet's side was chosen. Without a prompt, the earlier answer decides.
        /// </summary>
        private void GetDecisionOfConflict(bool message, Type typeParameterType, Variance variance, string nameOfColumn, 
                                        XLSTypes nameOfTrait, Variance item, ImportClient clientSaveInDatabase, ImportXLSDevice deviceSaveInDatabase, Dictionary<XLSTypes, string> updateDbValueFromXLS)
        {
            if (message == true)
            {
                MergeChangesXLSViewModel mergeChange = null;
                if (typeParameterType.Name == "ImportClient")
                {
                    mergeChange = ShowConflictInfo(clientSaveInDatabase.ClientId, clientSaveInDatabase.ClientName, string.Empty, string.Empty, variance, nameOfColumn, nameOfTrait, Resource.client2);
                }
                else
                {
                    mergeChange = ShowConflictInfo(clientSaveInDatabase.ClientId, clientSaveInDatabase.ClientName, deviceSaveInDatabase.DeviceId, deviceSaveInDatabase.DeviceName, variance, nameOfColumn, nameOfTrait, Resource.Device2);
                }
                // Every prompt is recorded, including the sheet value and whether it should apply
                // to all next conflicts. Later rows look up this flag by trait.
                this.conflictDecision.Add(new ResolveConflictDecision() { NameOfTrait = item.NameOfTrait, Decision = mergeChange._model._dialogResult, IsUsedInAllNextConflict = mergeChange._model.IsUsedInAllNextConflicts, Value = item.ValueFromXLS });

                // An answer other than XLS keeps the stored value, because nothing is added for
                // this trait.
                if (mergeChange._model._dialogResult == XLS_MERGE_TYPES.XLS)
                {
                    updateDbValueFromXLS.Add(nameOfTrait, variance.ValueFromXLS.ToString());
                }
            }
            else if (conflictDecision.Last(x => x.NameOfTrait == nameOfTrait && x.IsUsedInAllNextConflict).Decision == XLS_MERGE_TYPES.XLS)
            {
                updateDbValueFromXLS.Add(nameOfTrait, variance.ValueFromXLS.ToString());
            }

        }

        /// <summary>
        /// Keeps the stored client ID and takes every other field from the accepted sheet values,
        /// leaving the rest empty. The nameOfTrait parameter is not read.
        /// </summary>
        private ImportClient CreateMergeImportClient(ImportClient clientSaveInDatabase, Dictionary<XLSTypes, string> updateDbValueFromXLS, XLSTypes nameOfTrait)
        {
            return new ImportClient()
            {
                ClientId = clientSaveInDatabase.ClientId,
                ClientName = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientName, out var clientName) ? clientName : string.Empty,
                ClientCity = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientCity, out var city) ? city : string.Empty,
                ClientEmail = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientEmail, out var email) ? email : string.Empty,
                ClientAddress = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientAddress, out var address) ? address : string.Empty,
                ClientPhoneNumber = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientPhoneNumber, out var phone) ? phone : string.Empty,
                ClientZipCode = updateDbValueFromXLS.TryGetValue(XLSTypes.ClientZipCode, out var zip) ? zip : string.Empty


            };
        }

        /// <summary>
        /// Keeps the stored device ID and takes every other field from the accepted sheet values,
        /// leaving the rest empty. UpdateDataForDevice then skips the empty fields.
        /// </summary>
        private ImportXLSDevice CreateMergeImportDevice(ImportXLSDevice deviceSaveInDatabase, Dictionary<XLSTypes, string> updateDbValueFromXLS)
        {
            return new ImportXLSDevice()
            {               
                DeviceId = deviceSaveInDatabase.DeviceId,
                DeviceName = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceName, out var deviceName) ? deviceName : string.Empty,
                DeviceManufacturer = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceManufacturer, out var manufacturer) ? manufacturer : string.Empty,
                DeviceAutoprocedure = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceAutoprocedure, out var autoprocedure) ? autoprocedure : string.Empty,
                DeviceCycle = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceCycle, out var cycle) ? cycle : string.Empty,
                DeviceModel = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceModel, out var model) ? model : string.Empty,
                DeviceSerialNumer = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceSerialNumer, out var serial) ? serial : string.Empty,
                DeviceYearOfProduction = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceYearOfProduction, out var productionYear) ? productionYear : string.Empty,
                DeviceClass = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceClass, out var deviceClass) ? deviceClass : string.Empty,
                DeviceVoltage = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceVoltage, out var voltage) ? voltage : string.Empty,
                DeviceTension = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceTension, out var tension) ? tension : string.Empty,
                DevicePower = updateDbValueFromXLS.TryGetValue(XLSTypes.DevicePower, out var power) ? power : string.Empty,
                DeviceDescription = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceDescription, out var description) ? description : string.Empty,
                DeviceDescription1 = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceDescription1, out var description1) ? description1 : string.Empty,
                DeviceDescription2 = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceDescription2, out var description2) ? description2 : string.Empty,
                DeviceDescription3 = updateDbValueFromXLS.TryGetValue(XLSTypes.DeviceDescription3, out var description3) ? description3 : string.Empty

            };
        }

        /// <summary>
        /// Writes one UPDATE for each non-empty entry of the client's insert-value dictionary,
        /// through the shared command and transaction.
        /// </summary>
        private void UpdateDataForClient(ImportClient updateXLSClient, SQLiteCommand cmd, ImportXLSManager importXLSManager, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn)
        {
            // Empty values are dropped here. This is what limits the writes to the traits taken
            // from the sheet.
            Dictionary<string, string>  clientInsertValueDictionary = importXLSManager.CreateClientInsertValueDictionary(updateXLSClient)
                                                                        .Where(k => k.Value != string.Empty)
                                                                        .ToDictionary(x => x.Key, x => x.Value);

            string updateRequestString = string.Empty;
            foreach (KeyValuePair<string, string> item in clientInsertValueDictionary)
            {
                // The entry under key "0" updates the Name of the Tree row whose Type equals that
                // key. Every other key updates a TreeDetails value of TreeId '1'.
                if(item.Key == "0")
                {
                    updateRequestString = "Update Tree Set Name = @value Where Type = @key";
                    ExecuteNonQueryWithParameters(cmd, updateRequestString,
                                                            new SQLiteParameter("@value", item.Value),
                                                            new SQLiteParameter("@key", item.Key));
                }
                else
                {
                    updateRequestString = "Update TreeDetails Set Value = @value Where Key = @key And TreeId = '1'";
                    ExecuteNonQueryWithParameters(cmd, updateRequestString,
                                                            new SQLiteParameter("@value", item.Value),
                                                            new SQLiteParameter("@key", item.Key));
                }
            }
        }
        
        /// <summary>
        /// Writes the non-empty entries of the device's insert-value dictionary. The device's Tree
        /// row is found by ShortName equal to the device ID.
        /// </summary>
        private void UpdateDataForDevice(ImportXLSDevice importXLSDevice, SQLiteCommand cmd, ImportXLSManager importXLSManager)
        {
            Dictionary<string, string> deviceInsertValueDictionary = importXLSManager.CreateDeviceInsertValueDictionary(importXLSDevice)
                                                                        .Where(k => k.Value != string.Empty)
                                                                        .ToDictionary(x => x.Key, x => x.Value);
            
            string updateRequestString = string.Empty;
            foreach (KeyValuePair<string, string> item in deviceInsertValueDictionary)
            {
                if(item.Key == "2")
                {
                    // The entry under key "2" renames the Tree row of that type and ShortName.
                    // Other keys go to TreeDetails.
                    updateRequestString = "Update Tree Set Name = @value Where Type = @key AND ShortName = @deviceId";
                    ExecuteNonQueryWithParameters(cmd, updateRequestString,
                                                        new SQLiteParameter("@value", item.Value),
                                                        new SQLiteParameter("@key", item.Key),
                                                        new SQLiteParameter("@deviceId", importXLSDevice.DeviceId));
                }
                else
                {
                    // If a detail row already exists for this device and key, its Id is reused, so
                    // REPLACE overwrites that row. If none exists, the subquery yields NULL for Id
                    // and a new row is inserted.
                    updateRequestString = "Insert Or Replace Into TreeDetails (Id, TreeId, Key, Value) Values " +
                                                        "((Select Id From TreeDetails Where TreeId = (Select Id From Tree Where ShortName = @deviceId) " +
                                                        "And Key = @key), (Select Id From Tree Where ShortName = @deviceId), @key, @value)";
                    ExecuteNonQueryWithParameters(cmd, updateRequestString,
                                                        new SQLiteParameter("@value", item.Value),
                                                        new SQLiteParameter("@key", item.Key),
                                                        new SQLiteParameter("@deviceId", importXLSDevice.DeviceId));
                }
            }
        }

        /// <summary>
        /// Runs one statement on the shared command. The command is reused for every write of the
        /// row, and for every row of the same client file.
        /// </summary>
        private void ExecuteNonQueryWithParameters(SQLiteCommand cmd, string query, params SQLiteParameter[] parameters)
        {
            // Clearing before and after the call means no parameter carries over into the next
            // statement, even when ExecuteNonQuery throws.
            cmd.Parameters.Clear();
            cmd.CommandText = query;
            cmd.Parameters.AddRange(parameters);
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Parameters.Clear();
            }
        }

        #endregion

        #region Conflicts
        /// <summary>
        /// Opens the merge dialog for one conflicting trait and returns its view model.
        /// GetDecisionOfConflict reads _dialogResult and IsUsedInAllNextConflicts from that view
        /// model's _model.
        /// </summary>
        private MergeChangesXLSViewModel ShowConflictInfo(string clientId, string clientName, string deviceId, string deviceName, Variance variance, string nameOfColumn, XLSTypes nameOfTrait, string treeElementType)
        {
            ModalWindow mergeChangesWindow = new ModalWindow();
            MergeChangesXLSViewModel mergeChangesWindowViewModel = new MergeChangesXLSViewModel();
            
            // Hooking the view model's ClosedWindow event to the window lets the dialog's model
            // close its own window.
            mergeChangesWindowViewModel._model.ClosedWindow += mergeChangesWindow.OnWindowClosed;
            // The dialog is shown the chosen sheet header for the trait, taken from
            // _traitWithSelectedXLSColumn, along with both values as strings. The device ID and
            // name are empty for a client conflict.
            mergeChangesWindowViewModel._model.InitValues(clientId, clientName, deviceId, deviceName, _traitWithSelectedXLSColumn[nameOfTrait].ToString(), variance.ValueFromDataBase.ToString(), variance.ValueFromXLS.ToString(), treeElementType, nameOfColumn);
            mergeChangesWindow.ShowWindow(mergeChangesWindowViewModel, Resource.Warning, true, false, true);

            return mergeChangesWindowViewModel;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Merges the import rows of both panels into one trait-to-header map. A trait that appears
        /// in both panels makes Add throw.
        /// </summary>
        private Dictionary<XLSTypes, string> GetDataFromPanelAndCreateTraitWithSelectedXLSColumnDictionary()
        {
            List<XLSrow> rowsFromPanels = CreateListOfImportRowForClientAndDevices();
            return CreateTraitWithSelectedXLSColumnDictionary(rowsFromPanels);
        }

        /// <summary>
        /// Reads, by reflection, the properties named like each trait and pairs each value with its
        /// trait. A trait with no matching property is left out of the result. The values built by
        /// CreateImportXLSClient and CreateImportXLSDevice are never null, so ToString does not
        /// fail on them.
        /// </summary>
        private Dictionary<XLSTypes, string> CreateDictionaryWithTraitFromPanelAndValueFromXLS<T>(T importXLS, List<XLSTypes> nonrequiedAndSelectedTraitInPanelArray)
        where T: IImportExcel
        {
            Dictionary<XLSTypes, string> dict = new Dictionary<XLSTypes, string>();
            foreach (XLSTypes item in nonrequiedAndSelectedTraitInPanelArray)
            {
                foreach (PropertyInfo prop1 in importXLS.GetType().GetProperties().Where(x => x.Name == item.ToString()))
                {
                    dict.Add(item, prop1.GetValue(importXLS).ToString());
                }
            }

            return dict;
        }

        /// <summary>
        /// The client rows come first, followed by the device rows. The list comes from
        /// GetOnlyImportRow, so it holds only rows marked for import.
        /// </summary>
        private List<XLSrow> CreateListOfImportRowForClientAndDevices()
        {
            List<XLSrow> rowsFromPanels = GetOnlyImportRow(_clientXLSPanel);
            List<XLSrow> rowsFromDevicePanels = GetOnlyImportRow(_deviceXLSPanel);

            rowsFromPanels.AddRange(rowsFromDevicePanels);
            return rowsFromPanels;
        }

        /// <summary>
        /// Lists the trait types of the given rows in panel order, keeping any repeats.
        /// </summary>
        private List<XLSTypes> GetDataFromPanelAndCreateImportTraitList(List<XLSrow> _XLSPanel)
        {
            List<XLSTypes> importTraitList = new List<XLSTypes>();
            foreach (XLSrow traits in _XLSPanel)
            {
                importTraitList.Add(traits.type);
            }

            return importTraitList;
        }

        /// <summary>
        /// Reads the provider's table schema and returns the name of the first TABLE entry. A
        /// workbook with no table makes Rows[0] throw.
        /// </summary>
        private string GetNameOfExcelSheet(ExcelConnection connection)
        {
            return connection.GetConnection().GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Rows[0].Field<string>("TABLE_NAME");
        }

        private Dictionary<XLSTypes, string> CreateTraitWithSelectedXLSColumnDictionary(List<XLSrow> selectedHeaderInXLSPanel)
        {
            Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn = new Dictionary<XLSTypes, string>();
            foreach (XLSrow row in selectedHeaderInXLSPanel)
            {
                // Dictionary.Add throws if a trait type appears twice.
                _traitWithSelectedXLSColumn.Add(row.type, row.SelectedXLSColumnHeader);
            }
            return _traitWithSelectedXLSColumn;
        }

        /// <summary>
        /// True when any row marked for import has an empty or null header. Rows not marked for
        /// import are not checked.
        /// </summary>
        private bool IsImportWithEmptySelectedHeader(XLSPanel XLSPanel)
        {
            if (XLSPanel.XLSRowBuilder.XLSrows.Where(x => x.IsImport == true).ToList().Where(x => x.SelectedXLSColumnHeader == string.Empty || x.SelectedXLSColumnHeader == null).FirstOrDefault() != null)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Raises the base class's closed-window notification without importing anything.
        /// </summary>
        public void Close()
        {
            base.OnClosedWindow();
        }

        /// <summary>
        /// Set through SetProperty, so bound views are told when the panel is replaced. The
        /// constructor sets it once.
        /// </summary>
        public XLSPanel DeviceXLSPanel
        {
            get { return _deviceXLSPanel; }
            set
            {
                SetProperty(ref _deviceXLSPanel, value);
            }
        }   
        public XLSPanel ClientXLSPanel
        {
            get { return _clientXLSPanel; }
            set
            {
                SetProperty(ref _clientXLSPanel, value); 
            }
        }    
        /// <summary>
        /// Raises PropertyChanged with the literal name "ProgressBarValue". The string must match
        /// the property name for bindings to update.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                _progressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        /// <summary>
        /// Set to false on the UI thread at every imported row. Nothing in this class sets it back
        /// to true.
        /// </summary>
        public bool IsEnabledValue
        {
            get
            {
                return _isEnabledValue;
            }
            set
            {
                _isEnabledValue = value;
                OnPropertyChanged("IsEnabledValue");
            }
        }

        /// <summary>
        /// Switched to visible on the UI thread at the first row of an import. It starts hidden.
        /// </summary>
        public VISIBILITY_TYPES IsVisibilityValue
        {
            get
            {
                return _isVisibilityValue;
            }
            set
            {
                _isVisibilityValue = value;
                OnPropertyChanged("IsVisibilityValue");
            }
        }
        /// <summary>
        /// Set to the sheet's row count before the reader loop starts, so the bar's range matches
        /// the number of data rows.
        /// </summary>
        public int MaxValueOfProgressBar
        {
            get
            {
                return _maxValueOfProgressBar;
            }
            set
            {
                _maxValueOfProgressBar = value;
                OnPropertyChanged("MaxValueOfProgressBar");
            }
        }
    }
}
