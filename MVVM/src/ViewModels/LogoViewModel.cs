using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The logo tab: the logo printed on the reports, and whether it is printed.
    /// </summary>
    public class LogoViewModel : ObservableObject
    {
        public LogoModel _logoModel;

        public LogoViewModel()
        {
            _logoModel = new LogoModel();
            LoadImageCommand = new RelayCommand<object>(x => _logoModel.LoadImage());
            DeleteImageCommand = new RelayCommand<object>(x => _logoModel.DeleteImage());
        }

        public LogoModel Model => _logoModel;
        public ICommand LoadImageCommand { get; }
        public ICommand DeleteImageCommand { get; }
    }
}
