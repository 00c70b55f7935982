using Database;
using Database.Controllers;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace MVVM.Managers
{
    public class TreeDatabaseManager
    {
        /// <summary>
        /// The tree's icon of an element type: the client, an (empty) localization or a device.
        /// </summary>
        public static Geometry SelectTreeIcon(TREE_TYPES type)
        {
            switch (type)
            {
                case TREE_TYPES.CLIENT: return StyleResourceDictionary._styles["Client"] as Geometry;
                case TREE_TYPES.DEVICE: return StyleResourceDictionary._styles["Equipment"] as Geometry;
                default: return StyleResourceDictionary._styles["Object"] as Geometry;
            }
        }

        /// <summary>
        /// The path of short names from the client down to the element, e.g. "C1/Room/Dev00001";
        /// every element above a device ends with "/".
        /// </summary>
        public string GetLocationOfDevice(int? id, ref ClientControllerManager dbController)
        {
            var tree = dbController.TreeControllers.GetTreeById(id);
            if (tree.ParentId == null)
                return tree.ShortName + "/";
            string location = GetLocationOfDevice(tree.ParentId, ref dbController);
            return tree.Type == (int)TREE_TYPES.DEVICE ? location + tree.ShortName : location + tree.ShortName + "/";
        }
    
        /// <summary>
        /// The clients of every client file: short name, name and the file's name.
        /// </summary>
        public List<Tuple<string, string, string>> RetrieveAllClientsFromDirectory()
        {
            var clients = new List<Tuple<string, string, string>>();
            string currentClient = Constants.ClientIdName;
            foreach (string file in Directory.GetFiles(Constants.PathToPatAnalyzeClients, Constants.PatAnalyzeFileExtension))
            {
                Constants.ClientIdName = Path.GetFileName(file);
                using (var connection = new DatabaseConnection())
                {
                    var client = connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().FirstOrDefault(x => x.ParentId == null && x.Type == (int)TREE_TYPES.CLIENT);
                    if (client != null)
                        clients.Add(Tuple.Create(client.ShortName, client.Name, Constants.ClientIdName));
                }
            }
            Constants.ClientIdName = currentClient;
            return clients;
        }

        /// <summary>
        /// The devices of a client file: id, short name and name.
        /// </summary>
        public List<Tuple<int, string, string>> RetrieveAllDevicesFromClient(string clientFileName)
        {
            string currentClient = Constants.ClientIdName;
            Constants.ClientIdName = clientFileName;
            try
            {
                using (var connection = new DatabaseConnection())
                {
                    return connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Type == (int)TREE_TYPES.DEVICE).ToList()
                        .Select(x => Tuple.Create(x.Id, x.ShortName, x.Name)).ToList();
                }
            }
            finally
            {
                Constants.ClientIdName = currentClient;
            }
        }
    }
}
