using MVVM.Interfaces;

namespace MVVM.ExcelModel
{
    /// <summary>
    /// A device as an Excel row gives it. The merge compares it property by property, so it holds
    /// no other properties. DeviceTension is the nominal current.
    /// </summary>
    public class ImportXLSDevice : IImportExcel
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceAutoprocedure { get; set; }
        public string DeviceCycle { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceSerialNumer { get; set; }
        public string DeviceYearOfProduction { get; set; }
        public string DeviceClass { get; set; }
        public string DeviceVoltage { get; set; }
        public string DeviceTension { get; set; }
        public string DevicePower { get; set; }
        public string DeviceDescription { get; set; }
        public string DeviceDescription1 { get; set; }
        public string DeviceDescription2 { get; set; }
        public string DeviceDescription3 { get; set; }
    }
}
