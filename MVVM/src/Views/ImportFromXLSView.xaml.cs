using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The Excel import screen (ImportFromXLSViewModel).
    /// </summary>
    public partial class ImportFromXLSView : UserControl
    {
        public ImportFromXLSView()
        {
            InitializeComponent();
        }
    }
}
