namespace MVVM.CustomControls
{
    /// <summary>
    /// Tests of the summary report counted by the protection class of their device.
    /// </summary>
    public class SummaryRaportClass
    {
        public int ClassZero { get; set; }
        public int ClassOne { get; set; }
        public int ClassTwo { get; set; }
        public int ClassTree { get; set; }
    }
}
