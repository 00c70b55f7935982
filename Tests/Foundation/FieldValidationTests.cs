/*
 * Checks the device and localization field validators at their length limits. Rows are keyed by
 * the same localized Resource labels that the input forms use, and each text field is filled with
 * exactly its maximum number of characters. The Examine methods take a length and, as asserted
 * here, return false for an allowed length and true for a length over the limit.
 */
using LangDictionary.Properties;
using MVVM;
using MVVM.CustomControls;
using MVVM.Validations;
using System.Collections.ObjectModel;
using Xunit;

namespace Tests.Foundation
{
    public class FieldValidationTests
    {
        /// <summary>
        /// A Detail row as the forms hold it: the localized label as Key and the user's text as
        /// Value.
        /// </summary>
        private static Detail Row(string key, string value)
        {
            return new Detail { Key = key, Value = value };
        }

        [Fact]
        public void AGoodDeviceWithFieldsAtTheirLongestIsAccepted()
        {
            // Each text field is exactly at its maximum length, so a limit off by one would reject
            // the device. Power is left empty to show that an empty power field is accepted.
            var device = new ObservableCollection<Detail>
            {
                Row(Resource.ID, new string('D', FieldValidationConstants.MaxDeviceIdCharactersLenght)),
                Row(Resource.Name, new string('N', FieldValidationConstants.MaxDeviceNameCharactersLenght)),
                Row(Resource.Manufacturer, new string('M', FieldValidationConstants.MaxDeviceManucafturerCharactersLenght)),
                Row(Resource.Model, new string('m', FieldValidationConstants.MaxDeviceModelCharactersLength)),
                Row(Resource.SerialNumber, new string('S', FieldValidationConstants.MaxDeviceSerialNumberCharactersLength)),
                Row(Resource.YearOfManufacture, "1900"),
                Row(Resource.Class, "II"),
                Row(Resource.Cycle, "99"),
                Row(Resource.NominalIWithUnit, "16"),
                Row(Resource.VoltageWithUnit, "230"),
                Row(Resource.PowerWithUnit, ""),
                Row(Resource.Description, "any text")
            };

            Assert.True(new DeviceFieldValidation().IsFieldsValidated(device));
            // The minimum ID length itself is accepted, so no error is reported.
            Assert.False(new DeviceFieldValidation().ExamineShortName(FieldValidationConstants.MinDeviceIdCharactersLength));
        }

        [Fact]
        public void AGoodLocalizationWithFieldsAtTheirLongestIsAccepted()
        {
            var localization = new ObservableCollection<Detail>
            {
                Row(Resource.Name, new string('L', FieldValidationConstants.MaxLocalizationNameCharactersLength)),
                Row(Resource.Address, new string('A', FieldValidationConstants.MaxLocalizationAdressCharactersLength)),
                Row(Resource.City, new string('C', FieldValidationConstants.MaxLocalizationCityCharactersLength)),
                Row(Resource.PostalCode, new string('1', FieldValidationConstants.MaxLocalizationPostalCodeCharactersLength)),
                Row(Resource.Telephone, new string('2', FieldValidationConstants.MaxLocalizationPhoneNumberCharactersLength)),
                Row(Resource.Email, new string('e', FieldValidationConstants.MaxLocalizationEmailNumberCharactersLength))
            };

            Assert.True(new LocalizationFieldValidation().IsFieldsValidated(localization));
            // One character over the city limit is reported.
            Assert.True(new LocalizationFieldValidation().ExamineCity(FieldValidationConstants.MaxLocalizationCityCharactersLength + 1));
        }
    }
}
