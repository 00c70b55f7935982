/*
 * A bindable row of the Excel import screen: the field it stands for (type) and its label, whether
 * it is imported and enabled, and the sheet headers offered with the one picked. All but type and
 * TraitTitle are written through ObservableObject's SetProperty.
 */
using DataTypes.Enums;
using Helpers;
using System.Collections.ObjectModel;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One field of the Excel import screen: whether it is imported and which sheet column holds it.
    /// </summary>
    public class XLSrow : ObservableObject
    {
        private bool _isImport;
        /// <summary>
        /// Rows start enabled and not imported.
        /// </summary>
        private bool _isImportEnabled = true;
        private string _selectedXLSColumnHeader;
        private ObservableCollection<string> _xlsColumnHeaders;

        public XLSTypes type { get; set; }
        public string TraitTitle { get; set; }
        public bool IsImport { get => _isImport; set => SetProperty(ref _isImport, value); }
        public bool IsImportEnabled { get => _isImportEnabled; set => SetProperty(ref _isImportEnabled, value); }
        public ObservableCollection<string> XLSColumnHeaders { get => _xlsColumnHeaders; set => SetProperty(ref _xlsColumnHeaders, value); }
        public string SelectedXLSColumnHeader { get => _selectedXLSColumnHeader; set => SetProperty(ref _selectedXLSColumnHeader, value); }
    }
}
