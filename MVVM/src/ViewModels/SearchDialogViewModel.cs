using Helpers;
using MVVM.Models;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    public class SearchDialogViewModel : ObservableObject
    {
        public SearchDialogModel _searchDialogModel;

        public SearchDialogViewModel()
        {
            _searchDialogModel = new SearchDialogModel();
            SearchCommand = new RelayCommand<object>(x => _searchDialogModel.Search());
            // Search and GoToDevice share one model, so GoToDevice acts on what the last Search
            // left in it.
            GoToDeviceCommand = new RelayCommand<object>(x => _searchDialogModel.GoToDevice());
            CloseCommand = new RelayCommand<object>(x => _searchDialogModel.Close());
        }

        public SearchDialogModel Model => _searchDialogModel;

        public ICommand SearchCommand { get; }
        public ICommand GoToDeviceCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
