namespace MVVM.CustomControls
{
    /// <summary>
    /// Passed and failed counts of the summary report.
    /// </summary>
    public class SummaryRaportPositiveNegativ
    {
        public int Positive { get; set; }
        public int Negative { get; set; }
    }
}
