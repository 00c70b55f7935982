/*
 * Backs the persons settings window, which holds one admin tab and two normal tabs, inspectors and
 * contact persons, each with its own view model. The constructor decides from the current user's
 * type whether the admin tab exists and which tab starts selected. Ok saves the tabs in a fixed
 * order and closes the window only when all of them succeed.
 */
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Windows;

namespace MVVM.Models
{
    public class PersonsModel : ObservableObject
    {
        private PersonForAdminViewModel _personForAdminContent;
        private PersonForNormalUsersViewModel _contactPersonsContent;
        private PersonForNormalUsersViewModel _inspectorsContent;
        private MainWindowModel _mainWindowModel;
        private bool _adminPermission;
        private bool _normalPermission;
        private bool _selectAdminTab;
        private bool _selectNormalTab;

        public PersonsModel(MainWindowModel mainWindowModel)
        {
            _mainWindowModel = mainWindowModel;
            // With no current user, both null-conditional checks yield null, and the user is
            // treated as non-admin.
            if (MainWindowModel._currentUser?.Type == ((int)DataTypes.Enums.PERSON_TYPES.ADMINISTRATORS) ||
                MainWindowModel._currentUser?.Type == ((int)DataTypes.Enums.PERSON_TYPES.BOTH_USERS))
            {
                SelectAdminTab = AdminPermission = true;
            }
            else
            {
                SelectAdminTab = AdminPermission = false;
                AdminPermission = false;
            }
            // The normal tab is enabled and selected exactly when the admin tab is not.
            NormalPermission = SelectNormalTab = !AdminPermission;
            InitViewModel();

        }

        #region -   Public Properties   -
        public bool SelectAdminTab { get => _selectAdminTab; set => SetProperty(ref _selectAdminTab, value); }
        public bool SelectNormalTab { get => _selectNormalTab; set => SetProperty(ref _selectNormalTab, value); }
        public bool AdminPermission { get => _adminPermission; set => SetProperty(ref _adminPermission, value); }
        public bool NormalPermission { get => _normalPermission; set => SetProperty(ref _normalPermission, value); }
        public PersonForAdminViewModel PersonForAdminContent { get => _personForAdminContent; set => SetProperty(ref _personForAdminContent, value); }
        public PersonForNormalUsersViewModel ContactPersonsContent { get => _contactPersonsContent; set => SetProperty(ref _contactPersonsContent, value); }
        public PersonForNormalUsersViewModel InspectorsContent { get => _inspectorsContent; set => SetProperty(ref _inspectorsContent, value); }
        #endregion

        #region -   Private Methods   -
        private void InitViewModel()
        {
            // Non-admins never get an admin view model, so PersonForAdminContent stays null for
            // them.
            if (AdminPermission)
            {
                PersonForAdminContent = new PersonForAdminViewModel(_mainWindowModel);
            }
            InspectorsContent = new PersonForNormalUsersViewModel(_mainWindowModel, DataTypes.Enums.PERSON_TYPES.INSPECTORS);
            ContactPersonsContent = new PersonForNormalUsersViewModel(_mainWindowModel, DataTypes.Enums.PERSON_TYPES.CONTACTING_PERSON);
        }
        #endregion

        #region -   Commands   -
        /// <summary>
        /// Saves contact persons, then inspectors, then the admin list when allowed. The first
        /// failure returns and leaves the window open, though earlier tabs, and rows within the
        /// failing one, may already be written.
        /// </summary>
        public void Ok()
        {
            if (!ContactPersonsContent._personForNormalUsersModel.Save())
            {
                return;
            }
            if (!InspectorsContent._personForNormalUsersModel.Save())
            {
                return;
            }
            if (AdminPermission)
            {
                if (!PersonForAdminContent._personForAdminModel.Save())
                {
                    return;
                }
            }
            // The window is closed before the confirmation popup is shown.
            Close();
            MessagePopupWindow popup = new MessagePopupWindow(Resource.Update, Resource.CorrectUpdate, DataTypes.Enums.MESSAGE_POPUP_TYPES.INFORMATION);
            popup.ShowDialog();
        }
        public void Close()
        {
            ((WindowExtensions)this).OnClosedWindow();
        }
        #endregion
    }
}
