/*
 * Wraps a new LoginPanelModel and exposes logging in and closing as commands.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    public class LoginPanelViewModel : ObservableObject
    {
        public LoginPanelModel _loginPanelModel;

        public LoginPanelViewModel(MainWindowModel mainWindowModel)
        {
            _loginPanelModel = new LoginPanelModel();
            // mainWindowModel is captured by the lambda, so every LogIn call receives the instance
            // given at construction.
            LogInCommand = new RelayCommand<object>(x => _loginPanelModel.LogIn(mainWindowModel));
            CloseCommand = new RelayCommand<object>(x => _loginPanelModel.Close());
        }

        public LoginPanelModel Model => _loginPanelModel;

        public ICommand LogInCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
