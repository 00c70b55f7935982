/*
 * Draws a PAT report page through System.Drawing printing. The PrintPage handler forces the paper
 * size and works out the usable page width and height. It then draws a header panel, title rows
 * and a device section, starting each at a fixed vertical offset. It asks for another page when
 * the device section reports overflow. The visual test table draws name/result pairs in a bordered
 * table under a title and a verdict header.
 */
using LangDictionary.Properties;
using MVVM.Interfaces;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using Domain.Client;
using DataTypes;
using System.Windows.Forms;

namespace MVVM.Print
{
    internal partial class PATRaport2 : PrintMain, IPrintRaport
    {
        private int numberOfSkipDevice = 0;
        private int numberOfSkipTest = 0;
        private int numberOfSkipImage = 0;
        private bool skipHeader = false;
        private bool skipVisualTest = false;
        private bool skipVisualMeas = false;
        private bool skipFooter = false;
        private bool skipImage = false;
        private bool clearPage = false;
        private int SizePrint = 0;
        private int numberOfSkipMeas;


        private PrintDocument pdoc = null;
        private int margineRight;
        private PrintPreviewDialog dlg;
        private bool printAction = false;
        private System.Drawing.Printing.PaperSize sizeA4;

        public MVVM.CustomControls.PrintSettingExtension printSettingExtension 
        {
            get;
            set;
        }

        Domain.Settings.Setting _currentLanguge;
        Domain.Client.Test testInfo = null;
        private void Pdoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            e.PageSettings.PaperSize = sizeA4;

            RectangleF pagebounds = e.MarginBounds;
            RectangleF digitizebounds = e.PageSettings.PrintableArea;

            // When printAction is false, the origin moves to the printable area's top-left corner,
            // so drawing coordinates start inside the printable region.
            if (!printAction)
            {
                e.Graphics.TranslateTransform(digitizebounds.X, digitizebounds.Y);
            }

            // With OriginAtMargins the margin bounds are used; otherwise the printable area is
            // used, with width and height swapped in landscape. For example, a printable area of
            // 800x1100 in landscape gives a width of 1100.
            int actualpagewidth = (int)Math.Floor(pdoc.OriginAtMargins ? pagebounds.Width : (e.PageSettings.Landscape ? digitizebounds.Height : digitizebounds.Width));
            int actualpageheight = (int)Math.Floor(pdoc.OriginAtMargins ? pagebounds.Height : (e.PageSettings.Landscape ? digitizebounds.Width : digitizebounds.Height));
            int margineLeft = e.PageSettings.Margins.Left;
            int margineRIght = e.PageSettings.Margins.Right;
            int margineTop = e.PageSettings.Margins.Top;
            int margineBottom = e.PageSettings.Margins.Bottom;
            int pageWidth = actualpagewidth;
            int pageHeight = actualpageheight;
            margineRight = margineRIght;
            // The height of one newline in FontSize serves as the row height for every drawing
            // helper.
            float Enter = e.Graphics.MeasureString("\n", FontSize).Height;

            float startHeight = margineTop;

            // Only the right margin is subtracted, so this is the x coordinate of the right edge,
            // not a width. For example, 827 - 100 gives 727.
            int pageWidthMinusMargines = pageWidth - margineRIght;
            Graphics graphics = e.Graphics;

            minimumSizeOfHedear = 20;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            printSettingExtensionReference = printSettingExtension;

            float tempStartHeight = startHeight;
            DrawHeaderInfoPanel(ref graphics,ref startHeight, margineLeft, pageWidth, margineTop, Enter);
            // Title rows start at a fixed offset below the top margin (100 + 170 = 270), whatever
            // height the header panel reached.
            tempStartHeight = margineTop + 150 + 20;
            DrawTitleRows(ref graphics, ref tempStartHeight, pageWidth);
            tempStartHeight += 10f;
            // A true result means content remains; setting HasMorePages makes the document raise
            // PrintPage again.
            if (DrawDeviceSection(ref graphics, ref tempStartHeight, pageWidth, Enter, margineLeft, pageWidthMinusMargines, pageHeight - margineBottom))
            {
                e.HasMorePages = true;
            }

            PrintDemo(ref graphics, e.PageBounds);

            // Clearing after drawing erases everything on the page, leaving it blank white.
            if (clearPage)
            {
                e.Graphics.Clear(Color.White);
            }
        }

        private void DrawVisualTestTable(ref Graphics graphics, ref float startHeight, int pageWidthMinusMargines, int margineLeft, float enter, float pageHeight, dynamic visualValue)
        {
            float tempStartHeight = startHeight;
            DrawTitle(ref graphics, ref startHeight, pageWidthMinusMargines, margineLeft, enter, pageHeight, Resource.PATRaport2VisualTest);
            // Restoring the height puts the verdict header on the title's row, right-aligned and
            // 50 units wider than its text.
            startHeight = tempStartHeight;
            DrawStringInRectangle(ref graphics, Resource.Verdict, pageWidthMinusMargines - graphics.MeasureString(Resource.Verdict, FontSize).Width - 50, ref startHeight, (int)graphics.MeasureString(Resource.Verdict, FontSize).Width + 50, enter,false,false);
            
            // \x01, \x02 and tab all act as separators, giving alternating name and result tokens.
            // For example, "A\x011\x02B\x010" splits into A, 1, B, 0.
            dynamic tempDetails = visualValue.Details.Value.Replace('\x01', '\x09').Replace('\x02', '\x09').Split('\x09');

            // Stepping by two up to Length - 1 drops a trailing unpaired token, and a pair with an
            // empty name draws nothing.
            for (int i = 0; i < tempDetails.Length - 1; i += 2)
            {
                float rowStartHeight = startHeight;
                if (!string.IsNullOrEmpty(tempDetails[i]))
                {
                    DrawStringInRectangle(ref graphics, tempDetails[i], margineLeft, ref startHeight, pageWidthMinusMargines, enter);
                    startHeight = rowStartHeight;
                    // Only the token "1" counts as positive; any other value prints the negative
                    // result in a 100-wide column at the right edge.
                    DrawStringInRectangle(ref graphics, tempDetails[i + 1] == "1" ? Resource.PATRaport2PositiveResult : Resource.PATRaport2NegativeResult, pageWidthMinusMargines - 100, ref startHeight, 100, enter,false,false);
                }
            }

            // The side borders span from the table's starting height to the last row, and a bottom
            // line then closes the table.
            DrawVerticalLine(ref graphics, tempStartHeight, margineLeft, startHeight, false);
            DrawVerticalLine(ref graphics, tempStartHeight, pageWidthMinusMargines, startHeight, false);
            graphics.DrawLine(pen, new PointF(margineLeft, startHeight), new PointF(pageWidthMinusMargines, startHeight));
        }
    }
}
