using DataTypes;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace Database.Controllers.Settings
{
    /// <summary>
    /// Runs SQL with parameters on Configuration.db, one connection per call.
    /// </summary>
    internal static class SettingsDbCommand
    {
        private static string ConnectionString => @"Data Source=" + Path.Combine(Constants.PathToPatAnalyze, "Configuration.db");

        public static List<T> Read<T>(string sql, Func<SQLiteDataReader, T> map, params object[] values)
        {
            var result = new List<T>();
            using (var connection = new SQLiteConnection(ConnectionString, true))
            using (var command = Create(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(map(reader));
            }
            return result;
        }

        /// <summary>
        /// Runs the statement and returns the id of the last inserted row.
        /// </summary>
        public static int Execute(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection(ConnectionString, true))
            using (var command = Create(connection, sql, values))
            {
                command.ExecuteNonQuery();
                return (int)connection.LastInsertRowId;
            }
        }

        public static string Text(SQLiteDataReader reader, string column)
        {
            return reader[column] == DBNull.Value ? null : Convert.ToString(reader[column]);
        }

        public static int Number(SQLiteDataReader reader, string column)
        {
            return reader[column] == DBNull.Value ? 0 : Convert.ToInt32(reader[column]);
        }

        public static DateTime Date(SQLiteDataReader reader, string column)
        {
            return reader[column] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(reader[column]);
        }

        private static SQLiteCommand Create(SQLiteConnection connection, string sql, object[] values)
        {
            connection.Open();
            var command = new SQLiteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }
    }
}
