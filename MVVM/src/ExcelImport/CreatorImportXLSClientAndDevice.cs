/*
 * Checks one Excel row's client or device fields before they are put onto an import object.
 * CheckImportXLSElement first checks the required fields against the text length table and against
 * the selected columns. It then sorts the filled optional fields by the rule table that holds
 * their key, sends each group to its ValidatorManager check, and writes what comes back onto the
 * element by reflection, matching property names to XLSTypes member names. The upper bound of the
 * year range is read from the clock once, when the static tables are built.
 */
using DataTypes.Enums;
using Helpers;
using MVVM.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace MVVM.ExcelImport
{
    /// <summary>
    /// Checks the client or device part of an Excel row with the ValidatorManager rules.
    /// </summary>
    public class CreatorImportXLSClientAndDevice
    {
        /// <summary>
        /// One validator serves every row this creator checks.
        /// </summary>
        private readonly ValidatorManager validatorManager = new ValidatorManager();

        /// <summary>
        /// Text fields: their lengths.
        /// </summary>
        private static readonly Dictionary<XLSTypes, RequiredLenghtValidation> textLenghts = new Dictionary<XLSTypes, RequiredLenghtValidation>
        {
            { XLSTypes.ClientId, new RequiredLenghtValidation(1, FieldValidationConstants.MaxClientIdCharactersLenght) },
            { XLSTypes.ClientName, new RequiredLenghtValidation(1, FieldValidationConstants.MaxClientNameCharactersLength) },
            { XLSTypes.ClientAddress, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationAdressCharactersLength) },
            { XLSTypes.ClientZipCode, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationPostalCodeCharactersLength) },
            { XLSTypes.ClientCity, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationCityCharactersLength) },
            { XLSTypes.ClientEmail, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationEmailNumberCharactersLength) },
            { XLSTypes.ClientPhoneNumber, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationPhoneNumberCharactersLength) },
            { XLSTypes.DeviceId, new RequiredLenghtValidation(FieldValidationConstants.MinDeviceIdCharactersLength, FieldValidationConstants.MaxDeviceIdCharactersLenght) },
            { XLSTypes.DeviceName, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceNameCharactersLenght) },
            { XLSTypes.DeviceManufacturer, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceManucafturerCharactersLenght) },
            { XLSTypes.DeviceModel, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceModelCharactersLength) },
            { XLSTypes.DeviceSerialNumer, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceSerialNumberCharactersLength) },
            { XLSTypes.DeviceDescription, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationDescriptionCharactersLength) },
            { XLSTypes.DeviceDescription1, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationDescriptionCharactersLength) },
            { XLSTypes.DeviceDescription2, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationDescriptionCharactersLength) },
            { XLSTypes.DeviceDescription3, new RequiredLenghtValidation(1, FieldValidationConstants.MaxLocalizationDescriptionCharactersLength) }
        };

        /// <summary>
        /// Whole numbers: their ranges (as the device screen checks them).
        /// </summary>
        private static readonly Dictionary<XLSTypes, RequiredLenghtValidation> intRanges = new Dictionary<XLSTypes, RequiredLenghtValidation>
        {
            { XLSTypes.DeviceAutoprocedure, new RequiredLenghtValidation(0, 999) },
            { XLSTypes.DeviceCycle, new RequiredLenghtValidation(1, 99) },
            { XLSTypes.DeviceYearOfProduction, new RequiredLenghtValidation(1900, DateTime.Now.Year) }
        };

        /// <summary>
        /// Nominal values: numbers of zero or more, with the lengths of their text.
        /// </summary>
        private static readonly Dictionary<XLSTypes, RequiredLenghtValidation> numberLenghts = new Dictionary<XLSTypes, RequiredLenghtValidation>
        {
            { XLSTypes.DeviceVoltage, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceNominalVCharactersLength) },
            { XLSTypes.DeviceTension, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceNominalICharactersLength) },
            { XLSTypes.DevicePower, new RequiredLenghtValidation(1, FieldValidationConstants.MaxDeviceNominalPCharactersLength) }
        };

        /// <summary>
        /// Returns null, after reporting it, when a required field is missing or breaks its rule: the
        /// row is then not imported. Any other field that breaks its rule is reported and left
        /// empty; empty cells stay empty.
        /// </summary>
        public T CheckImportXLSElement<T>(ref DbDataReader reader, T element, Dictionary<XLSTypes, string> requiedTraits, Dictionary<XLSTypes, string> nonRequiedTraits,
            Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn, ref Notepad raportChanges, int rowNumber) where T : class, IImportExcel
        {
            // The required values are length-checked before the column check below, so this
            // validation runs even for a row that is then refused.
            Dictionary<XLSTypes, string> requied = validatorManager.ValidateExcelFieldsStringLenght(requiedTraits, _traitWithSelectedXLSColumn, textLenghts, ref raportChanges, rowNumber);
            // The row is refused when AreRequiredFieldInExcel returns false or when any required
            // value came back as an empty string.
            if (!validatorManager.AreRequiredFieldInExcel(reader, requiedTraits.Keys.ToArray(), _traitWithSelectedXLSColumn) || requied.ContainsValue(string.Empty))
            {
                return null;
            }

            // Only exactly empty optional values are dropped, so an empty cell is neither checked
            // nor written and the element's property keeps whatever it held.
            Dictionary<XLSTypes, string> filled = nonRequiedTraits.Where(x => x.Value != string.Empty).ToDictionary(x => x.Key, x => x.Value);
            List<KeyValuePair<XLSTypes, string>> validated = new List<KeyValuePair<XLSTypes, string>>();
            // The three tables share no key and DeviceClass is in none of them, so each filled
            // field reaches at most one check; a field outside all four is dropped without being
            // written.
            validated.AddRange(validatorManager.ValidateExcelFieldsStringLenght(Only(filled, textLenghts.ContainsKey), _traitWithSelectedXLSColumn, textLenghts, ref raportChanges, rowNumber));
            validated.AddRange(validatorManager.ValidateExcelFieldsIntRange(Only(filled, intRanges.ContainsKey), _traitWithSelectedXLSColumn, intRanges, ref raportChanges, rowNumber));
            validated.AddRange(validatorManager.ValidateExcelFieldsNumber(Only(filled, numberLenghts.ContainsKey), _traitWithSelectedXLSColumn, numberLenghts, ref raportChanges, rowNumber));
            // The class field has no length or range entry and goes to its own value check.
            validated.AddRange(validatorManager.ValidateExcelFieldsClassValue(Only(filled, x => x == XLSTypes.DeviceClass), _traitWithSelectedXLSColumn, ref raportChanges, rowNumber));

            // Only optional fields are written here; this method does not assign the required
            // values checked above.
            foreach (KeyValuePair<XLSTypes, string> kvp in validated)
            {
                // Each returned key must name a public property of T that takes a string:
                // GetProperty returns null for an unknown name, and the call then throws.
                // ImportClient and ImportXLSDevice name their properties after these XLSTypes
                // members.
                typeof(T).GetProperty(kvp.Key.ToString()).SetValue(element, kvp.Value);
            }
            return element;
        }

        private static Dictionary<XLSTypes, string> Only(Dictionary<XLSTypes, string> values, Func<XLSTypes, bool> rule)
        {
            // The pairs whose key passes rule go into a new dictionary, which is empty when none
            // match, so each validator gets only the fields of its own table.
            return values.Where(x => rule(x.Key)).ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
