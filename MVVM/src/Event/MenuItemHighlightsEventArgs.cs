/*
 * Event data that carries a tree view type and a tree element sort type, both settable by the code
 * that raises the event.
 */
using DataTypes;
using DataTypes.Enums;
using System;

namespace MVVM.Event
{
    public class MenuItemHighlightsEventArgs : EventArgs
    {
        public TREE_VIEW_TYPES TreeViewType { get; set; }
        public SORT_TREE_ELEMENTS_TYPE SortTreeElementsType { get; set; }
    }
}
