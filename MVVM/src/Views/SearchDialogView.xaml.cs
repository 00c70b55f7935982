using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class SearchDialogView : UserControl
    {
        public SearchDialogView()
        {
            InitializeComponent();
        }
    }
}
