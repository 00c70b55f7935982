using Database;
using DataTypes.Enums;
using Helpers;
using MVVM.Models;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The client's tree beside the main menu, and the element's content panel next to it.
    /// </summary>
    public class TreeViewModel : ObservableObject
    {
        public TreeModel _treeModel;

        public TreeViewModel(MainWindowModel mainWindowModel)
        {
            _treeModel = new TreeModel(mainWindowModel);
        }

        public TreeModel Model => _treeModel;

        /// <summary>
        /// The tree's order: objects first (1), by ID (2), by name (3).
        /// </summary>
        public bool IsSortTreeChecked1 => SortType == SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST;
        public bool IsSortTreeChecked2 => SortType == SORT_TREE_ELEMENTS_TYPE.BY_ID;
        public bool IsSortTreeChecked3 => SortType == SORT_TREE_ELEMENTS_TYPE.BY_NAME;

        private static SORT_TREE_ELEMENTS_TYPE SortType => EnumTools.TryParseEnum<SORT_TREE_ELEMENTS_TYPE>(
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SORT_TREE_ELEMENTS_TYPE)?.Value);

        public void RefreshTree()
        {
            _treeModel.RefreshTree();
        }
    }
}
