using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The heading tab (HeadingViewModel).
    /// </summary>
    public partial class HeadingView : UserControl
    {
        public HeadingView()
        {
            InitializeComponent();
        }
    }
}
