using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class TreeContentView : UserControl
    {
        public TreeContentView()
        {
            InitializeComponent();
        }
    }
}
