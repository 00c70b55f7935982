using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    public class WelcomeWindowViewModel : ObservableObject
    {
        public WelcomeWindowModel _model;

        public WelcomeWindowViewModel()
        {
            _model = new WelcomeWindowModel();
            CloseCommand = new RelayCommand<object>(x => _model.Close());
        }

        public WelcomeWindowModel Model => _model;

        public ICommand CloseCommand { get; }
    }
}
