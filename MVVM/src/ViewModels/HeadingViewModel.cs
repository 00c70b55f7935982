using Helpers;
using MVVM.Models;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The heading tab: report titles and report numbering.
    /// </summary>
    public class HeadingViewModel : ObservableObject
    {
        public HeadingModel _headingModel;

        public HeadingViewModel()
        {
            _headingModel = new HeadingModel();
        }

        public HeadingModel Model => _headingModel;
    }
}
