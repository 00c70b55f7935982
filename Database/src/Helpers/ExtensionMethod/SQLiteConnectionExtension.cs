using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Helpers.ExtensionMethod
{
    public static class SQLiteConnectionExtension
    {
        /// <summary>
        /// The column names of a table; the connection is opened when it is closed.
        /// </summary>
        public static List<string> GetSQLiteColumnName(this SQLiteConnection connection, string tableName)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            var columns = new List<string>();
            using (var command = new SQLiteCommand("PRAGMA table_info(" + tableName + ")", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    columns.Add(reader["name"].ToString());
            }
            return columns;
        }
    }
}
