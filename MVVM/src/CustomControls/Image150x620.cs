namespace MVVM.CustomControls
{
    /// <summary>
    /// The logo of the reports, at most 620 by 150, and the inspector's stamp (150 by 620).
    /// </summary>
    public class Image150x620 : ImageProcessing
    {
        public Image150x620(int maxImageWidth, int maxImageHeight)
            : base(maxImageWidth, maxImageHeight)
        { }
    }
}
