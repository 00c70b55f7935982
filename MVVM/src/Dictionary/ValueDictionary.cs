using DataTypes.Enums;
using LangDictionary.Properties;

namespace MVVM.Dictionary
{
    /// <summary>
    /// Names of the kinds of measured values. A name with index, such as "R_PE", holds its
    /// subscript after the first underscore: the screens show "R" with "PE" below it, lists and
    /// reports show "RPE".
    /// </summary>
    public static class ValueDictionary
    {
        public static string GetValueNameWithIndex(VALUE_TYPES type)
        {
            switch (type)
            {
                case VALUE_TYPES.RPE: return "R_PE";
                case VALUE_TYPES.RISO: return "R_ISO";
                case VALUE_TYPES.RISO_LNW: return "R_ISO (LN-W)";
                case VALUE_TYPES.RISO_PEW: return "R_ISO (PE-W)";
                case VALUE_TYPES.IPE: return "I_PE";
                case VALUE_TYPES.ISUB: return "I_SUB";
                case VALUE_TYPES.IT: return "I_T";
                case VALUE_TYPES.IL: return "I_L";
                case VALUE_TYPES.IP: return "I_P";
                case VALUE_TYPES.IDELTA: return "I_Δ";
                case VALUE_TYPES.ICLAMP: return "I_CLAMP";
                case VALUE_TYPES.UPEAK: return "U_0";
                case VALUE_TYPES.UPRMS: return "U_R";
                case VALUE_TYPES.SELVPEL:
                case VALUE_TYPES.PELV_IP: return "U_PELV";
                case VALUE_TYPES.POWER: return Resource.Power;
                case VALUE_TYPES.VISUAL:
                case VALUE_TYPES.VISUAL_TASK: return Resource.VisualTest;
                // Other kinds are named as their member, with no subscript.
                default: return type.ToString().Replace('_', ' ');
            }
        }

        public static string GetValueName(VALUE_TYPES type)
        {
            string name = GetValueNameWithIndex(type);
            return GetBasis(name) + GetSubscript(name);
        }

        /// <summary>
        /// For callers holding the kind as a boxed VALUE_TYPES (Enum.Parse).
        /// </summary>
        public static string GetValueName(object type)
        {
            return GetValueName((VALUE_TYPES)type);
        }

        public static string GetBasis(string nameWithIndex)
        {
            return nameWithIndex.Split('_')[0];
        }

        public static string GetSubscript(string nameWithIndex)
        {
            int index = nameWithIndex.IndexOf('_');
            return index < 0 ? string.Empty : nameWithIndex.Substring(index + 1);
        }
    }
}
