using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The logo tab (LogoViewModel).
    /// </summary>
    public partial class LogoView : UserControl
    {
        public LogoView()
        {
            InitializeComponent();
        }
    }
}
