using Helpers;
using System;
using System.Collections.ObjectModel;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One test stored in the meter's memory (a bank and a cell) as the VAL6 import shows it, with
    /// the client and the device it is to be saved to.
    /// </summary>
    public class VAL6DataExtended : ObservableObject
    {
        private bool _check;
        private TreeHeader _clientHeader;
        /// <summary>
        /// The device can be chosen by its short name or by its name. Each choice has its own field
        /// and event.
        /// </summary>
        private TreeHeader _selectedDeviceId;
        private TreeHeader _selectedDeviceName;
        private ObservableCollection<TreeHeader> _clientHeadersList;
        private ObservableCollection<TreeHeader> _deviceHeadersList;

        /// <summary>
        /// These three events fire on every set, even when the same value is set again, and they
        /// fire after the field has changed.
        /// </summary>
        public event EventHandler<TreeHeaderEventArgs> ClientHeaderSelected;
        public event EventHandler<TreeHeaderEventArgs> DeviceIdSelected;
        public event EventHandler<TreeHeaderEventArgs> DeviceNameSelected;

        /// <summary>
        /// The test's id in the VAL6 file.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The memory bank of the meter that holds the test.
        /// </summary>
        public int Bank { get; set; }
        public DateTime Date { get; set; }
        public string MemoryType { get; set; }
        public string barcode { get; set; }
        /// <summary>
        /// Computed on each read and not notified, so a binding does not refresh when barcode
        /// changes.
        /// </summary>
        public bool isBarcodeColumnFillInVAL6 => !string.IsNullOrEmpty(barcode);

        public bool Check
        {
            get { return _check; }
            set { SetProperty(ref _check, value); }
        }

        public ObservableCollection<TreeHeader> ClientHeadersList
        {
            get { return _clientHeadersList; }
            set { SetProperty(ref _clientHeadersList, value); }
        }

        public ObservableCollection<TreeHeader> DeviceHeadersList
        {
            get { return _deviceHeadersList; }
            set { SetProperty(ref _deviceHeadersList, value); }
        }

        public TreeHeader ClientHeader
        {
            get { return _clientHeader; }
            set
            {
                SetProperty(ref _clientHeader, value);
                // Handlers that read ClientHeader already see the new value.
                ClientHeaderSelected?.Invoke(this, new TreeHeaderEventArgs(value));
            }
        }

        public TreeHeader SelectedDeviceId
        {
            get { return _selectedDeviceId; }
            set
            {
                SetProperty(ref _selectedDeviceId, value);
                DeviceIdSelected?.Invoke(this, new TreeHeaderEventArgs(value));
            }
        }

        public TreeHeader SelectedDeviceName
        {
            get { return _selectedDeviceName; }
            set
            {
                SetProperty(ref _selectedDeviceName, value);
                DeviceNameSelected?.Invoke(this, new TreeHeaderEventArgs(value));
            }
        }
    }
}
