using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The schedule window (ScheduleViewModel).
    /// </summary>
    public partial class ScheduleView : UserControl
    {
        public ScheduleView()
        {
            InitializeComponent();
        }
    }
}
