using Helpers;
using MVVM.CustomControls;
using MVVM.Models;
using System.Collections.Generic;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The choice of the meter's memory banks whose tests are imported.
    /// </summary>
    public class SelectMoreDataToImportViewModel : ObservableObject
    {
        public SelectMoreDataToImportModel _selectMoreDataToImportModel;

        public SelectMoreDataToImportViewModel(List<int> bankNumbers)
        {
            // The bank numbers become the model's BankList. The view binds to BankList here
            // directly, not through Model.
            _selectMoreDataToImportModel = new SelectMoreDataToImportModel(bankNumbers);
            OkCommand = new RelayCommand<object>(x => _selectMoreDataToImportModel.OK());
            CloseCommand = new RelayCommand<object>(x => _selectMoreDataToImportModel.Close());
        }

        public List<Bank> BankList => _selectMoreDataToImportModel.BankList;
        public ICommand OkCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
