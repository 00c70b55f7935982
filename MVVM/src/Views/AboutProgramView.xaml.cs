using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The about tab (AboutProgramViewModel).
    /// </summary>
    public partial class AboutProgramView : UserControl
    {
        public AboutProgramView()
        {
            InitializeComponent();
        }
    }
}
