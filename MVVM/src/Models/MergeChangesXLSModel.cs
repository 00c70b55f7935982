/*
 * Holds one conflict between a value stored in the database and the value read from an XLS column,
 * for one client, device and trait, and records which side the user keeps. InitValues fills the
 * display properties, each through SetProperty so bound views refresh. KeepValue then stores the
 * choice in _dialogResult and closes the window, so a caller reads _dialogResult once the dialog
 * has closed.
 */
using Helpers;
using MVVM.Interfaces;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using Domain.Settings;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.SQLite;
using Domain.Client;
using MVVM.ViewModels;

namespace MVVM.Models
{
    public class MergeChangesXLSModel : ObservableObject
    {
        /// <summary>
        /// Bound flag that a caller can read to apply the same choice to later conflicts; nothing
        /// in this class reads it.
        /// </summary>
        bool _isUsedInAllNextConflicts;
        string _clientName, _deviceId, _clientId, _deviceName, _trait, _databaseValue, _xlsValue, _treeElementType, _xlsColumnName;

        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification. It
        /// keeps its default value until KeepValue receives DATABASE or XLS.
        /// </summary>
        public DataTypes.XLS_MERGE_TYPES _dialogResult;


        #region Propeties

        public string XLSValue
        {
            get { return _xlsValue; }
            set { SetProperty(ref _xlsValue, value); }
        }

        public string Trait
        {
            get { return _trait; }
            set { SetProperty(ref _trait, value); }
        }

        public string ClientName
        {
            get { return _clientName; }
            set { SetProperty(ref _clientName, value); }
        }

        public bool IsUsedInAllNextConflicts
        {
            get { return _isUsedInAllNextConflicts; }
            set { SetProperty(ref _isUsedInAllNextConflicts, value); }
        }

        public string ClientId
        {
            get { return _clientId; }
            set { SetProperty(ref _clientId, value); }
        }

        public string TreeElementType
        {
            get { return _treeElementType; }
            set { SetProperty(ref _treeElementType, value); }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value); }
        }

        public string DatabaseValue
        {
            get { return _databaseValue; }
            set { SetProperty(ref _databaseValue, value); }
        }

        public string XLSColumnName
        {
            get { return _xlsColumnName; }
            set { SetProperty(ref _xlsColumnName, value); }
        }

        #endregion

        public MergeChangesXLSModel()
        {

        }

        /// <summary>
        /// Assigns all nine values in one call. The parameter order differs from the order of
        /// assignment, so callers must follow the signature, not the property list.
        /// </summary>
        public void InitValues(string clientId, string clientName, string deviceId, string deviceName,string xlsColumnName,string databaseValue,string xlsValue,string treeElementType,string trait)
        {
            ClientId = clientId;
            ClientName = clientName;
            DeviceId = deviceId;
            DeviceName = deviceName;
            Trait = trait;
            DatabaseValue = databaseValue;
            XLSValue = xlsValue;
            TreeElementType = treeElementType;
            XLSColumnName = xlsColumnName;
        }

        /// <summary>
        /// Any value other than DATABASE or XLS leaves _dialogResult as it was, but the window is
        /// still closed.
        /// </summary>
        public void KeepValue(DataTypes.XLS_MERGE_TYPES keepDabaseValue)
        {
            switch (keepDabaseValue)
            {
                case DataTypes.XLS_MERGE_TYPES.DATABASE:
                    _dialogResult = DataTypes.XLS_MERGE_TYPES.DATABASE;
                    break;
                case DataTypes.XLS_MERGE_TYPES.XLS:
                    _dialogResult = DataTypes.XLS_MERGE_TYPES.XLS;
                    break;
                default:
                    break;
            }

            // The window closes only after the result is stored, so a listener on the close sees
            // the chosen side.
            OnClosedWindow();
        }

    }
}
