using System.Windows;

namespace MVVM
{
    public partial class App : Application
    {
    }
}
