using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The account settings window (AccountSettingsViewModel).
    /// </summary>
    public partial class AccountSettingsView : UserControl
    {
        public AccountSettingsView()
        {
            InitializeComponent();
        }
    }
}
