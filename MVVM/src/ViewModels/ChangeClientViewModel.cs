/*
 * Wraps a ChangeClientModel built from the main window's model and exposes its Ok, Delete and
 * Close as commands for the view.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    public class ChangeClientViewModel : ObservableObject
    {
        public ChangeClientModel _changeClientModel;

        public ChangeClientViewModel(MainWindowModel mainWindowModel)
        {
            // The model is given mainWindowModel. The commands below only forward to it and ignore
            // their parameter.
            _changeClientModel = new ChangeClientModel(mainWindowModel);
            OkCommand = new RelayCommand<object>(x => _changeClientModel.Ok());
            DeleteCommand = new RelayCommand<object>(x => _changeClientModel.Delete());
            CloseCommand = new RelayCommand<object>(x => _changeClientModel.Close());
        }

        public ChangeClientModel Model => _changeClientModel;

        public ICommand OkCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
