using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class BarcodeView : UserControl
    {
        public BarcodeView()
        {
            InitializeComponent();
        }
    }
}
