/*
 * Validates spreadsheet cell text during import. The single-value checks return the input text
 * when it passes and null when it fails. Each ValidateExcelFields method runs one check over every
 * value of a field-to-text map, replaces failing values with empty strings, and writes a report
 * line with the column header and the row number. AreRequiredFieldInExcel checks that the reader's
 * current row has data in every required column.
 */
using DataTypes.Enums;
using Helpers;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace MVVM.ExcelImport
{
    public class ValidatorManager
    {
        /// <summary>
        /// Both bounds on Length are inclusive: "ABC" passes 1..3 and "ABCD" fails. A null sentence
        /// throws NullReferenceException.
        /// </summary>
        public string ValidateLenght(string sentence, int minLenght, int maxLenght)
        {
            int stringLenght = sentence.Length;
            if (stringLenght >= minLenght && stringLenght <= maxLenght)
            {
                return sentence;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The bounds here are a numeric range, not a length. A value that does not parse fails.
        /// </summary>
        public string ValidateInt(string sentence, int minLenght, int maxLenght)
        {
            int number = 0;
            bool result = int.TryParse(sentence, out number);
            // Returns the original text, not the parsed number. int.TryParse accepts surrounding
            // whitespace, so " 7" passes 0..10 and is returned with its spaces.
            if (result && number >= minLenght && number <= maxLenght)
            {
                return sentence;
            }
            else
            {
                return null;
            }
        }

        public string ValidateNumber(string sentence, int minLenght, int maxLenght)
        {
            float number;
            // float.TryParse follows the current culture's decimal separator. The only value check
            // rejects negatives. The bounds then apply to the text length, so "12.5" fails 1..3
            // because it has four characters.
            bool result = float.TryParse(sentence, out number);
            if (result == true && number >= 0)
            {
                return ValidateLenght(sentence, minLenght, maxLenght);
            }
            else
            {
                return null;
            }
        }

        public string ValidateClassValue(string sentence)
        {
            List<string> classList = new List<string>() { "I", "II", "III" };
            if (classList.Any(s => sentence.Contains(s)))
            {
                return sentence;
            }
            else
            {
                return null;
            }
        }

        public bool AreRequiredFieldInExcel(DbDataReader reader, XLSTypes[] param, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn)
        {
            foreach (XLSTypes ps in param)
            {
                // Each field type needs an entry in the column map, or a KeyNotFoundException is
                // thrown. The loop stops at the first empty cell, and an empty param array gives
                // true.
                if (reader.IsDBNull(reader.GetOrdinal(_traitWithSelectedXLSColumn[ps])))
                {
                    return false;
                }
            }
            return true;
        }

        public Dictionary<XLSTypes, string> ValidateExcelFieldsStringLenght(Dictionary<XLSTypes, string> validateSelectedValue, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, Dictionary<XLSTypes, RequiredLenghtValidation> requiedDictionary, ref Notepad raportChanges, int rowNumer)
        {
            // Builds a new map with the same keys. The input map is left as it is.
            Dictionary<XLSTypes, string> validateXLSDictionary = new Dictionary<XLSTypes, string>();
            foreach (KeyValuePair<XLSTypes, string> kvp in validateSelectedValue)
            {
                var temp = kvp.Value;
                // requiedDictionary needs an entry for every key. The test is IsNullOrEmpty on the
                // returned text, so an empty cell counts as failing and is reported even when
                // MinLenght is 0.
                if (string.IsNullOrEmpty(ValidateLenght(temp, requiedDictionary[kvp.Key].MinLenght, requiedDictionary[kvp.Key].MaxLenght)))
                {
                    temp = string.Empty;
                    // The report line names the mapped column header, not the field type, along
                    // with the row number the caller passed in.
                    raportChanges.AddLineNotImportedXLS(_traitWithSelectedXLSColumn[kvp.Key].ToString(), rowNumer.ToString());
                }
                validateXLSDictionary.Add(kvp.Key, temp);
            }
            return validateXLSDictionary;
        }

        public Dictionary<XLSTypes, string> ValidateExcelFieldsIntRange(Dictionary<XLSTypes, string> validateSelectedValue, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, Dictionary<XLSTypes, RequiredLenghtValidation> requiedDictionary, ref Notepad raportChanges, int rowNumer)
        {
            Dictionary<XLSTypes, string> validateXLSDictionary = new Dictionary<XLSTypes, string>();
            foreach (KeyValuePair<XLSTypes, string> kvp in validateSelectedValue)
            {
                var temp = kvp.Value;
                // This follows the same steps as the length check, but ValidateInt treats the
                // bounds as a numeric range, so "42" with 0..10 becomes empty and is reported.
                if (string.IsNullOrEmpty(ValidateInt(temp, requiedDictionary[kvp.Key].MinLenght, requiedDictionary[kvp.Key].MaxLenght)))
                {
                    temp = string.Empty;
                    raportChanges.AddLineNotImportedXLS(_traitWithSelectedXLSColumn[kvp.Key].ToString(), rowNumer.ToString());
                }
                validateXLSDictionary.Add(kvp.Key, temp);
            }
            return validateXLSDictionary;
        }

        public Dictionary<XLSTypes, string> ValidateExcelFieldsNumber(Dictionary<XLSTypes, string> validateSelectedValue, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, Dictionary<XLSTypes, RequiredLenghtValidation> requiedDictionary, ref Notepad raportChanges, int rowNumer)
        {
            Dictionary<XLSTypes, string> validateXLSDictionary = new Dictionary<XLSTypes, string>();
            foreach (KeyValuePair<XLSTypes, string> kvp in validateSelectedValue)
            {
                var temp = kvp.Value;
                // This follows the same steps using ValidateNumber: the text must parse as a
                // non-negative float, and its length must fall within the bounds.
                if (string.IsNullOrEmpty(ValidateNumber(temp, requiedDictionary[kvp.Key].MinLenght, requiedDictionary[kvp.Key].MaxLenght)))
                {
                    temp = string.Empty;
                    raportChanges.AddLineNotImportedXLS(_traitWithSelectedXLSColumn[kvp.Key].ToString(), rowNumer.ToString());
                }
                validateXLSDictionary.Add(kvp.Key, temp);
            }
            return validateXLSDictionary;
        }

        public Dictionary<XLSTypes, string> ValidateExcelFieldsClassValue(Dictionary<XLSTypes, string> validateSelectedValue, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, ref Notepad raportChanges, int rowNumer)
        {
            Dictionary<XLSTypes, string> validateXLSDictionary = new Dictionary<XLSTypes, string>();
            foreach (KeyValuePair<XLSTypes, string> kvp in validateSelectedValue)
            {
                var temp = kvp.Value;
                // This follows the same steps without a bounds map: each value only has to pass
                // ValidateClassValue's substring test.
                if (string.IsNullOrEmpty(ValidateClassValue(temp)))
                {
                    temp = string.Empty;
                    raportChanges.AddLineNotImportedXLS(_traitWithSelectedXLSColumn[kvp.Key].ToString(), rowNumer.ToString());
                }
                validateXLSDictionary.Add(kvp.Key, temp);
            }
            return validateXLSDictionary;
        }
    }
}
