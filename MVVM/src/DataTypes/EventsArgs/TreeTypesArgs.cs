using DataTypes.Enums;
using System;

namespace DataTypes.EventsArgs
{
    /// <summary>
    /// The type of the tree element whose information is shown.
    /// </summary>
    public class TreeTypesArgs : EventArgs
    {
        public TREE_TYPES Type { get; set; }
    }
}
