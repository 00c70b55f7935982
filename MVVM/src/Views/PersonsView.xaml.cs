using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The persons window (PersonsViewModel).
    /// </summary>
    public partial class PersonsView : UserControl
    {
        public PersonsView()
        {
            InitializeComponent();
        }
    }
}
