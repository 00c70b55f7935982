using Domain.Client;
using System;

namespace DataTypes.EventsArgs
{
    /// <summary>
    /// A tree element, or one of its details, that a dialog added, moved or merged.
    /// </summary>
    public class TreeElementArgs : EventArgs
    {
        public Tree Element { get; set; }
        public TreeDetails ElementDetails { get; set; }
    }
}
