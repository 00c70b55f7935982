/*
 * Reads and writes rows of the settings database's Meter table through SettingsDbCommand, turning
 * each result row into a Meter with Map. The queries build on one SELECT string and pass their
 * arguments in order to fill @p0, @p1 and so on. AddMeter and UpdateMeter list the same six fields
 * in the same order, and the update adds Id as @p6.
 */
using Domain.Settings;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Database.Controllers.Settings
{
    public class MeterControllers
    {
        private const string Select = "SELECT Id, SerialNo, Type, Status, Name, Cycle, TestDate FROM Meter";

        public List<Meter> GetAllMeters()
        {
            return SettingsDbCommand.Read(Select, Map);
        }

        public Meter GetMeterById(int? id)
        {
            return SettingsDbCommand.Read(Select + " WHERE Id = @p0", Map, id).FirstOrDefault();
        }

        public Meter GetMeterBySerialNo(string serialNo)
        {
            // When several meters share a serial number, ORDER BY Id with FirstOrDefault returns
            // the one with the lowest Id; no match gives null.
            return SettingsDbCommand.Read(Select + " WHERE SerialNo = @p0 ORDER BY Id", Map, serialNo).FirstOrDefault();
        }

        /// <summary>
        /// Returns the new meter's id.
        /// </summary>
        public int AddMeter(Meter meter)
        {
            // Execute's result is written back into meter.Id, so the caller's object carries its
            // new id after the call.
            meter.Id = SettingsDbCommand.Execute("INSERT INTO Meter (SerialNo, Type, Status, Name, Cycle, TestDate) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                meter.SerialNo, meter.Type, meter.Status, meter.Name, meter.Cycle, meter.TestDate);
            return meter.Id;
        }

        public void UpdateMeter(Meter meter)
        {
            SettingsDbCommand.Execute("UPDATE Meter SET SerialNo = @p0, Type = @p1, Status = @p2, Name = @p3, Cycle = @p4, TestDate = @p5 WHERE Id = @p6",
                meter.SerialNo, meter.Type, meter.Status, meter.Name, meter.Cycle, meter.TestDate, meter.Id);
        }

        private static Meter Map(SQLiteDataReader reader)
        {
            return new Meter
            {
                Id = SettingsDbCommand.Number(reader, "Id"),
                SerialNo = SettingsDbCommand.Text(reader, "SerialNo"),
                Type = SettingsDbCommand.Number(reader, "Type"),
                Status = SettingsDbCommand.Number(reader, "Status"),
                Name = SettingsDbCommand.Text(reader, "Name"),
                Cycle = SettingsDbCommand.Number(reader, "Cycle"),
                TestDate = SettingsDbCommand.Date(reader, "TestDate")
            };
        }
    }
}
