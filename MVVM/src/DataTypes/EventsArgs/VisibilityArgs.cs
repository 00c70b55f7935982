using DataTypes.Enums;
using System;

namespace DataTypes.EventsArgs
{
    /// <summary>
    /// Whether a tab or panel of the tests screen is shown.
    /// </summary>
    public class VisibilityArgs : EventArgs
    {
        public VISIBILITY_TYPES VisibilityType { get; set; }
    }
}
