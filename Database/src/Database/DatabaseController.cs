using DataTypes;
using System.Data.SQLite;
using System.IO;

namespace Database
{
    /// <summary>
    /// Base of the data providers that read and write SQLite files with plain commands.
    /// </summary>
    public class DatabaseController
    {
        /// <summary>
        /// An open connection to the file, which is created when it does not exist.
        /// </summary>
        public SQLiteConnection EstablishConnectionWithClientFile(string path)
        {
            var connection = new SQLiteConnection(@"Data Source=" + path, true);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// An open connection to the current client's database.
        /// </summary>
        public SQLiteConnection EstablishConnectionWithPATDBFile()
        {
            return EstablishConnectionWithClientFile(Path.Combine(Constants.PathToPatAnalyzeClients, Constants.ClientIdName));
        }

        /// <summary>
        /// Closes and releases the connection; nothing happens for null or a released one.
        /// </summary>
        public void DisposeConnection(SQLiteConnection connection)
        {
            connection?.Dispose();
        }

        /// <summary>
        /// Runs one statement on the command's connection.
        /// </summary>
        public int ExecuteNonQuery(SQLiteCommand command, string commandText)
        {
            command.CommandText = commandText;
            command.CommandType = System.Data.CommandType.Text;
            return command.ExecuteNonQuery();
        }
    }
}
