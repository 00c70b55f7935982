/*
 * Keeps a static map from an import field type to the spreadsheet column header chosen for it.
 * GetSelectedColumn reads that map, and GetXLSRow finds the panel row that belongs to a field
 * type.
 */
using DataTypes.Enums;
using MVVM.CustomControls;
using System.Collections.Generic;
using System.Linq;

namespace MVVM.Dictionary
{
    public static class ImportXLSDictionary
    {
        #region Fields

        /// <summary>
        /// Filled once, when the type initializes. Static fields initialize in textual order, so
        /// _clientXLSPanel is still null here and the ClientName entry holds null.
        /// </summary>
        public static readonly Dictionary<XLSTypes, string> importLabelWithSelectedColumn = new Dictionary<XLSTypes, string>()
        {
            { XLSTypes.ClientName, _clientXLSPanel == null ? null : GetXLSRow(XLSTypes.ClientName, _clientXLSPanel).SelectedXLSColumnHeader}
        };

        private static XLSPanel _clientXLSPanel;
        private static XLSPanel _deviceXLSPanel;

        #endregion Fields

        #region Methods

        public static string GetSelectedColumn(XLSTypes xlsTypes)
        {
            // A type without an entry throws KeyNotFoundException.
            return importLabelWithSelectedColumn[xlsTypes];
        }

        private static XLSrow GetXLSRow(XLSTypes type, XLSPanel XLSPanel)
        {
            // Returns the first row whose type matches, or null if none does.
            return XLSPanel.XLSRowBuilder.XLSrows.FirstOrDefault(x => x.type == type);
        }

        #endregion Methods
    }
}
