/*
 * Plain data pair of a name and a checked flag, with no logic.
 */
namespace MVVM.CustomControls
{
    public class Bank
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
