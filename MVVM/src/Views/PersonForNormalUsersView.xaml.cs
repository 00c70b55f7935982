using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The inspectors or contact persons tab (PersonForNormalUsersViewModel).
    /// </summary>
    public partial class PersonForNormalUsersView : UserControl
    {
        public PersonForNormalUsersView()
        {
            InitializeComponent();
        }
    }
}
