using MVVM.CustomControls;
using LangDictionary.Properties;
using DataTypes.Enums;
using System.Collections.ObjectModel;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    /// <summary>
    /// Defines the client fields offered for Excel import, in display order.
    /// </summary>
    public class XLSClient : XLSBase
    {

        #region Public methods

        public override ObservableCollection<XLSrow> GetXLSRows()
        {
            XLSrows = new ObservableCollection<XLSrow>
            {
                new XLSrow {IsImport=true, TraitTitle= LangDictionary.Properties.Resource.ID,IsImportEnabled = false, type = XLSTypes.CLIENT_ID},
                new XLSrow {IsImport=true, TraitTitle=LangDictionary.Properties.Resource.Name,IsImportEnabled = false, type = XLSTypes.CLIENT_NAME},
                new XLSrow {IsImport=false, TraitTitle= LangDictionary.Properties.Resource.Address, type = XLSTypes.CLIENT_ADDRESS},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.PostalCode, type = XLSTypes.CLIENT_POSTAL_CODE},
                new XLSrow { IsImport=false,TraitTitle =LangDictionary.Properties.Resource.City, type = XLSTypes.CLIENT_CITY},
                new XLSrow { IsImport=false, TraitTitle=LangDictionary.Properties.Resource.Email, type = XLSTypes.CLIENT_EMAIL_ADDRESS},
                new XLSrow { IsImport=false, TraitTitle = LangDictionary.Properties.Resource.PhoneNumber, type =XLSTypes.CLIENT_PHONE_LANDLINE}
            };
            return XLSrows;
        }

        #endregion
    }
}
