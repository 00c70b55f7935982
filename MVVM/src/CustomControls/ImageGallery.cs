using System.Windows.Media.Imaging;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One picture of the gallery and the id of the TreeDetails row that stores it.
    /// </summary>
    public class ImageGallery
    {
        public int Id { get; set; }
        public BitmapImage ImageData { get; set; }
    }
}
