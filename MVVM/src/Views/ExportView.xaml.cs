using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The Excel export screen (ExportViewModel).
    /// </summary>
    public partial class ExportView : UserControl
    {
        public ExportView()
        {
            InitializeComponent();
        }
    }
}
