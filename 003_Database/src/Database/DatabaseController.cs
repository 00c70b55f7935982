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
    }
}
