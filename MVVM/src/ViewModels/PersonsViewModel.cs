using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The persons window: the accounts tab (administrators only), the inspectors and the contact persons.
    /// </summary>
    public class PersonsViewModel : ObservableObject
    {
        public PersonsModel _personsModel;

        public PersonsViewModel(MainWindowModel mainWindowModel)
        {
            _personsModel = new PersonsModel(mainWindowModel);
            OkCommand = new RelayCommand<object>(x => _personsModel.Ok());
            CloseCommand = new RelayCommand<object>(x => _personsModel.Close());
        }

        public PersonsModel Model => _personsModel;
        public ICommand OkCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
