using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The details window of one measured value.
    /// </summary>
    public class ValueDetailsViewModel : ObservableObject
    {
        public ValueDetailsModel _valueDetailsModel;

        public ValueDetailsViewModel()
        {
            _valueDetailsModel = new ValueDetailsModel();
            CloseCommand = new RelayCommand<object>(x => _valueDetailsModel.Close());
        }

        public ValueDetailsModel Model => _valueDetailsModel;
        public ICommand CloseCommand { get; }
    }
}
