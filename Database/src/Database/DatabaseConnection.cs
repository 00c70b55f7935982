using Database.Contexts;
using DataTypes;
using System;
using System.Data.SQLite;
using System.IO;

namespace Database
{
    /// <summary>
    /// The configuration database, shared by the whole program, and a connection to the current
    /// client's database for each use.
    /// </summary>
    public class DatabaseConnection : IDisposable
    {
        public static SettingsDb DbSettings { get; private set; }

        public ClientDataContext DbClient { get; private set; }

        public DatabaseConnection()
        {
            DbClient = new ClientDataContext();
        }

        /// <summary>
        /// Opens the configuration database, creating and seeding it when it is new, and checks
        /// the current client's database when it exists.
        /// </summary>
        public static void EstablishConnection()
        {
            DbSettings = new SettingsDb();
            if (Constants.ClientIdName != string.Empty && File.Exists(Path.Combine(Constants.PathToPatAnalyzeClients, Constants.ClientIdName)))
            {
                using (new DatabaseConnection()) { }
            }
        }

        /// <summary>
        /// Releases every open file of both databases so that they can be zipped, deleted or replaced.
        /// </summary>
        public static void DisposeConnection()
        {
            DbSettings = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SQLiteConnection.ClearAllPools();
        }

        public void Dispose()
        {
            DbClient.Dispose();
        }
    }
}
