/*
 * Defines the device traits offered for spreadsheet import, each pairing a localized title with
 * its XLSTypes value. GetXLSRows builds a fresh list, stores it in the inherited XLSrows and
 * returns it. The base class's column-header methods then act on that stored list.
 */
using MVVM.CustomControls;
using DataTypes.Enums;
using System.Collections.ObjectModel;
using LangDictionary.Properties;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    public class XLSDevice : XLSBase
    {
        #region Public methods

        public override ObservableCollection<XLSrow> GetXLSRows()
        {
            // Only the DeviceId row starts selected and has IsImportEnabled set to false. The
            // other fifteen rows start unselected and leave IsImportEnabled at its default.
            // DeviceId is also one of the two XLSTypes values that DetailedCompare excludes. Rows
            // are returned in the order written here. Calling this again replaces XLSrows
            // entirely, so headers filled or pruned through the base methods must be applied
            // again.
            XLSrows = new ObservableCollection<XLSrow>
            {
                new XLSrow {IsImport=true, IsImportEnabled=false, TraitTitle= LangDictionary.Properties.Resource.ID, type = XLSTypes.DeviceId},
                new XLSrow { IsImport=false,TraitTitle= LangDictionary.Properties.Resource.Name, type = XLSTypes.DeviceName},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Manufacturer, type = XLSTypes.DeviceManufacturer},
                new XLSrow { IsImport=false, TraitTitle = LangDictionary.Properties.Resource.Autoprocedure, type = XLSTypes.DeviceAutoprocedure},
                new XLSrow { IsImport=false,TraitTitle= LangDictionary.Properties.Resource.Cycle, type = XLSTypes.DeviceCycle},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Model, type = XLSTypes.DeviceModel},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.SerialNumber, type = XLSTypes.DeviceSerialNumer},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.YearOfManufacture, type = XLSTypes.DeviceYearOfProduction},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Class, type = XLSTypes.DeviceClass},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.NominalI, type = XLSTypes.DeviceTension},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Voltage, type = XLSTypes.DeviceVoltage},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Power, type = XLSTypes.DevicePower},
                new XLSrow { IsImport=false,TraitTitle = LangDictionary.Properties.Resource.Description, type = XLSTypes.DeviceDescription},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description1, type = XLSTypes.DeviceDescription1},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description2, type = XLSTypes.DeviceDescription2},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.Description3, type = XLSTypes.DeviceDescription3}
            };

            return XLSrows;
        }
        #endregion
    }
}
