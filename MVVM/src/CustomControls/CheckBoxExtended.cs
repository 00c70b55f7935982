/*
 * Plain data for a checkable item: checked state, shown text, a value and a key, a
 * TREE_DETAILS_DEVICE_TYPES device type and an Ignore flag.
 */
using DataTypes.Enums;

namespace MVVM.CustomControls
{
    public class CheckBoxExtended
    {
        public bool IsChecked { get; set; }
        public string Content { get; set; }
        public string Value { get; set; }
        public TREE_DETAILS_DEVICE_TYPES Typ { get; set; }
        public bool Ignore { get; set; }
        public string Key { get; set; }
    }
}
