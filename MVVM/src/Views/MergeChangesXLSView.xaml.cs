using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The question of an Excel import about a differing field (MergeChangesXLSViewModel).
    /// </summary>
    public partial class MergeChangesXLSView : UserControl
    {
        public MergeChangesXLSView()
        {
            InitializeComponent();
        }
    }
}
