using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class PrintLabelAndBarcodeView : UserControl
    {
        public PrintLabelAndBarcodeView()
        {
            InitializeComponent();
        }
    }
}
