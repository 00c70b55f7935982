// Replacement for Spire.Barcode (not served by any package registry): the members the reports and
// the device barcodes call. The codes themselves are made by ZXing.Net, so they are real and readable.
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace Spire.Barcode
{
    public enum BarCodeType
    {
        Code128,
        QRCode
    }

    /// <summary>
    /// What to draw: the type, the data (Data2D for two-dimensional codes) and the module size in
    /// millimetres (X across, Y down for two-dimensional codes).
    /// </summary>
    public class BarcodeSettings
    {
        public BarCodeType Type { get; set; } = BarCodeType.Code128;
        public string Data { get; set; } = "";
        public string Data2D { get; set; }
        public float X { get; set; } = 1f;
        public float Y { get; set; } = 1f;
        public bool ShowText { get; set; } = true;
        public bool ShowTextOnBottom { get; set; } = true;
    }

    /// <summary>
    /// Draws the code at 96 dpi. Above the code the image keeps a blank band of TopBand pixels (the
    /// place of a top text), which the callers cut away; a linear code is BarHeight millimetres high.
    /// </summary>
    public class BarCodeGenerator
    {
        public const int TopBand = 40;
        private const float BarHeight = 15f;
        private const float Dpi = 96f;
        private readonly BarcodeSettings _settings;

        public BarCodeGenerator(BarcodeSettings settings)
        {
            _settings = settings;
        }

        public Image GenerateImage()
        {
            bool twoD = _settings.Type == BarCodeType.QRCode;
            string data = twoD && !string.IsNullOrEmpty(_settings.Data2D) ? _settings.Data2D : _settings.Data;
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.CHARACTER_SET, "UTF-8" } };
            BitMatrix matrix = new MultiFormatWriter().encode(data, twoD ? BarcodeFormat.QR_CODE : BarcodeFormat.CODE_128, 0, 0, hints);

            int moduleWidth = ToPixels(_settings.X);
            int moduleHeight = twoD ? ToPixels(_settings.Y) : ToPixels(BarHeight);
            int rows = twoD ? matrix.Height : 1;
            int textHeight = _settings.ShowText ? 20 : 0;
            var image = new Bitmap(matrix.Width * moduleWidth, TopBand + rows * moduleHeight + textHeight);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                for (int y = 0; y < rows; y++)
                    for (int x = 0; x < matrix.Width; x++)
                        if (matrix[x, y])
                            graphics.FillRectangle(Brushes.Black, x * moduleWidth, TopBand + y * moduleHeight, moduleWidth, moduleHeight);
                if (_settings.ShowText)
                {
                    float top = _settings.ShowTextOnBottom ? TopBand + rows * moduleHeight : TopBand - textHeight;
                    graphics.DrawString(data, new Font("Arial", 10), Brushes.Black, new RectangleF(0, top, image.Width, textHeight),
                        new StringFormat { Alignment = StringAlignment.Center });
                }
            }
            return image;
        }

        private static int ToPixels(float millimetres)
        {
            return System.Math.Max(1, (int)System.Math.Round(millimetres * Dpi / 25.4f));
        }
    }
}
