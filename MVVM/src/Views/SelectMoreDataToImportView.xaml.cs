using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The choice of memory banks to import (SelectMoreDataToImportViewModel).
    /// </summary>
    public partial class SelectMoreDataToImportView : UserControl
    {
        public SelectMoreDataToImportView()
        {
            InitializeComponent();
        }
    }
}
