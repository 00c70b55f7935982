using DataTypes.Enums;
using Helpers;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One row of a tree element's details: its label, its value and, for a contact person, the
    /// persons to pick from.
    /// </summary>
    public class Detail : ObservableObject
    {
        private string _value;

        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get => _value; set => SetProperty(ref _value, value); }
        public ICommand KeyUpCommand { get; set; }
        public ICommand PersonCommand { get; set; }
        public VISIBILITY_TYPES ComboBoxVisibility { get; set; } = VISIBILITY_TYPES.COLLAPSED;
        public ObservableCollection<string> ContactPersons { get; set; }
        public string ContactPersonToDisplay { get; set; }
        public string ContactPerson { get; set; }
    }
}
