using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The accounts tab of the persons window (PersonForAdminViewModel).
    /// </summary>
    public partial class PersonForAdminView : UserControl
    {
        public PersonForAdminView()
        {
            InitializeComponent();
        }
    }
}
