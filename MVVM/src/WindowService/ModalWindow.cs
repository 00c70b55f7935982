using System;
using System.Windows;

namespace MVVM.WindowService
{
    /// <summary>
    /// Shows a view model in its own window; the view comes from the DataTemplate that the
    /// application's resources map to the view model's type. The window is created only inside
    /// ShowWindow, so that this class loads where WPF is missing.
    /// </summary>
    public class ModalWindow
    {
        private object _window;

        public void ShowWindow(object viewModel, string title, bool modal = true, bool isMaximized = false, bool resizable = false)
        {
            var window = new Window
            {
                Title = title,
                Content = viewModel,
                SizeToContent = isMaximized ? SizeToContent.Manual : SizeToContent.WidthAndHeight,
                WindowState = isMaximized ? WindowState.Maximized : WindowState.Normal,
                ResizeMode = resizable ? ResizeMode.CanResize : ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != window && Application.Current.MainWindow.IsLoaded)
                window.Owner = Application.Current.MainWindow;
            _window = window;
            if (modal)
                window.ShowDialog();
            else
                window.Show();
        }

        public void OnWindowClosed(object sender, EventArgs e)
        {
            (_window as Window)?.Close();
        }

        public void OnMove(object sender, EventArgs e)
        {
            (_window as Window)?.DragMove();
        }
    }
}
