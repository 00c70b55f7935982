using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The automatic procedure window (StartAutoprocedureViewModel).
    /// </summary>
    public partial class StartAutoprocedureView : UserControl
    {
        public StartAutoprocedureView()
        {
            InitializeComponent();
        }
    }
}
