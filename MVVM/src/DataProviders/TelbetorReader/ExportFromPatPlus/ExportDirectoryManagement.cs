/*
 * Stages PatPlus files for import. It checks that the PatPlus settings file and clients folder
 * exist, copies them into temp folders and lists the staged client files. When the settings
 * structure is valid, it also deletes the application's existing configuration database and client
 * files. All of this happens inside IsPatPlusFilesExists, so calling it is not a read-only check;
 * DeleteFiles removes the staged copies afterwards.
 */
using DataTypes;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class ExportDirectoryManagement
    {
        public bool IsPatPlusFilesExists()
        {
            if (File.Exists(Constants.PathToTelbetorPATplus + "\\" + Constants.PatPlusSettings) && Directory.Exists(Constants.PathToTelbetorPATplusClients))
            {
                CreateDirectoryIfNotExists(Constants.PathToTempPatPlusFiles);
                CreateDirectoryIfNotExists(Constants.PathToTempPatPlusClients);
                CopyFilesFromAppDataToTemp();
                // Lists every file in the temp clients folder, not only those copied in this call,
                // so files left there by an earlier run are included.
                GetClientFiles();
                // The method returns true even when the settings structure is invalid. In that
                // case the existing databases are kept, and the caller's own validation rejects
                // the import.
                if (new ConfigurationStructureValidate(Constants.PathToTelbetorPATplus + "\\" + Constants.PatPlusSettings).IsStructureValid())
                    DeleteExistingDatabases();
               
                return true;
            }
            return false;
        }
        public IEnumerable<string> ClientFilePaths { get; set; }
        private void GetClientFiles()
        {
            ClientFilePaths = Directory.GetFiles(Constants.PathToTempPatPlusClients);
        }


        private void CopyFilesFromAppDataToTemp()
        {
            CopySettings();
            CopyClients();
        }
        private void CopyClients()
        {
            var filePaths = Directory.GetFiles(Constants.PathToTelbetorPATplusClients).Select(Path.GetFileName);
            if (filePaths.Any())
            {
                // Only .tdbf files that pass ClientStructureValidate are staged; other files are
                // skipped without notice.
                foreach (var filePath in filePaths.Where(x => x.ToString().EndsWith(".tdbf")))
                {
                    var isStructureValid = new ClientStructureValidate(Constants.PathToTelbetorPATplusClients + "\\" + filePath).IsStructureValid();
                    if (isStructureValid)
                        CopyFileIfExist(Constants.PathToTelbetorPATplusClients,
                           Constants.PathToTempPatPlusClients,
                           filePath);
                }
            }
        }

        private void CopySettings()
        {
            //Najpierw kopiowanie plików żeby odczyt był bez zakłóceń.
            // Folder Settings.
            if (File.Exists(Constants.PathToTelbetorPATplus + "\\" + Constants.PatPlusSettings))
            {
                CopyFileIfExist(Constants.PathToTelbetorPATplus, 
                Constants.PathToTempPatPlusFiles, 
                Constants.PatPlusSettings);
            }
        }
        private void CreateDirectoryIfNotExists(string directory)
        {
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }
        private void CopyFileIfExist(string fromDirectory,string toDirectory,string fileName)
        {
            // The destination is deleted first because File.Copy without overwrite throws if the
            // file exists. The source is not checked, so a missing source file throws
            // FileNotFoundException.
            DeleteFile(toDirectory + "\\" + fileName);
            File.Copy(fromDirectory + "\\" + fileName, toDirectory + "\\" + fileName);
        }
        public void DeleteFiles()
        {
            string configFilePath = Constants.PathToTempPatPlusFiles + "\\" + Constants.PatPlusSettings;
            DeleteFile(configFilePath);
            // Directory.GetFiles throws if the temp clients folder is missing;
            // IsPatPlusFilesExists creates that folder, so it must have run first.
            var filePaths = Directory.GetFiles(Constants.PathToTempPatPlusClients);
            if (filePaths.Any())
                foreach (var filepath in filePaths)
                    DeleteFile(filepath);
        }
        private void DeleteFile(string directory)
        {
            if (File.Exists(directory))
                File.Delete(directory);
        }
        private void DeleteExistingDatabases()
        {
            DeleteConfiguration();
            DeleteClients();
        }
        private void DeleteClients()
        {
            // Deletes every file in the application's clients folder, whatever its extension.
            string [] strings = Directory.GetFiles(Constants.PathToPatAnalyzeClients);
            if (strings.Any())
                foreach (var filepath in strings)
                    DeleteFile(filepath);
        }
        private void DeleteConfiguration()
        {
            DeleteFile(Constants.PathToPatAnalyze + "\\Configuration.db");
        }
    }
}
