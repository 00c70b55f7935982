using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class ChangeClientView : UserControl
    {
        public ChangeClientView()
        {
            InitializeComponent();
        }
    }
}
