using DataTypes.Enums;
using DataTypes.MeterDatabaseSchemaTypes;
using System.Collections.Generic;

namespace Helpers.Parsers
{
    /// <summary>
    /// Maps a column of the meter's value tables to its ValueDetails key: the key of the same name,
    /// or the renamed one below; Default when ValueDetails has no such key.
    /// </summary>
    public class ValueDetailsParser
    {
        private static readonly Dictionary<METER_VALUE_TYPES, VALUE_DETAILS_TYPES> _renamed = new Dictionary<METER_VALUE_TYPES, VALUE_DETAILS_TYPES>
        {
            { METER_VALUE_TYPES.VAL_Verdict, VALUE_DETAILS_TYPES.Verdict },
            { METER_VALUE_TYPES.VAL_DateTime, VALUE_DETAILS_TYPES.DateTime },
            { METER_VALUE_TYPES.VAL_cosPhi, VALUE_DETAILS_TYPES.VAL_CosPhi },
            { METER_VALUE_TYPES.VAL_Idelta_Idelta_Frequency, VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_Freq },
            { METER_VALUE_TYPES.VAL_IPE_IPE_Frequency, VALUE_DETAILS_TYPES.VAL_IPE_IPE_Freq },
            { METER_VALUE_TYPES.VAL_PELV_U, VALUE_DETAILS_TYPES.VAL_U_PELV },
            { METER_VALUE_TYPES.VAL_PELV_Lower_Limit, VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_DOWN },
            { METER_VALUE_TYPES.VAL_PELV_Upper_Limit, VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_UP },
            { METER_VALUE_TYPES.VIS_Values, VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT }
        };

        public VALUE_DETAILS_TYPES ParseValue(METER_VALUE_TYPES column)
        {
            if (_renamed.TryGetValue(column, out VALUE_DETAILS_TYPES key))
                return key;
            return column.ToString().TryParseEnum<VALUE_DETAILS_TYPES>();
        }
    }
}
