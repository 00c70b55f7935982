using DataTypes.Enums;
using System;

namespace DataTypes.EventsArgs
{
    /// <summary>
    /// How a dialog was closed, and what the main window must do next.
    /// </summary>
    public class WindowCloseEventArgs : EventArgs
    {
        public WINDOW_CLOSE_TYPES Type { get; set; }
    }
}
