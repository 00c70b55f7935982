using Helpers;
using System.Collections.ObjectModel;

namespace MVVM.CustomControls
{
    /// <summary>
    /// The rows of one panel of the Excel import screen.
    /// </summary>
    public class XLSRowBuilder : ObservableObject
    {
        private ObservableCollection<XLSrow> _xlsrows = new ObservableCollection<XLSrow>();

        public ObservableCollection<XLSrow> XLSrows { get => _xlsrows; set => SetProperty(ref _xlsrows, value); }
    }
}
