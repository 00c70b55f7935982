using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace Helpers
{
    /// <summary>
    /// The .xls file of an export: the sheet "PAT Export", made through the Excel OLE DB provider,
    /// whose column names are the export's header.
    /// </summary>
    public class ExportExcelFile
    {
        /// <summary>
        /// A file already at the chosen path is removed, so that the provider makes a new workbook there.
        /// </summary>
        public void ReadTemplateFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Makes the sheet with the given number of text columns, named by the quoted list
        /// 'No','Client ID',..., of the header. False when the provider refuses it.
        /// </summary>
        public bool PrepareFile(OleDbConnection connection, string headerText, int columns)
        {
            try
            {
                string[] names = headerText.TrimEnd(',').Trim('\'').Split(new[] { "','" }, StringSplitOptions.None);
                using (OleDbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE `PAT Export` (" + string.Join(", ", names.Take(columns).Select(x => "`" + x + "` LongText")) + ")";
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "");
                return false;
            }
        }

        /// <summary>
        /// Closes the value list of an insert ("... Values(@a,@b,"): columns without a placeholder
        /// get empty text.
        /// </summary>
        public string ApplyRestOfEmptyData(int columns, string commandText)
        {
            int placeholders = commandText.Count(x => x == '@');
            return (commandText + string.Concat(Enumerable.Repeat("'',", Math.Max(0, columns - placeholders)))).TrimEnd(',') + ")";
        }

        /// <summary>
        /// Lets the provider release the file.
        /// </summary>
        public void CleanGarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
