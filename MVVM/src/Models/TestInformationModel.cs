/*
 * Builds the label/value rows shown for the currently selected tree element and keeps them in step
 * with the selection. The constructor registers with the shared tree-selection observer from
 * MainWindowModel and loads once. After that, each TreeSelectedObserver notification reaches
 * Update, which re-reads the selection and rebuilds DetailsList from the tree's stored details.
 * Each rebuild first raises TreeNameChanged with the element's tree type. It then lists fixed
 * identity rows and a fixed set of detail keys, chosen by the element's numeric Type.
 */
using DataTypes;
using DataTypes.Enums;
using DataTypes.EventsArgs;
using Database;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Observer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Models
{
    public class TestInformationModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        public ObservableCollection<Detail> _detailsList;
        private string _treeNameDetails;
        private CurrentTreeSelected _currentTreeSelected;
        private Domain.Client.Tree _treeSelected;

        public TestInformationModel(MainWindowModel mainWindowModel)
        {
            // Must exist before the first load, because the row-adding steps call Add without a
            // null check.
            DetailsList = new ObservableCollection<Detail>();
            InitObserver(mainWindowModel);
            // TreeNameChanged can have no subscribers yet during construction, so this first load
            // raises nothing. ChangeTreeNameOnInformationBar is public so that a subscriber can
            // ask for the event again.
            GetTreeElementInformation();
        }

        public ObservableCollection<Detail> DetailsList
        {
            get { return _detailsList; }
            set { SetProperty(ref _detailsList, value, nameof(DetailsList)); }
        }

        private void GetTreeElementInformation()
        {
            ChangeTreeNameOnInformationBar();
            using (DatabaseConnection db = new DatabaseConnection())
            {
                // With no selection, the previous rows are left as they are and nothing is
                // cleared.
                if (_treeSelected != null && !(_treeSelected is null))
                {
                    if (DetailsList != null)
                    {
                        DetailsList.Clear();
                    }
                    // Keeps this tree's details except Start_Date, ordered by Id. When a key
                    // occurs twice, AddTreeDetails therefore picks the entry with the lower Id.
                    var detailList = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == _treeSelected.Id
                    && x.Key != TREE_DETAILS_DEVICE_TYPES.Start_Date.ToString()).OrderBy(x => x.Id).ToList();

                    // Type 2 shows ID, Name and three device keys, five rows in all, and returns
                    // before the localization rows below.
                    if (_treeSelected.Type == 2)
                    {
                        DetailsList.Add(new Detail() { Key = Resource.ID, Value = _treeSelected.ShortName });
                        DetailsList.Add(new Detail() { Key = Resource.Name, Value = _treeSelected.Name });
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.DUT_Part_Number, detailList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.DUT_Serial_Number, detailList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.DUT_Fuse_Type, detailList);
                        return;
                    }
                    // Type 1 yields six rows (Name taken from ShortName, plus the five below).
                    // Type 0 yields seven (ID and Name, plus the five). Any other Type yields only
                    // the five detail rows.
                    if (_treeSelected.Type == 1)
                    {
                        DetailsList.Add(new Detail() { Key = Resource.Name, Value = _treeSelected.ShortName });
                    }
                    if (_treeSelected.Type == 0)
                    {
                        DetailsList.Add(new Detail() { Key = Resource.ID, Value = _treeSelected.ShortName });
                        DetailsList.Add(new Detail() { Key = Resource.Name, Value = _treeSelected.Name });
                    }
                    AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.Description, detailList);
                    AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.DUT_Serial_Number, detailList);
                    AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.DUT_Part_Number, detailList);
                    AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.DUT_Fuse_Type, detailList);
                    AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.DUT_Height_AC, detailList);
                }
            }
        }

        public void ChangeTreeNameOnInformationBar()
        {
            if (_treeSelected == null)
            {
                return;
            }
            // Converts the stored numeric Type into TREE_TYPES for whoever handles
            // TreeNameChanged.
            OnTreeNameChanged(EnumTools.ParseEnum<TREE_TYPES>(_treeSelected.Type));
        }

        protected virtual void OnTreeNameChanged(TREE_TYPES type)
        {
            TreeNameChanged?.Invoke(this, new TreeTypesArgs()
            {
                Type = type
            });
        }

        /// <summary>
        /// Adds exactly one row per requested key, so the layout stays fixed even when the tree
        /// lacks that detail, and a missing key gets an empty value. Keys are matched by enum name,
        /// so DUT_Serial_Number from either enum type hits the same stored key.
        /// </summary>
        private void AddTreeDetails<T>(T Type, List<Domain.Client.TreeDetails> detailList)
        {
            if (detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault() != null)
            {
                DetailsList.Add(new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(
                        _treeSelected.Type, Type.ToString()),
                    Value = detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault().Value
                });
            }
            else
            {
                DetailsList.Add(new Detail()
                {
                    Key = TreeDetailsDictionary.GetTreeDetailName(
                        _treeSelected.Type, Type.ToString()),
                    Value = ""
                });
            }
        }

        public void InitObserver(MainWindowModel mainWindowModel)
        {
            // Kept so that Update can re-read the observer's current selection later.
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            _treeSelected = _currentTreeSelected.GetTreeSelected;
        }

        public event EventHandler<TreeTypesArgs> TreeNameChanged;

        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                // Other flags are ignored.
                case OBSERVER.TreeSelectedObserver:
                    _treeSelected = _currentTreeSelected.GetTreeSelected;
                    GetTreeElementInformation();
                    break;
            }
        }
    }
}
