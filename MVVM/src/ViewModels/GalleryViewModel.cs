/*
 * Keeps the gallery in step with the tree. It registers itself with the main window's
 * CurrentTreeSelected subject, builds a GalleryModel from the current selection, and
 * re-initialises that model whenever the subject reports a tree change.
 */
using DataTypes.Enums;
using Helpers;
using MVVM.Models;
using MVVM.Observer;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The pictures of the element selected in the tree; the gallery is loaded again whenever the
    /// selection changes.
    /// </summary>
    public class GalleryViewModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        public GalleryModel _galleryModel;
        private CurrentTreeSelected _currentTreeSelected;

        public GalleryViewModel(MainWindowModel mainWindowModel)
        {
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            // The model starts with whatever element is selected when this view model is created.
            _galleryModel = new GalleryModel(_currentTreeSelected.GetTreeSelected);
            AddCommand = new RelayCommand<object>(x => _galleryModel.Add());
            DeleteCommand = new RelayCommand<object>(x => _galleryModel.Delete());
        }

        public GalleryModel Model => _galleryModel;
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }

        public void Update(OBSERVER flag)
        {
            // Other flags, such as client or test changes, are ignored; only a tree change reloads
            // the gallery from the new selection.
            if (flag == OBSERVER.CURRENT_TREE_OBSERVER)
                _galleryModel.Init(_currentTreeSelected.GetTreeSelected);
        }
    }
}
