using DataTypes.Enums;
using Domain.Settings;
using System;

namespace MVVM.DataProviders
{
    /// <summary>
    /// Turns a meter as a test names it into a meter of the settings.
    /// </summary>
    public static class MeterTools
    {
        /// <summary>
        /// "Name (SerialNo)" gives that name and serial number, the way the tests list shows a
        /// meter; a text without a bracket is both the name and the serial number.
        /// </summary>
        public static Meter Assembly(string meter)
        {
            int bracket = meter.LastIndexOf(" (", StringComparison.Ordinal);
            return new Meter
            {
                Name = bracket < 0 ? meter : meter.Substring(0, bracket),
                SerialNo = bracket < 0 ? meter : meter.Substring(bracket + 2).TrimEnd(')'),
                Status = (int)STATUS_TYPES.ACTIVE,
                TestDate = DateTime.Now
            };
        }
    }
}
