/*
 * Backs an editable attribute grid for the tree element selected in the main window, where the
 * element is a client, a localization or a device. It registers with the main window's
 * tree-selection subject, and each TREE_SELECTED notification rebuilds DetailsList from the stored
 * tree and its tree details, in a fixed row order for each element type. Ok validates the rows,
 * writes the first one or two rows back to the tree record and each later row back to a tree
 * detail, then hands the saved tree to the subject and raises TreeNameChanged. Ok and
 * onButtonClick read rows by index, so they depend on the row order that GetDetailsFromDataBase
 * builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LangDictionary.Properties;
using Domain.Settings;
using DataTypes;
using DataTypes.EventsArgs;
using MVVM.ViewModels;
using MVVM.CustomControls;
using Database;
using Domain.Client;
using Helpers;
using MVVM.Validations; 
using DataTypes.Enums;
using System.Windows.Controls;
using MVVM.Views;
using MVVM.WindowService;
using MVVM.Observer;
using MVVM.Interfaces;
using System.Timers;
using MVVM.Dictionary;
using System.Windows.Controls.Ribbon;

namespace MVVM.Models
{
    /// <summary>
    /// Acts as an observer of OBSERVER flags and as the model behind an add/edit tree view,
    /// exposing its state as change-notifying properties through SetProperty.
    /// </summary>
    public class EditTreeElementModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>, IAddEditTreeModel
    {

        /// <summary>
        /// Raised only at the end of an Ok call that wrote the tree, after the saved tree has been
        /// handed to the selection subject.
        /// </summary>
        public event EventHandler<EventArgs> TreeNameChanged;

        /// <summary>
        /// Cleared in the constructor and in the finally block of Ok, so it reads false after every
        /// save attempt, whether that attempt saved, failed validation or threw.
        /// </summary>
        public bool NotSavedInputData;
        /// <summary>
        /// Two-second timer whose Elapsed handler stops it and runs Ok, so each Start leads to at
        /// most one save.
        /// </summary>
        private Timer _timer;
        private MainWindowModel _mainWindowModel;
        /// <summary>
        /// Selection subject shared with the main window model; this instance is added to it in
        /// InitObserver and receives Update calls from it.
        /// </summary>
        private CurrentTreeSelected _currentTreeSelected;

        /// <summary>
        /// The element being edited. When it is null, loading leaves DetailsList empty, and Ok
        /// throws on its first read and ends in the catch block.
        /// </summary>
        private Tree _treeSelected;

        private int _maxWidth;

        /// <summary>
        /// The grid rows. Ok and onButtonClick address rows by position, so the order set by
        /// GetDetailsFromDataBase is part of how they work.
        /// </summary>
        private ObservableCollection<Detail> _detailsList;

        private Detail _selectedItem;

        private bool _isValueIsReadOnly;

        private string _headerKeyName;

        private string _headerValueName;

        /// <summary>
        /// The order matters: DetailsList must exist before loading adds to it, and InitObserver
        /// must set _treeSelected before GetDetailsFromDataBase reads it.
        /// </summary>
        public EditTreeElementModel(MainWindowModel mainWindowModel)
        {
            NotSavedInputData = false;
            _timer = new Timer(2000);
            _timer.Elapsed += timer_Elapsed;
            DetailsList = new ObservableCollection<Detail>();
            InitObserver(mainWindowModel);
            InitProperty();
            _mainWindowModel = mainWindowModel;
            GetDetailsFromDataBase();
        }

        public int MaxWidth
        {
            get { return _maxWidth; }
            set { SetProperty(ref _maxWidth, value); }
        }

        protected virtual void OnTreeNameChanged()
        {
            TreeNameChanged?.Invoke(this, new EventArgs());
        }

        public Detail SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public bool IsValueIsReadOnly
        {
            get { return _isValueIsReadOnly; }
            set { SetProperty(ref _isValueIsReadOnly, value); }
        }

        public string HeaderKeyName
        {
            get { return _headerKeyName; }
            set { SetProperty(ref _headerKeyName, value); }
        }

        public string HeaderValueName
        {
            get { return _headerValueName; }
            set { SetProperty(ref _headerValueName, value); }
        }

        public ObservableCollection<Detail> DetailsList
        {
            get { return _detailsList; }
            set { SetProperty(ref _detailsList, value); }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, while Ok edits DetailsList
        /// and may open dialogs, so the call goes through DispatcherUtill.UiInvoke. Stopping first
        /// keeps the next interval from starting another save.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            DispatcherUtill.UiInvoke(() =>
            {
                Ok();
            });
        }


        /// <summary>
        /// Sets the starting display state: editable values, a MaxWidth of 10000 and column headers
        /// from localized resource strings.
        /// </summary>
        private void InitProperty()
        {
            MaxWidth = 10000;
            IsValueIsReadOnly = false;
            HeaderKeyName = Resource.Attributes;
            HeaderValueName = Resource.Values;
        }

        /// <summary>
        /// Opens a modal window over a ContactPersonModel for the same tree. Closing the model
        /// closes the window, and a person added there replaces this grid's contact person row
        /// through ContactPersonModel_AddContactPersonEvent.
        /// </summary>
        public void ShowContactPerson()
        {
            var window = new ModalWindow();
            var contactPersonViewModel = new AddEditTreeElementViewModel(new ContactPersonModel(_treeSelected, _mainWindowModel), _mainWindowModel);
            contactPersonViewModel.GenerateButtonsForPersonView();

            var personModel = contactPersonViewModel.model as ContactPersonModel;
            personModel.ClosedWindow += window.OnWindowClosed;
            personModel.AddContactPersonEvent += ContactPersonModel_AddContactPersonEvent;

            window.ShowWindow(contactPersonViewModel, Resource.Persons);
        }

        /// <summary>
        /// The old row is found by the caption Resource.ContactPerson; if there is none, Remove
        /// gets null and changes nothing. The event value is a person id parsed with
        /// Convert.ToInt16, so text that is not a number or lies above 32767 throws. The new row is
        /// appended at the end of the list.
        /// </summary>
        private void ContactPersonModel_AddContactPersonEvent(object sender, TreeElementArgs e)
        {
            DetailsList.Remove(DetailsList.Where(x => x.Key == Resource.ContactPerson).FirstOrDefault());
            string contactPerson = GetNameOfContractPerson(Convert.ToInt16(e.ElementDetails.Value));
            DetailsList.Add(new Detail { Id = e.ElementDetails.Id, Key = Resource.ContactPerson, Value = contactPerson, ContactPerson = contactPerson });

        }

        /// <summary>
        /// Returns an empty string when no person has the id, so the grid shows a blank instead of
        /// failing.
        /// </summary>
        private string GetNameOfContractPerson(int personId)
        {

            Person person = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(personId);
            if (person == null)
            {
                return string.Empty;
            }
            return person.Name;
        }

        /// <summary>
        /// Reverse of GetNameOfContractPerson, used by Ok to store an id instead of the displayed
        /// name. It keeps only persons with Status 0 and Type 4 and takes the first with a matching
        /// name, so duplicate names resolve to the first one listed; with no match, reading Id from
        /// the null result throws, which Ok catches and logs.
        /// </summary>
        private int GetIdOfContactPerson(string name)
        {
            return DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().ToList().Where(x => x.Status == 0 && x.Type == 4 && x.Name == name).FirstOrDefault().Id;
        }

        /// <summary>
        /// Rebuilds DetailsList for _treeSelected. AddTreeDetails adds exactly one row per call, so
        /// the layouts are fixed: a client gets ID and Name and then six contact attributes (8
        /// rows); a localization gets only Name, holding ShortName, then the same six (7 rows); a
        /// device gets ID, Name and fifteen device attributes (17 rows). Any other type leaves the
        /// list empty.
        /// </summary>
        private void GetDetailsFromDataBase()
        {
            using (var _databaseProvider = new DatabaseConnection())
            {
                if (_treeSelected != null)
                {
                    DetailsList?.Clear();
                    // Stored details for this tree only, without the Title key and ordered by Id;
                    // AddTreeDetails picks from this list by key, so the display order comes from
                    // the calls below and not from storage.
                    var detailsList = _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == _treeSelected.Id && x.Key != TREE_DETAILS_DEVICE_TYPES.Title.ToString()).OrderBy(x => x.Id).ToList();
                    if (_treeSelected.Type == (int)ELEMENT_TYPE.CLIENT || _treeSelected.Type == (int)ELEMENT_TYPE.LOCALIZATION)
                    {
                        if (_treeSelected.Type == (int)ELEMENT_TYPE.LOCALIZATION)
                        {
                            // A localization's single header row shows ShortName under the Name
                            // caption; Ok writes this row back to ShortName and leaves tree.Name
                            // alone for this type.
                            DetailsList.Add(new Detail { Key = Resource.Name, Value = _treeSelected.ShortName, KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell) });

                        }
                        else
                        {
                            DetailsList.Add(new Detail { Key = Resource.ID, Value = _treeSelected.ShortName,  KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell) });
                            DetailsList.Add(new Detail { Key = Resource.Name, Value = _treeSelected.Name,  KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell) });
                        }
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER, detailsList);
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.EMAIL, detailsList);
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE, detailsList);
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS, detailsList);
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.CITY, detailsList);
                        AddTreeDetails(TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON, detailsList);

                    }
                    else if (_treeSelected.Type == (int)ELEMENT_TYPE.DEVICE)
                    {
                        DetailsList.Add(new Detail { Key = Resource.ID, Value = _treeSelected.ShortName, KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell) });
                        DetailsList.Add(new Detail { Key = Resource.Name, Value = _treeSelected.Name, KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell) });
                        // With this order the device rows sit at fixed positions: 2 MANUFACTURER,
                        // 3 AUTOPROCEDURE_NAME, 4 CYCLE, 5 LastTestResult, 6 POWER, 7 VOLTAGE, 8
                        // AllowableDeviation, 9 TEST_DATE. onButtonClick reads row 3 and Ok writes
                        // row 9, so inserting or moving a call here shifts those indices.
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.MANUFACTURER, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.CYCLE, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.LastTestResult, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.POWER, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.VOLTAGE, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.AllowableDeviation, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.TEST_DATE, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.ActualVoltageMin, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.ActualVoltageMax, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.NOMINAL_I, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.CurrentCalibrate, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.PowerCalibrate, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.PlugDepth, detailsList);
                        AddTreeDetails(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION, detailsList);
                    }
                }
                else
                {
                    DetailsList?.Clear();
                }
            }
        }

        private void LostFocusOnCell(RoutedEventArgs obj)
        {            
        }

        /// <summary>
        /// Ok takes the chosen person from each row's ContactPerson, not from these selection
        /// arguments.
        /// </summary>
        private void ComboBoxSelectionChange(SelectionChangedEventArgs obj)
        {
            Ok();
        }

        /// <summary>
        /// Adds exactly one row for attribute Type. It matches stored details by the enum name from
        /// Type.ToString() and captions the row through TreeDetailsDictionary.GetTreeDetailName for
        /// the element type. Person attributes get a combo box and date attributes are reformatted.
        /// An attribute with no stored detail still gets an empty row, so it can be filled in and
        /// then saved by Ok.
        /// </summary>
        private void AddTreeDetails<T>(T Type, List<TreeDetails> detailList)
        {
            // The `is var` pattern always matches, so only the null check decides between a stored
            // detail and a new empty row.
            if (detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault() is var detail && detail != null)
            {              
                // Place and CONTACT_PERSON hold a person id. It is shown as the person's name with
                // a combo box of active contact persons, and a selection there saves at once
                // through ComboBoxSelectionChange.
                if (Type.ToString() == TREE_DETAILS_DEVICE_TYPES.Place.ToString() || Type.ToString() == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString())
                {
                    // The stored value is a person id as text. An empty value means no person and
                    // shows an empty name, and a non-numeric value makes Convert.ToInt16 throw.
                    var place = detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault().Value;
                    var contactPersons = GetAllContactPersons();
                    var contactPerson = place.Equals("") ? string.Empty : GetNameOfContractPerson(Convert.ToInt16(place));

                    DetailsList.Add(new Detail
                    {
                        Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                        Value = place.Equals("") ? string.Empty : GetNameOfContractPerson(Convert.ToInt16(place)),
                        ComboBoxVisibility = VISIBILITY_TYPES.Visible,
                        ContactPersons = contactPersons,
                        KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell),
                        PersonCommand = new RelayCommand<SelectionChangedEventArgs>(ComboBoxSelectionChange),
                        ContactPersonToDisplay = contactPerson,

                    });
                    
                }
                else if (Type.ToString() == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString() || (Type.ToString() == TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString() && detailList.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString()).Value != string.Empty))
                {
                    // Reached for NextTestDate, or for TEST_DATE with a non-empty stored value.
                    // The stored text is parsed and shown in Constants.DateFormat, and text that
                    // does not parse shows as empty.
                    DetailsList.Add(new Detail
                    {
                        Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                        Value = DateConvert(detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault().Value),
                        KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell)
                    });
                }
                else
                {
                    // TEST_DATE with an empty stored value: when a NextTestDate detail exists,
                    // this row shows that date instead. Ok writes the same kind of date into this
                    // row after a CYCLE change.
                    if (Type.ToString() == TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString() && detailList.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()) != null)
                    {
                        DetailsList.Add(new Detail
                        {
                            Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                            Value = DateConvert(detailList.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()).Value),
                            KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell)
                        });
                    }
                    else
                    {
                        // Any other attribute is shown exactly as stored, without reformatting.
                        DetailsList.Add(new Detail
                        {
                            Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                            Value = detailList.Where(x => x.Key == Type.ToString()).FirstOrDefault().Value,
                            KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell)
                        });
                    }                                        
                }                
            }
            else
            {
                // A missing CONTACT_PERSON still gets the combo box, so a person can be picked for
                // a tree that never had one; a missing Place gets a plain row.
                if (Type.ToString() == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString())
                {
                    var contactPersons = GetAllContactPersons();
                    DetailsList.Add(new Detail
                    {
                        Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                        Value = "",
                        ComboBoxVisibility = VISIBILITY_TYPES.Visible,
                        ContactPersons = contactPersons,
                        KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell),
                        PersonCommand = new RelayCommand<SelectionChangedEventArgs>(ComboBoxSelectionChange),
                    });
                }
                else
                {
                    DetailsList.Add(new Detail
                    {
                        Key = TreeDetailsDictionary.GetTreeDetailName(_treeSelected.Type, Type.ToString()),
                        Value = "",
                        KeyUpCommand = new RelayCommand<RoutedEventArgs>(LostFocusOnCell)
                    });
                }
            }
        }

        /// <summary>
        /// Names of persons whose type is ContactPerson and whose status is ACTIVE, handed to the
        /// combo box rows as their ContactPersons. Ok later maps a chosen name back to an id with
        /// GetIdOfContactPerson.
        /// </summary>
        private ObservableCollection<string> GetAllContactPersons()
        {
            return new ObservableCollection<string>(DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Where(x => x.Type == (int)PERSON_TYPES.ContactPerson && x.Status == (int)STATUS_ELEMENT.ACTIVE).ToList().Select(x => x.Name));
        }

        /// <summary>
        /// Turns any date text that DateTime.TryParse accepts under the current culture into
        /// Constants.DateFormat. It returns an empty string for text it cannot parse, including an
        /// empty value.
        /// </summary>
        private string DateConvert(string date)
        {
            if (DateTime.TryParse(date, out DateTime result))
            {
                return result.ToString(Constants.DateFormat);
            }
            return "";
        }

        /// <summary>
        /// Saves the grid in three stages: per-type validation of DetailsList, the header rows into
        /// the tree record, then each remaining row into a tree detail keyed by enum name. A failed
        /// validation or a duplicate short name returns without writing, and any exception is
        /// logged and swallowed. Only a full pass hands the saved tree to the subject and raises
        /// TreeNameChanged.
        /// </summary>
        public void Ok()
        {
            try
            {
                // Types other than CLIENT, LOCALIZATION and DEVICE skip validation and go straight
                // to saving.
                switch (_treeSelected.Type)
                {
                    case (int)ELEMENT_TYPE.CLIENT:
                        ClientFieldValidation clientFieldValidation = new ClientFieldValidation();
                        if (!clientFieldValidation.IsFieldsValidated(DetailsList))
                            return;
                        break;

                    case (int)ELEMENT_TYPE.LOCALIZATION:
                        LocalizationFieldValidation localizationFieldValidation = new LocalizationFieldValidation();
                        if (!localizationFieldValidation.IsFieldsValidated(DetailsList))
                            return;
                        break;
                    case (int)ELEMENT_TYPE.DEVICE:
                        DeviceFieldValidation deviceFieldValidation = new DeviceFieldValidation();
                        if (!deviceFieldValidation.IsFieldsValidated(DetailsList))
                            return;
                        break;
                }

                using (var _databaseProvider = new DatabaseConnection())
                {
                    // Reloads the stored tree by id; First throws if it no longer exists, which is
                    // caught and logged.
                    var tree = _databaseProvider.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Id == _treeSelected.Id).First();
                    var shortName = DetailsList[0].Value; 
                    // Looks for a sibling with the same ParentId that already uses the new short
                    // name. The tree itself matches when its name is unchanged, which is why the
                    // warning also needs row 0 to differ from the stored ShortName. Example: with
                    // siblings A1 and A2, renaming A2 to A1 finds the first one and stops with a
                    // warning, while leaving A2 as A2 finds only itself and saves.
                    var idCheckExists = _databaseProvider.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.ShortName == shortName && x.ParentId == tree.ParentId).FirstOrDefault();

                    if (DetailsList[0].Value != tree.ShortName && idCheckExists != null)
                    {
                        switch (tree.Type)
                        {
                            case (int)ELEMENT_TYPE.LOCALIZATION:
                                // Localizations warn that the name exists on this node, and every
                                // other type warns that the ID exists; nothing is written in
                                // either case.
                                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.NameOfObjectExistsOnThisNode, MESSAGE_POPUP_TYPES.Warning);
                                messagePopupWindow.ShowDialog();
                                break;
                            default:
                                MessagePopupWindow messagePopupWindow2 = new MessagePopupWindow(Resource.Warning, Resource.IdOfDeviceExistsInDatabase, MESSAGE_POPUP_TYPES.Warning);
                                messagePopupWindow2.ShowDialog();
                                break;
                        }
                        return;
                       
                    }
                    else
                    {
                        
                        tree.ShortName = DetailsList[0].Value;
                    }
                    

                    // Rows before this index are header rows: a localization has one (ShortName),
                    // clients and devices have two (ShortName, Name). For a device the loop
                    // therefore starts at row 2, MANUFACTURER.
                    var beginDetailsListIndex = 1;
                    if (tree.Type != (int)ELEMENT_TYPE.LOCALIZATION)
                    {
                        tree.Name = DetailsList[1].Value;
                        beginDetailsListIndex = 2;
                    }

                    var attributeName = "";
                    // The tree is updated before any detail, so a failure later in the loop leaves
                    // the new names saved while some details are not.
                    _databaseProvider.DbClient.ClientControllerManager.TreeControllers.UpdateTree(tree);
                    for (int i = beginDetailsListIndex; i < DetailsList.Count; i++)
                    {
                        if (_treeSelected.Type == (int)ELEMENT_TYPE.DEVICE)
                        {
                            // The row caption is turned back into a stored key by mapping the
                            // localized caption to an enum name and parsing it as the device enum.
                            attributeName = TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(DetailsList[i].Key).TryParseEnum<TREE_DETAILS_DEVICE_TYPES>().ToString();
                            if (attributeName == TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString())
                            {
                                // A non-empty CYCLE is a number of months. When a latest test
                                // exists, NextTestDate becomes that test's date plus the cycle,
                                // stored as yyyy-MM-dd; with a cycle of 12 it falls one year after
                                // the test. Row 9, the TEST_DATE row in the device layout, shows
                                // the result, and the TEST_DATE detail is set to it as well. A
                                // non-numeric cycle makes int.Parse throw, and without any test
                                // nothing is recalculated.
                                if (DetailsList[i].Value != "")
                                {
                                    var test = _databaseProvider.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == _treeSelected.Id).OrderByDescending(x => x.TestDate).FirstOrDefault();
                                    if (test != null)
                                    {
                                        var nextTestDate = _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString() && x.TreeId == _treeSelected.Id).FirstOrDefault();
                                        TreeDetails tr;
                                        if (nextTestDate == null)
                                        {
                                            tr = new TreeDetails
                                            {
                                                Key = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(),
                                                TreeId = _treeSelected.Id,
                                                Value = test.TestDate.AddMonths(int.Parse(DetailsList[i].Value)).ToString("yyyy-MM-dd")
                                            };
                                            _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(tr);
                                            DetailsList[9].Value = DateConvert(tr.Value);
                                        }
                                        else
                                        {
                                            nextTestDate.Value = test.TestDate.AddMonths(int.Parse(DetailsList[i].Value)).ToString("yyyy-MM-dd");
                                            _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.UpdateTreeDetails(nextTestDate);
                                            DetailsList[9].Value = DateConvert(nextTestDate.Value);
                                        }

                                        var lastTestDate = _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == _treeSelected.Id && x.Key == TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString()).FirstOrDefault();
                                        if (lastTestDate == null)
                                        {
                                            // The TEST_DATE detail takes the row text, which is
                                            // already in Constants.DateFormat, not the yyyy-MM-dd
                                            // form used for NextTestDate.
                                            TreeDetails tr2 = new TreeDetails { TreeId = _treeSelected.Id, Key = TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString(), Value = DetailsList[9].Value, };
                                            _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(tr2);
                                        }
                                        else
                                        {
                                            lastTestDate.Value = DetailsList[9].Value;
                                            _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.UpdateTreeDetails(lastTestDate);
                                        }
                                    }
                                }

                            }                            
                        }
                        else if (_treeSelected.Type == (int)ELEMENT_TYPE.CLIENT || _treeSelected.Type == (int)ELEMENT_TYPE.LOCALIZATION)
                        {
                            // Clients and localizations map their captions through the
                            // localization enum instead.
                            attributeName = TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(DetailsList[i].Key).TryParseEnum<TREE_DETAILS_LOCALIZATION_TYPES>().ToString();
                        }
                        // A mapped name of "Default" is saved under an empty key.
                        if (attributeName == "Default")
                        {
                            attributeName = "";
                        }                       
                        // Finds the existing detail through DbClient.TreeDetails, by tree id and
                        // key.
                        var tree_detail = _databaseProvider.DbClient.TreeDetails.Where(x => x.TreeId == _treeSelected.Id && x.Key == attributeName.ToString()).FirstOrDefault();

                        // New detail: CONTACT_PERSON is added only if a person was chosen in the
                        // row, with that person's id as the value; any other key is added with the
                        // row text, even when it is empty.
                        if (tree_detail == null)
                        {
                            TreeDetails td = new TreeDetails { TreeId = _treeSelected.Id, Key = attributeName.ToString(), Value = DetailsList[i].Value };
                            if(attributeName == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString())
                            {
                                if(DetailsList[i].ContactPerson != null)
                                {
                                    td.Value = (GetIdOfContactPerson(DetailsList[i].ContactPerson)).ToString();
                                    _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(td);
                                }
                            }
                            if (attributeName != TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString())
                            {
                                _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(td);
                            }
                        }
                        else
                        {
                            // A stored detail keyed with the literal "Date" is skipped and keeps
                            // its value.
                            if (tree_detail != null && tree_detail.Key == "Date")
                            {
                                continue;
                            }
                            else
                            {
                                // For an existing CONTACT_PERSON detail with a chosen person, the
                                // name text assigned here is replaced by the person's id before
                                // the update.
                                tree_detail.Value = DetailsList[i].Value;
                                if(tree_detail.Key == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString())
                                {
                                    if (DetailsList[i].ContactPerson != null)
                                    {
                                        tree_detail.Value = (GetIdOfContactPerson(DetailsList[i].ContactPerson)).ToString();
                                        _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.UpdateTreeDetails(tree_detail);
                                    }
                                }
                                // A Place or CONTACT_PERSON row that already holds a value is not
                                // written here. Its value is the person's name from the grid,
                                // while storage keeps the id.
                                if ((tree_detail.Key != TREE_DETAILS_DEVICE_TYPES.Place.ToString() && tree_detail.Key != TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString()) || tree_detail.Value == String.Empty)
                                {
                                    _databaseProvider.DbClient.ClientControllerManager.TreeDetailsControllers.UpdateTreeDetails(tree_detail);
                                }
                                
                            }

                        }
                    }
                    // Keeps the saved tree as the current element and hands it to the subject
                    // through GetTreeSelected and Send.
                    _treeSelected = tree;
                    _currentTreeSelected.GetTreeSelected = tree;
                    _currentTreeSelected.Send();
                    OnTreeNameChanged();                    
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets no signal that the save failed.
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so NotSavedInputData is
                // false even when nothing was written.
                NotSavedInputData = false;
            }
        }

        /// <summary>
        /// The button type is ignored. Row 3 is AUTOPROCEDURE_NAME in the device layout; when it is
        /// empty a warning is shown, otherwise a modal autoprocedure window opens with the tree and
        /// the current rows. A saved test sends the current selection through the subject again.
        /// </summary>
        public void onButtonClick(ButtonType type)
        {
            if (string.IsNullOrEmpty(DetailsList[3].Value))
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.NoProcedureInApplianceWarning, MESSAGE_POPUP_TYPES.Warning);
                messagePopupWindow.ShowDialog();
            }
            else
            {
                var window = new ModalWindow();
                var model = new StartAutoprocedureViewModel(_treeSelected, DetailsList);

                model.ClosedWindow += window.OnWindowClosed;
                model.TestSaved += (s, e) => _currentTreeSelected.Send();
                window.ShowWindow(model, Resource.Search);
            }                              
        }

        /// <summary>
        /// Close opens the contact person window through ShowContactPerson rather than closing
        /// anything.
        /// </summary>
        public void Close()
        {
            ShowContactPerson();
        }

        public void HelpButton()
        {
        }

        /// <summary>
        /// Adds this model to the main window's tree-selection subject and takes its current tree
        /// as the starting element; the constructor calls this before the first load.
        /// </summary>
        public void InitObserver(MainWindowModel mainWindowModel)
        {
            
            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            _treeSelected = _currentTreeSelected.GetTreeSelected;
        }

        /// <summary>
        /// Only TREE_SELECTED is handled. A null selection leaves the previous rows in DetailsList,
        /// because the list is rebuilt only for a non-null tree.
        /// </summary>
        public void Update(OBSERVER flag)
        {
            
            if (flag == OBSERVER.TREE_SELECTED)
            {
                _treeSelected = _currentTreeSelected.GetTreeSelected;
                if(_treeSelected != null)
                {
                    GetDetailsFromDataBase();
                }
            }
        }
    }
}
