using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The measured values of the selected test (ValueViewModel).
    /// </summary>
    public partial class ValueView : UserControl
    {
        public ValueView()
        {
            InitializeComponent();
        }
    }
}
