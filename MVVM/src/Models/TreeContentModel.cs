/*
 * Holds the test-information and test view models that are shown together for a tree element. Both
 * are built from the same MainWindowModel, so they see the same selection observers. The model
 * also registers itself with the tree-selection observer and stores the latest selected tree on
 * each TreeSelectedObserver notification.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Observer;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;

namespace MVVM.Models
{
    public class TreeContentModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {


        public TestViewModel _testViewModel;

        public TestInformationViewModel _testInformationViewModel;

        private CurrentTreeSelected _currentTreeSelected;
        private Domain.Client.Tree _treeElementSelected;


        public TreeContentModel(MainWindowModel mainWindowModel)
        {
            // Registers this model before the two child view models are built.
            InitObserver(mainWindowModel);
            _testInformationViewModel = new TestInformationViewModel(mainWindowModel);
            _testViewModel = new TestViewModel(mainWindowModel);
        }

        public TestInformationViewModel TestInformationViewModel
        {
            get { return _testInformationViewModel; }
            set { SetProperty(ref _testInformationViewModel, value, nameof(TestInformationViewModel)); }
        }

        /// <summary>
        /// Exposes the _testViewModel field under this name; setting it raises change notification
        /// for MeasurementViewModel.
        /// </summary>
        public TestViewModel MeasurementViewModel
        {
            get { return _testViewModel; }
            set { SetProperty(ref _testViewModel, value, nameof(MeasurementViewModel)); }
        }

        public void InitObserver(MainWindowModel mainWindowModel)
        {
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            _treeElementSelected = _currentTreeSelected.GetTreeSelected;
        }

        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                case OBSERVER.TreeSelectedObserver:
                    _treeElementSelected = _currentTreeSelected.GetTreeSelected;
                    break;
            }
        }
    }
}
