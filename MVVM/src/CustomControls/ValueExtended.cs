using System;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One row of the values list: the kind of value (as a name and as its basis and subscript),
    /// the measured value, its limit, its verdict and its date.
    /// </summary>
    public class ValueExtended
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Basis { get; set; }
        public string Subscript { get; set; }
        public string ValueTested { get; set; }
        public string ValueLimited { get; set; }
        public string Verdict { get; set; }
        public DateTime Date { get; set; }
    }
}
