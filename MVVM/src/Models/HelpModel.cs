/*
 * Holds the help page address for a help window, built in the constructor from a fixed base with
 * the current culture appended. It also passes close requests on through OnClosedWindow.
 */
using Helpers;
using LangDictionary;

namespace MVVM.Models
{
    public class HelpModel : ObservableObject
    {
        #region Private Fields
        private string _helpHyperLink;
        #endregion Private Fields
        #region Public Constructors
        public HelpModel()
        {
            // The culture is read once, here, so a later culture change only shows after
            // HelpHyperLink is set again.
            HelpHyperLink = "http://help.vendor.example/Home/Help?ShortName=PATAnaliza&culture=" + LangConfigurator.GetCulture();
        }
        #endregion Public Constructors

        #region Public Properties
        public string HelpHyperLink
        {
            get { return _helpHyperLink; }
            set { SetProperty(ref _helpHyperLink, value); }
        }
        #endregion Public Properties

        public void CloseWindow()
        {
            OnClosedWindow();
        }
    }
}
