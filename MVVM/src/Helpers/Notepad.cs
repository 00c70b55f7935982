using DataTypes.Enums;
using LangDictionary.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Helpers
{
    /// <summary>
    /// Report of what an import changed or left out; saved to a text file and opened in Notepad.
    /// </summary>
    public class Notepad
    {
        private readonly StringBuilder _text = new StringBuilder();

        public bool IsMessageInNotepad { get; private set; }

        /// <summary>
        /// A short name that was replaced: the element's kind, the old and the new name.
        /// </summary>
        public void AddLine(string before, string after, TREE_TYPES type)
        {
            string kind = type == TREE_TYPES.DEVICE ? Resource.Device : type == TREE_TYPES.CLIENT ? Resource.Client : Resource.Object;
            Add($"{kind}: {before} -> {after}");
        }

        public void AddClientLine(string clientName)
        {
            Add($"{Resource.Client}: {clientName}");
        }

        public void AddNoChangesLine()
        {
            Add(Resource.NoChanges);
        }

        public void ImportFailed(string clientFileName)
        {
            Add($"{Resource.ImportFailed}: {clientFileName}");
        }

        public void AddLineNotImportedXLS(string columnName, string rowNumber)
        {
            Add(string.Format(Resource.CellNotImported, columnName, rowNumber));
        }

        /// <summary>
        /// Writes the report to a file in the temp folder and opens it in Notepad.
        /// </summary>
        public void SaveAndDisplay()
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), "PatAnalyze_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
                File.WriteAllText(path, _text.ToString());
                Process.Start("notepad.exe", "\"" + path + "\"");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        private void Add(string line)
        {
            _text.AppendLine(line);
            IsMessageInNotepad = true;
        }
    }
}
