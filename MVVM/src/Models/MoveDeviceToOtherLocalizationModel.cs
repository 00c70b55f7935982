/*
 * Lets the user move the current device under another parent in the tree. The constructor fills
 * DetailsList with candidate parents while a wait cursor is shown. Ok reloads the device, sets its
 * ParentId to the chosen item, saves it, raises MoveDeviceChangedEvent with the saved tree and
 * closes the window.
 */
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
using LangDictionary.Properties;

namespace MVVM.Models
{
    public class MoveDeviceToOtherLocalizationModel : ObservableObject, IAddEditTreeModel
    {
        int _maxWidth;
        ObservableCollection<Detail> _detailsList;
        Tree _currentTree;
        Detail _selectedItem;
        bool _isValueIsReadOnly;
        string _headerKeyName, _headerValueName;

        #region Properties

        /// <summary>
        /// A plain auto-property with no change notification, so bound views do not refresh when it
        /// is set.
        /// </summary>
        public string ContactPersonToDisplay { get; set; }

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
        /// InitProperty runs before InitValue here. The two set separate properties, so their order
        /// does not change the result.
        /// </summary>
        public MoveDeviceToOtherLocalizationModel(Tree treeSelected)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            _currentTree = treeSelected;
            DetailsList = new ObservableCollection<Detail>();
            InitProperty();
            InitValue(treeSelected);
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
        /// Candidates are trees whose Type is not 2 and that are not the device's current parent,
        /// keyed by ShortName, with the location from TreeDatabaseManager as the value. On an
        /// exception it logs the error, returns false and keeps the rows already added.
        /// </summary>
        private bool InitValue(Tree currentTree)
        {
            try
            {
                using (DatabaseConnection connction = new DatabaseConnection())
                {
                    TreeDatabaseManager treeDM = new TreeDatabaseManager();
                    ClientControllerManager clientCM = connction.DbClient.ClientControllerManager;
                    // Excluding ParentId hides the place where the device already sits. The device
                    // itself appears in the list whenever its own Type is not 2.
                    Tree[] trees = clientCM.TreeControllers.GetTrees().Where(x => x.Id != currentTree.ParentId  && x.Type != 2).ToArray();

                    for (int i = 0; i < trees.Length; i++)
                    {
                        DetailsList.Add(new Detail()
                        {
                            Key = trees[i].ShortName,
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


        public void Close()
        {
            OnClosedWindow();
        }

        public void onButtonClick(ButtonType type)
        {
        }

        /// <summary>
        /// Needs both a selected item and a current ParentId. A device with no parent is never
        /// moved, and in that case the window stays open.
        /// </summary>
        public void Ok()
        {
            if (SelectedItem != null)
            {
                if (_currentTree.ParentId != null)
                {
                    try
                    {
                        using (DatabaseConnection connction = new DatabaseConnection())
                        {
                            // The tree is reloaded by Id instead of using _currentTree, so
                            // ParentId is the only change made to the stored row.
                            Tree newTree = connction.DbClient.ClientControllerManager.TreeControllers.GetTreeById(_currentTree.Id);
                            newTree.ParentId = SelectedItem.Id;
                            connction.DbClient.ClientControllerManager.TreeControllers.UpdateTree(newTree);
                            OnMoveDevice(newTree);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                    }
                    // Close runs after the catch, so the window also closes when the move failed
                    // and the error was only logged.
                    Close();
                }
            }
        }

        #region events

        /// <summary>
        /// Raised only after UpdateTree succeeds. It carries the reloaded tree with its new
        /// ParentId.
        /// </summary>
        public event EventHandler<DataTypes.EventsArgs.TreeElementArgs> MoveDeviceChangedEvent;

        protected virtual void OnMoveDevice(Tree tree)
        {
            MoveDeviceChangedEvent?.Invoke(this, new DataTypes.EventsArgs.TreeElementArgs() { Element = tree
            });
        }

        #endregion
        public void HelpButton()
        {
        }
    }
}
