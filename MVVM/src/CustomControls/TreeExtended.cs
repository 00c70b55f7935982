using Domain.Client;
using Helpers;
using System.Collections.ObjectModel;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A tree element as the tree shows it: its label, icon, children and state. The icon is a
    /// Geometry of the styles, kept as object so that the class loads without WPF.
    /// </summary>
    public class TreeExtended : ObservableObject
    {
        private string _viewedName;
        private object _geometryIcon;
        private bool _isExpanded;
        private bool _isSelected;
        private ObservableCollection<TreeExtended> _children;

        public Tree Element { get; set; }
        public TreeExtended Parent { get; set; }
        public bool RefreshTreeFlag { get; set; }
        public string ViewedName { get => _viewedName; set => SetProperty(ref _viewedName, value); }
        public object GeometryIcon { get => _geometryIcon; set => SetProperty(ref _geometryIcon, value); }
        public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public ObservableCollection<TreeExtended> Children { get => _children; set => SetProperty(ref _children, value); }
    }
}
