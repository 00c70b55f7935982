/*
 * Checks the detail entries a user typed for a device and decides whether they may be saved.
 * IsFieldsValidated reads the entries by position: the first is held to the ID length range from
 * the base class, the second to the name limit, and every later entry is routed by its key to one
 * rule in IsDetalilListFieldsValidated. The Examine methods return true when a value breaks its
 * rule, so every caller treats true as a failure. Checking stops at the first failing entry, which
 * shows one modal warning stating the limit and makes the whole call return false.
 */
using DataTypes;
using DataTypes.Enums;
using Helpers;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Validations
{
    /// <summary>
    /// Device field validation class
    /// </summary>
    public class DeviceFieldValidation : FieldValidationExtension
    {
        /// <summary>
        /// Holds the most recent warning popup; each failing check replaces it with a new window
        /// and shows it modally, so the check does not return until the user closes the warning.
        /// </summary>
        private MessagePopupWindow msg;

        #region FieldsValidated
        /// <summary>
        /// Proverava da li je sva polja u saobraćaju validirano
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns>Da/Ne</returns>
        public bool IsFieldsValidated(ObservableCollection<Detail> detailList)
        {
            // The first entry is taken as the ID; its Value must be non-null, and the list must
            // hold at least two entries for the name check below. Its length must lie between the
            // minimum and maximum ID lengths, both inclusive.
            if (ExamineShortName(detailList[0].Value.Count()))
            {
                Message(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.ID + " " + LangDictionary.Properties.Resource.MustContainsBetween + " " + FieldValidationConstants.MinDeviceIdCharactersLength + " " +
                    LangDictionary.Properties.Resource.ValidationAnd + " " + FieldValidationConstants.MaxDeviceIdCharactersLenght + " " + LangDictionary.Properties.Resource.Characters);
                return false;
            }

            else if (detailList[1].Value != null && ExamineName(detailList[1].Value.Count()))
            {
                // The second entry is the name; a null name skips this check, while a name longer
                // than the maximum stops validation here.
                Message(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Name + " " + LangDictionary.Properties.Resource.MustHaveLessThan + " " +
                         FieldValidationConstants.MaxDeviceNameCharactersLenght + " " + LangDictionary.Properties.Resource.Characters);
                return false;
            }

            // Starts true so that a list of only the ID and name, with no further entries, counts
            // as valid.
            bool IsDetailListValiadated = true;
            // Entries from the third onward are checked in list order, and the loop returns false
            // at the first one that fails, so later entries are not examined and only one warning
            // is shown.
            for (int i = 2; i < detailList.Count; i++)
            {
                IsDetailListValiadated = IsDetalilListFieldsValidated(detailList[i].Key, detailList[i].Value);
                if (IsDetailListValiadated == false)
                {
                    return false;
                }
            }
            return IsDetailListValiadated;
        }

        #region IsDetailListValidated
        /// <summary>
        /// Proverava da li je content u taoutcControl validiran prema zadatom pravilu
        /// </summary>
        /// <param name="detailListKey"></param>
        /// <param name="detailListValue"></param>
        /// <returns>True/False</returns>
        private bool IsDetalilListFieldsValidated(string detailListKey, string detailListValue)
        {
            // The entry key is mapped through the tree-details dictionary and parsed into a device
            // detail type, which selects the rule in the switch below.
            TREE_DETAILS_DEVICE_TYPES treeDetailsDeviceEnumType = EnumTools.TryParseEnum<TREE_DETAILS_DEVICE_TYPES>(TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(detailListKey));
            // Dots become commas before any check, so "2.5" is examined and parsed as "2,5"; the
            // float parses below use the current culture, so how that text is read depends on it.
            detailListValue = detailListValue.Replace(".", ",");

            // Computed once for the value after the replacement and used only by the integer
            // fields: autotest method, cycle and year of manufacture.
            bool IsDigitsOnly = RegexUtil.regexNumbers.IsMatch(detailListValue);
            // Both stay 0 when a TryParse below fails, and the Examine checks then judge 0 instead
            // of the text.
            int dataGridValueToInt = 0;
            float dataGridValueToFloat = 0;

            // A key that matches none of the cases falls through to return true, so unknown
            // details are accepted unchecked.
            switch (treeDetailsDeviceEnumType)
            {
                case TREE_DETAILS_DEVICE_TYPES.MANUFACTURER:
                    // Only the character count is limited, not the content.
                    if (ExamineManufacturer(detailListValue.Count()))
                    {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Manufacturer +" "+ LangDictionary.Properties.Resource.MustHaveLessThan+ 
                       " "+FieldValidationConstants.MaxDeviceManucafturerCharactersLenght+ " " + LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                    }
                    break;

                case TREE_DETAILS_DEVICE_TYPES.AUTOTEST_METHOD:
                    // An empty value skips the check, so the field may be left blank.
                    if (detailListValue != string.Empty)
                    {
                        int.TryParse(detailListValue, out dataGridValueToInt);
                        // The value passes only if the digit pattern matches, it parses as a
                        // number and the integer is 0 or lies in 100 to 999; for example "150"
                        // passes and "50" fails. Text that int.TryParse rejects leaves 0, which
                        // ExamineAutoTestMethod accepts, so such text is caught only by the other
                        // two tests.
                        if (!IsDigitsOnly || ExamineAutoTestMethod(dataGridValueToInt) || !IsFloatOrInt(detailListValue))
                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.AnutoprocedureValidation, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }
                    break;

                case TREE_DETAILS_DEVICE_TYPES.CYCLE:
                    if (detailListValue != string.Empty)
                    {
                        int.TryParse(detailListValue, out dataGridValueToInt);
                        // Accepted cycles are whole numbers from 1 to 99; "0", "100", and text
                        // that int.TryParse rejects (read as 0) all fail.
                        if (!IsDigitsOnly || ExamineInterval(dataGridValueToInt) || !IsFloatOrInt(detailListValue))
                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.CycleValidation, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }
                   break;
                                 
                case TREE_DETAILS_DEVICE_TYPES.MODEL:
                    if (ExamineModel(detailListValue.Count()))
                    {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Model + " "+LangDictionary.Properties.Resource.MustHaveLessThan+ 
                     " "+ FieldValidationConstants.MaxDeviceModelCharactersLength+" "+LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                    } 
                    break;

                case TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER:
                    if (ExamineSerialNumber(detailListValue.Count()))
                     {   
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.SerialNumber + " "+LangDictionary.Properties.Resource.MustHaveLessThan+ " " +
                         FieldValidationConstants.MaxDeviceSerialNumberCharactersLength + " "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                     }
                   break;

                case TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE:
                    if (detailListValue != string.Empty)
                    {
                        int.TryParse(detailListValue, out dataGridValueToInt);
                        // Years from 1900 up to the current year pass, so a year in the future
                        // fails; text that int.TryParse rejects is read as 0 and fails too.
                        if (!IsDigitsOnly || ExamineMadeYear(dataGridValueToInt) || !IsFloatOrInt(detailListValue))
                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.YearOfManufacture + 
                                " "+LangDictionary.Properties.Resource.MustHaveLessThan+" "+DateTime.Now.Year+" "+LangDictionary.Properties.Resource.And+ 
                                " "+LangDictionary.Properties.Resource.MadeYearValidation, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }     
                   break;


                case TREE_DETAILS_DEVICE_TYPES.CLASS:
                    // The class must be exactly one of I, II, III, 1, 2 or 3, compared
                    // case-sensitively, so "ii" fails; an empty value is let through by the second
                    // test.
                    if (ExamineDeviceClass(detailListValue) && detailListValue != "")
                    {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Class+ " "+LangDictionary.Properties.Resource.MustHaveLessThan+ " " +
                  FieldValidationConstants.MaxDeviceClassCharactersLength+ " "+ LangDictionary.Properties.Resource.Characters + " "+LangDictionary.Properties.Resource.DeviceClassValidFormat, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                    }
                    break;

                case TREE_DETAILS_DEVICE_TYPES.NOMINAL_I:
                    if (detailListValue != string.Empty)
                    {
                        float.TryParse(detailListValue, out dataGridValueToFloat);
                        // Three rules apply: the character count must not pass the maximum, the
                        // text must parse as an int or a float, and the parsed value must not be
                        // negative, so "-1" fails even though it is a number.
                        if (ExamineNominalI(detailListValue.Count()) || !IsFloatOrInt(detailListValue) || dataGridValueToFloat < 0)

                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.NominalI + " " +
                                LangDictionary.Properties.Resource.MustHaveLessThan + " " + FieldValidationConstants.MaxDeviceNominalICharactersLength + 
                                " " + LangDictionary.Properties.Resource.Characters +" "+ LangDictionary.Properties.Resource.And + " " + LangDictionary.Properties.Resource.BeOnlyNumber, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }
                   break;

                case TREE_DETAILS_DEVICE_TYPES.VOLTAGE:
                    if (detailListValue != string.Empty)
                    {
                        float.TryParse(detailListValue, out dataGridValueToFloat);
                       // Same three rules as the nominal current, against the voltage length
                       // limit.
                       if (ExamineNominalV(detailListValue.Count()) || !IsFloatOrInt(detailListValue) || dataGridValueToFloat < 0)

                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Voltage + " " +
                                LangDictionary.Properties.Resource.MustHaveLessThan + " " + FieldValidationConstants.MaxDeviceNominalVCharactersLength +
                                " " + LangDictionary.Properties.Resource.Characters + " " +LangDictionary.Properties.Resource.And + " "+LangDictionary.Properties.Resource.BeOnlyNumber, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }
                  break;

                case TREE_DETAILS_DEVICE_TYPES.POWER:
                    if (detailListValue != string.Empty)
                    {
                        float.TryParse(detailListValue, out dataGridValueToFloat);
                         // Same three rules as the nominal current, against the power length
                         // limit.
                         if (ExamineNominalP(detailListValue.Count()) || !IsFloatOrInt(detailListValue) || dataGridValueToFloat < 0)
                        {
                            msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Power + " " +
                                LangDictionary.Properties.Resource.MustHaveLessThan + " " + FieldValidationConstants.MaxDeviceNominalPCharactersLength +
                                " " + LangDictionary.Properties.Resource.Characters + " "+ LangDictionary.Properties.Resource.And + " " +LangDictionary.Properties.Resource.BeOnlyNumber, MESSAGE_POPUP_TYPES.OK);
                            msg.ShowDialog();
                            return false;
                        }
                    }
                    break;
            }
            
            // Reached when the value broke no rule or its type has no case above.
            return true;
        }
        #endregion
        #endregion

        #region Examine methods

        /// <summary>
        /// Proverava karakteristike manufacturer polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineManufacturer(int length)
        {
            // Returns true, meaning invalid, only when the length is above the maximum; a length
            // equal to the maximum is allowed.
            if (length <= FieldValidationConstants.MaxDeviceManucafturerCharactersLenght)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike autoTestMethod polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineAutoTestMethod(int value)
        {
            // For example 100 and 999 pass, while 99 and 1000 fail; 0 is accepted as well.
            if ((value >= 100 && value <= 999) || value == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike interval polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineInterval(int value)
        {
            // Range 1 to 99 inclusive; returning true here means the value is out of range.
            if (value >= 1 && value <= 99)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike model polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineModel(int length)
        {
            if (length <= FieldValidationConstants.MaxDeviceModelCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike serial number polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineSerialNumber(int length)
        {
            if (length <= FieldValidationConstants.MaxDeviceSerialNumberCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike madeYear polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineMadeYear(int value)
        {
            // Both bounds are inclusive: 1900 passes and so does the current year from the system
            // clock, while 1899 fails.
            if (value >= 1900)
            {
                if (value <= DateTime.Now.Year)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike class polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineDeviceClass(string value)
        {
            // Any text outside the six listed spellings, including the empty string, returns true.
            if (value == "I" || value == "II" || value == "III" || value == "1" || value == "2" || value == "3")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike nominalI polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineNominalI(int value)
        {
            // The argument is the character count of the text, not the current value, so this only
            // limits how long the number is written; the sign of the value is checked by the
            // caller.
            if (value <= FieldValidationConstants.MaxDeviceNominalICharactersLength && value >= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike nominalV polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineNominalV(int value)
        {
            if (value <= FieldValidationConstants.MaxDeviceNominalVCharactersLength && value >= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike nominalP polja
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineNominalP(int value)
        {
            if (value <= FieldValidationConstants.MaxDeviceNominalPCharactersLength && value >= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava da li je vrednost tipa float ili int
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Da/Ne</returns>
        public bool IsFloatOrInt(string value)
        {
            int intValue;
            float floatValue;
            // True when either parse succeeds, so both whole numbers and decimals in the current
            // culture's format count as numbers.
            if (int.TryParse(value, out intValue) || float.TryParse(value, out floatValue))
                return true;
            return false;
        }

        #endregion
    }
}
