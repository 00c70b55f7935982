/*
 * Checks meter editing through MeterModel against a reset database; the constructor clears the
 * test folder and reconnects before each test, so no meter carries over between tests. One test
 * edits a meter across two model instances, finds it by serial number and deletes it; the other
 * saves a serial number twice.
 */
using Database;
using DataTypes.Enums;
using MVVM.Models;
using System;
using System.Linq;
using Xunit;

namespace Tests.Settings
{
    public class MeterTests
    {
        public MeterTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        [Fact]
        public void AMeterIsAddedEditedFoundBySerialNumberAndDeleted()
        {
            var meters = new MeterModel();
            meters.AddMeter();
            var meter = meters.MeterList.Single();
            meter.SerialNo = "SN-1";
            meter.Cycle = 12;
            meter.TestDate = new DateTime(2027, 1, 2);
            meters.Save();
            // A second model reloads from the database, so this edit only works if the first Save
            // stored the row; the cycle and test date must survive a save that changes only the
            // name.
            var again = new MeterModel();
            again.MeterList.Single().Name = "Tester";
            again.Save();

            var found = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterBySerialNo("SN-1");
            Assert.Equal("Tester", found.Name);
            Assert.Equal(12, found.Cycle);
            Assert.Equal(new DateTime(2027, 1, 2), found.TestDate);

            again.SelectedItem = again.MeterList.Single();
            again.DeleteMeter();
            // Deleting only marks the row: a new model no longer lists it, yet the serial-number
            // lookup still returns it with the deleted status.
            Assert.Empty(new MeterModel().MeterList);
            Assert.Equal((int)STATUS_TYPES.DELETED, DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterBySerialNo("SN-1").Status);
        }

        [Fact]
        public void ASerialNumberThatAnotherMeterHoldsIsNotSaved()
        {
            var meters = new MeterModel();
            meters.AddMeter();
            meters.AddMeter();
            meters.MeterList[0].SerialNo = "SN-1";
            meters.Save();
            meters.MeterList[1].SerialNo = "SN-1";

            // This second Save is expected to refuse the duplicate, so only one stored meter
            // carries the serial number.
            meters.Save();

            Assert.Single(DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetAllMeters(), x => x.SerialNo == "SN-1");
        }
    }
}
