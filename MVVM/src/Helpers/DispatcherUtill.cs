using System;
using System.Windows;

namespace Helpers
{
    public static class DispatcherUtill
    {
        /// <summary>
        /// Runs the action on the user interface's thread.
        /// </summary>
        public static void UiInvoke(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }
}
