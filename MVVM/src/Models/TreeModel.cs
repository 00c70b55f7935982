/*
 * Loads a tree of client, object and device rows from a database into TreeExtended nodes and keeps
 * those nodes in step with the database as elements are added, moved and deleted. The constructor
 * first repairs stored rows. It then reads the root row of type 0 with a direct SQLite query and
 * builds the child nodes from one in-memory read of every tree row. Finally it applies the stored
 * display and sort settings. Selection runs through a shared observer: setting SelectedItem
 * publishes the element, and Update copies it back into _treeSelected, which add, move and delete
 * read. Edits write to the database first and then patch the node collections in place rather than
 * reloading them.
 */
using DataTypes;
using DataTypes.Enums;
using DataTypes.EventsArgs;
using Database;
using Domain.Client;
using Domain.Settings;
using Helpers;
using Helpers.ExtensionMethod;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.DataProviders;
using MVVM.DataProviders.TelbetorReader;
using MVVM.Event;
using MVVM.Managers;
using MVVM.Observer;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media;

namespace MVVM.Models
{
    public class TreeModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        /// <summary>
        /// Assigned and disposed by the using block in GetClientFromTree, so after that method
        /// returns it holds a closed connection.
        /// </summary>
        private SQLiteConnection _sqlitePatDbConnection;
        #region private fields
        private string _idAndName;
        /// <summary>
        /// Public backing field of TreeContentViewModel; writing it directly skips the SetProperty
        /// change notification.
        /// </summary>
        public TreeContentViewModel _treeContentViewModel;
        private ObservableCollection<TreeExtended> _treeExtended;
        private TreeExtended _selectedItem;
        private bool _isEnable;
        private MainWindowModel _mainWindowModel;
        private ObservableCollection<ContextMenuItem> _contextMenuItem;
        private ObservableCollection<ContextMenuItem> _addButtonContextMenuItem;
        /// <summary>
        /// Refreshed from the client-changed subject in InitObserver and on each CHANGED_CLIENT
        /// notification.
        /// </summary>
        private bool _clientChanged;
        private CurrentClientChanged _currentClientChanged;
        /// <summary>
        /// Subject shared through MainWindowModel. The SelectedItem setter writes the selected
        /// element into it and sends it, and Update reads it back. It must be assigned before
        /// SelectedItem is set to a non-null value, or the setter throws.
        /// </summary>
        private CurrentTreeSelected _currentTreeSelected;
        /// <summary>
        /// Copy of the element last published on the shared subject. AddTree, ShowMoveDevice and
        /// OnTreeNameChanged read ids and types from it rather than from SelectedItem.
        /// </summary>
        private Tree _treeSelected;
        private ObservableCollection<Detail> _detailsList;//Detail
        /// <summary>
        /// Setting row that holds the display mode. It stays null until RefreshTree reads it or
        /// ShowTreeView creates it. InvokeMenuItemHighlightEvent, AddTree and the move handler read
        /// its Value without a null check.
        /// </summary>
        public Setting lastSelectedTreeView;
        private DatabaseController databaseController = new DatabaseController();
        /// <summary>
        /// Last applied sort mode, written by SortTreeElementsOptions and ChangeTreeSortView.
        /// GetIndexOfSortedByTreeElements uses it to place a new node without re-sorting. Until a
        /// sort runs it holds the enum's default value.
        /// </summary>
        private SORT_TREE_ELEMENTS_TYPE SortTreeElementsType;
        #endregion
        #region properties
        public string IdAndName
        {
            get { return _idAndName; }
            set { SetProperty(ref _idAndName, value); }
        }
        public TreeContentViewModel TreeContentViewModel
        {
            get { return _treeContentViewModel; }
            set { SetProperty(ref _treeContentViewModel, value); }
        }
        public ObservableCollection<TreeExtended> TreeElementsExtended
        {
            get { return _treeExtended; }
            set { SetProperty(ref _treeExtended, value); }
        }
        public TreeExtended SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // After the value is stored, a non-null node has its refresh flag cleared and its
                // element published to every observer of the shared subject. Null is stored
                // without publishing, so observers keep the previous element.
                SetProperty(ref _selectedItem, value);
                if (_selectedItem != null)
                {
                    SelectedItem.RefreshTreeFlag = false;
                    _currentTreeSelected.GetTreeSelected = _selectedItem.Element;
                    _currentTreeSelected.Send();
                }


            }
        }
        public ObservableCollection<ContextMenuItem> ContextMenuItem
        {
            get { return _contextMenuItem; }
            set { SetProperty(ref _contextMenuItem, value); }
        }
        public bool IsEnable
        {
            get { return _isEnable; }
            set { SetProperty(ref _isEnable, value); }
        }
        public bool selectedItemContinue = true;
        #endregion



        /// <summary>
        /// Raised by InvokeMenuItemHighlightEvent with the current display mode and sort mode, so
        /// that subscribers can mark the matching menu entries.
        /// </summary>
        public event EventHandler<MenuItemHighlightsEventArgs> SetMenuItemHighlightsChanged;
        /// <summary>
        /// Attached in the constructor to the edit model's TreeNameChanged. It swaps the selected
        /// node's element for the one last published, then recomputes only that node's display text
        /// from the stored view mode. No other node is touched.
        /// </summary>
        public void OnTreeNameChanged(object o, EventArgs e)
        {
            SelectedItem.Element = _treeSelected;
            ChangeTreeDisplay(EnumTools.TryParseEnum<TREE_VIEW_TYPES>(lastSelectedTreeView.Value), SelectedItem);
        }

        /// <summary>
        /// Call order matters: InitObserver runs before RefreshTree because GetFirstTree sets
        /// SelectedItem, and that setter needs the shared subject. Any exception, including a
        /// failed cast of the edit model, is logged and leaves the model partly built.
        /// </summary>
        public TreeModel(MainWindowModel mainWindowModel)
        {
            try
            {
                IsEnable = true;
                TreeElementsExtended = new ObservableCollection<TreeExtended>();
                _mainWindowModel = mainWindowModel;
                InitObserver(mainWindowModel);
                InitContextMenuItems();
                // Column header text is built from two localized resources with a slash between
                // them.
                IdAndName = $"{Resource.ID}/{Resource.Name}";
                RefreshTree();

                // The content view model is created only after the tree has been filled. The edit
                // model is cast with as, so a model of another type gives null and the
                // subscription throws into the catch below.
                TreeContentViewModel = new TreeContentViewModel(mainWindowModel);
                (TreeContentViewModel.TestViewModel.AddEditTreeElementViewModel.model as EditTreeElementModel).TreeNameChanged += OnTreeNameChanged;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);

            }
        }

        internal void InvokeMenuItemHighlightEvent()
        {
            // ParseEnum reads lastSelectedTreeView.Value directly, so this must be called only
            // after RefreshTree or ShowTreeView has set the setting.
            SetMenuItemHighlightsChanged?.Invoke(this, new MenuItemHighlightsEventArgs
            {
                TreeViewType = EnumTools.ParseEnum<TREE_VIEW_TYPES>(lastSelectedTreeView.Value),
                SortTreeElementsType = SortTreeElementsType
            });
        }

    /// <summary>
    /// Fill TreeElements
    /// </summary>
    public void RefreshTree()
        {
            try
            {

                // The steps run in this order for a reason. Parentless client rows are repaired
                // before GetFirstTree reads the root. Parentless non-client rows are then
                // reattached to the row with Id 1 before the children are loaded, so they are
                // found as someone's children.
                TreeElementsExtended.Clear();
                CheckClientAndRepair();

                GetFirstTree();
                CheckParenIdInTreeAndRepair();
                // GetClientFromTree returns an empty Tree when no row matches, so GetFirstTree
                // still adds a node and selects it. TreeElementsExtended[0] is therefore the node
                // selected here.
                if (SelectedItem != null)
                {
                    // Every tree row is read once. The recursive fill then works on this list
                    // only, with no further queries.
                    List<Tree> Trees = PopulateTreeView(TreeElementsExtended[0]);
                    FillTreeStructureWithChilds(TreeElementsExtended[0].Element, TreeElementsExtended[0], Trees);
                }
                // The setting may be missing. CheckTreeView maps a null value to ONLY_ID, and
                // ShowTreeView then creates the setting row with that value.
                lastSelectedTreeView = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(DataTypes.Enums.SETTING_TYPES.LOC_TREE_VIEW);
                ShowTreeView(CheckTreeView(lastSelectedTreeView?.Value));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Finds rows without a parent that are not clients and writes them back with ParentId 1. A
        /// missing short name is replaced by the first MaxClientIdCharactersLenght characters of a
        /// new Guid. For Substring not to throw, that constant must be at most 36, the length of a
        /// Guid string.
        /// </summary>
        public void CheckParenIdInTreeAndRepair()
        {
            string shortname = string.Empty;
            using (DatabaseConnection db = new DatabaseConnection())
            {
                // The whole table is read and then filtered in memory.
                List<Tree> treeProblem = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().AsEnumerable().Where(x => x.ParentId == null && x.Type != (int)TREE_TYPES.CLIENT).ToList();
                foreach (var item in treeProblem)
                {
                    shortname = Guid.NewGuid().ToString().Substring(0, FieldValidationConstants.MaxClientIdCharactersLenght);
                    var fixclient = new Tree
                    {
                        Id = item.Id,
                        ShortName = string.IsNullOrEmpty(item.ShortName) ? shortname : item.ShortName,
                        Name = item.Name,
                        ParentId = item.ParentId == null ? 1 : item.ParentId,
                        Type = item.Type
                    };
                    db.DbClient.ClientControllerManager.TreeControllers.UpdateTreeAnotherWay(fixclient);
                }
            }
        }
        /// <summary>
        /// Rewrites each parentless client row so that its name and short name are non-empty and
        /// within their length limits. Every matching row is written back, even when neither value
        /// changed.
        /// </summary>
        public void CheckClientAndRepair()
        {
            using (DatabaseConnection db = new DatabaseConnection())
            {
                List<Tree> treeProblem = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().AsEnumerable().Where(x => x.ParentId == null && x.Type == (int)TREE_TYPES.CLIENT).ToList();
                foreach (var item in treeProblem)
                {
                    var fixclient = new Tree
                    {
                        Id = item.Id,
                        ShortName = CheckClientRequiredValueAndRepair(item.ShortName, FieldValidationConstants.MaxClientIdCharactersLenght),
                        Name = CheckClientRequiredValueAndRepair(item.Name, FieldValidationConstants.MaxClientNameCharactersLength),
                        ParentId = item.ParentId,
                        Type = item.Type
                    };
                    db.DbClient.ClientControllerManager.TreeControllers.UpdateTreeAnotherWay(fixclient);
                }
            }
        }

        /// <summary>
        /// Creates an object or device row under the current selection. It copies the selected
        /// element's detail rows onto the new row, then inserts a matching node into the visible
        /// tree at the position the current sort mode would give it. The wait cursor is reset after
        /// the try, so it is reset even when an error is logged.
        /// </summary>
        public void AddTree(TREE_TYPES type, string name)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                _detailsList = TreeDetailsProvider.InitAttributes(type);
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    int? parentId = null;
                    if (_treeSelected != null)
                    {
                        // When the selection is a device, the new element becomes its sibling
                        // under the device's parent; otherwise it becomes a child of the
                        // selection. The type is read from SelectedItem, but the ids come from
                        // _treeSelected. With nothing selected, ParentId stays null.
                        parentId = SelectedItem.Element.Type == (int)DataTypes.Enums.TREE_TYPES.DEVICE ? _treeSelected.ParentId : _treeSelected.Id;
                    }
                    // The count of existing rows of the same type seeds the short-name number.
                    // With 3 devices, the first try is the prefix followed by 00003.
                    int Number = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Type == (int)type).Count();
                    var tree = new Tree()
                    {
                        ShortName = type == TREE_TYPES.OBJECT ? CreateTreeShortName(Number, Resource.Object.Substring(0, 3)) : CreateTreeShortName(Number, Resource.Device.Substring(0, 3)),
                        Name = name,
                        ParentId = parentId,
                        Type = (int)type,
                    };
                    db.DbClient.ClientControllerManager.TreeControllers.AddTree(tree);
                    // Every key and value of the selected element's detail rows is copied onto the
                    // new row's id. This reads _treeSelected.Id, so it throws when nothing is
                    // selected.
                    Domain.Client.TreeDetails[] lllist = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == this._treeSelected.Id).ToArray();
                    Tree client = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.TreeIndex == null).FirstOrDefault();
                    db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(y => y.TreeId == client.Id).ToArray();
                    for (int i = 0; i < lllist.Length; i++)
                    {
                        var db1 = new Domain.Client.TreeDetails()
                        {
                            TreeId = tree.Id,
                            Key = lllist[i].Key,
                            Value = lllist[i].Value
                        };
                        db.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(db1);
                    }
                    // The new node starts expanded and selected with RefreshTreeFlag set.
                    // Assigning it to SelectedItem below clears the flag and publishes its
                    // element.
                    TreeExtended addedTreeExtended = new TreeExtended()
                    {
                        Element = tree,
                        ViewedName = tree.Name,
                        IsExpanded = true,
                        IsSelected = true,
                        Parent = SelectedItem,
                        RefreshTreeFlag = true,
                        GeometryIcon = TreeDatabaseManager.SelectTreeIcon(type)
                    };
                    // An object that gains a child switches to the filled-object icon.
                    if (_treeSelected.Type == (int)TREE_TYPES.OBJECT)
                    {
                        SelectedItem.GeometryIcon = StyleResourceDictionary._styles["ObjectFull"] as Geometry;
                    }
                    // When a device is selected, the new node goes into the device's parent's
                    // child list, and its Parent is corrected from the device to that parent.
                    if (SelectedItem.Element.Type == (int)DataTypes.Enums.TREE_TYPES.DEVICE)
                    {
                        if (SelectedItem.Parent.Children == null)
                        {
                            SelectedItem.Parent.Children = new ObservableCollection<TreeExtended>();
                        }
                        var index = GetIndexOfSortedByTreeElements(SelectedItem.Parent, addedTreeExtended.Element);
                        addedTreeExtended.Parent = SelectedItem.Parent;
                        SelectedItem.Parent.Children.Insert(index, addedTreeExtended);
                        SelectedItem = addedTreeExtended;
                    }
                    else
                    {
                        if (SelectedItem.Children == null)
                        {
                            SelectedItem.Children = new ObservableCollection<TreeExtended>();
                        }

                        var index = GetIndexOfSortedByTreeElements(SelectedItem, addedTreeExtended.Element);

                        SelectedItem.Children.Insert(index, addedTreeExtended);
                        SelectedItem = addedTreeExtended;
                    }
                }
                // Display text is recomputed for the whole tree, the new node included, using the
                // stored view mode.
                ShowTreeView(CheckTreeView(lastSelectedTreeView.Value));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Returns the insertion index for a new child. It assumes the existing children are
        /// already ordered with objects first and devices after them. Devices go after all objects;
        /// objects are placed among the objects only. The strings are ordered by the default string
        /// comparer, and other sort modes give 0.
        /// </summary>
        private int GetIndexOfSortedByTreeElements(TreeExtended tree, Tree addedTree)
        {
            List<string> shortNames = new List<string>();
            int index = 0;
            switch (addedTree.Type)
            {
                case (int)TREE_TYPES.DEVICE:
                    switch (SortTreeElementsType)
                    {
                        case SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST:
                            return tree.Children.Count;
                        case SORT_TREE_ELEMENTS_TYPE.BY_NAME:
                            // The position is taken among the devices' names, after all the
                            // objects, as the sort puts them. For example, with one object and
                            // devices "Alpha" and "Delta", adding "Bravo" gives index 2. With
                            // duplicate values FindIndex returns the first equal one, so the new
                            // item goes before its equal.
                            shortNames = tree.Children.Where(x => { return x.Element.Type == (int)TREE_TYPES.DEVICE; }).Select(x => { return x.Element.Name; }).ToList();
                            shortNames.Add(addedTree.Name);
                            shortNames = shortNames.OrderBy(x => { return x; }).ToList();
                            index = shortNames.FindIndex(x => { return x == addedTree.Name; });
                            return tree.Children.Count(x => { return x.Element.Type == (int)TREE_TYPES.OBJECT; }) + index;
                        // By short name, placed after the objects. For example, with two objects
                        // and devices DEV00001 and DEV00003, adding DEV00002 gives sorted index 1,
                        // so the method returns 3.
                        case SORT_TREE_ELEMENTS_TYPE.BY_ID:
                            shortNames = tree.Children.Where(x => { return x.Element.Type == (int)TREE_TYPES.DEVICE; }).Select(x => { return x.Element.ShortName; }).ToList();
                            shortNames.Add(addedTree.ShortName);
                            shortNames = shortNames.OrderBy(x => { return x; }).ToList();
                            index = shortNames.FindIndex(x => { return x == addedTree.ShortName; });
                            return tree.Children.Count(x => { return x.Element.Type == (int)TREE_TYPES.OBJECT; }) + index;
                        default:
                            return index;
                    }
                // An object goes after the last existing object, or among the objects by short
                // name under either name or id sorting. For example, with objects OBJ00001 and
                // OBJ00004 and some devices, adding OBJ00002 returns 1, whatever the number of
                // devices.
                case (int)TREE_TYPES.OBJECT:
                    switch (SortTreeElementsType)
                    {
                        case SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST:
                            var firstOrdered = tree.Children.Where(x => { return x.Element.Type == (int)TREE_TYPES.OBJECT; }).ToList();
                            return firstOrdered.Count;
                        case SORT_TREE_ELEMENTS_TYPE.BY_NAME:
                        case SORT_TREE_ELEMENTS_TYPE.BY_ID:
                            shortNames = tree.Children.Where(x => { return x.Element.Type == (int)TREE_TYPES.OBJECT; }).Select(x => { return x.Element.ShortName; }).ToList();
                            shortNames.Add(addedTree.ShortName);
                            shortNames = shortNames.OrderBy(x => { return x; }).ToList();
                            index = shortNames.FindIndex(x => { return x == addedTree.ShortName; });
                            return index;
                    }
                    break;
            }
            return index;
        }
        #region Add device
        /// <summary>
        /// Walks up from the given element through its ancestors, with one query per step. It
        /// returns false once a fifth ancestor is found, for example for an element five levels
        /// below the root. A null element, a root, or a chain broken by a missing parent row all
        /// give true.
        /// </summary>
        internal bool CanAddTree(Tree treeSelected)
        {
            bool result = true;
            int objCounter = 0;
            if (treeSelected != null && treeSelected.ParentId != null)
            {
                var tempObject = treeSelected;
                Tree parentTree;
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    do
                    {
                        parentTree = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Id == tempObject.ParentId).FirstOrDefault();
                        if (parentTree != null)
                        {
                            if (objCounter == 4)
                            {
                                result = false;
                                break;
                            }
                            tempObject = parentTree;
                            objCounter++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    while (tempObject.ParentId != null);
                }
            }
            return result;
        }
        /// <summary>
        /// Builds three characters of text followed by the number zero-padded to five digits, so
        /// "Dev" with 12 gives Dev00012. If a row already has that short name, it retries with the
        /// next number and recurses once for each name already taken in a row. A number of six or
        /// more digits gives a negative pad count, which makes Append throw.
        /// </summary>
        private string CreateTreeShortName(int number, string text)
        {
            StringBuilder myStringBuilder = new StringBuilder();
            myStringBuilder.Append(text, 0, 3);
            myStringBuilder.Append('0', 5 - number.ToString().Length);
            myStringBuilder.Append(number);
            bool repeat = false;
            using (DatabaseConnection db = new DatabaseConnection())
            {
                string shortname = myStringBuilder.ToString();
                // Each attempt opens its own connection and scans every row for an equal short
                // name.
                repeat = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.ShortName == shortname).FirstOrDefault() == null ? false : true;
            }
            return repeat == false ? myStringBuilder.ToString() : CreateTreeShortName(number += 1, text);
        }
        #endregion

        /// <summary>
        /// Opens a modal window for moving the element last published on the observer. The window
        /// closes through ClosedWindow. A completed move raises MoveDeviceChangedEvent, and the
        /// handler below then rebuilds the node in its new place.
        /// </summary>
        public void ShowMoveDevice()
        {
            ModalWindow modalWindow = new ModalWindow();

            var view = new AddEditTreeElementViewModel(new MoveDeviceToOtherLocalizationModel(this._treeSelected), _mainWindowModel);
            view.GenerateButtonsForWindow();
            var mergeDeviceModel = view.model as MoveDeviceToOtherLocalizationModel;
            mergeDeviceModel.ClosedWindow += modalWindow.OnWindowClosed;
            mergeDeviceModel.MoveDeviceChangedEvent += MergeDeviceModel_MoveDeviceChangedEvent;
            modalWindow.ShowWindow(view, Resource.Merge);
        }

        /// <summary>
        /// A client element cannot be deleted; the user only gets a warning with an OK button. For
        /// any other element, the user must confirm before the database rows and then the node are
        /// removed.
        /// </summary>
        public async Task DeleteTree()
        {
            if (SelectedItem.Element.Type == (int)DataTypes.Enums.TREE_TYPES.CLIENT)
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.DeleteFail, MESSAGE_POPUP_TYPES.OK);
                messagePopupWindow.ShowDialog();
            }
            else
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.DeleteElementWarning);
                if (messagePopupWindow.ShowDialog())
                {
                    await DeleteTreeFromDataBase(SelectedItem.Element.Id);
                    DeleteTreeFromObservableCollection();
                }
            }
        }
        /// <summary>
        /// Same removal as DeleteTree, without the client check or the confirmation prompt.
        /// </summary>
        public async Task DeleteTreeFromMergeDevice()
        {
            await DeleteTreeFromDataBase(SelectedItem.Element.Id);
            DeleteTreeFromObservableCollection();
        }

        /// <summary>
        /// Applies the display mode to every node from the first top-level node down, then saves
        /// the mode. The setting row is inserted the first time and updated afterwards. It reads
        /// TreeElementsExtended[0], so the tree must not be empty.
        /// </summary>
        public void ShowTreeView(TREE_VIEW_TYPES type)
        {
            ChangeTreeView(type, TreeElementsExtended[0]);
            if (lastSelectedTreeView != null)
            {
                lastSelectedTreeView.Value = type.ToString();
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(lastSelectedTreeView);
            }
            else
            {
                lastSelectedTreeView = new Setting
                {
                    Key = SETTING_TYPES.LOC_TREE_VIEW.ToString(),
                    Value = type.ToString()
                };
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(lastSelectedTreeView);
            }
        }

        /// <summary>
        /// Change the view to a selected tree<see cref="TREE_VIEW_TYPES"/>
        /// the recursive approach.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="selectedTree"></param>
        public void ChangeTreeView(TREE_VIEW_TYPES type, TreeExtended selectedTree)
        {
            // The selectedElement field is reused as the recursion cursor and is overwritten on
            // every call. A node with children gets its text set inside the loop, and a leaf gets
            // it in the else branch.
            selectedElement = selectedTree;
            if (selectedElement.Children != null)
            {
                foreach (var item in selectedElement.Children)
                {
                    ChangeTreeDisplay(type, selectedElement);
                    ChangeTreeView(type, item);
                }
            }
            else
            {
                ChangeTreeDisplay(type, selectedElement);
            }
        }
        /// <summary>
        /// Clients and devices follow the view mode; with BOTH, short name DEV00001 and name Pump
        /// show as "DEV00001 / Pump". Objects and any other type always show their short name,
        /// whatever the mode.
        /// </summary>
        private void ChangeTreeDisplay(TREE_VIEW_TYPES type, TreeExtended treeExtended)
        {
            switch (treeExtended.Element.Type)
            {
                case (int)TREE_TYPES.CLIENT:
                case (int)TREE_TYPES.DEVICE:
                    switch (type)
                    {
                        case TREE_VIEW_TYPES.ONLY_ID:
                            treeExtended.ViewedName = treeExtended.Element.ShortName;
                            break;
                        case TREE_VIEW_TYPES.ONLY_NAME:
                            treeExtended.ViewedName = treeExtended.Element.Name;
                            break;
                        case TREE_VIEW_TYPES.BOTH:
                            treeExtended.ViewedName = $"{treeExtended.Element.ShortName} / {treeExtended.Element.Name}";
                            break;
                        default:
                            break;
                    }
                    break;
                case (int)TREE_TYPES.OBJECT:
                default:
                    treeExtended.ViewedName = treeExtended.Element.ShortName;
                    break;
            }
        }

        /// <summary>
        /// Searches depth first and returns the first node, in pre-order, whose element has the id.
        /// A node with a null Element is skipped along with its subtree, and a null collection
        /// gives null.
        /// </summary>
        public TreeExtended FindElementInTreeById(ObservableCollection<TreeExtended> element, int id)
        {
            if (element == null)
            {
                return null;
            }
            foreach (var item in element)
            {
                if (item.Element != null)
                {
                    if (item.Element.Id == id)
                    {
                        return item;
                    }
                    else
                    {
                        TreeExtended temp = FindElementInTreeById(item.Children, id);
                        if (temp != null)
                        {
                            return temp;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the selection to the parent first, which also publishes the parent, and then
        /// removes the child with the old id from the parent's list. A node without a parent is
        /// removed from the top-level list instead.
        /// </summary>
        public void DeleteTreeFromObservableCollection()
        {

            if (SelectedItem.Parent != null)
            {
                int selectedId = SelectedItem.Element.Id;
                TreeExtended removeElement = null;
                SelectedItem = SelectedItem.Parent;
                foreach (var item in SelectedItem.Children)
                {
                    if (item.Element.Id == selectedId)
                    {
                        removeElement = item;
                    }
                }
                if (removeElement != null)
                {
                    SelectedItem.Children.Remove(removeElement);
                }


                // Here && binds before ||, so the parent switches back to the plain object icon
                // when its child list is null, or when the list is empty and the parent is not a
                // root.
                if (SelectedItem.Children == null || SelectedItem.Children.Count() == 0 && SelectedItem.Parent != null)
                {
                    SelectedItem.GeometryIcon = TreeDatabaseManager.SelectTreeIcon(TREE_TYPES.OBJECT);
                }
            }
            else if (SelectedItem.Parent == null)
            {
                TreeElementsExtended.Remove(SelectedItem);
            }
        }
        #region privateMethods
        /// <summary>
        /// Deletes children before their parent, depth first, by recursing on each child row. Each
        /// call opens its own connection. The only awaits are on its own recursion, so the whole
        /// deletion runs synchronously on the caller's thread. Any exception is logged and gives
        /// false.
        /// </summary>
        private async Task<bool> DeleteTreeFromDataBase(int id)
        {
            try
            {
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    List<Tree> childTrees = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(c => c.ParentId == id).ToList();
                    foreach (var childTree in childTrees)
                    {
                        await DeleteTreeFromDataBase(childTree.Id);
                    }
                    Tree tree = db.DbClient.ClientControllerManager.TreeControllers.GetTreeById(id);
                    db.DbClient.ClientControllerManager.TreeControllers.RemoveTree(tree);
                    // The details pane is cleared after each row is removed, since the selected
                    // element's details are gone.
                    TreeContentViewModel.TestInformationViewModel.DetailsList.Clear();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }
        /// <summary>
        /// The root node starts selected and expanded with the client icon. Assigning SelectedItem
        /// publishes the root element to the observers.
        /// </summary>
        private void GetFirstTree()
        {
            Tree tree = GetClientFromTree();
            if (tree != null)
            {
                var treeExtended = new TreeExtended()
                {
                    Element = tree,
                    ViewedName = tree.Name,
                    IsSelected = true,
                    IsExpanded = true,
                    RefreshTreeFlag = true,
                    GeometryIcon = StyleResourceDictionary._styles["Client"] as Geometry
                };
                TreeElementsExtended.Add(treeExtended);
                SelectedItem = TreeElementsExtended[0];
            }
        }

        /// <summary>
        /// Reads the parentless rows of type 0 with a direct SQL query rather than the controller.
        /// If several rows match, the last one read wins; if none match, an empty Tree is returned.
        /// The name and short name are repaired in the returned object only and are not written
        /// back here.
        /// </summary>
        public Tree GetClientFromTree()
        {
            Tree tree = new Tree();
            using (_sqlitePatDbConnection = databaseController.EstablishConnectionWithPATDBFile())
            using (SQLiteCommand command = _sqlitePatDbConnection.CreateCommand())
            {
                command.CommandText = $"SELECT Id, ParentId, Type, Name, ShortName, TreeIndex, State FROM TREE WHERE ParentId IS NULL AND Type = 0";
                IDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    tree = new Tree()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        ParentId = ParserToNullableValue.GetValueOrNull<int>(reader["ParentId"].ToString()),
                        Type = Convert.ToInt32(reader["Type"]),
                        Name = CheckClientRequiredValueAndRepair(reader["Name"].ToString(), FieldValidationConstants.MaxClientNameCharactersLength),
                        ShortName = CheckClientRequiredValueAndRepair(reader["ShortName"].ToString(), FieldValidationConstants.MaxClientIdCharactersLenght),
                        TreeIndex = ParserToNullableValue.GetValueOrNull<int>(reader["TreeIndex"].ToString()),
                        State = Convert.ToInt32(reader["State"])
                    };
                }
            }
            return tree;
        }

        /// <summary>
        /// Makes sure a required client field is non-empty and no longer than number characters. An
        /// empty or null value becomes a new Guid. A longer value, the Guid too, is cut, so with number
        /// 5, "Warehouse" becomes "Wareh".
        /// </summary>
        public string CheckClientRequiredValueAndRepair(string value, int number)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = Guid.NewGuid().ToString();
            }
            if (value.Length >= number)
            {
                value = value.Substring(0, number);
            }
            return value;
        }

        private void FillTreeStructureWithChilds(Tree parentTree, TreeExtended parentTreeExtended, List<Tree> Trees)
        {
            // The children are ordered by Type, so lower type values come first. The sort pass at
            // the end reorders them by the stored mode.
            List<Tree> childTrees = Trees.Where(x => x.ParentId == parentTree.Id).OrderBy(x => x.Type).ToList();
            parentTreeExtended.Children = new ObservableCollection<TreeExtended>();
            foreach (var childTree in childTrees)
            {
                // A child that has children of its own gets the filled-object icon and is filled
                // recursively. A leaf keeps a null child list, and FocusOnProperDevice relies on
                // that when it searches leaves.
                var obj = Trees.FirstOrDefault(x => x.ParentId == childTree.Id);
                Geometry geometry = TreeDatabaseManager.SelectTreeIcon((TREE_TYPES)childTree.Type);
                if (obj != null)
                {
                    geometry = StyleResourceDictionary._styles["ObjectFull"] as Geometry;
                }

                var treeExtended = new TreeExtended()
                {
                    ViewedName = childTree.Name,
                    Element = childTree,
                    Parent = parentTreeExtended,
                    IsSelected = false,
                    GeometryIcon = geometry
                };
                parentTreeExtended.Children.Add(treeExtended);
                if (obj != null)
                {
                    FillTreeStructureWithChilds(childTree, treeExtended, Trees);
                }
            }
            // Every call ends with a full re-sort from the root. The whole tree is therefore
            // re-sorted once for each node that has children, and the root's final call is the
            // pass that covers every node.
            SortTreeElementsOptions(childTrees);
        }

        /// <summary>
        /// Reads all tree rows into a list over one connection. The parameter is not read.
        /// </summary>
        private List<Tree> PopulateTreeView(TreeExtended parentTreeExtended)
        {
            List<Tree> Trees = new List<Tree>();
            using (DatabaseConnection db = new DatabaseConnection())
            {
                Trees = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().ToList();
            }
            return Trees;
        }
        /// <summary>
        /// Reads the stored sort mode, records it in SortTreeElementsType, and passes the same
        /// value to UpdateSortTreeElementByTypeSetting. That call saves it again and re-sorts the
        /// visible tree. The setting row must exist, because its Value is parsed without a null
        /// check.
        /// </summary>
        private void SortTreeElementsOptions(List<Tree> treeChilds)
        {
            Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE);
            var settingValue = EnumTools.ParseEnum<SORT_TREE_ELEMENTS_TYPE>(setting.Value);
            switch (settingValue)
            {
                case SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST:
                    SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST;
                    break;
                case SORT_TREE_ELEMENTS_TYPE.BY_ID:
                    SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.BY_ID;
                    var objectShortId = treeChilds.Where(x => x.Type == (int)TREE_TYPES.OBJECT).OrderBy(x => x.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                    var deviceShortId = treeChilds.Where(x => x.Type == (int)TREE_TYPES.DEVICE).OrderBy(x => x.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                    objectShortId.AddRange(deviceShortId);
                    treeChilds = objectShortId;
                    break;
                case SORT_TREE_ELEMENTS_TYPE.BY_NAME:
                    SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.BY_NAME;
                    var objectName = treeChilds.Where(x => x.Type == (int)TREE_TYPES.OBJECT).OrderBy(x => x.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                    var deviceName = treeChilds.Where(x => x.Type == (int)TREE_TYPES.DEVICE).OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                    objectName.AddRange(deviceName);
                    treeChilds = objectName;
                    break;
                default:
                    break;
            }
            UpdateSortTreeElementByTypeSetting(EnumTools.ParseEnum<SORT_TREE_ELEMENTS_TYPE>(setting.Value));
        }

        /// <summary>
        /// Matches the enum names exactly and case-sensitively; later checks would win, but the
        /// names are distinct. A null value, "only_name" or any other text gives ONLY_ID.
        /// </summary>
        public TREE_VIEW_TYPES CheckTreeView(string viewType)
        {
            TREE_VIEW_TYPES treeView = TREE_VIEW_TYPES.ONLY_ID;
            if (viewType == TREE_VIEW_TYPES.ONLY_ID.ToString())
            {
                treeView = TREE_VIEW_TYPES.ONLY_ID;
            }
            if (viewType == TREE_VIEW_TYPES.ONLY_NAME.ToString())
            {
                treeView = TREE_VIEW_TYPES.ONLY_NAME;
            }
            if (viewType == TREE_VIEW_TYPES.BOTH.ToString())
            {
                treeView = TREE_VIEW_TYPES.BOTH;
            }
            return treeView;
        }

        /// <summary>
        /// Builds three entries: add an object named by the Localization resource, add a device,
        /// and delete. The delete command awaits DeleteTree inside an async lambda.
        /// </summary>
        private void InitContextMenuItems()
        {
            ContextMenuItem = new ObservableCollection<ContextMenuItem>
            {
                new ContextMenuItem()
                {
                    Header =  Resource.AddLocalization,
                    Command =new RelayCommand<object>((x)=>AddTree(TREE_TYPES.OBJECT,Resource.Localization)),
                    Visibility = true,
                },
                new ContextMenuItem()
                {
                    Header =  Resource.AddDevice,
                    Command = new RelayCommand<object>((x)=>AddTree(TREE_TYPES.DEVICE,Resource.Device)),
                    Visibility = true,
                },
                new ContextMenuItem()
                {
                    Header =  Resource.Delete,
                    Command = new RelayCommand<object>(async (x)=> await DeleteTree()),
                    Visibility = true,
                }
            };
        }
       

        /// <summary>
        /// Saves the mode to the settings store, then re-sorts every level of the tree below the
        /// first top-level node. This needs both the setting row and that node to exist.
        /// </summary>
        public void UpdateSortTreeElementByTypeSetting(SORT_TREE_ELEMENTS_TYPE value)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            Setting sortTreeView = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE);
            sortTreeView.Value = value.ToString();
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(sortTreeView);
            ChangeTreeSortView(value, TreeElementsExtended[0], true);
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Reorders one node's children and, when sortRecursively is set, those of every
        /// descendant. Leaves with null child lists end the recursion. Each sort builds a new
        /// collection for Children from the same node objects, so Parent links stay valid. String
        /// keys compare with the current culture ignoring case, so alpha sorts before Bravo.
        /// </summary>
        public void ChangeTreeSortView(SORT_TREE_ELEMENTS_TYPE type, TreeExtended selectedTree, bool sortRecursively)
        {
            if (selectedTree.Children != null)
            {
                switch (type)
                {
                    case SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST:
                        SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST;
                        // OrderBy is stable, so ordering by Id and then by Type gives type order
                        // with ties in id order. For example, a device 2, an object 5 and an
                        // object 3 become object 3, object 5, device 2.
                        selectedTree.Children = new ObservableCollection<TreeExtended>(selectedTree.Children.OrderBy((x) => x.Element.Id).OrderBy(x => x.Element.Type).ToList());
                        break;
                    case SORT_TREE_ELEMENTS_TYPE.BY_NAME:
                        SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.BY_NAME;
                        // Objects are ordered by short name and devices by name, with all objects
                        // placed before all devices.
                        List<TreeExtended> childsOrderedbyNameFirstWith = selectedTree.Children.Where(x => x.Element.Type == (int)TREE_TYPES.OBJECT).OrderBy(x => x.Element.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                        List<TreeExtended> childsOrderedbyNameSecondWith = selectedTree.Children.Where(x => x.Element.Type == (int)TREE_TYPES.DEVICE).OrderBy(x => x.Element.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                        childsOrderedbyNameFirstWith.AddRange(childsOrderedbyNameSecondWith);
                        selectedTree.Children = new ObservableCollection<TreeExtended>(childsOrderedbyNameFirstWith);
                        break;
                    case SORT_TREE_ELEMENTS_TYPE.BY_ID:
                        SortTreeElementsType = SORT_TREE_ELEMENTS_TYPE.BY_ID;
                        // Both objects and devices are ordered by short name, with objects first.
                        List<TreeExtended> childsOrderedbyIdFirstWith = selectedTree.Children.Where(x => x.Element.Type == (int)TREE_TYPES.OBJECT).OrderBy(x => x.Element.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                        List<TreeExtended> childsOrderedbyIdSecondWith = selectedTree.Children.Where(x => x.Element.Type == (int)TREE_TYPES.DEVICE).OrderBy(x => x.Element.ShortName, StringComparer.CurrentCultureIgnoreCase).ToList();
                        childsOrderedbyIdFirstWith.AddRange(childsOrderedbyIdSecondWith);
                        selectedTree.Children = new ObservableCollection<TreeExtended>(childsOrderedbyIdFirstWith);                    
                        break;
                    default:
                        break;
                }
                if (sortRecursively)
                {
                    foreach (var childtree in selectedTree.Children)
                    {
                        ChangeTreeSortView(type, childtree, sortRecursively);
                    }
                }
            }
        }
        #endregion
        #region observer implemented

        /// <summary>
        /// Registers with both shared subjects and copies their current values. It must run before
        /// anything sets SelectedItem.
        /// </summary>
        public void InitObserver(MainWindowModel mainWindowModel)
        {
            this._currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            this._currentTreeSelected.Add(this);
            this._treeSelected = _currentTreeSelected.GetTreeSelected;
            this._currentClientChanged = mainWindowModel.GetObserverClientChanged;
            this._currentClientChanged.Add(this);
            this._clientChanged = _currentClientChanged.GetClientChanged;
        }

        /// <summary>
        /// The flag tells which subject changed, and only that value is copied again. Other flags
        /// are ignored.
        /// </summary>
        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                case OBSERVER.SELECTED_TREE:
                    this._treeSelected = _currentTreeSelected.GetTreeSelected;
                    break;
                case OBSERVER.CHANGED_CLIENT:
                    this._clientChanged = _currentClientChanged.GetClientChanged;
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region MergeDeviceModel

        /// <summary>
        /// Rebuilds the moved element as a device node under the node whose Id equals the element's
        /// ParentId. The order here matters: the old node is removed through
        /// DeleteTreeFromObservableCollection, which works on SelectedItem. It must therefore run
        /// while SelectedItem is still the old node, before the new node is selected.
        /// </summary>
        private void MergeDeviceModel_MoveDeviceChangedEvent(object sender, TreeElementArgs e)
        {
            TreeExtended mergedTree = new TreeExtended()
            {
                Element = e.Element,
                ViewedName = e.Element.Name,
                IsExpanded = true,
                IsSelected = true,
                Parent = SelectedItem,
                RefreshTreeFlag = true,
                GeometryIcon = TreeDatabaseManager.SelectTreeIcon(TREE_TYPES.DEVICE)
            };
            // AddElementToTree replaces the Parent set above with the node it attaches to, and
            // appends the node without sorting.
            AddElementToTree(_treeExtended, mergedTree);
            TreeElementsExtended = _treeExtended;
            ShowTreeView(CheckTreeView(lastSelectedTreeView.Value));
            DeleteTreeFromObservableCollection();
            SelectedItem = mergedTree;
        }
        #endregion
        #region FindDevice
        /// <summary>
        /// Result slot for the search. TreeExtendedRecurension writes it on each match.
        /// </summary>
        TreeExtended _treeExtendedDevice = null;
        /// <summary>
        /// Recursion cursor for ChangeTreeView.
        /// </summary>
        private TreeExtended selectedElement;
        /// <summary>
        /// Only leaves are searched. If several leaves share the short name, the last one found
        /// wins. The match field is cleared before each search, so with no match nothing is
        /// focused.
        /// </summary>
        public void FocusOnProperDevice(string deviceShortName)
        {
            _treeExtendedDevice = null;
            // Only the first top-level node is searched. An empty tree passes null, and
            // TreeExtendedRecurension then throws on it.
            TreeExtendedRecurension(TreeElementsExtended.FirstOrDefault(), deviceShortName);
            if (_treeExtendedDevice == null)
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                return;
            }
            _treeExtendedDevice.IsExpanded = true;
            _treeExtendedDevice.IsSelected = true;
            SelectedItem = _treeExtendedDevice;
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Each match expands its own ancestors right away. Earlier matches therefore stay expanded
        /// even when a later one becomes the result.
        /// </summary>
        public void TreeExtendedRecurension(TreeExtended treeExtended, string shortName)
        {
            if (treeExtended.Children != null)
            {
                foreach (var item in treeExtended.Children)
                {
                    TreeExtendedRecurension(item, shortName);
                }
            }
            else
            {
                if (treeExtended.Element != null)
                {
                    if (treeExtended.Element.ShortName != null)
                    {
                        if (treeExtended.Element.ShortName == shortName)
                        {
                            _treeExtendedDevice = treeExtended;
                            ResolveTreePath(treeExtended);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsExpanded on the node and on each ancestor that has a parent. The root is left as
        /// it is; GetFirstTree already expands it. For device d under object o under root r, d and
        /// o are expanded.
        /// </summary>
        private void ResolveTreePath(TreeExtended treeExtended)
        {
            if (treeExtended.Parent != null)
            {
                treeExtended.IsExpanded = true;
                ResolveTreePath(treeExtended.Parent);
            }
        }
        #endregion
        /// <summary>
        /// Searches depth first for a node whose element Id equals the new element's ParentId, and
        /// appends the node to that node's children. A parent receiving its first child gets a new
        /// list, the filled-object icon and is expanded. When no id matches, the node is not added
        /// anywhere. A matching node's own children are not searched.
        /// </summary>
        private void AddElementToTree(ObservableCollection<TreeExtended> element, TreeExtended tree)
        {
            foreach (var item in element)
            {
                if (item.Element.Id == tree.Element.ParentId)
                {
                    if (item.Children == null)
                    {
                        item.Children = new ObservableCollection<TreeExtended>();
                        item.GeometryIcon = StyleResourceDictionary._styles["ObjectFull"] as Geometry;
                        item.IsExpanded = true;
                    }
                    tree.Parent = item;
                    item.Children.Add(tree);
                }
                else if (item.Children != null)
                {
                    AddElementToTree(item.Children, tree);
                }
            }
        }
    }
}
