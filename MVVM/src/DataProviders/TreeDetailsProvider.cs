/*
 * Builds the starting detail rows for a tree element: a fixed list of keys chosen by type, each
 * turned into a displayed label by TreeDetailsDictionary, with an empty value.
 */
using DataTypes.Enums;
using MVVM.CustomControls;
using MVVM.Dictionary;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.DataProviders
{
    public static class TreeDetailsProvider
    {
        /// <summary>
        /// The empty detail rows, labelled, that a new localization or device starts with.
        /// </summary>
        public static ObservableCollection<Detail> InitAttributes(TREE_TYPES type)
        {
            // Only DEVICE gets the device keys; every other type, CLIENT included, gets the
            // localization keys. The order here is the order of the rows.
            string[] keys = type == TREE_TYPES.DEVICE
                ? new[] { TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString(), TREE_DETAILS_DEVICE_TYPES.MODEL.ToString(),
                          TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(), TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString(), TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString() }
                : new[] { TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS.ToString(), TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE.ToString(), TREE_DETAILS_LOCALIZATION_TYPES.CITY.ToString(),
                          TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER.ToString(), TREE_DETAILS_LOCALIZATION_TYPES.EMAIL.ToString() };
            // Key holds the translated label, not the enum name.
            return new ObservableCollection<Detail>(keys.Select(key => new Detail { Key = TreeDetailsDictionary.GetTreeDetailName((int)type, key), Value = string.Empty }));
        }
    }
}
