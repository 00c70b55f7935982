using Domain.Client;
using System;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A row of the schedule: a device and the date its next test falls due.
    /// </summary>
    public class ScheduleItem
    {
        public Tree Device { get; set; }
        public DateTime NextTestDate { get; set; }
    }
}
