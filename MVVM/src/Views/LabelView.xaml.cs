using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class LabelView : UserControl
    {
        public LabelView()
        {
            InitializeComponent();
        }
    }
}
