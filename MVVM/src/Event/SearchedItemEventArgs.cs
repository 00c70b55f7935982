/*
 * Event data that carries one SearchedItem, set by the code that raises the event.
 */
using MVVM.CustomControls;
using System;

namespace MVVM.Event
{
    public class SearchedItemEventArgs : EventArgs
    {
        public SearchedItem SearchedItem { get; set; }
    }
}
