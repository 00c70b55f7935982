using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The tests, values and gallery of the selected device (TestViewModel).
    /// </summary>
    public partial class TestView : UserControl
    {
        public TestView()
        {
            InitializeComponent();
        }
    }
}
