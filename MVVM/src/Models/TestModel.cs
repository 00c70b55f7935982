/*
 * Keeps the list of tests for the tree element currently selected in the main window, and drives
 * which of the tests, gallery and values tabs are shown. It registers itself with the shared tree
 * and test selection observers. A tree change triggers GetTests, which reloads the rows from the
 * database, and picking a row publishes that test back through the test observer. Tab visibility
 * and the chosen tab are not set directly but raised as events for the view to apply. Each row
 * carries its own delete command, which removes the test from the database and then from the list.
 */
using DataTypes.Enums;
using DataTypes.EventsArgs;
using Database;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Observer;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Models
{
    public class TestModel : ObservableObject, Observer.IObserver<OBSERVER>
    {
        #region Events
        public event EventHandler<VisibilityArgs> GalleryVisibilityTabChanged;
        public event EventHandler<VisibilityArgs> ValueViewModelVisibilityChanged;
        public event EventHandler<VisibilityArgs> TestsVisibilityTabChanged;
        public event EventHandler<TestsTabItemSelectedArgs> TestsTabItemSelected;
        #endregion

        #region Private Members
        private ValueViewModel _valueViewModel;
        private GalleryViewModel _galleryViewModel;
        private AddEditTreeElementViewModel _addEditTreeElementViewModel;
        private ObservableCollection<TestExtended> _testExtendeds;
        /// <summary>
        /// Shared selection objects obtained from the main window model. This model both listens to
        /// them and, for the test one, publishes to them.
        /// </summary>
        private CurrentTestSelected _currentTestSelected;
        private Domain.Client.Test _testSelected;
        private TestExtended _selectedTest;
        private MainWindowModel _mainWindowModel;
        private CurrentTreeSelected _currentTreeSelected;
        private Domain.Client.Tree _treeSelected;
        #endregion

        #region Public Properties
        public GalleryViewModel GalleryViewModel
        {
            get { return _galleryViewModel; }
            set { SetProperty(ref _galleryViewModel, value); }
        }

        public AddEditTreeElementViewModel AddEditTreeElementViewModel
        {
            get { return _addEditTreeElementViewModel; }
            set { SetProperty(ref _addEditTreeElementViewModel, value); }
        }

        /// <summary>
        /// Setting null does not publish anything, so clearing the selection leaves the last
        /// published test in the shared observer.
        /// </summary>
        public TestExtended SelectedTest
        {
            get { return _selectedTest; }
            set
            {
                SetProperty(ref _selectedTest, value);

                if (SelectedTest != null)
                {
                    // Publishing the underlying database test lets other observers react to the
                    // row the user picked.
                    _currentTestSelected.GetTestSelected = _selectedTest.Element;
                    _currentTestSelected.Send();
                }
            }
        }

        public ObservableCollection<TestExtended> TestExtendeds
        {
            get { return _testExtendeds; }
            set { SetProperty(ref _testExtendeds, value); }
        }

        public ValueViewModel MeasurementsResultsViewModel
        {
            get { return _valueViewModel; }
            set { SetProperty(ref _valueViewModel, value); }
        }


        #endregion

        #region Constructors
        /// <summary>
        /// InitObserver runs first, so the tree already selected in the main window is captured
        /// before the child view models are built. The test list itself stays empty until the next
        /// tree change calls GetTests.
        /// </summary>
        public TestModel(MainWindowModel mainWindowModel)
        {
            _mainWindowModel = mainWindowModel;
            InitObserver(mainWindowModel);

            AddEditTreeElementViewModel = new AddEditTreeElementViewModel(new EditTreeElementModel(mainWindowModel), mainWindowModel);
            AddEditTreeElementViewModel.GenerateButtonsForTab();
            // Assigned to the field rather than the property, so no change notification is raised
            // for MeasurementsResultsViewModel here.
            _valueViewModel = new ValueViewModel(mainWindowModel);

            GalleryViewModel = new GalleryViewModel(mainWindowModel);

            TestExtendeds = new ObservableCollection<TestExtended>();
        }
        #endregion
        #region PublicMethods
        /// <summary>
        /// Rebuilds the rows for the selected tree element. Only elements of type DEVICE show
        /// tests. For any other type, the tabs are collapsed, the gallery tab is chosen and the
        /// values are cleared.
        /// </summary>
        public void GetTests()
        {
            // Clearing first means that, with no tree selected, the list is left empty rather than
            // showing rows from the previous element.
            TestExtendeds.Clear();

            if (_treeSelected == null) return;

            if (_treeSelected.Type != (int)ELEMENT_TYPES.DEVICE)
            {
                SelectedTest = null;
                VisibilityOfTestsAndGalleryTabs(VISIBILITY_TYPES.COLLAPSED);
                OnTestsTabItemSelected(TESTS_TAB_ITEM_SELECTED.GALLERY);
                OnValueViewModelVisibilityChanged(VISIBILITY_TYPES.COLLAPSED);
                _valueViewModel._valueModel.ValueExtendeds.Clear();
            }
            else
            {
                OnValueViewModelVisibilityChanged(VISIBILITY_TYPES.VISIBLE);
                VisibilityOfTestsAndGalleryTabs(VISIBILITY_TYPES.VISIBLE);
                OnTestsTabItemSelected(TESTS_TAB_ITEM_SELECTED.TESTS);

                using (DatabaseConnection db = new DatabaseConnection())
                {
                    // Tests are loaded in full and then filtered in memory by tree id.
                    var tests = db.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == _treeSelected.Id).ToList();

                    if (tests.Any())
                    {
                        var treeDetails = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == _treeSelected.Id).ToList();
                        // The autoprocedure name belongs to the tree element, not to a test, so
                        // every row of this element shows the same value, or an empty string if
                        // the detail is missing.
                        var tempDetail = treeDetails.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString());

                        for (int i = 0; i < tests.Count(); i++)
                        {
                            Meter meter = Database.DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(tests[i].MeterId);
                            Person person = Database.DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(tests[i].InspectorId);
                            string inspectorName = string.Empty;
                            string device = string.Empty;
                            string deviceName = null;
                            string autoProcedure = string.Empty;

                            if (meter != null)
                            {
                                // A serial number that already has a bracket is appended as is:
                                // Name "M1" with SerialNo "42" gives "M1 (42)", while SerialNo
                                // "42(B)" gives "M1 42(B)". With no matching meter the name stays
                                // null, unlike the other fields, which default to empty.
                                deviceName = meter.SerialNo.Contains("(") ? $"{meter.Name} {meter.SerialNo}" : $"{meter.Name} ({meter.SerialNo})";
                            }

                            if (person != null)
                            {
                                inspectorName = person.Name;
                            }

                            if (tempDetail != null)
                            {
                                autoProcedure = tempDetail.Value;
                            }

                            // The delete lambda runs later, when i has already reached
                            // tests.Count. Capturing this per-iteration copy keeps each row bound
                            // to its own test.
                            var tempTest = tests[i];
                            TestExtendeds.Add(new TestExtended
                            {
                                Id = i + 1,
                                DeviceName = deviceName,
                                Inspector = inspectorName,
                                Element = tests[i],
                                Evaluation = VerdictDictionary.GetValueName(tests[i].Evaluation.ParseEnum<EVALUATION>()),
                                Autoprocedure = autoProcedure,
                                DeleteCommand = new RelayCommand<object>((x) => { DeleteOnId(tempTest.Id); })
                            });

                        }

                        // Selecting the first row goes through the SelectedTest setter, so that
                        // test is published to the other observers straight away.
                        SelectedTest = TestExtendeds[0];
                    }
                    else
                    {
                        SelectedTest = null;
                        _valueViewModel._valueModel.ValueExtendeds.Clear();
                    }
                }
            }
        }

        private void VisibilityOfTestsAndGalleryTabs(VISIBILITY_TYPES type)
        {
            OnGalleryVisibilityTabChanged(type);
            OnTestsVisibilityTabChanged(type);
        }

        /// <summary>
        /// The database row is removed before the list entry, so if the database call throws, the
        /// row stays visible and the error is only logged.
        /// </summary>
        private void DeleteOnId(int testId)
        {
            try
            {
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    var test = db.DbClient.ClientControllerManager.TestControllers.GetTestById(testId);
                    db.DbClient.ClientControllerManager.TestControllers.RemoveTest(test);
                }

                DeleteTestFromObservableCollection(TestExtendeds.Where(x => x.Element.Id == testId).FirstOrDefault());
                _valueViewModel._valueModel.ValueExtendeds.Clear();
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        private void DeleteTestFromObservableCollection(TestExtended selectedTest)
        {
            TestExtendeds.Remove(selectedTest);
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Each of these raisers does nothing when no handler is attached. The view is expected to
        /// subscribe and apply the visibility or tab choice.
        /// </summary>
        protected virtual void OnValueViewModelVisibilityChanged(VISIBILITY_TYPES type)
        {
            ValueViewModelVisibilityChanged?.Invoke(this, new VisibilityArgs { VisibilityType = type });
        }

        protected virtual void OnTestsTabItemSelected(TESTS_TAB_ITEM_SELECTED type)
        {
            TestsTabItemSelected?.Invoke(this, new TestsTabItemSelectedArgs { TestsTabItemSelected = type });
        }

        protected virtual void OnGalleryVisibilityTabChanged(VISIBILITY_TYPES type)
        {
            GalleryVisibilityTabChanged?.Invoke(this, new VisibilityArgs { VisibilityType = type });
        }

        protected virtual void OnTestsVisibilityTabChanged(VISIBILITY_TYPES type)
        {
            TestsVisibilityTabChanged?.Invoke(this, new VisibilityArgs { VisibilityType = type });
        }
        #endregion
        #region Observer
        /// <summary>
        /// Registers with both observers and takes their current values, so a tree selected before
        /// this model existed is still known.
        /// </summary>
        public void InitObserver(MainWindowModel mainWindowModel)
        {
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            _treeSelected = _currentTreeSelected.GetTreeSelected;

            _currentTestSelected = mainWindowModel.GetObserverTestSelected;
            _currentTestSelected.Add(this);
            _testSelected = _currentTestSelected.GetTestSelected;
        }

        /// <summary>
        /// Only CURRENT_TREE causes a reload; any other flag is ignored. Errors from GetTests are
        /// logged so that one failing reload does not break the notification.
        /// </summary>
        public void Update(OBSERVER flag)
        {

            if (flag == OBSERVER.CURRENT_TREE)
            {
                _treeSelected = _currentTreeSelected.GetTreeSelected;
                try
                {
                    GetTests();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }
            }
        }
        #endregion

    }
}
