using DataTypes.Enums;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Models;
using System.Collections.ObjectModel;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The information bar over the tests: the selected element's kind and its details.
    /// </summary>
    public class TestInformationViewModel : ObservableObject
    {
        public TestInformationModel _testInformationModel;
        private string _treeName;

        public TestInformationViewModel(MainWindowModel mainWindowModel)
        {
            _testInformationModel = new TestInformationModel(mainWindowModel);
            _testInformationModel.TreeNameChanged += (s, e) => TreeName = e.Type == TREE_TYPES.CLIENT ? Resource.Client : e.Type == TREE_TYPES.OBJECT ? Resource.Localization : Resource.Device;
            _testInformationModel.ChangeTreeNameOnInformationBar();
        }

        public ObservableCollection<Detail> DetailsList => _testInformationModel.DetailsList;

        public string TreeName { get => _treeName; set => SetProperty(ref _treeName, value); }
    }
}
