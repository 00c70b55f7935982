using Domain.Client;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A client's database file and its root element, as the change-client screen lists them.
    /// </summary>
    public class ClientWrapper
    {
        public Tree Tree { get; set; }
        public string ClientFileName { get; set; }
        public string ClientFilePath { get; set; }
    }
}
