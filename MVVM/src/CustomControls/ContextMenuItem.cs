using System.Windows.Input;

namespace MVVM.CustomControls
{
    public class ContextMenuItem
    {
        public string Header { get; set; }
        public ICommand Command { get; set; }
        public bool Visibility { get; set; }
    }
}
