using DataTypes;
using DataTypes.Enums;
using Helpers;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace MVVM.Managers
{
    /// <summary>
    /// Finds the database file of each client in the clients' folder by the client's short name.
    /// </summary>
    public class ClientIdManager
    {
        /// <summary>
        /// Client short name -> path (or file name) of its database.
        /// </summary>
        public Dictionary<string, string> clientIdWithPath = new Dictionary<string, string>();

        /// <summary>
        /// Reads the short name of the client (the root of the tree) of every database in the
        /// clients' folder.
        /// </summary>
        public void ExistedClientIdInDirectory()
        {
            clientIdWithPath.Clear();
            if (!Directory.Exists(Constants.PathToPatAnalyzeClients))
                return;

            foreach (string path in Directory.GetFiles(Constants.PathToPatAnalyzeClients, Constants.PatAnalyzeFileExtension))
            {
                try
                {
                    using (var connection = new SQLiteConnection("Data Source=" + path, true))
                    using (var command = new SQLiteCommand("SELECT ShortName FROM Tree WHERE Type = @p0 ORDER BY Id LIMIT 1", connection))
                    {
                        connection.Open();
                        command.Parameters.AddWithValue("@p0", (int)TREE_TYPES.CLIENT);
                        string clientId = Convert.ToString(command.ExecuteScalar());
                        if (!string.IsNullOrEmpty(clientId) && !clientIdWithPath.ContainsKey(clientId))
                            clientIdWithPath.Add(clientId, path);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, path);
                }
            }
        }

        /// <summary>
        /// The database of the client, or an empty string when it has none.
        /// </summary>
        public string GetPath(string clientId)
        {
            return clientId != null && clientIdWithPath.TryGetValue(clientId, out string path) ? path : string.Empty;
        }
    }
}
