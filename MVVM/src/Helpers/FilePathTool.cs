using DataTypes;
using System.IO;

namespace Helpers
{
    public static class FilePathTool
    {
        /// <summary>
        /// Creates the data folder and the clients' folder when they are missing.
        /// </summary>
        public static void CreatePathsToDatabaseIfNotExist()
        {
            Directory.CreateDirectory(Constants.PathToPatAnalyze);
            Directory.CreateDirectory(Constants.PathToPatAnalyzeClients);
        }

        /// <summary>
        /// Leaves a file that the program wrote writable: no read-only or hidden attribute.
        /// </summary>
        public static void SetAttributeForFile(string path)
        {
            if (File.Exists(path))
                File.SetAttributes(path, FileAttributes.Normal);
        }
    }
}
