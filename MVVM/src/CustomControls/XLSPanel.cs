using Helpers;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A panel of the Excel import screen (client data or device data): its icon, its title and its rows.
    /// </summary>
    public class XLSPanel : ObservableObject
    {
        private object _dataIcon;
        private string _dataText;

        /// <summary>
        /// The icon's Geometry; kept as object so that the panel loads where WPF is missing.
        /// </summary>
        public object DataIcon { get => _dataIcon; set => SetProperty(ref _dataIcon, value); }
        public string DataText { get => _dataText; set => SetProperty(ref _dataText, value); }
        public XLSRowBuilder XLSRowBuilder { get; } = new XLSRowBuilder();
    }
}
