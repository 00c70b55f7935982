using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The e-mail tab (SMTPViewModel).
    /// </summary>
    public partial class SMTPView : UserControl
    {
        public SMTPView()
        {
            InitializeComponent();
        }
    }
}
