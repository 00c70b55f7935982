using Database;
using DataTypes.Enums;
using LangDictionary.Properties;
using MVVM.WindowService;

namespace MVVM.DataProviders.TelbetorReader
{
    /// <summary>
    /// Base of the imports of a meter's client file: the client read and the counts of the
    /// localizations and devices imported, as they were or with changes.
    /// </summary>
    public class ImportDataExtension : DatabaseController
    {
        protected string _clientId;
        protected string _clientName;
        protected int _importedDevices;
        protected int _importedLocalizations;
        protected int _withChangesImportedDevices;
        protected int _withChangesImportedLocalizations;

        /// <summary>
        /// The counts of the import, shown to the user.
        /// </summary>
        protected string ImportCountings =>
            $"{Resource.Client}: {_clientId} {_clientName}\n" +
            $"{Resource.Localization}: {_importedLocalizations + _withChangesImportedLocalizations} ({Resource.WithChanges}: {_withChangesImportedLocalizations})\n" +
            $"{Resource.Device}: {_importedDevices + _withChangesImportedDevices} ({Resource.WithChanges}: {_withChangesImportedDevices})";

        protected virtual void DisplayImportCountings()
        {
            new MessagePopupWindow(Resource.Import, ImportCountings, MESSAGE_POPUP_TYPES.INFO).ShowDialog();
        }
    }
}
