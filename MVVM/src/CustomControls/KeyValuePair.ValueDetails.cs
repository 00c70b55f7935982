namespace MVVM.CustomControls
{
    /// <summary>
    /// What a row of the value details adds: the name as basis and subscript, and the
    /// background brushes of its two cells (typed object, so that this class loads without WPF).
    /// </summary>
    public partial class KeyValuePair
    {
        public string Basis { get; set; }
        public string Subscript { get; set; }
        public object BackColorKey { get; set; }
        public object BackColorValue { get; set; }
    }
}
