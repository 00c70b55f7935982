/*
 * Loads records from an import file and lets the user assign a client, a device per record and an
 * inspector before importing the checked records through the reader object that produced them. The
 * constructor reads the file, loads the inspector and client lists, and then gives every record
 * the client list and attaches the model's handlers to its selection events. Picking a client for
 * one record or for all records fills the device lists from that client, sorted by the tree's sort
 * option. Each record's device list also gets an entry built from the record itself. Ok checks the
 * choices, runs the asynchronous import, and then closes the window and the reader's connections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using MVVM.DataProviders.TelbetorReader;
using MVVM.Managers;
using MVVM.ViewModels;
using MVVM.WindowService;
using LangDictionary.Properties;

namespace MVVM.Models
{
    public class ImportDataFromVAL6Model : ObservableObject
    {
        #region private fields

        /// <summary>
        /// Raises a change notice on every set, even when the value is unchanged, unlike the
        /// SetProperty-based properties.
        /// </summary>
        private double _progressBarValue;
        private bool _isEnabledValue;


        /// <summary>
        /// Persons whose Type is Inspector; left null when the database has none.
        /// </summary>
        private ObservableCollection<Person> _inspectorsList;
        /// <summary>
        /// Left null when no clients are found, in which case every record gets a null client list.
        /// </summary>
        private ObservableCollection<TreeHeader> _clientsList;
        private ObservableCollection<VAL6DataExtended> _val6DataExtendeds;

        private Person _selectedInspector;

        /// <summary>
        /// Reader built from the file name; it supplies the records and bank numbers, runs the
        /// import and owns the connections closed in Close and Ok.
        /// </summary>
        private ImportDataFromVAL6ToDatabase _import;
        private TreeHeader _selectedClient;

        private VAL6DataExtended _selectedItem;
        /// <summary>
        /// Set by AssignClientToImportedData when one client is applied to every record.
        /// AssignDeviceHeaders reads it to fill all records instead of only SelectedItem, then
        /// clears it.
        /// </summary>
        private bool _isGlobalClientSelected;
        private List<int> _bankNumbers;
        
        /// <summary>
        /// Supplies the sort options read by getSortedDevices; while null, devices keep the order
        /// they were read in.
        /// </summary>
        private TreeViewModel _selectedTreeModel;


        #endregion

        #region Public accessors

        /// <summary>
        /// The order matters: BeginImport must create the records before anything else touches
        /// them, and GetClients must run before the subscribe step, because that step hands
        /// ClientsList to each record.
        /// </summary>
        public ImportDataFromVAL6Model(string fileName)
        {
            BeginImport(fileName);
            GetInspectors();
            GetClients();
            GetClientsInImportedDataAndSubscribeEvent();
            ProgressBarValue = 0.0;
            IsEnabledValue = true;
        }

        public bool DataImportedCorrectly { get; set; }

        /// <summary>
        /// Setting this assigns the same client to every record, not just the selected one.
        /// </summary>
        public TreeHeader SelectedClient
        {
            get { return _selectedClient; }
            set
            {
                SetProperty(ref _selectedClient, value);
                AssignClientToImportedData();
            }
        }

        public VAL6DataExtended SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public Person SelectedInspector
        {
            get { return _selectedInspector; }
            set { SetProperty(ref _selectedInspector, value); }
        }

        public ObservableCollection<TreeHeader> ClientsList
        {
            get { return _clientsList; }
            set { SetProperty(ref _clientsList, value); }
        }

        public ObservableCollection<Person> InspectorsList
        {
            get { return _inspectorsList; }
            set { SetProperty(ref _inspectorsList, value); }
        }

        public ObservableCollection<VAL6DataExtended> VAL6DataExtendeds
        {
            get { return _val6DataExtendeds; }
            set { SetProperty(ref _val6DataExtendeds, value); }
        }

        public List<int> BankNumbers
        {
            get { return _bankNumbers; }
            set { SetProperty(ref _bankNumbers, value); }
        }

        public double ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                _progressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        public bool IsEnabledValue
        {
            get { return _isEnabledValue; }
            set
            {
                _isEnabledValue = value;
                OnPropertyChanged("IsEnabledValue");
            }
        }

        #endregion


        /// <summary>
        /// Must be called before a client is chosen for the sort option to affect the device lists.
        /// </summary>
        public void setSelectedTreeModel(TreeViewModel treeModel)
        {
            _selectedTreeModel = treeModel;
        }

        public TreeViewModel getSelectedTreeModel()
        {
            return _selectedTreeModel;
        }

        /// <summary>
        /// Counterpart to GetClientsInImportedDataAndSubscribeEvent; removing a handler that is not
        /// attached does nothing, so calling this more than once does no harm.
        /// </summary>
        public void DetachSubscribedEventsFromClientsInImportedData()
        {
            try
            {
                if (VAL6DataExtendeds != null)
                {
                    for (int i = 0; i < VAL6DataExtendeds.Count; i++)
                    {
                        VAL6DataExtendeds[i].ClientHeaderSelected -= OnClientSelected;
                        VAL6DataExtendeds[i].DeviceIdSelected -= OnDeviceIdSelected;
                        VAL6DataExtendeds[i].DeviceNameSelected -= OnDeviceNameSelected;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// Calling this again without detaching first attaches each handler a second time, so each
        /// would then run twice per event.
        /// </summary>
        public void GetClientsInImportedDataAndSubscribeEvent()
        {
            try
            {
                if (VAL6DataExtendeds != null)
                {
                    for (int i = 0; i < VAL6DataExtendeds.Count; i++)
                    {
                        VAL6DataExtendeds[i].ClientHeadersList = ClientsList;
                        VAL6DataExtendeds[i].ClientHeaderSelected += OnClientSelected;
                        VAL6DataExtendeds[i].DeviceIdSelected += OnDeviceIdSelected;
                        VAL6DataExtendeds[i].DeviceNameSelected += OnDeviceNameSelected;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// Looks up the header in SelectedItem's list rather than in the sender's, so the record
        /// raising the event is expected to be the selected one. A null header is ignored.
        /// </summary>
        private void OnDeviceNameSelected(object sender, TreeHeaderEventArgs e)
        {
            // Each handler sets the other selection on the record, only when it differs, so the
            // id and name handlers end their exchange once both show the same device.
            if (e.TreeHeader != null)
            {
                TreeHeader deviceId = SelectedItem.DeviceHeadersList
                    .Where(x => x.ID == e.TreeHeader.ID)
                    .FirstOrDefault();
                if (SelectedItem.SelectedDeviceId != deviceId)
                    SelectedItem.SelectedDeviceId = deviceId;
            }
        }

        private void OnDeviceIdSelected(object sender, TreeHeaderEventArgs e)
        {
            // Same exchange as in OnDeviceNameSelected, from the id side.
            if (e.TreeHeader != null)
            {
                TreeHeader deviceName = SelectedItem.DeviceHeadersList
                    .Where(x => x.ID == e.TreeHeader.ID)
                    .FirstOrDefault();
                if (SelectedItem.SelectedDeviceName != deviceName)
                    SelectedItem.SelectedDeviceName = deviceName;
            }
        }

        /// <summary>
        /// Device lists are only loaded for clients that have a file name; errors are logged
        /// instead of reaching the caller.
        /// </summary>
        private void OnClientSelected(object sender, TreeHeaderEventArgs e)
        {
            try
            {
                if (e.TreeHeader.clientFileName != null)
                {
                    GetDevices(e.TreeHeader.clientFileName);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// Each call opens a new manager and replaces the device list, so a previously chosen
        /// device is lost unless it is rebuilt by the helpers below.
        /// </summary>
        private void GetDevices(string clientPath)
        {
            TreeDatabaseManager manager = new TreeDatabaseManager();
            this.AssignDeviceHeaders(manager.RetrieveAllDevicesFromClient(clientPath));
        }

        /// <summary>
        /// The options are checked in order, so the first one set decides. Option 1, no option or
        /// no tree model keep the read order. Option 2 sorts by the text ID (Item2), and option 3
        /// sorts by name (Item3).
        /// </summary>
        private List<Tuple<int, string, string>> getSortedDevices(List<Tuple<int, string, string>> list)
        {
            if (_selectedTreeModel == null)
            {
                return list;
            }

            if (_selectedTreeModel.IsSortTreeChecked1)
            {
                return list;
            }

            if (_selectedTreeModel.IsSortTreeChecked2)
            {
                return list.OrderBy(t => t.Item2).ToList();
            }

            if (_selectedTreeModel.IsSortTreeChecked3)
            {
                return list.OrderBy(t => t.Item3).ToList();
            }

            return list;
        }

        /// <summary>
        /// Each tuple becomes a header with Id from Item1, ID from Item2 and Name from Item3. Every
        /// record gets its own copy of the list, so adding a record-specific device to one record
        /// does not change the others.
        /// </summary>
        private void AssignDeviceHeaders(List<Tuple<int, string, string>> deviceHeaders)
        {
            bool globalClientHeaderSelected = true;
            deviceHeaders = getSortedDevices(deviceHeaders);

            ObservableCollection<TreeHeader> deviceHeadersList = new ObservableCollection<TreeHeader>();
            foreach (var deviceHeader in deviceHeaders)
            {
                deviceHeadersList.Add(new TreeHeader
                {
                    Id = deviceHeader.Item1,
                    ID = deviceHeader.Item2,
                    Name = deviceHeader.Item3
                });
            }

            switch (_isGlobalClientSelected)
            {
                case true:
                    if (_isGlobalClientSelected == globalClientHeaderSelected && VAL6DataExtendeds != null)
                    {
                        for (int i = 0; i < VAL6DataExtendeds.Count; i++)
                        {
                            // SelectedItem is moved to each record in turn because the helpers
                            // below set the chosen device on SelectedItem. After the loop, the
                            // last record stays selected.
                            SelectedItem = VAL6DataExtendeds[i];
                            SelectedItem.DeviceHeadersList = new ObservableCollection<TreeHeader>(deviceHeadersList);
                            if (VAL6DataExtendeds[i].isBarcodeColumnFillInVAL6)
                            {
                                AddBarcodeAsDevice(SelectedItem);
                            }
                            else
                            {
                                AddBxCxDeviceToList(SelectedItem);
                            }
                        }
                    }
                    break;
                case false:
                    // Only the currently selected record is refilled when the client was chosen
                    // for a single record.
                    SelectedItem.DeviceHeadersList = new ObservableCollection<TreeHeader>(deviceHeadersList);
                    if (SelectedItem.isBarcodeColumnFillInVAL6)
                    {
                        AddBarcodeAsDevice(SelectedItem);
                    }
                    else
                    {
                        AddBxCxDeviceToList(SelectedItem);
                    }
                    break;
            }

            // Cleared here so that a later client change on a single record does not refill every
            // record.
            _isGlobalClientSelected = false;
        }

        /// <summary>
        /// The record's barcode is used as a device ID. If the client's devices have no header with
        /// that ID, one is added with the localized device name and Id -100, and it is then chosen
        /// as the device. The lookup prevents a duplicate when the same client is picked again.
        /// </summary>
        private VAL6DataExtended AddBarcodeAsDevice(VAL6DataExtended val6DataExtended)
        {
            string deviceId = val6DataExtended.barcode;

            var anyHeader = val6DataExtended.DeviceHeadersList
                .Where(x => x.ID == deviceId).FirstOrDefault();
            if (anyHeader == null)
            {
                val6DataExtended.DeviceHeadersList.Add(
                    new TreeHeader { ID = deviceId, Name = LangDictionary.Properties.Resource.Device, Id = -100 });
            }

            // Sets SelectedItem, not the argument; the callers pass SelectedItem, so both are the
            // same record.
            SelectedItem.SelectedDeviceId = SelectedItem.DeviceHeadersList
                .Where(x => x.ID == deviceId)
                .FirstOrDefault();

            return val6DataExtended;
        }


        /// <summary>
        /// Builds a device ID from the words of MemoryType, which must contain at least four
        /// space-separated words. Words 1 and 3 are used, so a MemoryType of "p 4 q 9" gives the
        /// first three characters of the localized device name followed by "_B_4_C_9". An entry is
        /// added only if no header has that ID, and it is then selected.
        /// </summary>
        private VAL6DataExtended AddBxCxDeviceToList(VAL6DataExtended val6DataExtended)
        {
            string[] memoryType = val6DataExtended.MemoryType.Split(' ');

            string deviceId = LangDictionary.Properties.Resource.Device.Substring(0, 3) + "_B_" +
                              memoryType[1] + "_C_" + memoryType[3];

            var anyHeader = val6DataExtended.DeviceHeadersList.Where(x => x.ID == deviceId).FirstOrDefault();
            if (anyHeader == null)
            {
                val6DataExtended.DeviceHeadersList.Add(new TreeHeader
                    {ID = deviceId, Name = LangDictionary.Properties.Resource.Device, Id = -100});
            }

            SelectedItem.SelectedDeviceId = SelectedItem.DeviceHeadersList
                .Where(x => x.ID == deviceId)
                .FirstOrDefault();

            return val6DataExtended;
        }

        /// <summary>
        /// The flag is set inside the loop, so an empty record list leaves it false.
        /// </summary>
        private void AssignClientToImportedData()
        {
            try
            {
                if (VAL6DataExtendeds != null)
                {
                    for (int i = 0; i < VAL6DataExtendeds.Count; i++)
                    {
                        _isGlobalClientSelected = true;
                        VAL6DataExtendeds[i].ClientHeader = SelectedClient;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// If the reader throws, the records stay as the empty collection set first and BankNumbers
        /// stays null, so later steps see an empty import rather than null records.
        /// </summary>
        private void BeginImport(string fileName)
        {
            try
            {
                VAL6DataExtendeds = new ObservableCollection<VAL6DataExtended>();
                _import = new ImportDataFromVAL6ToDatabase(fileName);
                VAL6DataExtendeds = _import.VAL6DataExtendeds;
                BankNumbers = _import.bankNumbers;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// Each tuple gives ID, Name and client file name. Header shows "ID/Name", for example
        /// "7/North" for ID "7" and name "North".
        /// </summary>
        public void GetClients()
        {
            TreeDatabaseManager manager = new TreeDatabaseManager();
            var dbClientsList = manager.RetrieveAllClientsFromDirectory();
            if (dbClientsList.Any())
            {
                ClientsList = new ObservableCollection<TreeHeader>();
                foreach (var client in dbClientsList)
                {
                    ClientsList.Add(new TreeHeader
                    {
                        ID = client.Item1,
                        Name = client.Item2,
                        Header = client.Item1 + "/" + client.Item2,
                        clientFileName = client.Item3
                    });
                }
            }
        }

        public void GetInspectors()
        {
            try
            {
                var personsList = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons();
                if (personsList.Any())
                {
                    var inspectorsList = personsList.Where(x => x.Type == (int) TYPE_OF_PERSON.Inspector).ToList();
                    if (inspectorsList.Any())
                    {
                        InspectorsList = new ObservableCollection<Person>(inspectorsList);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }
        }

        /// <summary>
        /// Shows the bank selection modally; the code after ShowWindow runs once the window closes.
        /// Nothing happens when there are no banks. The lookup assumes the list has an entry named
        /// with the localized "All" text.
        /// </summary>
        public void SelectCheckBoxes()
        {
            try
            {
                ModalWindow address = new ModalWindow();
                SelectMoreDataToImportViewModel viewModel = new SelectMoreDataToImportViewModel(BankNumbers);
                if (viewModel.BankList != null && viewModel.BankList.Any())
                {
                    viewModel._selectMoreDataToImportModel.ClosedWindow += address.OnWindowClosed;
                    address.ShowWindow(viewModel, Resource.Import, modal: true, isMaximized: false, resizable: true);
                    if (!viewModel.BankList.FirstOrDefault(x => x.Name == Resource.All).IsChecked)
                    {
                        // Each bank's checked state is copied to every record whose MemoryType
                        // contains the bank's name. A record matching several names ends up with
                        // the state of the last match in BankList.
                        for (int i = 0; i < viewModel.BankList.Count; i++)
                        {
                            for (int j = 0; j < VAL6DataExtendeds.Count; j++)
                            {
                                if (VAL6DataExtendeds[j].MemoryType.Contains(viewModel.BankList[i].Name))
                                {
                                    VAL6DataExtendeds[j].Check = viewModel.BankList[i].IsChecked;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With "All" checked, every record is checked regardless of the individual
                        // bank states.
                        for (int j = 0; j < VAL6DataExtendeds.Count; j++)
                        {
                            VAL6DataExtendeds[j].Check = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Empty, true);
            }

        }

        /// <summary>
        /// Checks run in a fixed order, and only the first failing check is shown: inspector
        /// chosen, then a client on every checked record, then at least one record checked. The
        /// result is always true; the import outcome is in DataImportedCorrectly. Nothing happens
        /// when there are no records.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Ok()
        {
            if (VAL6DataExtendeds != null)
            {
                if (SelectedInspector == null)
                {
                    MessagePopupWindow window = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.InspectorNotChosen, MESSAGE_POPUP_TYPES.Warning);
                    window.ShowDialog();
                }

                else if (VAL6DataExtendeds.Where(x => x.Check)
                         .ToList()
                         .Where(x => x.ClientHeader == null)
                         .Any())
                {
                    MessagePopupWindow window = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.ClientNotChosen, MESSAGE_POPUP_TYPES.Warning);
                    window.ShowDialog();
                }
                else if (!VAL6DataExtendeds.Where(x => x.Check).ToList().Any())
                {
                    MessagePopupWindow window = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.TestsNotSelected, MESSAGE_POPUP_TYPES.Warning);
                    window.ShowDialog();
                }
                else
                {
                    // The wait cursor is shown for the whole import and restored before the window
                    // closes.
                    Cursor.Current = Cursors.WaitCursor;
                    await this.StartImportSelectedTests();
                    Cursor.Current = Cursors.Default;

                    this.Close();
                    if (_import != null)
                    {
                        _import.CloseConnections();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Passes only the checked records, the inspector's Id and this model to the reader. The
        /// outcome is copied only after the import finishes.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> StartImportSelectedTests()
        {
            await _import.ImportSelectedTestsToPatPlusDatabaseEngine(
                VAL6DataExtendeds.Where(x => x.Check).ToList(), SelectedInspector.Id, this);
            DataImportedCorrectly = _import.DataImportedCorrectly;
            return true;
        }

        /// <summary>
        /// Raises the window-closed notice first and then closes the reader's connections, if a
        /// reader was created.
        /// </summary>
        public void Close()
        {
            OnClosedWindow();
            if (_import != null)
            {
                _import.CloseConnections();
            }
        }
    }
}
