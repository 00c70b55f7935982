/*
 * Wraps System.IO.Compression to zip a whole folder, zip a chosen set of files, or unzip an
 * archive into a folder. Each method catches any exception, logs it with Logger and returns false,
 * so callers check the result instead of catching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Helpers
{
    public static class ZipFileController
    {
        /// <summary>
        /// Zips a whole folder; false when it fails.
        /// </summary>
        public static bool CreateFile(string sourceDirectory, string zipFilePath)
        {
            try
            {
                // Throws, and so returns false, when a file already exists at zipFilePath.
                ZipFile.CreateFromDirectory(sourceDirectory, zipFilePath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Zips the files: each key is a file's path, its value the name of the entry.
        /// </summary>
        public static bool CreateFileFromFiles(Dictionary<string, string> files, string zipFilePath)
        {
            try
            {
                // Create mode starts a new archive file, which is finished when it is disposed at
                // the end of the using block.
                using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    // An empty dictionary gives an archive with no entries, while a missing source
                    // file ends the loop and the method returns false.
                    foreach (var file in files)
                        archive.CreateEntryFromFile(file.Key, file.Value);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        public static bool UnZipFile(string zipFilePath, string destinationDirectory)
        {
            try
            {
                // Returns false when a file to extract already exists in the destination.
                ZipFile.ExtractToDirectory(zipFilePath, destinationDirectory);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }
    }
}
