using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class WelcomeWindowView : UserControl
    {
        public WelcomeWindowView()
        {
            InitializeComponent();
        }
    }
}
