/*
 * Wraps a new MeterModel and exposes adding, deleting, saving and closing as commands that forward
 * to it and ignore their parameter.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The meters window.
    /// </summary>
    public class MeterViewModel : ObservableObject
    {
        public MeterModel _meterModel;

        public MeterViewModel(MainWindowModel mainWindowModel)
        {
            _meterModel = new MeterModel();
            // This view model keeps no state of its own; which meter Delete removes and what Save
            // writes are decided inside MeterModel.
            AddCommand = new RelayCommand<object>(x => _meterModel.AddMeter());
            DeleteCommand = new RelayCommand<object>(x => _meterModel.DeleteMeter());
            SaveCommand = new RelayCommand<object>(x => _meterModel.Save());
            CloseCommand = new RelayCommand<object>(x => _meterModel.Close());
        }

        public MeterModel Model => _meterModel;
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
