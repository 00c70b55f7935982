using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The accounts tab: persons with a login, their type, login and password.
    /// </summary>
    public class PersonForAdminViewModel : ObservableObject
    {
        public PersonForAdminModel _personForAdminModel;

        public PersonForAdminViewModel(MainWindowModel mainWindowModel)
        {
            _personForAdminModel = new PersonForAdminModel();
            AddCommand = new RelayCommand<object>(x => _personForAdminModel.AddPerson());
        }

        public PersonForAdminModel Model => _personForAdminModel;
        public ICommand AddCommand { get; }
    }
}
