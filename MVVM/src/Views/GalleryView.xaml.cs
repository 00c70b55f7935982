using System.Windows.Controls;

namespace MVVM.Views
{
    /// <summary>
    /// The pictures of the selected element (GalleryViewModel).
    /// </summary>
    public partial class GalleryView : UserControl
    {
        public GalleryView()
        {
            InitializeComponent();
        }
    }
}
