/*
 * Exposes an ExportModel supplied by the caller and turns its actions into commands. Export runs
 * the model's asynchronous ExportToXls. Each of the four checked commands recomputes one item
 * source: it passes that source and its group's checked flag to ValidElement and stores the result
 * back into the same property.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The Excel export screen: the columns to write, by group, and the export.
    /// </summary>
    public class ExportViewModel : ObservableObject
    {
        public ExportModel _exportModel;

        public ExportViewModel(MainWindowModel mainWindowModel, ExportModel exportModel)
        {
            _exportModel = exportModel;
            // The command returns to its caller as soon as ExportToXls first yields, and the rest
            // of the export continues afterwards.
            ExportCommand = new RelayCommand<object>(async x => await _exportModel.ExportToXls());
            CloseCommand = new RelayCommand<object>(x => _exportModel.Close());
            // All four checked commands follow the same pattern. The list is replaced as a whole
            // through the property's setter, with the source passed first and the flag second.
            ElementCheckedCommand = new RelayCommand<object>(x => _exportModel.ElementItemSource = _exportModel.ValidElement(_exportModel.ElementItemSource, _exportModel.ElementChecked));
            ElementDescriptionCheckedCommand = new RelayCommand<object>(x => _exportModel.ElementDescriptionItemSource = _exportModel.ValidElement(_exportModel.ElementDescriptionItemSource, _exportModel.ElementDescriptionChecked));
            TestCheckedCommand = new RelayCommand<object>(x => _exportModel.TestItemSource = _exportModel.ValidElement(_exportModel.TestItemSource, _exportModel.TestChecked));
            TestTypCheckedCommand = new RelayCommand<object>(x => _exportModel.TestTypItemSource = _exportModel.ValidElement(_exportModel.TestTypItemSource, _exportModel.TestTypChecked));
        }

        public ExportModel Model => _exportModel;
        public ICommand ExportCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand ElementCheckedCommand { get; }
        public ICommand ElementDescriptionCheckedCommand { get; }
        public ICommand TestCheckedCommand { get; }
        public ICommand TestTypCheckedCommand { get; }
    }
}
