namespace MVVM.CustomControls
{
    /// <summary>
    /// Which tests a report takes by their verdict: all, passed only or failed only.
    /// </summary>
    public class PrintFilter
    {
        public bool All { get; set; }
        public bool Pass { get; set; }
        public bool Fail { get; set; }
    }
}
