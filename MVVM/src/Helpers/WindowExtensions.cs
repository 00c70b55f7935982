using System;

namespace Helpers
{
    /// <summary>
    /// Lets a model ask the window that shows it to close or to move.
    /// </summary>
    public class WindowExtensions
    {
        public event EventHandler<EventArgs> ClosedWindow;
        public event EventHandler<EventArgs> MoveWindow;

        public void OnClosedWindow()
        {
            ClosedWindow?.Invoke(this, EventArgs.Empty);
        }

        public void OnMoveWindow()
        {
            MoveWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
