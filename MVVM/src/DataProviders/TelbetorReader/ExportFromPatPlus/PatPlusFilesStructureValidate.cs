/*
 * Base for the file structure checks, holding the path, the open SQLite connection and a validity
 * flag that subclasses share. A subclass sets _result to true, opens _sqliteConnection, calls
 * CheckIfTableExists for each required table and returns IsStructureValid. The connection must be
 * assigned before any check runs, and a failed check only ever clears the flag.
 */
using Database;
using Helpers;
using System.Data.SQLite;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class PatPlusFilesStructureValidate : DatabaseController
    {
        protected bool _result;
        protected SQLiteConnection _sqliteConnection;
        protected string _clientFile;
        
        public PatPlusFilesStructureValidate(string clientFile)
        {
            _clientFile = clientFile;
        }

        public virtual bool IsStructureValid()
        {
            // Without an override that sets the flag first, this returns false for a fresh
            // instance, which is the bool default.
            return _result;
        }

        protected bool CheckIfTableExists(string tableName)
        {
            // The table name is bound as a parameter and compared with the name column of
            // sqlite_master, limited to entries of type 'table'.
            SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=@tableName;", _sqliteConnection);
            cmd.Parameters.AddWithValue("@tableName", tableName);
            SQLiteDataReader readerTableNameExist = cmd.ExecuteReader();
            while (readerTableNameExist.Read())
            {
                // Returning inside the loop stops at the first matching row; the reader is
                // disposed before returning.
                readerTableNameExist.Dispose();
                cmd.Dispose();
                return true;
            }
            readerTableNameExist.Dispose();
            cmd.Dispose();
            _result = false;
            return _result;
        }

    }
}
