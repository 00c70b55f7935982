using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class LoginPanelView : UserControl
    {
        public LoginPanelView()
        {
            InitializeComponent();
        }
    }
}
