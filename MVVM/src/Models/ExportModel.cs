/*
 * Lets the user choose which columns go into a spreadsheet export of the tests returned by the
 * test controller, then writes one sheet row per test through the Jet OLE DB provider. Four
 * checkbox collections define the optional columns, which follow three fixed ones: row number,
 * client short name and client name. ExportToXls asks for a file, opens the connection and calls
 * BuildHeaders, which fills the header text, the shared placeholder list commandBuilder and the
 * column counter iterations. TryExport then reads both fields to build one INSERT per test, with
 * values gathered by BuildRow in the same list order. Each list's cells come from tree nodes and
 * their details, from the test record, or from measured values, chosen by the list's first item.
 */
using DataTypes;
using DataTypes.Enums;
using Database;
using Database.Controllers;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;


namespace MVVM.Models
{
    /// <summary>
    /// Holds the column choices bound to the export window and runs the export. In each export
    /// BuildHeaders must run before TryExport, because TryExport reads the placeholder list and
    /// column count that BuildHeaders leaves in fields.
    /// </summary>
    public class ExportModel : ObservableObject
    {
        #region Property
        /// <summary>
        /// Optional tree element columns: location, export date and next test date. The order of
        /// items here fixes their order in both the header and the rows.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _elementItemSource;
        /// <summary>
        /// Device description columns. Its first item, Resource.ID, is what AddParameters uses to
        /// send this list to GetDeviceData.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _elementDescriptionItemSource;
        /// <summary>
        /// Test record columns. Its first item, Resource.Verdict, sends the list to GetTest.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _testItemSource;
        /// <summary>
        /// Measurement columns. Each Value is a VALUE_TYPES code written as text, which GetValue
        /// parses back to a short.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _testTypItemSource;
        /// <summary>
        /// Number of sheet columns. It starts at 1, BuildHeader adds one per checked box and
        /// BuildHeaders adds 2, giving 3 fixed columns plus the checked ones; for example, 5
        /// checked boxes give 8. It is passed to PrepareFile and ApplyRestOfEmptyData, and set back
        /// to 1 at the end of a successful TryExport.
        /// </summary>
        private int iterations;
        /// <summary>
        /// Created anew by each ExportToXls call and used later by TryExport, so TryExport depends
        /// on ExportToXls having set it.
        /// </summary>
        private ExportExcelFile exportExcelFile;
        private StringBuilder commandBuilder;

        /// <summary>
        /// Group-level flags bound to the window and set true at construction. The export path
        /// itself reads only each box's IsChecked.
        /// </summary>
        private bool _elementDescriptionChecked = false;
        public bool ElementDescriptionChecked
        {
            get { return _elementDescriptionChecked; }
            set { SetProperty(ref _elementDescriptionChecked, value); }
        }

        private bool _elementChecked = false;
        public bool ElementChecked
        {
            get { return _elementChecked; }
            set { SetProperty(ref _elementChecked, value); }
        }

        private bool _testChecked = false;
        public bool TestChecked
        {
            get { return _testChecked; }
            set { SetProperty(ref _testChecked, value); }
        }

        private bool _testTypChecked = false;
        public bool TestTypChecked
        {
            get { return _testTypChecked; }
            set { SetProperty(ref _testTypChecked, value); }
        }

        /// <summary>
        /// These setters raise change notification through SetProperty, so assigning a new
        /// collection rebinds the list in the window.
        /// </summary>
        public ObservableCollection<CheckBoxExtended> ElementItemSource
        {
            get { return _elementItemSource; }
            set { SetProperty(ref _elementItemSource, value); }
        }

        public ObservableCollection<CheckBoxExtended> ElementDescriptionItemSource
        {
            get { return _elementDescriptionItemSource; }
            set { SetProperty(ref _elementDescriptionItemSource, value); }
        }

        public ObservableCollection<CheckBoxExtended> TestItemSource
        {
            get { return _testItemSource; }
            set { SetProperty(ref _testItemSource, value); }
        }

        public ObservableCollection<CheckBoxExtended> TestTypItemSource
        {
            get { return _testTypItemSource; }
            set { SetProperty(ref _testTypItemSource, value); }
        }

        /// <summary>
        /// Unlike the SetProperty-backed properties, this setter notifies on every assignment, even
        /// when the value is unchanged. TryExport writes whole percentages from 0 to 100 here.
        /// </summary>
        private double _progressBarValue;
        public double ProgressBarValue
        {
            get { return _progressBarValue; }
            set { _progressBarValue = value; this.OnPropertyChanged(); }
        }

        /// <summary>
        /// Language setting, reloaded on every GetDeviceData call. Its value selects the culture
        /// used to parse stored next-test dates.
        /// </summary>
        private Setting _currentLanguge;
        private bool _isEnabledValue;

        public bool IsEnabledValue
        {
            get { return _isEnabledValue; }
            // TryExport sets this to false on the UI thread while rows are being prepared, so
            // bound controls can be disabled during the export.
            set { _isEnabledValue = value; this.OnPropertyChanged(); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Fills the four lists with every box checked, so a fresh model exports all columns.
        /// </summary>
        public ExportModel()
        {
            this.iterations = 1; //length of atributes for the first part of data
            // Must run before the Checked flags are set and before any header or row is built,
            // since everything else reads the four collections.
            InitItemSource();
            ElementDescriptionChecked = true;
            ElementChecked = true;
            TestChecked = true;
            TestTypChecked = true;
            ProgressBarValue = 0;
            IsEnabledValue = true;
        }
        #endregion

        #region Method
        /// <summary>
        /// Init isChecked box of from Element atribute
        /// </summary>
        private void InitItemSource()
        {
            InitElement();
            InitElementDescription();
            InitTest();
            InitTestTyp();
        }

        /// <summary>
        /// Item source of Element
        /// </summary>
        private void InitElement()
        {
            // Each Init method replaces its list with a new collection, so calling it again resets
            // every box in that list to checked.
            ElementItemSource = new ObservableCollection<CheckBoxExtended>();
            // Content is the localized label. GetDeviceData compares it against the same Resource
            // strings to pick the value, so the label text acts as the lookup key.
            ElementItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Localization, Value = ("Loc") });
            ElementItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.DateExport, Value = TREE_DETAILS_DEVICE_TYPES.Created.ToString() });
            ElementItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.TestNextDate, Value = ("Next") });
        }

        /// <summary>
        /// Item source of ElementDescription
        /// </summary>
        private void InitElementDescription()
        {
            // Resource.ID must stay the first item, because AddParameters checks list[0].Content
            // to decide that this list is filled from tree details.
            ElementDescriptionItemSource = new ObservableCollection<CheckBoxExtended>();
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.ID, Value = ("ShortName") });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Name, Value = ("Name") });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.SerialNumber, Value = TREE_DETAILS_DEVICE_TYPES.DeviceSerialNumber.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Manufacturer, Value = TREE_DETAILS_DEVICE_TYPES.DeviceManufacturer.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Model, Value = TREE_DETAILS_DEVICE_TYPES.DeviceModel.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.YearOfManufacture, Value = TREE_DETAILS_DEVICE_TYPES.DeviceYear.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Class, Value = TREE_DETAILS_DEVICE_TYPES.DeviceProtectionClass.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Cycle, Value = TREE_DETAILS_DEVICE_TYPES.DeviceCycle.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Voltage, Value = TREE_DETAILS_DEVICE_TYPES.DeviceVoltage.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.NominalI, Value = TREE_DETAILS_DEVICE_TYPES.DeviceNominalCurrent.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Power, Value = TREE_DETAILS_DEVICE_TYPES.DevicePower.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Description, Value = TREE_DETAILS_DEVICE_TYPES.Description.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Description1, Value = TREE_DETAILS_DEVICE_TYPES.Description1.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Description2, Value = TREE_DETAILS_DEVICE_TYPES.Description2.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Description3, Value = TREE_DETAILS_DEVICE_TYPES.Description3.ToString() });
            ElementDescriptionItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Autoprocedure, Value = TREE_DETAILS_DEVICE_TYPES.AutoSequence.ToString() });
        }

        /// <summary>
        /// Item source of test
        /// </summary>
        private void InitTest()
        {
            // Resource.Verdict must stay first, because AddParameters routes the list to GetTest
            // by its first item's Content. GetTest picks each value by Content, so these items
            // need no Value.
            TestItemSource = new ObservableCollection<CheckBoxExtended>();
            TestItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Verdict });
            TestItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.TestingDevice });
            TestItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.Inspector });
            TestItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.TestDate });
        }

        /// <summary>
        /// Item source of test typ
        /// </summary>
        private void InitTestTyp()
        {
            // AddParameters sends any list whose first label is neither Localization, ID nor
            // Verdict to GetValue, and that is how this list is routed.
            TestTypItemSource = new ObservableCollection<CheckBoxExtended>();
            // Value holds the enum's numeric code as text, for GetValue to parse back with
            // Convert.ToInt16.
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = Resource.VisualTest, Value = ((short)VALUE_TYPES.VISUAL).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RISO", Value = ((short)VALUE_TYPES.RISO).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "ISUB", Value = ((short)VALUE_TYPES.ISUB).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IT", Value = ((short)VALUE_TYPES.IT).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "P", Value = ((short)VALUE_TYPES.POWER).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RPE", Value = ((short)VALUE_TYPES.RPE).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IPE", Value = ((short)VALUE_TYPES.IPE).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IDELTA", Value = ((short)VALUE_TYPES.IDELTA).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "HV", Value = ((short)VALUE_TYPES.HV).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IClamp", Value = ((short)VALUE_TYPES.ICLAMP).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IEC", Value = ((short)VALUE_TYPES.IEC).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IEC_Complete", Value = ((short)VALUE_TYPES.IECComplete).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RCD", Value = ((short)VALUE_TYPES.RCD).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RCDIEC", Value = ((short)VALUE_TYPES.RCDIEC).ToString() });
            // The UP, RISO_LNS and RISO_PES columns fall back in GetValue to their _Alt
            // measurement types when no record of the listed type exists.
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "UP", Value = ((short)VALUE_TYPES.UPEAK).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "UR", Value = ((short)VALUE_TYPES.UPRMS).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RISO_LNPE", Value = ((short)VALUE_TYPES.RISO_LNPE).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RISO_LNS", Value = ((short)VALUE_TYPES.RISO_LNS).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "RISO_PES", Value = ((short)VALUE_TYPES.RISO_PES).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IL", Value = ((short)VALUE_TYPES.IL).ToString() });
            TestTypItemSource.Add(new CheckBoxExtended() { IsChecked = true, Content = "IP", Value = ((short)VALUE_TYPES.IP).ToString() });
        }

        /// <summary>
        /// Export informations to XLS file
        /// </summary>
        public async Task<bool> ExportToXls()
        {
            // Returns false on every path. Success or failure reaches the user only through the
            // popup shown inside.
            SaveFileDialog sfd = new SaveFileDialog();
            exportExcelFile = new ExportExcelFile();
            MessagePopupWindow popUpWindow = new MessagePopupWindow(Resource.Export, Resource.ExportFail);
            sfd.Filter = "XLS |*.xls";
            // Cancelling the dialog skips the export and only resets the cursor below.
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder();
                // Jet 4.0 with Excel 8.0 properties opens an .xls workbook. HDR=YES treats the
                // first row as column names, matching the header row that BuildHeaders produces.
                connectionStringBuilder.Provider = "Microsoft.Jet.OLEDB.4.0";
                connectionStringBuilder.DataSource = sfd.FileName;
                connectionStringBuilder["Extended Properties"] = "Excel 8.0;HDR=YES";
                string strPath = connectionStringBuilder.ConnectionString;

                exportExcelFile.ReadTemplateFile(sfd.FileName);

                DataTable dataTable = new DataTable();
                using (OleDbConnection connection = new OleDbConnection(strPath))
                {
                    try
                    {
                        connection.Open();
                        // BuildHeaders resets commandBuilder and adds to iterations. It must
                        // therefore run here, before PrepareFile receives iterations and before
                        // TryExport reads both fields.
                        string finalCommandText = BuildHeaders();


                        // When PrepareFile reports failure, no row is written and the failure
                        // popup is chosen.
                        if (exportExcelFile.PrepareFile(connection, finalCommandText, iterations))
                        {
                            bool result = await TryExport(connection);
                            if (!result)
                            {
                                popUpWindow = new MessagePopupWindow(Resource.Export, Resource.ExportFail);
                                // Close is raised before the popup appears on each outcome; the
                                // modal popup is shown afterwards, at the end of the try block.
                                Close();
                            }
                            else
                            {
                                popUpWindow = new MessagePopupWindow(Resource.Export, Resource.ExportSuccess);
                                Close();
                            }
                        }
                        else
                        {
                            popUpWindow = new MessagePopupWindow(Resource.Export, Resource.ExportFail);
                            Close();
                        }

                        popUpWindow.ShowDialog();
                        connection.Close();
                        connection.Dispose();
                    }
                    catch (Exception e)
                    {
                        // Any exception from opening, preparing or showing ends here, since
                        // TryExport catches its own. It is logged, the window is closed and the
                        // failure popup is shown.
                        Logger.LogError(e, "");
                        Logger.LogError(e, e.StackTrace.ToString());
                        popUpWindow = new MessagePopupWindow(Resource.Export, Resource.ExportFail);
                        Close();
                        popUpWindow.ShowDialog();
                    }
                }
            }
            // Reached after a cancel and after the try/catch finishes, undoing the wait cursor set
            // above.
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            return false;
        }

        /// <summary>
        /// The sheet's first row as a quoted list ('No','Client ID',...,): the fixed columns, then
        /// each checked box. It also builds the placeholders of the rows and counts the columns.
        /// </summary>
        public string BuildHeaders()
        {
            // commandText collects the quoted header labels, and commandBuilder collects the
            // matching placeholders in the same order.
            StringBuilder commandText = new StringBuilder();
            commandBuilder = new StringBuilder();
            // The three fixed columns always come first: the row number, then the client short
            // name and name taken from the root tree node by the first AddParameters overload.
            commandText.Append("'" + Resource.No + "','");
            commandBuilder.Append("@no,");
            commandText.Append(Resource.ClientID + "','");
            commandBuilder.Append("@clientId,");
            commandText.Append(Resource.ClientName + "','");
            commandBuilder.Append("@clientName,");

            // This call order must equal the AddParameters order in BuildRow, because values are
            // bound to these columns by position.
            BuildHeader(ElementItemSource, commandText);
            BuildHeader(ElementDescriptionItemSource, commandText);
            BuildHeader(TestItemSource, commandText);
            BuildHeader(TestTypItemSource, commandText);
            // Every header item ends with "','", so dropping the last character leaves
            // a comma, as the rows' placeholders end: 'No','A','B',' becomes 'No','A','B',.
            string finalCommandText = commandText.ToString().Substring(0, commandText.ToString().Length - 1);

            //Start from after element
            int count = 2;
            // Adds the two fixed columns that follow the first one. With iterations starting at 1
            // and, for example, 40 checked boxes counted by BuildHeader, it becomes 43.
            iterations = iterations + count;
            return finalCommandText;
        }

        /// <summary>
        /// Returns the name of the first schema entry of type TABLE. Rows[0] throws when the
        /// workbook reports no table.
        /// </summary>
        private string GetNameOfExcelSheet(OleDbConnection connection)
        {
            DataTable dtbl = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[4] { null, null, null, "TABLE" });
            return dtbl.Rows[0].Field<string>("TABLE_NAME");
        }

        /// <summary>
        /// creates command text of the each atribute
        /// </summary>
        private bool BuildHeader(ObservableCollection<CheckBoxExtended> list, StringBuilder commandText)
        {
                // Only a checked box adds a header, a placeholder and one to iterations. This
                // matches AddParameters, which also skips unchecked boxes.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsChecked == true)
                    {
                    commandText.Append(list[i].Content + "','");
                    // The placeholder name is the label with spaces removed, so "Serial number"
                    // gives "@Serialnumber,". Names need not be unique, because binding is
                    // positional.
                    commandBuilder.Append("@" + list[i].Content.Trim().Replace(" ", "") + ",");
                    iterations++;
                }
                }


            // Returns true in every case, so the result carries no information.
            return true;
        }

        /// <summary>
        /// starts import if column avalibale start the process
        /// </summary>
        private async Task<bool> TryExport(OleDbConnection Connection)
        {
            // Builds one INSERT per test first and executes them only after all are built. A
            // failure while building therefore writes no rows, while a failure during execution
            // can leave earlier rows written.
            try
            {
                List<OleDbCommand> toExecute = new List<OleDbCommand>();

                using (OleDbCommand cmd = Connection.CreateCommand())
                {
                    using (DatabaseConnection dbCon = new DatabaseConnection())
                    {
                        ClientControllerManager dbController = dbCon.DbClient.ClientControllerManager;
                        // An empty array skips the loop, executes nothing, and still returns true.
                        Test[] tests = dbController.TestControllers.GetTests().ToArray();

                        for (int i = 0; i < tests.Length; i++)
                        {
                            // Each command is built on a pool thread, but awaiting inside the loop
                            // runs the builds one after another. As a result, i and toExecute are
                            // never used by two threads at once.
                            await Task.Run(() =>
                            {
                                double length = tests.Length;
                                // Progress fraction after this test: with 4 tests, i = 1 gives 2 /
                                // 4 = 0.5, shown as 50.
                                double percentage = (i + 1) / length;


                                OleDbCommand copyCMD = Connection.CreateCommand();

                                // Rows are inserted into the sheet named "PAT Export", which
                                // ExportExcelFile.PrepareFile made.
                                copyCMD.CommandText = "Insert into `PAT Export$` Values(";
                                foreach (string value in BuildRow(tests[i], i, dbController))
                                {
                                    // Every value is sent as a VarChar of unspecified size under
                                    // the same name "@p". The order of adding is what binds each
                                    // value to its column.
                                    copyCMD.Parameters.Add("@p", OleDbType.VarChar, -1).Value = value;
                                }

                                // Placeholder names come from commandBuilder, built by BuildHeader
                                // in the same list order as the values of BuildRow. OleDb
                                // binds parameters by position, not by name, so any change to the
                                // order of the AddParameters calls must also change the order of
                                // the BuildHeader calls.
                                copyCMD.CommandText += commandBuilder.ToString();
                                copyCMD.CommandText = exportExcelFile.ApplyRestOfEmptyData(iterations, copyCMD.CommandText);

                                toExecute.Add(copyCMD);


                                System.GC.Collect();
                                System.GC.WaitForPendingFinalizers();


                                // Bound properties are set through the dispatcher because this
                                // code runs on a pool thread. Invoke blocks until the UI thread
                                // has applied them.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {

                                    // The percentage is rounded to a whole number before it is
                                    // stored in the double property.
                                    ProgressBarValue = (int)Math.Round((percentage * 100));
                                    IsEnabledValue = false;
                                }));
                            });
                        }

                        // The commands run after the loop, in test order, on the context that
                        // awaited the builds.
                        foreach (OleDbCommand oleDbCommand in toExecute)
                        {
                            oleDbCommand.ExecuteNonQuery();
                        }
                        exportExcelFile.CleanGarbageCollection();
                        // Resets the column count so the next BuildHeaders call starts again from
                        // the first column.
                        iterations = 1;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged and reported as false, which makes ExportToXls show the
                // failure popup.
                Logger.LogError(e, "");
                Logger.LogError(e, e.StackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// The values of the row of the i-th test, in the order of the columns of BuildHeaders.
        /// </summary>
        public List<string> BuildRow(Test element, int i, ClientControllerManager dbController)
        {
            // The three fixed values come first, then each list in the order of the BuildHeader
            // calls, one value per checked box.
            List<string> row = new List<string>();

            //Always included in export                    
            AddParameters(row, dbController, i);

            AddParameters(row, ElementItemSource, element, dbController);

            AddParameters(row, ElementDescriptionItemSource, element, dbController);

            AddParameters(row, TestItemSource, element, dbController);

            AddParameters(row, TestTypItemSource, element, dbController);
            return row;
        }

        /// <summary>
        /// add always included parameters
        /// </summary>
        private void AddParameters(List<string> row, ClientControllerManager dbController, int i)
        {
            // The first tree node of Root type supplies the client columns. With no such node,
            // root is null and the next lines throw; the exception is not caught here, so
            // TryExport turns it into a failed export.
            Tree root = dbController.TreeControllers.GetTrees().Where(x => x.Type == (short)TREE_ELEMENT_TYPES.Root).FirstOrDefault();

            // Row numbers start at 1, so the first test gets 1.
            row.Add((i + 1).ToString());
            row.Add(root.ShortName);
            row.Add(root.Name);
        }

        /// <summary>
        /// add parameters for purticular class
        /// </summary>
        private void AddParameters(List<string> row, ObservableCollection<CheckBoxExtended> list, Test testElement, ClientControllerManager dbController)
        {
            try
            {
                TreeDetails[] deviceDetail = null;
                Tree treeElement = null;
                Test testResult = null;

                // The list is identified by its first item's label, whether checked or not:
                // Localization or ID selects tree data, Verdict selects the test record, and
                // anything else selects measured values. Contains is a substring test, so any
                // first label containing one of these texts would match too.
                if (list[0].Content.Contains(Resource.Localization) || list[0].Content.Contains(Resource.ID))
                {
                    // ToArray does not return null, so once this branch runs every checked item
                    // goes to GetDeviceData, even when the tree has no details.
                    deviceDetail = dbController.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == testElement.TreeId).ToArray();
                    treeElement = dbController.TreeControllers.GetTreeById(testElement.TreeId);
                    // A null name becomes an empty string, so the Name column receives "" rather
                    // than null.
                    if (string.IsNullOrEmpty(treeElement.Name))
                        treeElement.Name = string.Empty;
                }
                else if (list[0].Content.Contains(Resource.Verdict))
                {
                    testResult = testElement;
                }

                // Only checked items add a value, which keeps the row as long as the header built
                // by BuildHeader, provided no exception stops the loop.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsChecked == true)
                    {
                        string value = string.Empty;

                        if (deviceDetail != null)
                        {
                            value = GetDeviceData(list[i], dbController, treeElement, deviceDetail);
                        }
                        else if (testResult != null)
                        {
                            value = GetTest(list[i], testResult);
                        }
                        else
                        {
                            value = GetValue(list[i], testElement, dbController);
                        }
                        row.Add(value);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging. Values added before it stay in the
                // row, and the list's remaining columns get none.
                Logger.LogError(e, "");
            }
        }

        /// <summary>
        /// Gets the data for atribute from class Element
        /// </summary>
        private string GetDeviceData(CheckBoxExtended element, ClientControllerManager dbController, Tree treeElement, TreeDetails[] deviceDetail)
        {

            // The language setting is read anew for every cell that this method fills.
            _currentLanguge = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE);

            // culture is the culture name for the current language. It is used only to parse the
            // next-test date below.
            string culture = LanguageDictionary.GetCultureInfo(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));

            try
            {
                // Labels are compared with the same Resource strings used by the Init methods, so
                // the checks follow whatever language the resources provide.
                if (element.Content == Resource.Localization)
                {
                    return GetLocationOfDevice(treeElement.Id, dbController);
                }
                else if (element.Content == Resource.DateExport)
                {
                    // The export date is the moment of export, formatted with
                    // Constants.DateFormat. It is not read from the tree details.
                    return DateTime.Now.ToString(Constants.DateFormat);
                }
                else if (element.Content == Resource.ID)
                {
                    return treeElement.ShortName;
                }
                else if (element.Content == Resource.Name)
                {
                    return treeElement.Name;
                }
                else
                {
                    // Any other label is mapped to a tree-detail key. An empty result means the
                    // label has no detail and gives an empty cell.
                    string treeDetailTypName = TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(element.Content);
                    if (treeDetailTypName != "")
                    {
                        // Takes the first detail of this tree with that key, or null when none
                        // exists.
                        var value = deviceDetail.Where(x => x.Key == treeDetailTypName).FirstOrDefault();
                        // When no detail has the key, reading value.Value below throws a
                        // NullReferenceException. The outer catch logs it and returns an empty
                        // string.
                        if (treeDetailTypName == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString())
                        {
                            DateTime date = DateTime.Now;
                            try
                            {
                                // The stored date (yyyy-MM-dd, see CalculateCycle) is read using
                                // the culture of the language setting; a value that does not parse
                                // falls through to today.
                                date = DateTime.Parse(value.Value, new System.Globalization.CultureInfo(culture));
                            }
                            catch (FormatException)
                            {
                                date = DateTime.Now;
                            }
                            // A blank next-test date stays blank. A value that cannot be parsed is
                            // replaced by today's date. The date is written in the current
                            // culture's short date form.
                            return value != null ? string.IsNullOrEmpty(value.Value) ? string.Empty : date.ToShortDateString() : string.Empty;
                        }
                        // Any other detail is returned as its stored text, or empty when it is
                        // missing.
                        return value != null ? value.Value : string.Empty;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception gives an empty cell after logging.
                Logger.LogError(e, "");
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the data for atribute from class Test
        /// </summary>
        private string GetTest(CheckBoxExtended element, Test test)
        {
            try
            {
                // The inspector and the meter are looked up for every column of this list,
                // whichever one is asked for. A missing one gives an empty cell.
                Person inspector = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(test.InspectorId);
                Meter meter = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(test.MeterId);

                if (element.Content.Equals(Resource.Verdict))
                {
                    // The stored evaluation number is cast to EVALUATION and turned into its
                    // display name.
                    return VerdictDictionary.GetValueName((EVALUATION)test.Evaluation);
                }
                else if (element.Content.Equals(Resource.TestDate))
                {
                    // TestDate uses the same Constants.DateFormat as the export date column.
                    return test.TestDate.ToString(Constants.DateFormat);
                }
                else if (element.Content.Equals(Resource.Inspector))
                {
                    return inspector != null ? inspector.Name : string.Empty;
                }
                else if (element.Content.Equals(Resource.TestingDevice))
                {
                    return meter != null ? meter.Name : string.Empty;
                }
                else
                {
                    // Labels not handled above give an empty cell.
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "");
                return string.Empty;
            }

        }

        /// <summary>
        /// Gets the data for atribute from class Value
        /// </summary>
        private string GetValue(CheckBoxExtended element, Test testElement, ClientControllerManager dbController)
        {
            try
            {
                // The box's Value holds the VALUE_TYPES code as text; for example, the RISO box
                // holds the code of VALUE_TYPES.RISO.
                short valueTyp = Convert.ToInt16(element.Value);
                // Takes the first measurement of this test with that type. Apart from the
                // fallbacks below, a test with no such measurement leaves the cell empty.
                Value values = dbController.ValueControllers.GetValues().Where(x => x.TestId == testElement.Id && x.Type == valueTyp).FirstOrDefault();
                string finalResult = string.Empty;
                //workaround uses wrong types of test
                if (values == null)
                {
                    // Three column types fall back to a related record type: RISO_LNS to
                    // RISO_LNS_Alt, RISO_PES to RISO_PES_Alt, and UPEAK to UP_Alt.
                    if (valueTyp == (short)VALUE_TYPES.RISO_LNS)
                        values = dbController.ValueControllers.GetValues().Where(x => x.TestId == testElement.Id && x.Type == (short)VALUE_TYPES.RISO_LNS_Alt).FirstOrDefault();

                    if (valueTyp == (short)VALUE_TYPES.RISO_PES)
                        values = dbController.ValueControllers.GetValues().Where(x => x.TestId == testElement.Id && x.Type == (short)VALUE_TYPES.RISO_PES_Alt).FirstOrDefault();

                    if (valueTyp == (short)VALUE_TYPES.UPEAK)
                        values = dbController.ValueControllers.GetValues().Where(x => x.TestId == testElement.Id && x.Type == (short)VALUE_TYPES.UP_Alt).FirstOrDefault();
                }

                if (values != null)
                {
                    // All details of the found measurement. The switch picks one of them by key,
                    // according to the measurement's type.
                    var valueDetail = dbController.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == values.Id).ToList();
                    // testTyp is the type of the record actually found, which differs from
                    // valueTyp when a fallback was used. For example, a RISO_PES column answered
                    // by a RISO_PES_Alt record reads the NominalVoltage detail.
                    VALUE_TYPES testTyp = (VALUE_TYPES)values.Type;
                    ValueDetails valueDetailElement = null;
                    switch (testTyp)
                    {
                        case VALUE_TYPES.VISUAL:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.RISO:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_RISO_Un.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IL:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_IL_IL.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IT:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_It_It.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.POWER:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_P.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IP:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_Ip_Ip.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.ISUB:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_ISUB_ISUB.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.RPE:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_RPE_RPE.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IPE:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_IPE_IPE.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IDELTA:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_Idelta_Idelta.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.HV:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.TestVoltage.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.ICLAMP:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_Iclamp.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.IEC:
                        case VALUE_TYPES.IECComplete:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_Status.ToString()).FirstOrDefault();
                            if (valueDetailElement != null)
                            {
                                int number = 0;
                                // The status may be stored as a number or as an IEC_STATUS_TYPES
                                // name. A number is passed to GetStatus directly, and a name is
                                // parsed to the enum whose number is used. A number outside the
                                // short range makes Convert.ToInt16 throw, which gives an empty
                                // cell.
                                string resultIec = int.TryParse(valueDetailElement.Value, out number) ? ValueDetailsDictionary.GetStatus(Convert.ToInt16(valueDetailElement.Value)) : ValueDetailsDictionary.GetStatus((int)EnumTools.TryParseEnum<IEC_STATUS_TYPES>(valueDetailElement.Value));
                                // Overwrites the fetched detail's Value with the status text, so
                                // the shared return below uses that text.
                                valueDetailElement.Value = resultIec;
                            }
                            break;
                        case VALUE_TYPES.RCD:
                        case VALUE_TYPES.RCDIEC:
                            // Both RCD types export the single VAL_RCD_taSinPositive1x detail.
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive1x.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.UPEAK:
                        case VALUE_TYPES.UP_Alt:
                            // UP columns try VAL_U0_U0 first and fall back to the UPResult detail.
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_U0_U0.ToString()).FirstOrDefault();
                            if (valueDetailElement == null)
                            {
                                valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.UPResult.ToString()).FirstOrDefault();
                            }
                            break;
                        case VALUE_TYPES.UPRMS:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.VAL_UR_UR.ToString()).FirstOrDefault();
                            if (valueDetailElement == null)
                            {
                                valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.URResult.ToString()).FirstOrDefault();
                            }
                            break;
                        case VALUE_TYPES.RISO_LNPE:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.RISO_LNPE.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.RISO_LNS:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.RISO_LNS.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.RISO_PES:
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.RISO_PES.ToString()).FirstOrDefault();
                            break;
                        case VALUE_TYPES.RISO_LNS_Alt:
                        case VALUE_TYPES.RISO_PES_Alt:
                            // Both _Alt RISO records are read from their NominalVoltage detail.
                            valueDetailElement = valueDetail.Where(x => x.Key == VALUE_DETAILS_TYPES.NominalVoltage.ToString()).FirstOrDefault();
                            break;
                    }
                    // A visual test stores its verdict as a number, which is turned into a display
                    // name; a non-numeric value throws and gives an empty cell. Other types are
                    // returned as stored text.
                    if (testTyp == VALUE_TYPES.VISUAL)
                    {
                        finalResult = valueDetailElement != null ? VerdictDictionary.GetValueName((EVALUATION)Convert.ToInt16(valueDetailElement.Value)) : string.Empty;
                    }
                    else
                    {
                        finalResult = valueDetailElement != null ? valueDetailElement.Value : string.Empty;
                    }


                }
                // Empty when no measurement was found or when its type has no matching detail.
                return finalResult;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "");
                return string.Empty;
            }


        }

        /// <summary>
        /// Gets location of device recursive
        /// </summary>
        private string GetLocationOfDevice(int? id, ClientControllerManager dbController)
        {
            // Builds the path from the root down by resolving the parent first and then appending
            // this node. A non-Test node adds its short name with a trailing "/", and a Test node
            // adds it without one. For example, root "R", group "B" and test node "D" give
            // "R/B/D", while starting at "B" gives "R/B/". The recursion depth equals the node's
            // depth in the tree.
            string locationString = null;

            Tree currentTreeElement = dbController.TreeControllers.GetTreeById(id);

            // A node without a parent is the top of the path and ends the recursion.
            if (currentTreeElement.ParentId == null)
            {
                locationString = currentTreeElement.ShortName + "/";
                return locationString;
            }

            locationString = GetLocationOfDevice(currentTreeElement.ParentId, dbController);

            if (currentTreeElement.Type == (short)TREE_ELEMENT_TYPES.Test)
            {
                locationString += currentTreeElement.ShortName;
            }
            else
            {
                locationString += currentTreeElement.ShortName + "/";
            }

            return locationString;
        }

        /// <summary>
        /// valid all check boxex in list
        /// </summary>
        public ObservableCollection<CheckBoxExtended> ValidElement(ObservableCollection<CheckBoxExtended> list, bool value)
        {
            // Sets IsChecked on every item in place, through the Select lambda that ToList forces,
            // and wraps the same items in a new collection. The boxes of the list passed in change
            // as well.
            return new ObservableCollection<CheckBoxExtended>(list.Select(x => { x.IsChecked = value; return x; }).ToList());
        }
        #endregion

        #region Close
        public void Close()
        {
            // Raises the base class's window-closed notification. ExportToXls calls it on each
            // outcome, before showing its popup.
            this.OnClosedWindow();
        }
        #endregion


    }
}
