using DataTypes.Enums;
using Helpers;
using MVVM.Interfaces;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The print window of a report: the filters and fields of PrintModel, then preview, print, PDF
    /// and page setup of the report handed in as PrintRaport.
    /// </summary>
    public class PrintViewModel : ObservableObject
    {
        public PrintModel _printModel;

        public PrintViewModel(MainWindowModel mainWindowModel, RAPORT_TYPES raportType)
        {
            _printModel = new PrintModel(mainWindowModel.GetObserverTreeSelected.GetTreeSelected, raportType);
            // The language and research type are loaded right after the model is built, before any
            // command can run.
            _printModel.GetCurrentLanguage();
            _printModel.GetResearchType();

            // PrintRaport is read each time a command runs, so it must be set before preview or
            // print. While it is null, each command passes null to the model.
            PreviewCommand = new RelayCommand<object>(o => _printModel.ShowPreViewRaport(PrintRaport));
            PrintCommand = new RelayCommand<object>(o => _printModel.PrintRaport(PrintRaport));
            PrintToPDFCommand = new RelayCommand<object>(o => _printModel.PrintRaportToPDF(PrintRaport));
            PageSettingCommand = new RelayCommand<object>(o => _printModel.PageSetting(PrintRaport));
            NextPageCommand = new RelayCommand<object>(o => _printModel.NextPage());
            CloseCommand = new RelayCommand<object>(o => _printModel.Close());
        }

        public IPrintRaport PrintRaport { get; set; }
        public PrintModel PrintModel => _printModel;

        public ICommand PreviewCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand PrintToPDFCommand { get; }
        public ICommand PageSettingCommand { get; }
        public ICommand NextPageCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
