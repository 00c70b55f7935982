namespace DataTypes.Enums
{
    /// <summary>
    /// The client and device fields an Excel import maps to sheet columns. Each name is the name of
    /// the ImportClient or ImportXLSDevice property that holds the field.
    /// </summary>
    public enum XLSTypes
    {
        ClientId,
        ClientName,
        ClientAddress,
        ClientZipCode,
        ClientCity,
        ClientEmail,
        ClientPhoneNumber,
        DeviceId,
        DeviceName,
        DeviceManufacturer,
        DeviceAutoprocedure,
        DeviceCycle,
        DeviceModel,
        DeviceSerialNumer,
        DeviceYearOfProduction,
        DeviceClass,
        DeviceVoltage,
        DeviceTension,
        DevicePower,
        DeviceDescription,
        DeviceDescription1,
        DeviceDescription2,
        DeviceDescription3
    }
}
