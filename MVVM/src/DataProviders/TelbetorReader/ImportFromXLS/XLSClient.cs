/*
 * Defines the client traits offered for spreadsheet import. Each row pairs a localized title with
 * its XLSTypes value, and GetXLSRows stores the list in the inherited XLSrows before returning it.
 */
using MVVM.CustomControls;
using LangDictionary.Properties;
using DataTypes.Enums;
using System.Collections.ObjectModel;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    public class XLSClient : XLSBase
    {

        #region Public methods

        public override ObservableCollection<XLSrow> GetXLSRows()
        {
            // The identifier and name rows start selected and have IsImportEnabled set to false.
            // The address, postal code, city, email and phone rows start unselected and leave
            // IsImportEnabled at its default. Each call builds a new list, so any column headers
            // set on the previous rows are dropped.
            XLSrows = new ObservableCollection<XLSrow>
            {
                new XLSrow {IsImport=true, TraitTitle= LangDictionary.Properties.Resource.ID,IsImportEnabled = false, type = XLSTypes.ClientId},
                new XLSrow {IsImport=true, TraitTitle=LangDictionary.Properties.Resource.Name,IsImportEnabled = false, type = XLSTypes.ClientName},
                new XLSrow {IsImport=false, TraitTitle= LangDictionary.Properties.Resource.Address, type = XLSTypes.ClientAddress},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.PostalCode, type = XLSTypes.ClientZipCode},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.City, type = XLSTypes.ClientCity},
                new XLSrow { IsImport=false, TraitTitle=LangDictionary.Properties.Resource.Email, type = XLSTypes.ClientEmail},
                new XLSrow { IsImport=false, TraitTitle = LangDictionary.Properties.Resource.PhoneNumber, type =XLSTypes.ClientPhoneNumber}
            };
            return XLSrows;
        }

        #endregion
    }
}
