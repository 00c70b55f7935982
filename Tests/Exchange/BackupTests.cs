using Database;
using DataTypes;
using DataTypes.Enums;
using Helpers;
using MVVM.Backups;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Exchange
{
    public class BackupTests
    {
        public BackupTests()
        {
            TestFolder.Reset();
        }

        /// <summary>
        /// The start's backup, then the restore the way RestoreDB does it: the data folder is
        /// replaced by the backup's content.
        /// </summary>
        [Fact]
        public void TheBackupAtStartGoesWhereTheSettingsSayAndRestoresTheData()
        {
            ExchangeData.CreateClient();
            var expected = ExchangeData.Describe();
            string folder = Path.Combine(TestFolder.Root, "backups");
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
            new AutomaticBackup();
            Assert.False(Directory.Exists(folder));

            var saveDirectory = settings.GetSettingByType(SETTING_TYPES.SAVE_DIRECTORY);
            saveDirectory.Value = folder;
            settings.UpdateSetting(saveDirectory);
            new AutomaticBackup();
            string backup = Directory.GetFiles(folder, "*.cpadb").Single();

            using (var db = new DatabaseConnection())
                db.DbClient.ClientControllerManager.TreeControllers.RemoveTree(db.DbClient.ClientControllerManager.TreeControllers.GetTreeById(2));
            DatabaseConnection.DisposeConnection();
            Directory.Delete(Constants.PathToPatAnalyze, true);
            Assert.True(ZipFileController.UnZipFile(backup, Constants.PathToPatAnalyze));
            DatabaseConnection.EstablishConnection();

            Assert.Equal(expected, ExchangeData.Describe());
        }
    }
}
