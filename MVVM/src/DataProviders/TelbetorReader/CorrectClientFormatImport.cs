using Database;
using Helpers;
using Helpers.ExtensionMethod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MVVM.DataProviders.TelbetorReader
{
    /// <summary>
    /// Checks that a meter's .client file has the tables and columns that the import reads.
    /// </summary>
    public class CorrectClientFormatImport : DatabaseController
    {
        private readonly string _fileName;

        public CorrectClientFormatImport(string fileName)
        {
            _fileName = fileName;
        }

        protected virtual Dictionary<string, string[]> RequiredColumns => new Dictionary<string, string[]>
        {
            { "Tree", new[] { "TREk_1_ID", "TRE_ParentID", "TRE_ShortName", "TRE_ElementType", "TRE_Name" } },
            { "Tests", new[] { "TESk_1_ID", "TRE_ID", "TES_DateTime", "TES_TestList" } },
            { "Config", new[] { "CONk_1_ID", "CON_Key", "CON_Value" } }
        };

        public bool CheckIsDbFormatCorrect()
        {
            try
            {
                using (var connection = EstablishConnectionWithClientFile(_fileName))
                    return RequiredColumns.All(table => !table.Value.Except(connection.GetSQLiteColumnName(table.Key)).Any());
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, _fileName);
                return false;
            }
        }
    }

    /// <summary>
    /// Checks that a .val6 file, the tests kept in the meter's memory banks, has what the VAL6
    /// import reads.
    /// </summary>
    public class CorrectVAL6FormatImport : CorrectClientFormatImport
    {
        public CorrectVAL6FormatImport(string fileName) : base(fileName)
        {
        }

        protected override Dictionary<string, string[]> RequiredColumns => new Dictionary<string, string[]>
        {
            { "Tests", new[] { "TESk_1_ID", "TES_Bank", "TES_Cell", "TES_Barcode", "TES_DateTime", "TES_Evaluate", "TES_Meter", "TES_TestList" } }
        };
    }
}
