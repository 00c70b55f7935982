/*
 * Wraps a newly created AccountSettingsModel for the view and turns its SaveChanges and Close into
 * commands.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The logged-in person's own name, login, contact and password.
    /// </summary>
    public class AccountSettingsViewModel : ObservableObject
    {
        public AccountSettingsModel _accountSettingsModel;

        public AccountSettingsViewModel(MainWindowModel mainWindowModel)
        {
            _accountSettingsModel = new AccountSettingsModel();
            // Both commands ignore their parameter and call straight into the model, so what gets
            // saved and how the window closes are decided there.
            SaveCommand = new RelayCommand<object>(x => _accountSettingsModel.SaveChanges());
            CloseCommand = new RelayCommand<object>(x => _accountSettingsModel.Close());
        }

        public AccountSettingsModel Model => _accountSettingsModel;
        public ICommand SaveCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
