using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The settings window with its tabs: company card, e-mail, heading, logo and about.
    /// </summary>
    public class SettingsViewModel : ObservableObject
    {
        public SettingsModel _settingsModel;

        public SettingsViewModel(MainWindowModel mainWindowModel)
        {
            // Every tab's view model is built new with each settings window. Only the about tab
            // needs the main window's model.
            _settingsModel = new SettingsModel
            {
                AdminCardView = new AdminCardViewModel(),
                SMTPView = new SMTPViewModel(),
                HeadingView = new HeadingViewModel(),
                LogoView = new LogoViewModel(),
                AboutProgramView = new AboutProgramViewModel(mainWindowModel)
            };
            OkCommand = new RelayCommand<object>(x => _settingsModel.Ok());
            CloseCommand = new RelayCommand<object>(x => _settingsModel.Close());
        }

        public SettingsModel Model => _settingsModel;
        public ICommand OkCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
