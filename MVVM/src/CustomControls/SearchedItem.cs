namespace MVVM.CustomControls
{
    /// <summary>
    /// A device found by the search and the client file that holds it.
    /// </summary>
    public class SearchedItem
    {
        public string ClientID { get; set; }
        public string ClientName { get; set; }
        public string DeviceName { get; set; }
        public string DeviceShortName { get; set; }
        public string ClientfileName { get; set; }
    }
}
