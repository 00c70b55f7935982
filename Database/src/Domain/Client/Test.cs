using System;

namespace Domain.Client
{
    public class Test
    {
        public int Id { get; set; }
        public int TreeId { get; set; }
        public int? MeterId { get; set; }
        public int? InspectorId { get; set; }
        public int Evaluation { get; set; }
        public string Sequence { get; set; }
        public string Description { get; set; }
        public DateTime TestDate { get; set; }
    }
}
