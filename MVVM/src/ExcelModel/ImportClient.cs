using MVVM.Interfaces;

namespace MVVM.ExcelModel
{
    /// <summary>
    /// A client as an import reads it: its short name (ClientId), name and address details.
    /// The Excel merge compares it property by property, so it holds no other properties.
    /// </summary>
    public class ImportClient : IImportExcel
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string ClientZipCode { get; set; }
        public string ClientCity { get; set; }
        public string ClientEmail { get; set; }
        public string ClientPhoneNumber { get; set; }
    }
}
