using MVVM.CustomControls;
using DataTypes.Enums;
using System.Collections.ObjectModel;
using LangDictionary.Properties;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    /// <summary>
    /// Defines the device fields offered for Excel import, in display order.
    /// </summary>
    public class XLSDevice : XLSBase
    {
        #region Public methods

        public override ObservableCollection<XLSrow> GetXLSRows()
        {
            XLSrows = new ObservableCollection<XLSrow>
            {
                new XLSrow {IsImport=true, IsImportEnabled=false, TraitTitle= LangDictionary.Properties.Resource.ID, type = XLSTypes.DEV_ID},
                new XLSrow { IsImport=false,TraitTitle= LangDictionary.Properties.Resource.Name, type = XLSTypes.DEV_NAME},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Manufacturer, type = XLSTypes.DEV_MANUFACTURER},
                new XLSrow { IsImport=false, TraitTitle = LangDictionary.Properties.Resource.Autoprocedure, type = XLSTypes.DEV_AUTOPROCEDURE},
                new XLSrow { IsImport=false,TraitTitle= LangDictionary.Properties.Resource.Cycle, type = XLSTypes.DEV_CYCLE},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Model, type = XLSTypes.DEV_MODEL},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.SerialNumber, type = XLSTypes.DEV_SERIAL_NUMBER},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.YearOfManufacture, type = XLSTypes.DEV_YEAR_OF_MANUFACTURE},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Class, type = XLSTypes.DEV_CLASS},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.NominalI, type = XLSTypes.DEV_NOMINAL_I},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Voltage, type = XLSTypes.DEV_VOLTAGE},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Power, type = XLSTypes.DEV_POWER},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Description, type = XLSTypes.DEV_DESCRIPTION},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description1, type = XLSTypes.DEV_DESCRIPTION1},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description2, type = XLSTypes.DEV_DESCRIPTION2},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description3, type = XLSTypes.DEV_DESCRIPTION3}
            };

            return XLSrows;
        }
        #endregion
    }
}
