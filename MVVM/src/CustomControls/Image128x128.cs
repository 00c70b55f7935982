/*
 * Sets the resize bounds so the longer side of an image becomes 128 pixels while keeping its
 * aspect ratio, then lets the ImageProcessing base resize the image to those bounds. Images within
 * 128 by 128, including exactly 128 by 128, keep their own size. The constructor's bounds are
 * replaced on every call.
 */
using System.Drawing;

namespace MVVM.CustomControls
{
    public class Image128x128 : ImageProcessing
    {
        public Image128x128(int maxImageWidth, int maxImageHeight)
            : base(maxImageWidth, maxImageHeight)
        { }
        public override Image ImageResize(Image img)
        {
            if (img.Height / 128d > 1 || img.Width / 128d > 1)
            {
                // Both sides are divided by the larger ratio. For example, an image 512 wide by
                // 256 high has ratios 4 and 2, so the else branch gives width 128 and height 64;
                // the int casts truncate any fraction.
                if (img.Height / 128d >= img.Width / 128d)
                {
                    MaxImageHeight = (int)(img.Height / (img.Height / 128D));
                    MaxImageWidth = (int)(img.Width / (img.Height / 128D));
                }
                else
                {
                    MaxImageHeight = (int)(img.Height / (img.Width / 128D));
                    MaxImageWidth = (int)(img.Width / (img.Width / 128D));
                }
            }
            else
            {
                MaxImageWidth = img.Width;
                MaxImageHeight = img.Height;
            }
            return base.ImageResize(img);
        }
    }
}
