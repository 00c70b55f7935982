using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The e-mail tab: mail server, reminders and a test mail.
    /// </summary>
    public class SMTPViewModel : ObservableObject
    {
        public SMTPModel _smptModel;

        public SMTPViewModel()
        {
            _smptModel = new SMTPModel();
            SendTestingMailCommand = new RelayCommand<object>(x => _smptModel.SendTestingMail());
        }

        public SMTPModel Model => _smptModel;
        public ICommand SendTestingMailCommand { get; }
    }
}
