/*
 * Prepares an Excel import before it is shown. It fills the client and device panels of the
 * supplied model, each with its style entry and title, then reads the sheet's column headers. The
 * asynchronous import and the close action are exposed as commands.
 */
using Helpers;
using LangDictionary.Properties;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The Excel import screen: the sheet's columns mapped to the client and device fields.
    /// </summary>
    public class ImportFromXLSViewModel : ObservableObject
    {
        public ImportFromXLSModel _model;

        public ImportFromXLSViewModel(string fileName, ImportFromXLSModel model)
        {
            FileName = fileName;
            _model = model;
            // Both panels are set up before the headers are read, so the headers are loaded into a
            // model whose panels already exist.
            _model.InitXLSPanel(_model.ClientXLSPanel, StyleResourceDictionary._styles["Client"], Resource.ClientData);
            _model.InitXLSPanel(_model.DeviceXLSPanel, StyleResourceDictionary._styles["Equipment"], Resource.DeviceData);
            _model.ReadColumnHeaders();
            ImportCommand = new RelayCommand<object>(async x => await _model.ImportDataFromXLS());
            CloseCommand = new RelayCommand<object>(x => _model.Close());
        }

        public string FileName { get; }
        public ImportFromXLSModel Model => _model;
        public ICommand ImportCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
