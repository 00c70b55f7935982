using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The meters window (MeterViewModel).
    /// </summary>
    public partial class MeterView : UserControl
    {
        public MeterView()
        {
            InitializeComponent();
        }
    }
}
