using MVVM.CustomControls;
using MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace MVVM.Views
{
    public partial class ClientTreeView : UserControl
    {
        public ClientTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A TreeView's selection cannot be bound, so it is handed to the tree's model here.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is TreeViewModel viewModel && e.NewValue is TreeExtended selected)
                viewModel._treeModel.SelectedItem = selected;
        }
    }
}
