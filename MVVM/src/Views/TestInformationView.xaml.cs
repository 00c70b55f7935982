using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The information bar of the selected tree element (TestInformationViewModel).
    /// </summary>
    public partial class TestInformationView : UserControl
    {
        public TestInformationView()
        {
            InitializeComponent();
        }
    }
}
