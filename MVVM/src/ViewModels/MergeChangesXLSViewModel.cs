using DataTypes;
using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The question of an Excel import when a field of the sheet differs from the database.
    /// </summary>
    public class MergeChangesXLSViewModel : ObservableObject
    {
        public MergeChangesXLSModel _model;

        public MergeChangesXLSViewModel()
        {
            _model = new MergeChangesXLSModel();
            KeepDatabaseValueCommand = new RelayCommand<object>(x => _model.KeepValue(XLS_MERGE_TYPES.DATABASE));
            KeepXLSValueCommand = new RelayCommand<object>(x => _model.KeepValue(XLS_MERGE_TYPES.XLS));
        }

        public MergeChangesXLSModel Model => _model;
        public ICommand KeepDatabaseValueCommand { get; }
        public ICommand KeepXLSValueCommand { get; }
    }
}
