using DataTypes.Enums;
using MVVM.DataProviders.TelbetorReader.ImportFromXLS;
using System.Linq;

namespace MVVM.Dictionary
{
    /// <summary>
    /// The titles of the Excel import fields, as the import screen shows them.
    /// </summary>
    public static class XLSImportDictionary
    {
        public static string GetTrait(XLSTypes xlsTypes)
        {
            return new XLSClient().GetXLSRows().Concat(new XLSDevice().GetXLSRows()).First(x => x.type == xlsTypes).TraitTitle;
        }
    }
}
