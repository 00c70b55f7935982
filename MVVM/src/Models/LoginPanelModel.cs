/*
 * Holds the values bound to the login form and decides whether the login window stays open. LogIn
 * returns true to keep it open and false once MainWindowModel.InitConfig accepts the credentials.
 */
using Helpers;
using System;

namespace MVVM.Models
{
    public class LoginPanelModel : ObservableObject
    {
        private string _password;
        private string _login;
        private bool _wrongDataVisibility;
        public bool CloseCorrect;

        public bool WrongDataVisibility { get => _wrongDataVisibility; set => SetProperty(ref _wrongDataVisibility, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        public string Login { get => _login; set => SetProperty(ref _login, value); }

        public void Close()
        {
            ((WindowExtensions)this).OnClosedWindow();
            Environment.Exit(0);
        }

        /// <summary>
        /// The result is inverted: true means stay open, after a null field or rejected
        /// credentials, and false means success.
        /// </summary>
        public bool LogIn(MainWindowModel mainWindowModel)
        {
            // Empty strings are not null, so blank fields still reach InitConfig.
            if (Login == null || Password == null)
                return true;
            if (mainWindowModel.InitConfig(Login, Password))
            {
                ((WindowExtensions)this).OnClosedWindow();
                // CloseCorrect is set only on this success path; Close instead ends the process
                // with exit code 0.
                CloseCorrect = true;
                return false;
            }
            WrongDataVisibility = true;
            return true;
        }
    }
}
