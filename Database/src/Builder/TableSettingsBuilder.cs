using System;
using System.Data.SQLite;

namespace Database.Builder
{
    public class TableSettingsBuilder
    {
        /// <summary>
        /// Constructing an instance opens the configuration database and creates its three tables,
        /// so construction is enough to prepare the schema.
        /// </summary>
        public TableSettingsBuilder()
        {
            using (SQLiteConnection con = new SQLiteConnection(@"Data Source=" + DataTypes.Constants.PathToPatAnalyze + @"\\Configuration.db", true))
            {
                con.Open();
                
                // IF NOT EXISTS lets this run on every start, but an existing table keeps its old
                // columns even if this definition changes.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Person (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, PhoneNumber TEXT, Status INTEGER, Email TEXT, Type INTEGER, Login TEXT, Password TEXT)",con))
                   cmd.ExecuteNonQuery();
                

                // Key has no UNIQUE constraint, so the same key can be stored more than once.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Setting (Id INTEGER PRIMARY KEY AUTOINCREMENT, Key TEXT, Value TEXT)",con))
                    cmd.ExecuteNonQuery();
                

                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Meter (Id INTEGER PRIMARY KEY AUTOINCREMENT, SerialNo TEXT, Type INTEGER, Status INTEGER, Name TEXT, Cycle INTEGER, TestDate DATETIME)",con))
                    cmd.ExecuteNonQuery();

                // The using block would also dispose the connection if any statement throws.
                con.Close();
            }
        }
    }
}
