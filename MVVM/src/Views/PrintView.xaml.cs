using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class PrintView : UserControl
    {
        public PrintView()
        {
            InitializeComponent();
        }
    }
}
