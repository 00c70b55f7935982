/*
 * Backs a dialog that creates a new client from seven fixed detail rows: ID, name and five
 * localized tree-detail fields. Ok validates the rows and asks ClientIdManager whether the ID
 * already has a path. If it does, a warning is shown and nothing is created. Otherwise
 * CreateDatabase builds a file name from the ID and the current time and stores settings for it.
 * Ok then writes a root tree row plus one detail row per remaining field through a new
 * DatabaseConnection. Finally it reports the outcome through TypeOfWindowClosed: Close alone sends
 * CANCEL, while a successful Ok sends CANCEL through Close and then OK.
 */
using DataTypes.EventsArgs;
using DataTypes.Enums;
using Domain.Settings;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Interfaces;
using MVVM.Managers;
using MVVM.Validations;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using Database;
using Constants = DataTypes.Constants;

namespace MVVM.Models
{
    public class AddClientModel : ObservableObject, IAddEditTreeModel
    {
        #region FIELDS
        private string _name;
        private string _id;
        private ObservableCollection<Detail> _detailsList;
        private int _maxWidth;
        private Detail _selectedItem;
        /// <summary>
        /// Kept false so the value column of every row can be edited.
        /// </summary>
        private bool _isValueIsReadOnly;
        private string _headerKeyName;
        private string _headerValueName;
        #endregion

        #region CONSTRUCTORS
        public AddClientModel()
        {
            Init();
            InitProperty();
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Listeners of a successful Ok get two events in order, CANCEL from the inner Close call
        /// and then OK.
        /// </summary>
        public event EventHandler<WindowCloseEventArgs> TypeOfWindowClosed;
        #endregion

        #region Protected methods
        protected virtual void OnTypeOfWindowClosed(WINDOW_CLOSE_TYPES type)
        {
            TypeOfWindowClosed?.Invoke(this, new WindowCloseEventArgs { Type = type });
        }
        #endregion

        #region PROPERTY
        public int MaxWidth
        {
            get { return _maxWidth; }
            set { SetProperty(ref _maxWidth, value); }
        }
        public ObservableCollection<Detail> DetailsList
        {
            get { return _detailsList; }
            set { SetProperty(ref _detailsList, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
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

        #region METHODS
        private void InitProperty()
        {
            MaxWidth = 630;
            IsValueIsReadOnly = false;
            HeaderKeyName = Resource.Attributes;
            HeaderValueName = Resource.Values;
        }
        /// <summary>
        /// Builds the client file name in four parts: the ID row (DetailsList[0]) with characters
        /// not allowed in Windows file names replaced by '_', then '_', then the local time text
        /// with its separators replaced, then the client file extension. For example, ID "A/1" with
        /// a time text of "1.2.3 4:5:6" gives "A_1_1_2_3_4-5-6" followed by the extension. The time
        /// text depends on the current culture.
        /// </summary>
        private void CreateDatabase()
        {
            Constants.ClientIdName = DetailsList[0].Value
                .Replace("\\", "_")
                .Replace("/", "_")
                .Replace('*', '_')
                .Replace('\"', '_')
                .Replace('?', '_')
                .Replace('>', '_')
                .Replace('<', '_')
                .Replace('|', '_') +
                "_" + DateTime.Now.ToString()
                .Replace("\\", "_")
                .Replace("/", "_")
                .Replace('.', '_')
                .Replace(':', '-')
                .Replace(' ', '_')
                .Replace('|', '_')
                .Replace('>', '_')
                .Replace('<', '_')
                .Replace('\"', '_')
                .Replace('*', '_') +
                Constants.ClientFileExtension;

            // Both settings are read and then updated as existing rows. If GetSettingByType
            // returned null, the assignment would throw, and Ok's catch would show that message.
            Domain.Settings.Setting settingClientIdName = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID);
            settingClientIdName.Value = Constants.ClientIdName;
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(settingClientIdName);

            Domain.Settings.Setting settingLastTreeType = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LOC_TREE_VIEW);
            // Sets the last tree view type to Tree, alongside the new client name.
            settingLastTreeType.Value = TREE_VIEW_TYPES.Tree.ToString();
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(settingLastTreeType);
        }
        public void onButtonClick(ButtonType type)
        {

        }

        public void Close()
        {
            OnClosedWindow();
            OnTypeOfWindowClosed(WINDOW_CLOSE_TYPES.CANCEL);
        }
        #endregion
        /// <summary>
        /// Row order matters to Ok and CreateDatabase: index 0 is the ID, index 1 the name, and
        /// index 2 onward are tree details. TreeDetailsDictionary maps the keys of those detail
        /// rows back to enum values. The ID and name rows start with the localized captions as
        /// their values.
        /// </summary>
        private void Init()
        {
            Name = Resource.Client;
            Id = Resource.ID;

            DetailsList = new ObservableCollection<Detail>
            {
                new Detail()
                {
                    Key = Resource.ID,
                    Value = Id
                },
                new Detail()
                {
                    Key = Resource.Name,
                    Value = Name
                },
                new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(0, TREE_DETAILS_LOCALIZATION_TYPES.DatePerformed.ToString()),
                    Value = ""
                },
                new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(0, TREE_DETAILS_LOCALIZATION_TYPES.Operator.ToString()),
                    Value = ""
                },
                new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(0, TREE_DETAILS_LOCALIZATION_TYPES.Realizer.ToString()),
                    Value = ""
                },
                new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(0, TREE_DETAILS_LOCALIZATION_TYPES.Examination.ToString()),
                    Value = ""
                },
                new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(0, TREE_DETAILS_LOCALIZATION_TYPES.Protection.ToString()),
                    Value = ""
                }
            };
        }

        public void Ok()
        {
            try
            {
                ClientIdManager clientIdManager = new ClientIdManager();

                clientIdManager.ExistedClientIdInDirectory();

                ClientFieldValidation clientFieldValidation = new ClientFieldValidation();

                // On failed validation this returns without a popup; any message is left to
                // ClientFieldValidation.
                if (!clientFieldValidation.IsFieldsValidated(DetailsList))
                {
                    return;
                }

                // A non-empty path means a client with this ID is already known, so nothing is
                // created.
                if (!string.IsNullOrEmpty(clientIdManager.GetPath(DetailsList[0].Value)))
                {
                    MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.ThisIDalreadyExist, MESSAGE_POPUP_TYPES.INFORMATION);
                    messagePopupWindow.ShowDialog();
                }
                else
                {
                    // Runs before the connection is opened, so Constants.ClientIdName and both
                    // settings are already updated when DatabaseConnection is constructed.
                    CreateDatabase();

                    using (DatabaseConnection databaseConnection = new DatabaseConnection())
                    {
                        // A null ParentId marks the root of the client's tree. The detail rows
                        // below use globalTreeDetails.Id after AddTree, so they rely on AddTree
                        // filling it in.
                        Tree globalTreeDetails = new Tree()
                        {
                            ShortName = DetailsList[0].Value,
                            Name = DetailsList[1].Value,
                            ParentId = null,
                            Type = (int)TREE_TYPES.Client_ROOT_TYPE
                        };

                        databaseConnection.DbClient.ClientControllerManager.TreeControllers.AddTree(globalTreeDetails);

                        // Starts at 2 because the ID and name rows already went into the root's
                        // ShortName and Name.
                        for (int i = 2; i < DetailsList.Count; i++)
                        {
                            TreeDetails treeDetails = new TreeDetails()
                            {
                                TreeId = globalTreeDetails.Id,
                                Key = TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(DetailsList[i].Key),
                                Value = DetailsList[i].Value
                            };

                            databaseConnection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(treeDetails);
                        }
                    }
                    // Runs only after the using block has disposed the connection.
                    Close();
                    OnTypeOfWindowClosed(WINDOW_CLOSE_TYPES.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                MessagePopupWindow errorPopupWindow = new MessagePopupWindow(Resource.Warning, ex.Message, MESSAGE_POPUP_TYPES.INFORMATION);
                errorPopupWindow.ShowDialog();
            }
        }

        public void HelpButton()
        {
        }
    }
}
