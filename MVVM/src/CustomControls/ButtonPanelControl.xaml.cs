/*
 * Code-behind for a WPF user control; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MVVM.CustomControls
{
    /// <summary>
    /// Interaction logic for ButtonPanelControl.xaml
    /// </summary>
    public partial class ButtonPanelControl : UserControl
    {
        public ButtonPanelControl()
        {
            InitializeComponent();
        }
    }
}
