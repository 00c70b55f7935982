using DataTypes.Enums;
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The inspectors tab or the contact persons tab, after the type it is given.
    /// </summary>
    public class PersonForNormalUsersViewModel : ObservableObject
    {
        public PersonForNormalUsersModel _personForNormalUsersModel;

        public PersonForNormalUsersViewModel(MainWindowModel mainWindowModel, PERSON_TYPES type)
        {
            _personForNormalUsersModel = new PersonForNormalUsersModel(type);
            AddCommand = new RelayCommand<object>(x => _personForNormalUsersModel.AddPerson());
        }

        public PersonForNormalUsersModel Model => _personForNormalUsersModel;
        public ICommand AddCommand { get; }
    }
}
