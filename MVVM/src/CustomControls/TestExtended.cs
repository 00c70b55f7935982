using Domain.Client;
using System.Windows.Input;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One row of the tests list: the stored test with its meter, inspector, verdict and
    /// autoprocedure as text, and the command that deletes it.
    /// </summary>
    public class TestExtended
    {
        public int Id { get; set; }
        public Test Element { get; set; }
        public string DeviceName { get; set; }
        public string Inspector { get; set; }
        public string Evaluation { get; set; }
        public string Autoprocedure { get; set; }
        public ICommand DeleteCommand { get; set; }
    }
}
