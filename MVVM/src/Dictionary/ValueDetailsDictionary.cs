/*
 * Turns the stored readings of a measurement into text for screens and reports. The Readings table
 * gives each numeric reading a symbol with index and a unit. GetValueDetailsNameWithIndex builds a
 * name from that table, from a resource text, or from the member name, and GetValueDetailsName
 * flattens that name through ValueDictionary. ValueDetalisDictionary turns a stored value into
 * display text: verdicts go to VerdictDictionary, IEC statuses go to GetStatus, and a unit is
 * appended only to values that parse as numbers.
 */
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using System.Collections.Generic;
using System.Globalization;

namespace MVVM.Dictionary
{
    /// <summary>
    /// Names, units and display text of the readings (ValueDetails) of a measured value. Names
    /// with index are written as in ValueDictionary ("R_PE": "R" with the subscript "PE").
    /// </summary>
    public static class ValueDetailsDictionary
    {
        /// <summary>
        /// Symbol with index and unit of each reading that a measurement stores.
        /// </summary>
        private static readonly Dictionary<VALUE_DETAILS_TYPES, string[]> Readings = new Dictionary<VALUE_DETAILS_TYPES, string[]>
        {
            { VALUE_DETAILS_TYPES.VAL_RPE_RPE, new[] { "R_PE", "Ω" } },
            { VALUE_DETAILS_TYPES.VAL_RPE_RPE_Limit, new[] { "R_PE", "Ω" } },
            { VALUE_DETAILS_TYPES.VAL_RPE_In, new[] { "I_N", "A" } },
            { VALUE_DETAILS_TYPES.VAL_RISO_RISO, new[] { "R_ISO", "MΩ" } },
            { VALUE_DETAILS_TYPES.VAL_RISO_RISO_Limit, new[] { "R_ISO", "MΩ" } },
            { VALUE_DETAILS_TYPES.VAL_RISO_Un, new[] { "U_N", "V" } },
            { VALUE_DETAILS_TYPES.VAL_RISO_UISO, new[] { "U_ISO", "V" } },
            { VALUE_DETAILS_TYPES.VAL_RISO_IISO, new[] { "I_ISO", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IPE_IPE, new[] { "I_PE", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IPE_IPE_Limit, new[] { "I_PE", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IPE_IPE_S, new[] { "I_PE S", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IPE_IPE_Freq, new[] { "f", "Hz" } },
            { VALUE_DETAILS_TYPES.VAL_Idelta_Idelta, new[] { "I_Δ", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_Limit, new[] { "I_Δ", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_S, new[] { "I_Δ S", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_Freq, new[] { "f", "Hz" } },
            { VALUE_DETAILS_TYPES.VAL_ISUB_ISUB, new[] { "I_SUB", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_ISUB_ISUB_Limit, new[] { "I_SUB", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_It_It, new[] { "I_T", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_It_It_Limit, new[] { "I_T", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IL_IL, new[] { "I_L", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_IL_IL_Limit, new[] { "I_L", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Ip_Ip, new[] { "I_P", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Ip_Ip_Limit, new[] { "I_P", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Ip_Ip_S, new[] { "I_P S", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Ip_Ip_Frequency, new[] { "f", "Hz" } },
            { VALUE_DETAILS_TYPES.VAL_Iclamp, new[] { "I_CLAMP", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_Iclamp_Limit, new[] { "I_CLAMP", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_U0_U0, new[] { "U_0", "V" } },
            { VALUE_DETAILS_TYPES.VAL_U0_U0_Limit, new[] { "U_0", "V" } },
            { VALUE_DETAILS_TYPES.VAL_UR_UR, new[] { "U_R", "V" } },
            { VALUE_DETAILS_TYPES.VAL_UR_UR_Limit, new[] { "U_R", "V" } },
            { VALUE_DETAILS_TYPES.VAL_U_PELV, new[] { "U_PELV", "V" } },
            { VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_DOWN, new[] { "U_PELV", "V" } },
            { VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_UP, new[] { "U_PELV", "V" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_Idn, new[] { "I_ΔN", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_IaSinNegative, new[] { "I_A 0°", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_IaSinPositive, new[] { "I_A 180°", "mA" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative05x, new[] { "t_A 0.5x 0°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive05x, new[] { "t_A 0.5x 180°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative1x, new[] { "t_A 1x 0°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive1x, new[] { "t_A 1x 180°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative2x, new[] { "t_A 2x 0°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive2x, new[] { "t_A 2x 180°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative5x, new[] { "t_A 5x 0°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive5x, new[] { "t_A 5x 180°", "ms" } },
            { VALUE_DETAILS_TYPES.VAL_P, new[] { "P", "W" } },
            { VALUE_DETAILS_TYPES.VAL_S, new[] { "S", "VA" } },
            { VALUE_DETAILS_TYPES.VAL_Q, new[] { "Q", "var" } },
            { VALUE_DETAILS_TYPES.VAL_E, new[] { "E", "kWh" } },
            { VALUE_DETAILS_TYPES.VAL_U, new[] { "U", "V" } },
            { VALUE_DETAILS_TYPES.VAL_I, new[] { "I", "A" } },
            { VALUE_DETAILS_TYPES.VAL_PF, new[] { "PF", "" } },
            { VALUE_DETAILS_TYPES.VAL_CosPhi, new[] { "cos φ", "" } },
            { VALUE_DETAILS_TYPES.VAL_THDu, new[] { "THD_U", "%" } },
            { VALUE_DETAILS_TYPES.VAL_THDi, new[] { "THD_I", "%" } },
            { VALUE_DETAILS_TYPES.VAL_Status, new[] { "IEC", "" } }
        };

        /// <summary>
        /// A limit is named "Limit" and the symbol of its reading; an upper and a lower limit of
        /// the same reading are told apart by "max" and "min". A key with no name here is named as
        /// its member.
        /// </summary>
        public static string GetValueDetailsNameWithIndex(VALUE_DETAILS_TYPES type)
        {
            // These keys are not in Readings, so without this switch they would fall to the
            // member-name fallback below, e.g. Start_Date would read "Start Date".
            switch (type)
            {
                case VALUE_DETAILS_TYPES.Verdict:
                case VALUE_DETAILS_TYPES.Evaluation: return Resource.Verdict;
                case VALUE_DETAILS_TYPES.DateTime:
                case VALUE_DETAILS_TYPES.Date:
                case VALUE_DETAILS_TYPES.Start_Date: return Resource.Date;
                case VALUE_DETAILS_TYPES.VAL_RPE_TestMetod:
                case VALUE_DETAILS_TYPES.VAL_RCD_Metod:
                case VALUE_DETAILS_TYPES.VAL_Ip_Ip_Method: return Resource.MeasurementType;
                case VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT: return Resource.VisualTest;
                case VALUE_DETAILS_TYPES.Comment: return Resource.Comment;
            }
            string[] reading;
            string key = type.ToString();
            // A key missing from Readings is named as its member with spaces for underscores, so
            // the result has no underscore and GetValueDetailsName leaves it whole.
            if (!Readings.TryGetValue(type, out reading))
                return key.Replace('_', ' ');
            // Plain readings pass through as the symbol with index, e.g. VAL_RPE_RPE gives "R_PE";
            // the test is case-sensitive and matches "_Limit" anywhere in the member name.
            if (!key.Contains("_Limit"))
                return reading[0];
            // A limit gets the localized Limit word before its symbol, and a trailing _UP or _DOWN
            // adds max or min: VAL_U_PELV_Limit_UP ends in " U_PELV max", while VAL_RPE_RPE_Limit
            // gets no suffix.
            return Resource.Limit + " " + reading[0] + (key.EndsWith("_UP") ? " max" : key.EndsWith("_DOWN") ? " min" : "");
        }

        public static string GetValueDetailsName(VALUE_DETAILS_TYPES type)
        {
            string name = GetValueDetailsNameWithIndex(type);
            // GetBasis keeps the text before the first underscore and GetSubscript everything
            // after it, so only that one underscore is dropped: "R_PE" becomes "RPE", "t_A 0.5x
            // 0°" becomes "tA 0.5x 0°", and a name with no underscore comes back unchanged.
            return ValueDictionary.GetBasis(name) + ValueDictionary.GetSubscript(name);
        }

        /// <summary>
        /// The reading as the screens and reports show it: a verdict or an IEC status as its text,
        /// a number with its unit, anything else (such as "---") as stored. A related reading with
        /// no key of its own (a reference beside a measured value) follows after a slash.
        /// </summary>
        public static string ValueDetalisDictionary(ValueDetails valueDetails, ValueDetails related)
        {
            string value = valueDetails.Value;
            int number;
            // An unknown or null key does not throw: TryParseEnum turns it into the value -1,
            // because ArgumentNullException is an ArgumentException.
            var type = EnumTools.TryParseEnum<VALUE_DETAILS_TYPES>(valueDetails.Key);
            if (type == VALUE_DETAILS_TYPES.Verdict || type == VALUE_DETAILS_TYPES.Evaluation)
                return int.TryParse(value, out number) ? VerdictDictionary.GetValueName((EVALUATION)number) : value;
            // The status may be stored as a number or as an IEC_STATUS_TYPES member name; an
            // unknown name becomes -1 and goes to GetStatus like any other number.
            if (type == VALUE_DETAILS_TYPES.VAL_Status)
                return GetStatus(int.TryParse(value, out number) ? number : (int)EnumTools.TryParseEnum<IEC_STATUS_TYPES>(value));

            string[] reading;
            double measured;
            // The comma is swapped for a period only for the number test, and the original text
            // keeps its form. For VAL_RPE_RPE, "0,15" gives "0,15 Ω". "---" stays without a unit,
            // and so does "1,234.5", which has two periods after the swap.
            if (Readings.TryGetValue(type, out reading) && reading[1] != "" && value != null
                && double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out measured))
                value += " " + reading[1];
            // A related reading that has a key of its own is not appended. When the stored value
            // is null, the result is " / " and the related value, since string concatenation
            // treats null as empty.
            if (related != null && related.Key == null)
                value += " / " + related.Value;
            return value;
        }

        /// <summary>
        /// Text of an IEC_STATUS_TYPES number; an unknown number reads as not measured.
        /// </summary>
        public static string GetStatus(int status)
        {
            // The int is cast without a range check, so any number, -1 from an unknown name
            // included, lands on the default branch unless it equals one of the five listed
            // members.
            switch ((IEC_STATUS_TYPES)status)
            {
                case IEC_STATUS_TYPES.OK: return Resource.Ok;
                case IEC_STATUS_TYPES.L_N_INVERTED: return Resource.IecLNInverted;
                case IEC_STATUS_TYPES.L_N_JUMPERED: return Resource.IecLNJumpered;
                case IEC_STATUS_TYPES.CONTINUITY_BETWEEN_L: return Resource.IecContinuityL;
                case IEC_STATUS_TYPES.CONTINUITY_BETWEEN_N: return Resource.IecContinuityN;
                default: return Resource.NotMeasured;
            }
        }
    }
}
