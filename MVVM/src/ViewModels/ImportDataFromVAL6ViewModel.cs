/*
 * Holds the file name and an import model supplied by the caller. It gives the model the tree view
 * model chosen in the main window and exposes the import as commands. Ok runs the model's
 * asynchronous Ok, and SelectBanksCommand forwards to SelectCheckBoxes.
 */
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The import of a .val6 file: its tests, the inspector, the client and each test's device.
    /// </summary>
    public class ImportDataFromVAL6ViewModel : ObservableObject
    {
        public ImportDataFromVAL6Model _model;

        public ImportDataFromVAL6ViewModel(string fileName, MainWindowModel mainWindowModel, ImportDataFromVAL6Model model, TreeViewModel selectedTreeViewModel)
        {
            FileName = fileName;
            _model = model;
            // This happens in the constructor, before the commands exist, so the model already has
            // the selected tree when any command runs.
            _model.setSelectedTreeModel(selectedTreeViewModel);
            OkCommand = new RelayCommand<object>(async x => await _model.Ok());
            CloseCommand = new RelayCommand<object>(x => _model.Close());
            SelectBanksCommand = new RelayCommand<object>(x => _model.SelectCheckBoxes());
        }

        public string FileName { get; }
        public ImportDataFromVAL6Model Model => _model;
        public ICommand OkCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand SelectBanksCommand { get; }
    }
}
