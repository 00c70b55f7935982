namespace MVVM.Interfaces
{
    /// <summary>
    /// An element read from an Excel row (client or device); its property names are XLSTypes names.
    /// </summary>
    public interface IImportExcel
    {
    }
}
