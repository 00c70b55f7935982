using System;

namespace Domain.Settings
{
    public class Meter
    {
        public int Id { get; set; }
        public string SerialNo { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public string Name { get; set; }
        public int Cycle { get; set; }
        public DateTime TestDate { get; set; }
    }
}
