using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The company card tab (AdminCardViewModel).
    /// </summary>
    public partial class AdminCardView : UserControl
    {
        public AdminCardView()
        {
            InitializeComponent();
        }
    }
}
