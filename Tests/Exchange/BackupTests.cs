using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.Backups;
using MVVM.CustomControls;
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
        /// The start's backup goes to the folder last chosen for a backup (CreateBackupDB stores
        /// the folder its dialog returns as below), then the restore the way RestoreDB does it:
        /// the data folder is replaced by the backup's content.
        /// </summary>
        [Fact]
        public void TheBackupAtStartGoesWhereTheSettingsSayAndRestoresTheData()
        {
            ExchangeData.CreateClient();
            var expected = ExchangeData.Describe();
            string folder = Path.Combine(TestFolder.Root, "backups");
            new AutomaticBackup();
            Assert.False(Directory.Exists(folder));

            new SettingController().SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SAVE_DIRECTORY.ToString(), Value = folder });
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
