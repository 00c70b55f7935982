using Helpers;
using MVVM.Models;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The about tab: program name, version and registration.
    /// </summary>
    public class AboutProgramViewModel : ObservableObject
    {
        public AboutProgramModel _aboutProgramModel;

        public AboutProgramViewModel(MainWindowModel mainWindowModel)
        {
            _aboutProgramModel = new AboutProgramModel { RegistationFor = mainWindowModel?.RegistrationFor };
        }

        public AboutProgramModel Model => _aboutProgramModel;
    }
}
