using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The measured values of the selected test.
    /// </summary>
    public class ValueViewModel : ObservableObject
    {
        public ValueModel _valueModel;

        public ValueViewModel(MainWindowModel mainWindowModel)
        {
            _valueModel = new ValueModel(mainWindowModel);
            DeleteCommand = new RelayCommand<object>(x => _valueModel.DeleteValue());
            DetailsCommand = new RelayCommand<object>(x => _valueModel.ShowDetails());
        }

        public ValueModel Model => _valueModel;
        public ICommand DeleteCommand { get; }
        public ICommand DetailsCommand { get; }
    }
}
