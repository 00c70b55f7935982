using DataTypes.EventsArgs;
using Helpers;
using MVVM.Models;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The tests of the device selected in the tree, with the device's edit panel, its values and
    /// its gallery. The model's visibility and tab events become properties the view binds.
    /// </summary>
    public class TestViewModel : ObservableObject
    {
        public TestModel _testModel;
        private string _testsVisibility;
        private string _galleryVisibility;
        private string _valuesVisibility;
        private int _selectedTabIndex;

        public TestViewModel(MainWindowModel mainWindowModel)
        {
            _testModel = new TestModel(mainWindowModel);
            _testModel.TestsVisibilityTabChanged += (s, e) => TestsVisibility = e.VisibilityType.ToString();
            _testModel.GalleryVisibilityTabChanged += (s, e) => GalleryVisibility = e.VisibilityType.ToString();
            _testModel.ValueViewModelVisibilityChanged += (s, e) => ValuesVisibility = e.VisibilityType.ToString();
            _testModel.TestsTabItemSelected += (s, e) => SelectedTabIndex = (int)e.TestsTabItemSelected;
        }

        public TestModel Model => _testModel;
        public AddEditTreeElementViewModel AddEditTreeElementViewModel => _testModel.AddEditTreeElementViewModel;
        public GalleryViewModel GalleryViewModel => _testModel.GalleryViewModel;
        public ValueViewModel ValueViewModel => _testModel.MeasurementsResultsViewModel;

        /// <summary>
        /// Visibility names ("VISIBLE", "COLLAPSED"), which WPF reads as a Visibility.
        /// </summary>
        public string TestsVisibility { get => _testsVisibility; set => SetProperty(ref _testsVisibility, value); }
        public string GalleryVisibility { get => _galleryVisibility; set => SetProperty(ref _galleryVisibility, value); }
        public string ValuesVisibility { get => _valuesVisibility; set => SetProperty(ref _valuesVisibility, value); }

        /// <summary>
        /// TESTS_TAB_ITEM_SELECTED as the index of the tab.
        /// </summary>
        public int SelectedTabIndex { get => _selectedTabIndex; set => SetProperty(ref _selectedTabIndex, value); }
    }
}
