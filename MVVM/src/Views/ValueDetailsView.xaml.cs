using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The details window of a measured value (ValueDetailsViewModel).
    /// </summary>
    public partial class ValueDetailsView : UserControl
    {
        public ValueDetailsView()
        {
            InitializeComponent();
        }
    }
}
