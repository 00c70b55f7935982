using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class AddEditTreeElementView : UserControl
    {
        public AddEditTreeElementView()
        {
            InitializeComponent();
        }
    }
}
