using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The settings window (SettingsViewModel).
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
