using MVVM.ViewModels;
using MVVM.Views;
using System.Windows;

namespace MVVM
{
    /// <summary>
    /// The start: MainWindowModel logs the user in and opens the last client, then the main window
    /// shows them.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new MainWindow { DataContext = new MainWindowViewModel() };
            MainWindow = window;
            window.Closed += (s, args) => Shutdown();
            window.Show();
        }
    }
}
