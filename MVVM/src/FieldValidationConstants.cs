/*
 * Character limits for client, localization and device fields; the Excel import pairs each maximum
 * it uses with a minimum of 1.
 */
namespace MVVM
{
    /// <summary>
    /// Lengths that the fields of clients, localizations and devices may have. Short names (IDs)
    /// are at most 14 characters, as the meter keeps them.
    /// </summary>
    public static class FieldValidationConstants
    {
        public const int MaxClientIdCharactersLenght = 14;
        public const int MaxClientNameCharactersLength = 50;

        public const int MinDeviceIdCharactersLength = 1;
        public const int MaxDeviceIdCharactersLenght = 14;
        public const int MaxDeviceNameCharactersLenght = 50;
        public const int MaxDeviceManucafturerCharactersLenght = 30;
        public const int MaxDeviceModelCharactersLength = 30;
        public const int MaxDeviceSerialNumberCharactersLength = 30;
        public const int MaxDeviceClassCharactersLength = 3;
        /// <summary>
        /// Nominal current, voltage and power are limited as text, so 10 counts characters such as
        /// digits, sign and separator, not magnitude.
        /// </summary>
        public const int MaxDeviceNominalICharactersLength = 10;
        public const int MaxDeviceNominalVCharactersLength = 10;
        public const int MaxDeviceNominalPCharactersLength = 10;

        public const int MinLocalizationNameCharactersLength = 1;
        public const int MaxLocalizationNameCharactersLength = 14;
        public const int MaxLocalizationAdressCharactersLength = 50;
        public const int MaxLocalizationCityCharactersLength = 30;
        /// <summary>
        /// The client import also uses these localization limits for a client's postal code, phone
        /// number and e-mail.
        /// </summary>
        public const int MaxLocalizationPostalCodeCharactersLength = 10;
        public const int MaxLocalizationPhoneNumberCharactersLength = 20;
        public const int MaxLocalizationEmailNumberCharactersLength = 50;
        /// <summary>
        /// The import uses this one limit for DeviceDescription and DeviceDescription1 to 3.
        /// </summary>
        public const int MaxLocalizationDescriptionCharactersLength = 200;
    }
}
