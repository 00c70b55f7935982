using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The import of a .val6 file (ImportDataFromVAL6ViewModel).
    /// </summary>
    public partial class ImportDataFromVAL6View : UserControl
    {
        public ImportDataFromVAL6View()
        {
            InitializeComponent();
        }
    }
}
