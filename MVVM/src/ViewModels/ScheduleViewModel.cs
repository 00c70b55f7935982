using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The schedule window: the devices whose next test falls due soon.
    /// </summary>
    public class ScheduleViewModel : ObservableObject
    {
        public ScheduleModel _scheduleModel;

        public ScheduleViewModel(MainWindowModel mainWindowModel)
        {
            // Each schedule window starts from a new ScheduleModel. Every command forwards to it
            // and ignores its parameter.
            _scheduleModel = new ScheduleModel();
            RefreshCommand = new RelayCommand<object>(x => _scheduleModel.Refresh());
            SaveCommand = new RelayCommand<object>(x => _scheduleModel.Save());
            CloseCommand = new RelayCommand<object>(x => _scheduleModel.Close());
        }

        public ScheduleModel Model => _scheduleModel;
        public ICommand RefreshCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
