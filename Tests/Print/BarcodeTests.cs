using Spire.Barcode;
using System.Drawing;
using Xunit;
using ZXing;

namespace Tests.Print
{
    /// <summary>
    /// The codes of a device label. Barcode itself cannot load where WPF is missing (its page and
    /// printer fields), so the test makes the calls its BarCodeGenerator and QRGenerator make: the
    /// settings, the image and the cut of its top band.
    /// </summary>
    public class BarcodeTests
    {
        public BarcodeTests()
        {
            TestFolder.Reset();
        }

        private static Bitmap Code(BarCodeType type, string id, float size, int cutTop)
        {
            var settings = new BarcodeSettings { Type = type, Data = id, Data2D = id, X = size, Y = size, ShowTextOnBottom = false, ShowText = false };
            Image image = new BarCodeGenerator(settings).GenerateImage();
            var target = new Bitmap(image.Width, image.Height);
            using (Graphics graphics = Graphics.FromImage(target))
                graphics.DrawImage(new Bitmap(image), 0, -cutTop);
            return target;
        }

        [Theory]
        [InlineData(BarCodeType.Code128, 0.8f, 12)]
        [InlineData(BarCodeType.QRCode, 0.8f, 40)]
        [InlineData(BarCodeType.QRCode, 0.5f, 40)]
        public void TheCodeOfADeviceIdDecodesBackToTheId(BarCodeType type, float size, int cutTop)
        {
            Result result = new BarcodeReader().Decode(Code(type, "DRL-01", size, cutTop));

            Assert.Equal("DRL-01", result?.Text);
            Assert.Equal(type == BarCodeType.Code128 ? BarcodeFormat.CODE_128 : BarcodeFormat.QR_CODE, result.BarcodeFormat);
        }
    }
}
