/*
 * Lets the user pick another tree element of type 2 and merge the current one into it, by moving
 * every test attached to the current element onto the chosen one. The constructor loads the
 * candidates into DetailsList while a wait cursor is shown. The view binds SelectedItem, and Ok
 * rewrites the tests, raises MergeDeviceChangedEvent with the target and closes the window.
 */
using DataTypes.Enums;
using Helpers;
using MVVM.CustomControls;
using MVVM.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Domain.Client;
using Database;
using Database.Controllers;
using MVVM.Managers;
using MVVM.WindowService;
using LangDictionary.Properties;

namespace MVVM.Models
{
    public class MergeDeviceModel : ObservableObject , IAddEditTreeModel
    {
        int _maxWidth;
        ObservableCollection<Detail> _detailsList;
        Tree _currentTree;
        Detail _selectedItem;
        bool _isValueIsReadOnly;
        string _headerKeyName,_headerValueName;

        /// <summary>
        /// Raised by Ok after the tests are moved. The event arguments carry a Tree that holds only
        /// the target Id.
        /// </summary>
        public event EventHandler<DataTypes.EventsArgs.TreeElementArgs> MergeDeviceChangedEvent;

        #region Properties

        public ObservableCollection<Detail> DetailsList
        {
            get { return _detailsList; }
            set { SetProperty(ref _detailsList, value); }
        }

        public int MaxWidth
        {
            get { return _maxWidth; }
            set { SetProperty(ref _maxWidth, value); }
        }

        public Detail SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public bool IsValueIsReadOnly
        {
            get { return _isValueIsReadOnly; }
            set { SetProperty(ref _isValueIsReadOnly, value); }
        }

        public string HeaderKeyName
        {
            get { return _headerKeyName; }
            set { SetProperty(ref _headerKeyName, value); }
        }

        public string HeaderValueName
        {
            get { return _headerValueName; }
            set { SetProperty(ref _headerValueName, value); }
        }

        #endregion


        /// <summary>
        /// DetailsList must exist before InitValue adds to it. The cursor is reset afterward even
        /// when loading fails, because InitValue catches its own exceptions.
        /// </summary>
        public MergeDeviceModel(Tree currentTree)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            DetailsList = new ObservableCollection<Detail>();
            _currentTree = currentTree;
            InitValue(currentTree);
            InitProperty();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        private void InitProperty()
        {
            MaxWidth = 630;
            IsValueIsReadOnly = true;
            HeaderKeyName = Resource.Name;
            HeaderValueName = Resource.Localization;
        }
        /// <summary>
        /// Lists every tree except the current one whose Type equals 2, keyed by Name, with the
        /// location text from TreeDatabaseManager as the value. On any exception it logs the error
        /// and returns false, and the rows already added stay in the list.
        /// </summary>
        private bool InitValue(Tree currentTree)
        {
            try
            {
                // The connection is disposed when the using block ends, so every database read for
                // the list has to happen inside it.
                using (DatabaseConnection connction = new DatabaseConnection())
                {
                    TreeDatabaseManager treeDM = new TreeDatabaseManager();
                    ClientControllerManager clientCM = connction.DbClient.ClientControllerManager;
                    Tree[] trees = clientCM.TreeControllers.GetTrees().Where(x => x.Id != currentTree.Id && x.Type == 2).ToArray();

                    for (int i = 0; i < trees.Length; i++)
                    {
                        DetailsList.Add(new Detail()
                        {
                            Key = trees[i].Name,
                            Value = treeDM.GetLocationOfDevice(trees[i].Id, ref clientCM),
                            Id = trees[i].Id
                        });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        public void onButtonClick(ButtonType type)
        {
        }

        public void Close()
        {
            OnClosedWindow();
        }

        /// <summary>
        /// Does nothing when no item is selected. Tests are updated one at a time. If an update
        /// throws, the earlier tests stay moved, the error is logged and shown, and the window
        /// stays open because Close is skipped.
        /// </summary>
        public void Ok()
        {
            if (SelectedItem != null)
            {
                try
                {
                    using (DatabaseConnection dbConnection= new DatabaseConnection())
                    {
                        Domain.Client.Test[] tests = dbConnection.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == _currentTree.Id).ToArray();
                        for (int i = 0; i < tests.Length; i++)
                        {
                            tests[i].TreeId = SelectedItem.Id;
                            dbConnection.DbClient.ClientControllerManager.TestControllers.UpdateTest(tests[i]);
                        }


                    }
                    // Only the Id is set, so listeners must load any other tree data themselves.
                    Tree tree = new Tree() { Id = SelectedItem.Id };
                    OnMergeDevice(tree);
                    Close();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                    new MessagePopupWindow(Resource.Warning, ex.Message, MESSAGE_POPUP_TYPES.INFORMATION).ShowDialog();
                }
            }
        }

        protected virtual void OnMergeDevice(Tree treeElement)
        {
            MergeDeviceChangedEvent?.Invoke(this, new DataTypes.EventsArgs.TreeElementArgs() { Element = treeElement
            });
        }

        public void HelpButton()
        {
        }
    }
}
