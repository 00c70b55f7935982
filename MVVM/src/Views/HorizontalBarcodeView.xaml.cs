using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class HorizontalBarcodeView : UserControl
    {
        public HorizontalBarcodeView()
        {
            InitializeComponent();
        }
    }
}
