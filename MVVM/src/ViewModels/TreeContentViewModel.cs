using Helpers;
using MVVM.Models;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The panel beside the tree: the selected element's information and its tests.
    /// </summary>
    public class TreeContentViewModel : ObservableObject
    {
        public TreeContentModel _treeContentModel;

        public TreeContentViewModel(MainWindowModel mainWindowModel)
        {
            _treeContentModel = new TreeContentModel(mainWindowModel);
        }

        public TestInformationViewModel TestInformationViewModel => _treeContentModel.TestInformationViewModel;

        public TestViewModel TestViewModel => _treeContentModel.MeasurementViewModel;
    }
}
