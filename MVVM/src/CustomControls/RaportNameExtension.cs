namespace MVVM.CustomControls
{
    /// <summary>
    /// One row of the heading screen: a report's title or number and its stored value.
    /// </summary>
    public class RaportNameExtension
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
