namespace MVVM.CustomControls
{
    /// <summary>
    /// The logo of a device label, at most 256 by 256.
    /// </summary>
    public class Image256x256 : ImageProcessing
    {
        public Image256x256(int maxImageWidth, int maxImageHeight)
            : base(maxImageWidth, maxImageHeight)
        { }
    }
}
