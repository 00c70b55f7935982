/*
 * Tests the per-client database file: each test resets the test folder and points
 * Constants.ClientIdName at one client file. The first test writes a client, location and device
 * tree with details, a test, a test extension, a value and value details, reads them in a second
 * context and removes the device in the context that read it back, checking in a third context
 * which rows remain. The second test stores data, disposes the connection, moves the data folder
 * away and back, then reconnects and expects the same setting and tree.
 */
using Database;
using Database.Contexts;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Storage
{
    public class ClientDatabaseTests
    {
        public ClientDatabaseTests()
        {
            TestFolder.Reset();
            Constants.ClientIdName = "client_1" + Constants.ClientFileExtension;
        }

        private static int AddTree(ClientDataContext context, int? parentId, TREE_TYPES type, string shortName)
        {
            // Name is derived from the short name, so only ShortName needs checking later.
            return context.ClientControllerManager.TreeControllers.AddTree(new Tree { ParentId = parentId, Type = (int)type, ShortName = shortName, Name = shortName + " name" });
        }

        [Fact]
        public void ATreeWithTestsIsSavedReadBackAndRemovedWithItsChildren()
        {
            // The ids are declared outside the using blocks so later contexts can look up the rows
            // written in the first one.
            int deviceId, testId, valueId;
            using (var context = new ClientDataContext())
            {
                // Opening a context creates the client file under the clients folder for the
                // current ClientIdName.
                Assert.True(File.Exists(Path.Combine(Constants.PathToPatAnalyzeClients, Constants.ClientIdName)));
                var manager = context.ClientControllerManager;
                int clientId = AddTree(context, null, TREE_TYPES.CLIENT, "C1");
                int localizationId = AddTree(context, clientId, TREE_TYPES.OBJECT, "Room");
                deviceId = AddTree(context, localizationId, TREE_TYPES.DEVICE, "D1");
                manager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = deviceId, Key = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), Value = "S-1" });
                testId = manager.TestControllers.AddTest(new Test { TreeId = deviceId, Evaluation = (int)EVALUATION.PASS, TestDate = new DateTime(2026, 5, 6) });
                manager.TestExtensionsControllers.AddTestExtensions(new TestExtensions { TestId = testId, Key = "Comment", Value = "ok" });
                valueId = manager.ValueControllers.AddValue(new Value { TestId = testId, Type = (int)VALUE_TYPES.RPE });
                manager.ValueDetailsControllers.AddValueDetails(new ValueDetails { ValueId = valueId, Key = VALUE_DETAILS_TYPES.VAL_RPE_RPE.ToString(), Value = "0.05" });
            }

            // A new context reads from the file, so these values prove the first context stored
            // them.
            using (var context = new ClientDataContext())
            {
                var manager = context.ClientControllerManager;
                var device = manager.TreeControllers.GetTreeById(deviceId);
                Assert.Equal("D1", device.ShortName);
                Assert.Equal("Room", manager.TreeControllers.GetTreeById(device.ParentId).ShortName);
                Assert.Equal("S-1", manager.TreeDetailsControllers.GetTreeDetails().Single(x => x.TreeId == deviceId).Value);
                var test = manager.TestControllers.GetTests().Single(x => x.TreeId == deviceId);
                Assert.Equal(new DateTime(2026, 5, 6), test.TestDate);
                Assert.Equal("ok", manager.TestExtensionsControllers.GetTestExtensions().Single(x => x.TestId == testId).Value);
                Assert.Equal((int)VALUE_TYPES.RPE, manager.ValueControllers.GetValues().Single(x => x.TestId == testId).Type);
                Assert.Equal("0.05", manager.ValueDetailsControllers.GetValueDetails().Single(x => x.ValueId == valueId).Value);

                // Removing the device is expected to cascade to its details, tests, extensions,
                // values and value details.
                manager.TreeControllers.RemoveTree(device);
            }

            using (var context = new ClientDataContext())
            {
                var manager = context.ClientControllerManager;
                Assert.Empty(manager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == deviceId));
                // The device held the only test, so every test-related table must now be empty,
                // not just the rows of this device.
                Assert.Empty(manager.TestControllers.GetTests());
                Assert.Empty(manager.TestExtensionsControllers.GetTestExtensions());
                Assert.Empty(manager.ValueControllers.GetValues());
                Assert.Empty(manager.ValueDetailsControllers.GetValueDetails());
                // The client and its location remain; only the device tree was removed.
                Assert.Equal(2, manager.TreeControllers.GetTrees().Count());
            }
        }

        [Fact]
        public void AfterDisposeTheFilesCanBeMovedAndEstablishFindsTheSameData()
        {
            DatabaseConnection.EstablishConnection();
            // DbClient opens the file named by ClientIdName, so the tree goes into client_1.
            using (var connection = new DatabaseConnection())
                AddTree(connection.DbClient, null, TREE_TYPES.CLIENT, "C1");
            // LAST_CLIENT_ID records which client file was in use; the check after reconnecting
            // reads it back.
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSettingByName(new Domain.Settings.Setting { Key = SETTING_TYPES.LAST_CLIENT_ID.ToString(), Value = Constants.ClientIdName });

            DatabaseConnection.DisposeConnection();
            string moved = Constants.PathToPatAnalyze + "_moved";
            // Moving the folder away and back needs the files released by DisposeConnection; the
            // test expects the data to be unchanged once it is back in place.
            Directory.Move(Constants.PathToPatAnalyze, moved);
            Directory.Move(moved, Constants.PathToPatAnalyze);
            // Reconnecting after the move must find the same settings and client data in the
            // folder it was restored to.
            DatabaseConnection.EstablishConnection();

            Assert.Equal(Constants.ClientIdName, DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID).Value);
            using (var connection = new DatabaseConnection())
                Assert.Equal("C1", connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Single().ShortName);
        }
    }
}
