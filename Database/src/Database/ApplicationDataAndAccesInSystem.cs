using System.IO;

namespace Database
{
    public static class ApplicationDataAndAccesInSystem
    {
        /// <summary>
        /// Leaves a database file writable for every user of the machine: no read-only or hidden
        /// attribute.
        /// </summary>
        public static void SetFileAttributes(string path)
        {
            if (File.Exists(path))
                File.SetAttributes(path, FileAttributes.Normal);
        }
    }
}
