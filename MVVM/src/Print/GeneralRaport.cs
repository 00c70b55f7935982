/*
 * Prints the general test report through System.Drawing printing, to a printer, to PDF or into an
 * on-screen preview. Print, PrintToPDF and ShowPrintPreView each create a new PrintDocument, hook
 * Pdoc_PrintPage to it and then reset PrintMain's shared correctNumber and currentRaportNumber.
 * Pdoc_PrintPage draws the logo, report name and main array only on the first page, then the test
 * table. The static numberOfSkipTest holds the index of the next test row between pages, so a full
 * page asks for another and the next call resumes at that row. The report number is saved only
 * after a confirmed print or a successful PDF export.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.WindowService;
using MVVM.Views;

namespace MVVM.Print
{
    public class GeneralRaport : PrintMain, IPrintRaport
    {
        private static int numberOfSkipData = 0;
        /// <summary>
        /// Index of the first test row to draw on the next page. It is static, so every
        /// GeneralRaport shares it. It is 0 only before the first page and after the last row, and
        /// Pdoc_PrintPage relies on that to decide whether to draw the report heading.
        /// </summary>
        private static int numberOfSkipTest = 0;

        public PrintSettingExtension printSettingExtension { get; set; }

        /// <summary>
        /// Passed to DrawColumnInRow for the two date columns and the verdict column; the ID and
        /// localization columns leave that argument at the call's default.
        /// </summary>
        private bool inCenter = true;

        private PrintDocument pdoc = null;
        private int margineRight;
        /// <summary>
        /// False only in preview, where Pdoc_PrintPage shifts the drawing origin by the printable
        /// area offset; printing and PDF export set it true.
        /// </summary>
        private bool printAction = true;
        /// <summary>
        /// Kept so PreviewNextPage can page through the dialog that ShowPrintPreView opened.
        /// </summary>
        private PrintPreviewDialog dlg;
        /// <summary>
        /// PrintDocument calls this once per page. The running vertical position y is in page
        /// units, and each helper advances it through its ref argument.
        /// </summary>
        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            var ev = e.MarginBounds;

            var margins = e.PageSettings.PrintableArea;

            if (!printAction)
            {
                e.Graphics.TranslateTransform(margins.X, margins.Y); // once graphics is translated we leave printable area and use only normal bounds
            }

            // With OriginAtMargins off, a landscape page reads the printable area with its sides
            // swapped, so the width comes from the area's height.
            int width = (int)Math.Floor(pdoc.OriginAtMargins
                   ? ev.Height
                   : (e.PageSettings.Landscape
                       ? margins.Height
                       : margins.Width));
            int height = (int)Math.Floor(pdoc.OriginAtMargins ? ev.Height : (e.PageSettings.Landscape ? margins.Width : margins.Height));

            int marginLeft = e.PageSettings.Margins.Left;
            int marginRight = e.PageSettings.Margins.Right;
            int marginTop = e.PageSettings.Margins.Top;
            int marginBottom = e.PageSettings.Margins.Bottom;

            int newWidth = width;

            int newHeight = height;

            margineRight = marginRight;
            // Height of one text line in FontSize, used as the spacing unit for rows and gaps.
            var heightOfRow = e.Graphics.MeasureString("\n", FontSize).Height;

            float y = marginTop;

            // Right edge for drawing; the table columns and separator lines stop here.
            int maxWidth = newWidth - marginRight;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var graphics = e.Graphics;

            // Copied from the public property on every page, so a change made between pages is
            // picked up.
            printSettingExtensionReference = printSettingExtension;

            //Logo
            if (numberOfSkipTest == 0)
            {
                // numberOfSkipTest is 0 only on the first page, so the logo, report name and main
                // array appear once per report.
                var imageLogo = PrintLogo();

                if (imageLogo != null)
                {
                    graphics.DrawImage(imageLogo, DrawAtMiddlePage(marginLeft, marginRight, newWidth, imageLogo.Width, y));
                    // The logo is centred between the margins and followed by two blank lines.
                    y += imageLogo.Size.Height + heightOfRow * 2;
                }

                PrintRaportName(ref graphics, SETTING_TYPES.GeneralReportName, ref y, marginLeft, SETTING_TYPES.NumberGeneralReport, maxWidth);


                //Description
                y += 7;

                PrintMainArray(ref graphics, ref y, maxWidth, marginLeft, marginRight, heightOfRow);

                y += heightOfRow;
            }

            // Draws the test table down to newHeight - marginBottom. A true result means rows
            // remain, so HasMorePages makes PrintDocument call this handler again for the next
            // page.
            if (PrintInspection(ref graphics, ref y, maxWidth, marginLeft, heightOfRow, newHeight - marginBottom))
            {
                e.HasMorePages = true;
            }

            // Drawn on every page with the full page bounds rather than the margin bounds.
            PrintDemo(ref graphics, e.PageBounds);
        }


        /// <summary>
        /// Depends on dlg, which only ShowPrintPreView creates.
        /// </summary>
        public void PreviewNextPage(object sender, System.EventArgs e)
        {
            dlg.PrintPreviewControl.StartPage += 1;
        }
        /// <summary>
        /// Renders through PrintDocumentToPDF; the report number is saved only when that call
        /// returns true.
        /// </summary>
        public void PrintToPDF()
        {
            printSettingExtensionReference = printSettingExtension;
            printAction = true;
            pdoc = new PrintDocument();
            pdoc.PrintPage += Pdoc_PrintPage;
            if (PrintDocumentToPDF(pdoc))
                SaveRaportNumber(SETTING_TYPES.NumberGeneralReport);
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;
        }

        public bool Print()
        {
            pdoc = new PrintDocument();
            PrinterSettings ps = new PrinterSettings();
            PrintDialog pd = new PrintDialog();
            pd.Document = pdoc;

            // Cancelling the dialog prints nothing and saves no report number, but the shared
            // counters below are still reset.
            if (pd.ShowDialog() == DialogResult.OK)
            {
                printAction = true;
                PaperSource ee = new PaperSource();
                ee.RawKind = 4;
                ps = pd.PrinterSettings;
                pdoc.PrinterSettings = ps;
                pdoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(Pdoc_PrintPage);

                if (PageSettings != null)
                {
                    pdoc.DefaultPageSettings = PageSettings;
                }
                pdoc.DefaultPageSettings = PageSettings;

                // Takes the paper source chosen in the print dialog, so the stored page settings
                // do not replace it.
                pdoc.DefaultPageSettings.PaperSource = ps.DefaultPageSettings.PaperSource;
                pdoc.Print();

                // Runs only after a confirmed print.
                SaveRaportNumber(SETTING_TYPES.NumberGeneralReport);
            }
            // Reset whether or not anything was printed.
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;

            // Returns false in every case.
            return false;
        }

        /// <summary>
        /// Opens the preview only when GetAllAvailablePrinters yields at least one printer.
        /// Otherwise it shows a warning and returns true, so true means no preview was shown.
        /// </summary>
        public bool ShowPrintPreView()
        {
            var firstOrDefault = GetAllAvailablePrinters().FirstOrDefault();
            if (firstOrDefault != null)
            {
                // Preview output needs the printable-area shift in Pdoc_PrintPage.
                printAction = false;
                pdoc = new System.Drawing.Printing.PrintDocument();
                pdoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(Pdoc_PrintPage);
                if (PageSettings != null)
                {
                    pdoc.DefaultPageSettings = PageSettings;
                }

                dlg = new PrintPreviewDialog();

                pdoc.PrintController = new StandardPrintController();

                dlg.Document = pdoc;
                // The dialog is placed on the right half of the primary screen's working area, at
                // x = s.Width / 2. On a 1920-wide screen that is 960 px wide at x 960.
                var s = Screen.PrimaryScreen.WorkingArea.Size;


                dlg.DesktopBounds = new System.Drawing.Rectangle(0, -150, s.Width / 2, s.Height + 200);

                ((ToolStripButton)((ToolStrip)dlg.Controls[1]).Items[0]).Visible = false;
                dlg.Dock = DockStyle.Right;

                dlg.ShowInTaskbar = false;
                dlg.ShowIcon = false;
                dlg.ShowIcon = false;
                dlg.SetDesktopLocation(s.Width / 2, 0);

                dlg.TopLevel = true;

                // Blocks until the preview is closed, and pages are rendered through
                // Pdoc_PrintPage while it is open. The counters are reset only afterwards.
                dlg.ShowDialog();

                PrintMain.correctNumber = 0;
                PrintMain.currentRaportNumber = 1;
                return false;
            }
            else
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.WARNING);
                messagePopupWindow.ShowDialog();

                return true;
            }
        }

        public void test(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The table of the tests: a header row, then one row per test from numberOfSkipTest on
        /// (ID, localization, test date, next test date, verdict), then the approval line. Returns
        /// true when the page is full and the rows go on on the next page.
        /// </summary>
        protected override bool PrintInspection(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight)
        {
            // Five equal columns. Integer division drops the remainder, e.g. (777 - 100) / 5 =
            // 135, leaving 2 units unused at the right.
            int sizeOfColumn = (pageWidth - margineLeft) / 5;
            using (Database.DatabaseConnection dbCon = new Database.DatabaseConnection())
            {
                Database.Controllers.ClientControllerManager manager = dbCon.DbClient.ClientControllerManager;
                // The tests are read again on every page, so numberOfSkipTest only stays valid if
                // they come back in the same order each time.
                Test[] tests = GetTreeElementTest(GetTreeDevice(), dbCon);
                // The header row is drawn on every page, with lines above and below it.
                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                DrawRow(ref graphics, ref height, margineLeft, enter, new GeneralRaportExtension { Id = Resource.ID, Localization = Resource.Localization, TestDate = Resource.TestDate, NextTestDate = Resource.TestNextDate, Evaluation = Resource.Verdict }, sizeOfColumn);
                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                // Starts at the row where the previous page stopped.
                for (; numberOfSkipTest < tests.Length; numberOfSkipTest++)
                {
                    Tree device = manager.TreeControllers.GetTreeById(tests[numberOfSkipTest].TreeId);
                    // The next test date is the device's NextTestDate detail, parsed with the
                    // current culture. A missing or unparsable value leaves the cell empty.
                    TreeDetails nextTestDate = manager.TreeDetailsControllers.GetTreeDetails().FirstOrDefault(x => x.TreeId == device.Id && x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString());
                    DrawRow(ref graphics, ref height, margineLeft, enter, new GeneralRaportExtension
                    {
                        Id = device.ShortName,
                        Localization = GetLocationOfDevice(device.Id, ref manager),
                        TestDate = tests[numberOfSkipTest].TestDate.ToString(DataTypes.Constants.DateFormat),
                        NextTestDate = nextTestDate != null && DateTime.TryParse(nextTestDate.Value, out DateTime next) ? next.ToString(DataTypes.Constants.DateFormat) : "",
                        Evaluation = VerdictDictionary.GetValueName((EVALUATION)tests[numberOfSkipTest].Evaluation)
                    }, sizeOfColumn);
                    graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                    // When a row reaches the page bottom, the index moves past that row and true
                    // is returned, so the row is not drawn twice. With 30 tests and a page full
                    // after row 11, the next page starts at row 12.
                    if (CheckIfEndOfPage(height, pageHeight))
                    {
                        numberOfSkipTest++;
                        return true;
                    }
                }
            }
            // All rows are drawn, so the index is reset for the next report. A blank line follows,
            // then the approval block on this page.
            numberOfSkipTest = 0;
            height += enter;
            PrintApproved(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight);
            return false;
        }

        /// <summary>
        /// Draws the five cells of one row side by side, each from the same top height.
        /// fullHeightOnRow is passed by ref to every cell call and decides where the next row
        /// begins. Always returns false.
        /// </summary>
        private bool DrawRow(ref Graphics graphics, ref float height, int margineLeft, float enter, GeneralRaportExtension generalReport, int sizeOfColumn)
        {
            float _enter = height;

            float fullHeightOnRow = height;

            float _marginLeft = margineLeft;

            height = _enter;

            //Id
            DrawColumnInRow(ref graphics, generalReport.Id, height, enter, sizeOfColumn, ref fullHeightOnRow, _marginLeft);
            _marginLeft += sizeOfColumn;

            //Localization
            DrawColumnInRow(ref graphics, generalReport.Localization, height, enter, sizeOfColumn, ref fullHeightOnRow, _marginLeft);
            _marginLeft += sizeOfColumn;

            //TestDate
            DrawColumnInRow(ref graphics, generalReport.TestDate, height, enter, sizeOfColumn, ref fullHeightOnRow, _marginLeft, inCenter);
            _marginLeft += sizeOfColumn;

            //NextTestDate
            DrawColumnInRow(ref graphics, generalReport.NextTestDate, height, enter, sizeOfColumn, ref fullHeightOnRow, _marginLeft, inCenter);
            _marginLeft += sizeOfColumn;

            //Evaluation
            DrawColumnInRow(ref graphics, generalReport.Evaluation, height, enter, sizeOfColumn, ref fullHeightOnRow, _marginLeft, inCenter);

            // Moves the caller's height to fullHeightOnRow as the cell calls left it, so the next
            // row starts below this one.
            height = fullHeightOnRow;

            return false;
        }
    }
}
