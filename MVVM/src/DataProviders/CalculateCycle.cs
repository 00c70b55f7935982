using DataTypes.Enums;
using System;
using System.Data.SQLite;

namespace MVVM.DataProviders
{
    /// <summary>
    /// Sets a device's next test date when a test of it is saved: the date the cycle counts from
    /// plus the device's test period in whole months, as the device screen does when the period
    /// changes. A device without a period keeps its next test date.
    /// </summary>
    public class CalculateCycle
    {
        private static readonly string PeriodKey = TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString();
        private static readonly string NextTestDateKey = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString();

        /// <summary>
        /// Runs on the caller's command (its connection and open transaction); its parameters are
        /// cleared first.
        /// </summary>
        public void BeginCalculateCycle(SQLiteCommand command, int testId, DateTime cycleStart)
        {
            command.CommandType = System.Data.CommandType.Text;
            command.Parameters.Clear();
            command.CommandText = "SELECT d.TreeId, d.Value FROM Test t JOIN TreeDetails d ON d.TreeId = t.TreeId WHERE t.Id = @p0 AND d.Key = @p1";
            command.Parameters.AddWithValue("@p0", testId);
            command.Parameters.AddWithValue("@p1", PeriodKey);
            int treeId = 0;
            int months = 0;
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read() || !int.TryParse(Convert.ToString(reader[1]), out months))
                    return;
                treeId = Convert.ToInt32(reader[0]);
            }

            command.Parameters.Clear();
            command.Parameters.AddWithValue("@p0", treeId);
            command.Parameters.AddWithValue("@p1", NextTestDateKey);
            // Stored as yyyy-MM-dd, which every reader parses back whatever its culture.
            command.Parameters.AddWithValue("@p2", cycleStart.AddMonths(months).ToString("yyyy-MM-dd"));
            command.CommandText = "UPDATE TreeDetails SET Value = @p2 WHERE TreeId = @p0 AND Key = @p1";
            if (command.ExecuteNonQuery() == 0)
            {
                command.CommandText = "INSERT INTO TreeDetails (TreeId, Key, Value) VALUES (@p0, @p1, @p2)";
                command.ExecuteNonQuery();
            }
        }
    }
}
