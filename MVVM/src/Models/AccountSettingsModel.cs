/*
 * Lets the signed-in user edit their own account. On construction it copies the current user from
 * MainWindowModel into localized key/value rows and a password field, and SaveChanges writes them
 * back. Saving first checks the entered login against every other person in the settings database;
 * if another person already uses it, an information popup names that login and nothing is saved.
 * Otherwise the person record is updated, the close notification is raised and a success popup
 * follows. Any exception is logged and nothing is shown to the user.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using Resource = LangDictionary.Properties.Resource;

namespace MVVM.Models
{
    public class AccountSettingsModel : ObservableObject
    {
        #region FIELDS
        /// <summary>
        /// Rows are keyed by localized resource captions. SaveChanges looks values up by those same
        /// captions, so the keys must stay equal to Resource.Name, Login, Telephone and Email.
        /// </summary>
        private ObservableCollection<KeyValuePair> _accountSetting;
        private Person _currentAccount;
        private string _password;
        #endregion

        #region CONSTRUCTORS
        public AccountSettingsModel()
        {
            AccountSetting = new ObservableCollection<KeyValuePair>();
            InitAccountSetting();
        }
        #endregion

        #region Property
        public ObservableCollection<KeyValuePair> AccountSetting
        {
            get { return _accountSetting; }
            set { SetProperty(ref _accountSetting, value); }
        }
        /// <summary>
        /// Starts out holding the person's stored password text. SaveChanges compares against that
        /// text to tell whether the user typed a new one.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        #endregion

        #region METHODS
        public void SaveChanges()
        {
            try
            {
                // Depends on InitAccountSetting having added a row keyed by the Login caption.
                string login = AccountSetting.Where(x => x.Key == Resource.Login).FirstOrDefault().Value;
                // Excludes the account itself by Id, so keeping one's own login is not counted as
                // a clash.
                var user = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Where(x => x.Id != _currentAccount.Id && x.Login == login).FirstOrDefault();

                if (user != null)
                {
                    MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Update, Resource.FailUpdate + "\n" + Resource.Login + ": " + user.Login,
                        MESSAGE_POPUP_TYPES.INFORMATION);
                    messagePopupWindow.ShowDialog();
                }
                else
                {
                    using (MD5 md5Hash = MD5.Create())
                    {
                        _currentAccount.Name = AccountSetting.Where(x => x.Key == Resource.Name).FirstOrDefault().Value;
                        _currentAccount.Email = AccountSetting.Where(x => x.Key == Resource.Email).FirstOrDefault().Value;
                        _currentAccount.PhoneNumber = AccountSetting.Where(x => x.Key == Resource.Telephone).FirstOrDefault().Value;
                        _currentAccount.Login = login;

                        // Equality means the field was not edited, and the stored value is kept.
                        // Any other text is treated as a new plain password: typing "abc" stores
                        // the MD5 hash of "abc".
                        if (Password != _currentAccount.Password)
                        {
                            _currentAccount.Password = HashUtil.GetMd5Hash(md5Hash, Password);
                        }

                        DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(_currentAccount);

                        // The close notification is raised before the modal success popup is
                        // shown.
                        Close();

                        MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Update, Resource.CorrectUpdate, MESSAGE_POPUP_TYPES.INFORMATION);
                        messagePopupWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Update failures are only logged; no popup reports them.
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Raises the inherited close notification. SaveChanges also calls it after a successful
        /// update.
        /// </summary>
        public void Close()
        {
            OnClosedWindow();
        }

        private void InitAccountSetting()
        {
            // The static current user is read once, at construction. Later changes to
            // MainWindowModel._currentUser do not reach this model.
            _currentAccount = MainWindowModel._currentUser;

            // With no current user the row list stays empty and Password stays unset.
            if (_currentAccount != null)
            {
                AccountSetting.Add(new KeyValuePair() { Key = Resource.Name, Value = _currentAccount.Name });
                AccountSetting.Add(new KeyValuePair() { Key = Resource.Login, Value = _currentAccount.Login });
                AccountSetting.Add(new KeyValuePair() { Key = Resource.Telephone, Value = _currentAccount.PhoneNumber });
                AccountSetting.Add(new KeyValuePair() { Key = Resource.Email, Value = _currentAccount.Email });
                Password = _currentAccount.Password;
            }
        }
        #endregion
    }
}
