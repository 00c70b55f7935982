/*
 * Lists client database files found in a folder and lets the user make one current or delete one,
 * reporting to the main window through shared observer objects. The constructor registers with
 * both observers from the main window model, then scans the folder. Each file with the client
 * extension is opened and kept only if it holds a client root tree. Files without such a tree, and
 * files with any other extension, are deleted. Ok stores the choice in the settings database and
 * signals a client change. Delete removes the selected file, retrying while it stays locked, and
 * first clears settings and trees if it is the current client.
 */
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Observer;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using Database;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Data.Entity;

namespace MVVM.Models
{
    public class ChangeClientModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        #region FIELDS
        /// <summary>
        /// The latest observer values are cached here and in _clientChanged and refreshed by
        /// Update; within this class they are only written.
        /// </summary>
        private Tree _treeSelected;
        private CurrentTreeSelected _currentTreeSelected;
        private ObservableCollection<ClientWrapper> _clients;
        private ClientWrapper _selectedClientWrapper;
        private CurrentClientChanged _currentClientChanged;
        private bool _clientChanged;
        /// <summary>
        /// Kept so Delete can empty the main window's tree view models when the current client is
        /// removed.
        /// </summary>
        private MainWindowModel _mawinWindowModel;
        #endregion

        #region CONSTRUCTORS
        public ChangeClientModel(MainWindowModel m)
        {
            // Registering first means this model follows both observers from construction on.
            InitObserver(m);
            _mawinWindowModel = m;
            // A wait cursor is shown during the scan, which opens a database connection for each
            // client file.
            Cursor.Current = Cursors.WaitCursor;
            // The collection must exist before the scan, because the scan adds to it.
            Clients = new ObservableCollection<ClientWrapper>();
            RetrieveAllClientsFromDirectory();
            Cursor.Current = Cursors.Default;
        }
        #endregion

        #region METHODS
        private void RetrieveAllClientsFromDirectory()
        {
            FileInfo fileInfo = null;

            try
            {
                // The loop points Constants.ClientIdName at each file in turn, so the current
                // value is saved here and restored after the loop.
                string oldClientFileName = Constants.ClientIdName;

                List<string> clientFiles = Directory.GetFiles(Constants.PathToPatAnalyzeClients).ToList();

                for (int i = 0; i < clientFiles.Count; i++)
                {
                    fileInfo = new FileInfo(clientFiles[i]);

                    // The == comparison is ordinal and case-sensitive, so an extension that
                    // differs only in case falls to the delete branch.
                    if (fileInfo.Extension == Constants.ClientFileExtension)
                    {
                        // The name is stored in the shared constant before the connection is
                        // created, and the same value becomes the wrapper's ClientFileName.
                        Constants.ClientIdName = fileInfo.Name;


                        using (DatabaseConnection databaseConnection = new DatabaseConnection())
                        {
                            // Only the first tree whose Type equals the client root type is used;
                            // a file with none gives null and is deleted below.
                            Tree tree = databaseConnection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Type == (int)TREE_TYPES.Client_ROOT_TYPE).FirstOrDefault();
                            databaseConnection.DbClient.Database.Connection.Close();
                            if (tree != null)
                            {
                                Clients.Add(new ClientWrapper()
                                {
                                    Tree = tree,
                                    ClientFileName = Constants.ClientIdName,
                                    ClientFilePath = fileInfo.FullName
                                });
                            }
                            else
                            {
                                databaseConnection.DbClient.Database.Connection.Close();
                                // Collecting and waiting for finalizers lets objects still
                                // referencing the file release it before File.Delete runs.
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                                File.Delete(fileInfo.FullName);
                            }
                        }
                    }
                    else
                    {
                        // An IOException, such as from a file in use, is swallowed so the scan
                        // continues; other exceptions reach the outer catch and end the scan.
                        try
                        {
                            if (File.Exists(fileInfo.FullName))
                            {
                                File.Delete(fileInfo.FullName);
                            }
                        }
                        catch (System.IO.IOException) { }
                    }
                }

                Constants.ClientIdName = oldClientFileName;
            }
            catch (Exception ex)
            {
                // When the scan fails, clients already added stay in the list.
                Logger.LogError(ex);
            }
        }


        public void Delete()
        {
            // Nothing is changed unless the user answers yes.
            MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.DeleteElementWarning, MESSAGE_POPUP_TYPES.YES_OR_NO);

            if (messagePopupWindow.ShowDialog())
            {
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    if (Clients.Any() && SelectedClientWrapper != null)
                    {
                        string oldClientIdName = Constants.ClientIdName;

                        // If the selected file is the current client, the stored last-client
                        // setting is cleared, the tree view models are emptied and an empty tree
                        // is sent to tree observers before the file is deleted.
                        if (SelectedClientWrapper.ClientFileName.Equals(oldClientIdName))
                        {
                            using (DatabaseConnection databaseConnection = new DatabaseConnection())
                            {
                                databaseConnection.DbClient.Database.Connection.Close();
                                databaseConnection.Dispose();
                            }
                            SetLastSelectedClientFileInDatabaseToNull();
                            _mawinWindowModel.TreeViewModels.Clear();
                            SetTreeObserverToNull();
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        bool deleted = false;
                        int attempts = 0;
                        do
                        {
                            try
                            {
                                if (File.Exists(SelectedClientWrapper.ClientFilePath))
                                {
                                    File.Delete(SelectedClientWrapper.ClientFilePath);
                                }
                                // deleted also becomes true when the file is already gone, so a
                                // missing file still ends the loop and its entry is removed.
                                deleted = true;
                            }
                            catch (Exception)
                            {
                                // A file still held open is tried again for five seconds; then the
                                // error is logged below and the client stays in the list.
                                if (++attempts == 50)
                                    throw;
                                System.Threading.Thread.Sleep(100);
                            }
                        } while (!deleted);

                        Cursor.Current = Cursors.Default;
                        // The entry leaves the list only after the loop ends, so a rethrown delete
                        // error keeps it.
                        Clients.Remove(SelectedClientWrapper);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }
            }
        }

        private void SetTreeObserverToNull()
        {
            // An empty Tree rather than null is published, so observers reading GetTreeSelected
            // still receive an object.
            _currentTreeSelected.GetTreeSelected = new Tree();
            _currentTreeSelected.Send();
        }

        private void SetLastSelectedClientFileInDatabaseToNull()
        {
            Domain.Settings.Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID);
            // An empty value records that no last client is stored.
            setting.Value = string.Empty;

            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(setting);
        }

        public void Close()
        {
            OnClosedWindow();
        }

        public void Ok()
        {
            // With nothing selected, Ok does nothing and the window stays open.
            if (SelectedClientWrapper == null)
            {
                return;
            }

            // Steps run in order: set the shared constant, persist it as LAST_CLIENT_ID, notify
            // client observers, then close the window.
            Constants.ClientIdName = SelectedClientWrapper.ClientFileName;
            Setting settingClientIdName = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID);
            settingClientIdName.Value = Constants.ClientIdName;

            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(settingClientIdName);

            _currentClientChanged.GetClientChanged = true;
            _currentClientChanged.Send();

            Close();
        }
        #endregion

        #region PROPERTY
        public ClientWrapper SelectedClientWrapper
        {
            get { return _selectedClientWrapper; }
            set { SetProperty(ref _selectedClientWrapper, value); }
        }

        public ObservableCollection<ClientWrapper> Clients
        {
            get { return _clients; }
            set { SetProperty(ref _clients, value); }
        }
        #endregion

        /// <summary>
        /// Takes both observer objects from the main window model, adds this model to each and
        /// copies their current values into the cached fields.
        /// </summary>
        public void InitObserver(MainWindowModel mainWindowModel)
        {
            // Initialize changed client observer
            _currentClientChanged = mainWindowModel.GetObserverClientChanged;

            _currentClientChanged.Add(this);

            _clientChanged = _currentClientChanged.GetClientChanged;

            // Initialize changed tree observer
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;

            _currentTreeSelected.Add(this);

            _treeSelected = _currentTreeSelected.GetTreeSelected;
        }

        #region INTERFACE METHODS
        /// <summary>
        /// Refreshes the cached copy for whichever observer signalled; any other flag is ignored.
        /// </summary>
        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                case OBSERVER.CURRENT_TREE_OBSERVER:
                    _treeSelected = _currentTreeSelected.GetTreeSelected;
                    break;

                case OBSERVER.CLIENT_CHANGED_OBSERVER:
                    _clientChanged = _currentClientChanged.GetClientChanged;
                    break;
            }
        }
        #endregion
    }
}
