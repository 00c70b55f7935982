using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using System;
using System.Collections.Generic;

namespace MVVM.CustomControls
{
    /// <summary>
    /// What the print window hands to a report: the selected element, the filters and the chosen fields.
    /// </summary>
    public class PrintSettingExtension
    {
        public Tree TreeSelected { get; set; }
        public bool IncludeChildObject { get; set; }
        public bool IncludeLastTest { get; set; }
        public PrintFilter Filter { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Person Inspector { get; set; }
        public List<CheckBoxExtended> Settings { get; set; } = new List<CheckBoxExtended>();
        public string DemandNumber { get; set; }
        public string MeasurementType { get; set; }
        public List<DANGER_INFO_EVALUATE> DangerInfo { get; set; } = new List<DANGER_INFO_EVALUATE>();
    }
}
