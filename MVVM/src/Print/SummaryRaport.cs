/*
 * Draws a multi-page summary report with System.Drawing printing, sent to a printer, a PDF or an
 * on-screen preview. Each entry point builds a fresh PrintDocument and hooks Pdoc_PrintPage. That
 * handler draws the logo, report name and main array only while both static resume counters are
 * zero, then passes the rest of the page to PrintInspection. PrintInspection draws three small
 * count tables once, then the automatic-procedure table, the manual-test table and the approval
 * block. It returns true when a table reaches the page bottom, which makes the handler set
 * HasMorePages. Instance skip flags plus static row counters and totals carry progress from one
 * PrintPage call to the next, and they are cleared when the last section completes.
 */
namespace MVVM.Print
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows;
    using DataTypes.Enums;
    using Database;
    using Domain.Client;
    using Interfaces;
    using MVVM.CustomControls;
    using MVVM.Dictionary;
    using MVVM.Print;
    using MVVM.WindowService;
    using Properties = LangDictionary.Properties;

    public class SummaryRaport : PrintMain, IPrintRaport
    {
        #region Property

        /// <summary>
        /// Replaced on every PrintToPDF, Print and ShowPrintPreView call. Pdoc_PrintPage reads
        /// OriginAtMargins from this field, so it has to be the document whose pages are being
        /// drawn.
        /// </summary>
        private PrintDocument pdoc;
        /// <summary>
        /// Static, so every SummaryRaport shares it. It is the index of the next
        /// automatic-procedure name to draw. A non-zero value means a page broke inside that table,
        /// which also makes Pdoc_PrintPage leave out the report header. Reset to 0 once the table's
        /// sum row is drawn.
        /// </summary>
        private static int numberOfSkipAutoProcedure;
        /// <summary>
        /// Static count of manual rows already drawn on earlier pages. It is the starting index
        /// into a list that DrawManualTest rebuilds on every call. Reset to 0 after the manual sum
        /// row.
        /// </summary>
        private static int numberOfManual;
        /// <summary>
        /// Static running totals for the table being drawn. The automatic table adds to them row by
        /// row across pages, while DrawManualTest clears them and recounts them from all tests.
        /// Both tables show the negative total as sumAll minus sumPositive.
        /// </summary>
        private static int sumAll, sumPositive;
        /// <summary>
        /// Per-instance progress flags for PrintInspection; true means the section was already
        /// drawn on an earlier page. All three are cleared at the end of a completed run so the
        /// next print starts from the top.
        /// </summary>
        private bool skipAutoProecedure, skipManual, skipHead;
        /// <summary>
        /// Copied from the page's right margin on each PrintPage call. Every table title uses
        /// pageWidth minus this value as its width.
        /// </summary>
        private int margineRight;
        /// <summary>
        /// True for printer and PDF output, false for preview. In preview Pdoc_PrintPage shifts all
        /// drawing by the printable-area offset.
        /// </summary>
        private bool printAction;
        /// <summary>
        /// Assigned only in ShowPrintPreView, so PreviewNextPage works only after a preview has
        /// been opened.
        /// </summary>
        private System.Windows.Forms.PrintPreviewDialog ppd;

        public PrintSettingExtension printSettingExtension { get; set; }
        #endregion

        public void PrintToPDF()
        {
            // Pdoc_PrintPage repeats this copy on each page; it is also done here so the value is
            // in place before PrintDocumentToPDF starts.
            printSettingExtensionReference = printSettingExtension;
            printAction = true;
            pdoc = new PrintDocument();
            pdoc.PrintPage += Pdoc_PrintPage;
            // The report number is saved only when PrintDocumentToPDF returns true. The static
            // PrintMain counters below are reset either way.
            if (PrintDocumentToPDF(pdoc))
                SaveRaportNumber(SETTING_TYPES.NumberSummaryReport);
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;
        }

        public void PreviewNextPage(object sender, EventArgs e)
        {
            // Moves the preview forward by raising the first displayed page index by one. No upper
            // bound is checked here.
            ppd.PrintPreviewControl.StartPage += 1;
        }

        /// <summary>
        /// Shows the printer dialog and prints only when the user confirms with OK. Returns false
        /// on every path, whether printing happened or was cancelled.
        /// </summary>
        public bool Print()
        {
            this.pdoc = new PrintDocument();
            var printerSettings = new PrinterSettings();

            // Binds the new document to the dialog, so the printer settings chosen there can be
            // copied onto it below.
            var printDialog = new System.Windows.Forms.PrintDialog();
            printDialog.Document = this.pdoc;

            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                printAction = true;
                PaperSource source = new PaperSource();
                source.RawKind = 4;

                printerSettings = printDialog.PrinterSettings;
                this.pdoc.PrinterSettings = printerSettings;

                // The page handler is attached only after OK, so a cancelled dialog leaves the
                // document without one.
                this.pdoc.PrintPage += new PrintPageEventHandler(this.Pdoc_PrintPage);
                if (this.PageSettings != null)
                {
                    this.pdoc.DefaultPageSettings = this.PageSettings;
                }

                this.pdoc.DefaultPageSettings = this.PageSettings;
                // Takes the paper source from the selected printer's own default page settings,
                // replacing the one carried by PageSettings.
                this.pdoc.DefaultPageSettings.PaperSource = printerSettings.DefaultPageSettings.PaperSource;
                this.pdoc.Print();

                // Reached only on the confirmed path, after Print has returned.
                this.SaveRaportNumber(SETTING_TYPES.NumberSummaryReport);
            }

            // Cleared whether or not the dialog was confirmed.
            correctNumber = 0;
            currentRaportNumber = 1;

            return false;
        }

        /// <summary>
        /// Returns true only when no printer is found and the warning was shown. After a preview it
        /// returns false.
        /// </summary>
        public bool ShowPrintPreView()
        {
            // Any installed printer is enough to continue, although the warning below names the
            // PDF printer.
            if (this.GetAllAvailablePrinters().FirstOrDefault() != null)
            {
                this.printAction = false;
                // A fresh document carries only the handler attached next, so repeated previews do
                // not stack handlers.
                this.pdoc = new PrintDocument();
                this.pdoc.PrintPage += new PrintPageEventHandler(this.Pdoc_PrintPage);

                if (this.PageSettings != null)
                {
                    this.pdoc.DefaultPageSettings = this.PageSettings;
                }

                // Kept in the field so PreviewNextPage can move through the pages of this dialog.
                ppd =
                new System.Windows.Forms.PrintPreviewDialog();


                PrintController printController = new StandardPrintController();


                this.pdoc.PrintController = printController;
                ppd.Document = pdoc;
                System.Drawing.Size size = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size;

                // Width is half of the primary working area. The later SetDesktopLocation moves
                // the top-left corner to the middle of the screen at y 0, so the window covers the
                // right half and its height runs 200 pixels past the working area.
                ppd.DesktopBounds = new Rectangle(0, -150, size.Width / 2, size.Height + 200);
                (((System.Windows.Forms.ToolStrip)ppd.Controls[1]).Items[0] as System.Windows.Forms.ToolStripButton).Visible = false;
                ppd.Dock = System.Windows.Forms.DockStyle.Right;
                ppd.ShowInTaskbar = false;
                ppd.ShowIcon = false;
                ppd.ShowIcon = false;
                ppd.SetDesktopLocation(size.Width / 2, 0);

                ppd.TopLevel = true;

                // Modal. The preview raises Pdoc_PrintPage for every page it renders, and the
                // counters below are reset only after the window closes.
                ppd.ShowDialog();

                correctNumber = 0;
                currentRaportNumber = 1;

            }
            else
            {
                // Shown when GetAllAvailablePrinters yields no printer at all.
                MessagePopupWindow msg = new MessagePopupWindow(Properties.Resource.Warning,
                Properties.Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.WARNING);
                msg.ShowDialog();
                return true;
            }


            return false;
        }

        /// <summary>
        /// Raised by PrintDocument once per page. The skip flags and static counters decide where
        /// this page resumes.
        /// </summary>
        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            RectangleF customMargin = e.MarginBounds;
            // PrintableArea is the region the printer can physically mark; its X and Y are the
            // hard-margin offsets.
            RectangleF hardMargins = e.PageSettings.PrintableArea;

            // A printer's Graphics origin is the corner of the printable area, while a preview's
            // origin is the page corner. Preview drawing is therefore shifted by the hard-margin
            // offset so it lands where the printed page puts it.
            if (!(printAction))
            {
                e.Graphics.TranslateTransform(hardMargins.X, hardMargins.Y);
            }

            // PrintableArea is reported unrotated, so in landscape its width and height are
            // swapped to get the drawn page size.
            var pageWidth = (int)Math.Floor(this.pdoc.OriginAtMargins ? customMargin.Height :
            e.PageSettings.Landscape ? hardMargins.Height : hardMargins.Width);
            var pageHeight = (int)Math.Floor(this.pdoc.OriginAtMargins ? customMargin.Height :
            e.PageSettings.Landscape ? hardMargins.Width : hardMargins.Height);

            var margineLeft = e.PageSettings.Margins.Left;
            var margineRight = e.PageSettings.Margins.Right;
            var margineTop = e.PageSettings.Margins.Top;
            var margineBottom = e.PageSettings.Margins.Bottom;


            var printArea = pageWidth;
            var printAreaHeight = pageHeight;

            this.margineRight = margineRight;

            // Height of one text line in the report font. Every gap and blank line below is
            // measured in this unit.
            var enter = (e.Graphics.MeasureString("\n", this.FontSize)).Height;
            float height = margineTop;
            // Right edge of every table. For example, a printable width of 827 with a right margin
            // of 100 gives 727.
            var width = printArea - margineRight;

            var graphics = e.Graphics;

            // Refreshed on every page, as PrintToPDF also does before printing.
            this.printSettingExtensionReference = this.printSettingExtension;

            // Both counters are zero on any page where no table continues from an earlier page, so
            // the logo, report name and main array appear at the start of a run and not on
            // continuation pages.
            if (numberOfSkipAutoProcedure == 0 && numberOfManual == 0)
            {
                //MARK@@: Print logo
                var bitmap = this.PrintLogo();
                if (bitmap != null)
                {
                    graphics.DrawImage(bitmap, this.DrawAtMiddlePage(margineLeft, margineRight, printArea,
                    bitmap.Width, height));
                    // Moves below the logo plus two blank lines.
                    height = height + bitmap.Size.Height + enter * 2;
                }

                //MARK@@: Print name of raport
                this.PrintRaportName(ref graphics, SETTING_TYPES.SummaryReportName, ref height, margineLeft,
                SETTING_TYPES.NumberSummaryReport, width);


                // A fixed 7-unit gap before the main array; PrintMainArray then advances height
                // through its ref parameter.
                height = height + 7;
                this.PrintMainArray(ref graphics, ref height, width, margineLeft, margineRight, enter);

                height = height + enter;
            }
            // The lower limit passed down is the printable height minus the bottom margin. A true
            // result means a table was cut, and PrintDocument will raise PrintPage again for the
            // next page.
            if (this.PrintInspection(ref graphics, ref height, width, margineLeft, enter, (printAreaHeight - margineBottom)))
            {
                e.HasMorePages = true;
            }



            // Drawn on every page, over the full page bounds, after the content.
            this.PrintDemo(ref graphics, e.PageBounds);
        }

        /// <summary>
        /// Draws the sections in a fixed order: the three count tables once per run, then the
        /// automatic and manual tables, each of which may stop at the page bottom and return true.
        /// On that early return the flags stay set, so the next call skips finished sections. Only
        /// after the approval block are all flags cleared and false returned.
        /// </summary>
        protected override bool PrintInspection(ref Graphics graphics, ref float height, int pageWidth,
        int margineLeft, float enter, float pageHeight)
        {
            var fill = (pageWidth - margineLeft) / 5;

            // Trees and tests are read again on every page, so each page uses the data as it is at
            // that moment.
            Tree[] trees = this.GetTreeDevice();
            Test[] tests = null;
            using (var db = new DatabaseConnection())
            {
                tests = this.GetTreeElementTest(trees, db);
            }

            // The three count tables do no page check, so they must fit on the page where they
            // start.
            if (!skipHead)
            {
                //MARK: Tested Device
                this.DrawTestedDevice(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, trees, tests);
                height = height + enter;

                this.DrawPerformedTest(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, trees, tests);
                height = height + enter;

                this.DrawTestyByClass(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, trees, tests);
                height = height + enter;

                skipHead = true;
            }
            if (!skipAutoProecedure)
            {
                if (this.DrawAutoProcedure(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, trees, tests))
                {
                    return true;
                }
            }
            // This gap is added even when the automatic table was skipped on this page.
            height = height + enter;

            if (!skipManual)
            {
                if (this.DrawManualTest(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, trees, tests))
                {
                    return true;
                }
            }
            height = height + enter;

            // Reached only when both tables have finished on this page.
            this.PrintApproved(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight);

            // Readies this instance for the next print job; the static counters were already
            // cleared by the tables themselves.
            skipAutoProecedure = false;
            skipManual = false;
            skipHead = false;

            return false;


        }

        /// <summary>
        /// Draws a two-column table of devices whose latest test is positive or negative, plus
        /// their sum. Rows are stacked by passing height to DrawColumnInRow and reading the row
        /// bottom back from heigthToRow. It always returns false because it has no page check.
        /// </summary>
        private bool DrawTestedDevice(ref Graphics graphics, ref float height, int pageWidth, int margineLeft,
        float enter, float pageHeight, Tree[] tree, Test[] testes)
        {
            // heightToColumn keeps the table top above the title for the outer borders.
            // heightToNewRow keeps the top of the first data row for the middle divider, so the
            // title band spans both columns.
            var heigthToRow = height;
            var heightToNewRow = height;
            var heightToColumn = height;

            // Two equal columns, one for the label and one for the value.
            var fill = (pageWidth - margineLeft) / 2;
            var widthColumn = margineLeft;

            SummaryRaportPositiveNegativ count = new SummaryRaportPositiveNegativ();

            var positive = 0;
            var negative = 0;

            count = this.GetTestetdDevice(testes);
            positive = positive + count.Positive;
            negative = negative + count.Negative;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            this.DrawMainStringInRectangle(ref graphics, Properties.Resource.TestedDevices, margineLeft, ref height, pageWidth - margineRight, enter, false, this.FillColor, false);
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            heightToNewRow = height;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Positive, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, positive.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Negative, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, negative.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;

            // Draws a blank line with FillColor through the title helper, then restores height so
            // the sum row is drawn over that band.
            var imSize = height;
            this.DrawMainStringInRectangle(ref graphics, "\n", margineLeft, ref height, pageWidth - margineRight,
           enter, false, this.FillColor, false);
            height = imSize;

            this.DrawColumnInRow(ref graphics, Properties.Resource.SumTestedDevices, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;

            this.DrawColumnInRow(ref graphics, (negative + positive).ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;

            //MARK: Vertical lines
            this.DrawVerticalLine(ref graphics, heightToColumn, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            // The middle divider starts below the title, while the left and right borders start at
            // the table top.
            this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            this.DrawVerticalLine(ref graphics, heightToColumn, pageWidth, height, false);

            return false;
        }

        /// <summary>
        /// Same layout as DrawTestedDevice, but it counts every test instead of one per device. The
        /// per-group results of GetTestetdMeasurment are summed into the positive and negative
        /// totals.
        /// </summary>
        private bool DrawPerformedTest(ref Graphics graphics, ref float height, int pageWidth, int margineLeft,
        float enter, float pageHeight, Tree[] tree, Test[] testes)
        {
            var heigthToRow = height;
            var heightToNewRow = height;
            var heightToColumn = height;

            var fill = (pageWidth - margineLeft) / 2;
            var widthColumn = margineLeft;

            var count = new List<SummaryRaportPositiveNegativ>();
            var positive = 0;
            var negative = 0;

            count = this.GetTestetdMeasurment(testes);

            // For example, the groups (positive, tree 5) with 2 tests and (negative, tree 5) with
            // 1 test give positive 2 and negative 1. Tests with any other evaluation add to
            // neither.
            positive = positive + count.Sum(x => x.Positive);
            negative = negative + count.Sum(x => x.Negative);

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            this.DrawMainStringInRectangle(ref graphics, Properties.Resource.ConductedTest, margineLeft, ref height, pageWidth - margineRight, enter, false, this.FillColor, false);
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            heightToNewRow = height;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Positive, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, positive.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Negative, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, negative.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            height = heigthToRow;

            graphics.DrawLine( this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;

            var imSize = height;
            this.DrawMainStringInRectangle(ref graphics, "\n", margineLeft, ref height, pageWidth - margineRight,
           enter, false, this.FillColor, false);
            height = imSize;

            this.DrawColumnInRow(ref graphics, Properties.Resource.SumOfTest, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;

            this.DrawColumnInRow(ref graphics, (negative + positive).ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;

            //MARK: Vertical lines
            this.DrawVerticalLine(ref graphics, heightToColumn, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            this.DrawVerticalLine(ref graphics, heightToColumn, pageWidth, height, false);


            return false;
        }

        /// <summary>
        /// Four-row table of test counts by device class from GetClass: classes I, II, III and
        /// without class. Unlike the two tables above, it has no sum row.
        /// </summary>
        private bool DrawTestyByClass(ref Graphics graphics, ref float height, int pageWidth, int margineLeft,
        float enter, float pageHeight, Tree[] tree, Test[] testes)
        {
            var heigthToRow = height;
            var heightToNewRow = height;
            var heightToColumn = height;

            var fill = (pageWidth - margineLeft) / 2;
            var widthColumn = margineLeft;

            var count = new SummaryRaportClass();
            count = this.GetClass(tree, testes);


            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            this.DrawMainStringInRectangle(ref graphics, Properties.Resource.MeasurementsList, margineLeft, ref height, pageWidth - margineRight, enter, false, this.FillColor, false);
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            heightToNewRow = height;
            // Each label is the localized class word plus a Roman numeral, and each value is the
            // matching GetClass field.
            this.DrawColumnInRow(ref graphics, Properties.Resource.Class + " I", height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, count.ClassOne.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Class + " II", height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, count.ClassTwo.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;
            this.DrawColumnInRow(ref graphics, Properties.Resource.Class + " III", height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, count.ClassTree.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);



            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;
            this.DrawColumnInRow(ref graphics, Properties.Resource.WithoutClass, height, enter, fill, ref heigthToRow, widthColumn, false, null);
            widthColumn = widthColumn + fill;
            this.DrawColumnInRow(ref graphics, count.ClassZero.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);


            height = heigthToRow;
            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            height = heigthToRow;

            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            widthColumn = margineLeft;

            //MARK: Vertical lines
            this.DrawVerticalLine(ref graphics, heightToColumn, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
            widthColumn = widthColumn + fill;
            this.DrawVerticalLine(ref graphics, heightToColumn, pageWidth, height, false);


            return false;
        }

        /// <summary>
        /// Lists each automatic-procedure name with how many automatic tests of that procedure were
        /// evaluated, passed and failed, followed by a sum row. Drawing starts at row
        /// numberOfSkipAutoProcedure. When a row reaches the page bottom, the method closes the
        /// table borders and returns true, leaving the counter and the running totals for the next
        /// page.
        /// </summary>
        private bool DrawAutoProcedure(ref Graphics graphics, ref float height, int pageWidth, int margineLeft,
        float enter, float pageHeight, Tree[] treeDevice, Test[] tests)
        {
            using (DatabaseConnection entity = new DatabaseConnection())
            {
                // All tree details are loaded once and reused both for the row names and for each
                // test's procedure lookup.
                var treeDetail = entity.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails();
                // Row names are the distinct AUTOPROCEDURE_NAME values of every tree detail,
                // sorted. The row order is therefore the same on every page, and the saved index
                // points to the same name.
                var nameAutoProcedure = treeDetail.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString())
                .OrderBy(x => x.Value).Select(x => x.Value).Distinct().ToArray();


                var heigthToRow = height;
                var heightToNewRow = height;
                var heightToColumn = height;

                // The width is split into five equal units: the name takes two, and score,
                // positive and negative take one each. odd is the remainder of the integer
                // division and is added to the last cell of the sum row. A width of 727 gives fill
                // 145 and odd 2.
                var fill = (pageWidth - margineLeft) / 5;
                var odd = pageWidth - margineLeft - fill * 5;
                var widthColumn = margineLeft;

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                this.DrawMainStringInRectangle(ref graphics, Properties.Resource.Autoprocedure, margineLeft, ref height, pageWidth - margineRight, enter, false, this.FillColor, false);
                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));



                // Header row of column captions; the name caption reuses the table title.
                heightToNewRow = height;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Autoprocedure, height, enter, fill * 2, ref heigthToRow, widthColumn, false, null);
                widthColumn = widthColumn + fill * 2;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Score, height, enter, fill, ref heigthToRow, widthColumn, true, null);
                widthColumn = widthColumn + fill;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Positive, height, enter, fill, ref heigthToRow, widthColumn, true, null);
                widthColumn = widthColumn + fill;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Negative, height, enter, fill, ref heigthToRow, widthColumn, true, null);

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                widthColumn = margineLeft;
                height = heigthToRow;


                // Resumes at the first name not drawn on an earlier page.
                for (int j = numberOfSkipAutoProcedure; j < nameAutoProcedure.Length; j++)
                {
                    var name = nameAutoProcedure[j];
                    // An empty name draws no row and does not move the resume index.
                    if (!string.IsNullOrEmpty(name))
                    {
                        var sumPositiveLocal = 0;
                        var sumNegativeLocal = 0;

                        var treeDetailLocal = treeDetail.ToList();
                        var nameAutoProcedureLocal = 0;
                        var nameAutoProcedureNumerLocal = 0;

                        // Every test is checked for every name, and the value join is rebuilt for
                        // each test, so the work grows with names times tests.
                        foreach (var test in tests)
                        {
                            // Joins the tests to their values by test id and the values to their
                            // details, then keeps only the rows of the current test. Only the
                            // value Type is used below. A test with no value details yields
                            // nothing and so counts as neither automatic nor manual.
                            var testValueDetails = tests.Join(
                            entity.DbClient.ClientControllerManager.ValueControllers.GetValues(),
                            tst => new int?(tst.Id),
                            value => value.TestId,
                            (tst, value) => new { test = tst, value }).Join(
                            entity.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails(), firstTemp => firstTemp.value.Id,
                            valueDetail => valueDetail.ValueId, (firstTemp, valueDetail) => new { firstTemp, valueDetail }).Where(all => all.firstTemp.test.Id == test.Id)
                            .Select(all => new { all.firstTemp.value.Type, all.valueDetail }).ToArray();

                            // Collects the distinct value types of the test; for example, values
                            // of types 3, 3 and 7 give two types.
                            var listValueType = new List<int>();
                            foreach (var item in testValueDetails)
                            {
                                if (!listValueType.Contains(item.Type)) 
                                {
                                    listValueType.Add(item.Type);
                                }
                            }

                            // A test counts as automatic when its values carry two or more
                            // distinct types. DrawManualTest takes tests with exactly one type,
                            // so no test falls into both tables.
                            if (listValueType.Count() >= 2)
                            {
                                // A test belongs to this row only when the alphabetically first
                                // procedure name of its own tree equals the row's name. A tree
                                // with several names is counted only under the first one.
                                var procedureNames = treeDetail.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString()
                                && x.TreeId == test.TreeId).OrderBy(x => x.Value).Select(x => x.Value).Distinct().ToArray();

                                if (procedureNames.Length >= 1 && procedureNames[0].Equals(name))
                                {

                                    // Evaluation -1 counts as negative and 1 as positive. Any
                                    // other value is counted nowhere, so the score column holds
                                    // only positive plus negative.
                                    if (test.Evaluation == -1)
                                    {
                                        nameAutoProcedureNumerLocal++;
                                    }
                                    if (test.Evaluation == 1)
                                    {
                                        nameAutoProcedureLocal++;
                                    }
                                }
                            }
                        }


                        sumPositiveLocal = sumPositiveLocal + nameAutoProcedureLocal;
                        sumNegativeLocal = sumNegativeLocal + nameAutoProcedureNumerLocal;

                        this.DrawColumnInRow(ref graphics, name, height, enter, fill * 2, ref heigthToRow, widthColumn, false, null);
                        widthColumn = widthColumn + fill * 2;
                        // The score is positive plus negative for this name.
                        this.DrawColumnInRow(ref graphics, (sumNegativeLocal + sumPositiveLocal).ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

                        widthColumn = widthColumn + fill;
                        this.DrawColumnInRow(ref graphics, sumPositiveLocal.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);
                        widthColumn = widthColumn + fill;
                        this.DrawColumnInRow(ref graphics, sumNegativeLocal.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

                        graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                        widthColumn = margineLeft;
                        height = heigthToRow;

                        // Totals build up across pages in the static fields, so rows drawn on
                        // earlier pages still count in the final sum row.
                        sumPositive = sumPositive + sumPositiveLocal;
                        sumAll = sumAll + sumPositiveLocal + sumNegativeLocal;
                        // The counter is set to the index after the row just drawn before the
                        // page check, so the next page resumes there and that row is not repeated.
                        numberOfSkipAutoProcedure = j + 1;

                        // Checked after each row. On overflow the borders are closed at the
                        // current height and the method returns true before drawing the sum row.
                        if (this.CheckIfEndOfPage(height, pageHeight))
                        {
                            graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                            // The outer borders start at the table top. The inner dividers start
                            // below the title, at offsets of 2, 3 and 4 fill units.
                            this.DrawVerticalLine(ref graphics, heightToColumn, widthColumn, height, false);
                            widthColumn = widthColumn + fill * 2;

                            this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                            widthColumn = widthColumn + fill;

                            this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                            widthColumn = widthColumn + fill;

                            this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                            widthColumn = widthColumn + fill;

                            this.DrawVerticalLine(ref graphics, heightToColumn, pageWidth, height, false);
                            return true;
                        }


                    }
                }


                // The sum row is shaded with FillColor, and its negative total is sumAll minus
                // sumPositive.
                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                this.DrawColumnInRow(ref graphics, Properties.Resource.AutoProcedureSum, height, enter, fill * 2, ref heigthToRow, widthColumn, false, this.FillColor);
                widthColumn = widthColumn + fill * 2;

                this.DrawColumnInRow(ref graphics, sumAll.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, this.FillColor);
                widthColumn = widthColumn + fill;

                this.DrawColumnInRow(ref graphics, sumPositive.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, this.FillColor);
                widthColumn = widthColumn + fill;

                this.DrawColumnInRow(ref graphics, (sumAll - sumPositive).ToString(), height, enter, fill + odd, ref heigthToRow, widthColumn, true, this.FillColor);

                height = heigthToRow;
                widthColumn = margineLeft;

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                this.DrawVerticalLine(ref graphics,  heightToColumn, widthColumn, height, false);
                widthColumn = widthColumn + fill * 2;
                this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;
                this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;

                this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;
                this.DrawVerticalLine(ref graphics, heightToColumn, pageWidth, height, false);
                // Marks the table as done, so PrintInspection skips it if the manual table later
                // breaks the page.
                this.skipAutoProecedure = true;


                // Cleared so the next table and the next run start from zero.
                numberOfSkipAutoProcedure = 0;
                sumPositive = 0;
                sumAll = 0;

            }


            return false;
        }

        /// <summary>
        /// Groups the tests whose values all share one value type into one row per type, showing
        /// score, positive and negative counts, followed by a sum row. The list and totals are
        /// rebuilt from all tests on every call. numberOfManual gives how many rows earlier pages
        /// already drew.
        /// </summary>
        private bool DrawManualTest(ref Graphics graphics, ref float height, int pageWidth, int margineLeft,
        float enter, float pageHeight, Tree[] tree, Test[] tests)
        {
            using (DatabaseConnection entity = new DatabaseConnection())
            {
                var number = tree.Join(
                entity.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails(),
                t => t.Id,
                treeDetail => treeDetail.TreeId,
                (t, treeDetail) => treeDetail).Select(x => x.TreeId).Distinct().ToArray();


                // Each tuple holds the value type, the number of tests of that type, and how many
                // of those tests have Evaluation 1.
                List<Tuple<VALUE_TYPES, int, int>> listOfManual = new List<Tuple<VALUE_TYPES, int, int>>();
                sumAll = 0;
                sumPositive = 0;
                foreach (var test in tests)
                {
                    var testValueDetails = tests.Join(entity.DbClient.ClientControllerManager.ValueControllers.GetValues(),
                    tst => new int?(tst.Id),
                    value => value.TestId,
                    (tst, value) => new { test = tst, value }).Join(entity.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails(),
                    firstTemp => firstTemp.value.Id,
                    valueDetail => valueDetail.ValueId,
                    (firstTemp, valueDetail) => new { firstTemp, valueDetail }).Where(all => all.firstTemp.test.Id == test.Id)
                    .Select(all => new { all.firstTemp.value.Type, all.valueDetail }).ToArray();

                    var listValueType = new List<int>();
                    foreach (var item in testValueDetails)
                    {
                        if (!listValueType.Contains(item.Type))
                        {
                            listValueType.Add(item.Type);
                        }
                    }

                    // Tests with no values at all do not pass this check.
                    if (listValueType.Count() == 1)
                    {
                        // sumAll and sumPositive are static; they are cleared above and rebuilt
                        // from all tests on every PrintPage call.
                        sumAll++;
                        var found = false;

                        // An update removes the tuple and appends a new one, so the updated entry
                        // moves to the end. For example, tests A positive, B negative, A negative
                        // give [(B,1,0),(A,2,1)]. Because the rebuild is the same on every call,
                        // the resume index still points to the same row on the next page.
                        foreach (var itemEve in listOfManual)
                        {
                            if ((int)itemEve.Item1 == listValueType.ElementAt(0))
                            {
                                var items = itemEve.Item1;
                                var id = itemEve.Item2;
                                var ipos = itemEve.Item3;

                                listOfManual.Remove(itemEve);

                                // Only Evaluation 1 raises the positive count. Every other
                                // evaluation ends up in the negative column, which is score minus
                                // positive.
                                if (test.Evaluation == 1)
                                {
                                    listOfManual.Add(new Tuple<VALUE_TYPES, int, int>(items, id + 1, ++ipos));
                                }

                                else
                                {
                                    listOfManual.Add(new Tuple<VALUE_TYPES, int, int>(items, id + 1, ipos));
                                }


                                found = true;
                                // Breaking right after Remove leaves the foreach before it touches
                                // the changed list again.
                                break;
                            }
                        }

                        if (!found)
                        {
                            // The first test of a new type starts at score 1, with positive 1 or
                            // 0.
                            listOfManual.Add(new Tuple<VALUE_TYPES, int, int>((VALUE_TYPES)listValueType.ElementAt(0), 1, test.Evaluation == 1 ? 1 : 0));
                        }

                        if (test.Evaluation == 1)
                        {
                            sumPositive++;
                        }

                    }
                    
                }

                var heigthToRow = height;
                var heightToNewRow = height;
                var heightToColumn = height;

                var fill = (pageWidth - margineLeft) / 5;
                var odd = pageWidth - margineLeft - fill * 5;
                var widthColumn = margineLeft;

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                this.DrawMainStringInRectangle(ref graphics, Properties.Resource.ManualPerformedTest, margineLeft, ref height, pageWidth - margineRight, enter, false, this.FillColor, false);
                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));



                heightToNewRow = height;
                // The header's first cell is left blank because the rows are named by value type.
                this.DrawColumnInRow(ref graphics, "", height, enter, fill * 2, ref heigthToRow, widthColumn, false, null);
                widthColumn = widthColumn + fill * 2;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Score, height, enter, fill, ref heigthToRow, widthColumn, true, null);
                widthColumn = widthColumn + fill;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Positive, height, enter, fill, ref heigthToRow, widthColumn, true, null);
                widthColumn = widthColumn + fill;
                this.DrawColumnInRow(ref graphics, Properties.Resource.Negative, height, enter, fill, ref heigthToRow, widthColumn, true, null);

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                widthColumn = margineLeft;
                height = heigthToRow;


                for (int n = numberOfManual; n < listOfManual.Count; n++)
                {
                    // The row label is the display name of the value type from ValueDictionary.
                    this.DrawColumnInRow(ref graphics, ValueDictionary.GetValueName(listOfManual.ElementAt(n).Item1), height, enter, fill * 2, ref heigthToRow, widthColumn, false, null);
                    widthColumn = widthColumn + fill * 2;
                    this.DrawColumnInRow(ref graphics, listOfManual.ElementAt(n).Item2.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

                    widthColumn = widthColumn + fill;
                    this.DrawColumnInRow(ref graphics, listOfManual.ElementAt(n).Item3.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);
                    widthColumn = widthColumn + fill;
                    // Negative is score minus positive; for example, (A,2,1) shows 2, 1 and 1.
                    this.DrawColumnInRow(ref graphics, (listOfManual.ElementAt(n).Item2 - listOfManual.ElementAt(n).Item3).ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, null);

                    graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                    widthColumn = margineLeft;
                    height = heigthToRow;


                    // Counted before the page check, so a full page ends after this row and the
                    // next page starts with the following one.
                    numberOfManual++;
                    if (this.CheckIfEndOfPage(height, pageHeight))
                    {
                        graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                        this.DrawVerticalLine(ref graphics, heightToColumn, widthColumn, height, false);
                        widthColumn = widthColumn + fill * 2;

                        this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                        widthColumn = widthColumn + fill;

                        this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                        widthColumn = widthColumn + fill;

                        this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                        widthColumn = widthColumn + fill;

                        this.DrawVerticalLine(ref graphics,  heightToColumn, pageWidth, height, false);
                        return true;
                    }

                }

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                this.DrawColumnInRow(ref graphics, Properties.Resource.ManulSum, height, enter, fill * 2, ref heigthToRow, widthColumn, false, this.FillColor);
                widthColumn = widthColumn + fill * 2;

                this.DrawColumnInRow(ref graphics, sumAll.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, this.FillColor);
                widthColumn = widthColumn + fill;

                this.DrawColumnInRow(ref graphics, sumPositive.ToString(), height, enter, fill, ref heigthToRow, widthColumn, true, this.FillColor);
                widthColumn = widthColumn + fill;

                // The last cell is widened by odd so the shaded sum row reaches the right edge
                // exactly.
                this.DrawColumnInRow(ref graphics, (sumAll - sumPositive).ToString(), height, enter, fill + odd, ref heigthToRow, widthColumn, true, this.FillColor);

                height = heigthToRow;
                widthColumn = margineLeft;

                graphics.DrawLine(this.pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                this.DrawVerticalLine(ref graphics,  heightToColumn, widthColumn, height, false);
                widthColumn = widthColumn + fill * 2;
                this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;
                this.DrawVerticalLine(ref graphics,  heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;

                this.DrawVerticalLine(ref graphics, heightToNewRow, widthColumn, height, false);
                widthColumn = widthColumn + fill;
                this.DrawVerticalLine(ref graphics,  heightToColumn, pageWidth, height, false);
                this.skipAutoProecedure = true;

                // Reset so the next run starts at the first manual row and the report header
                // prints again.
                numberOfManual = 0;
                sumPositive = 0;
                sumAll = 0;

                return false;
            }
        }

        /// <summary>
        /// Counts devices, not tests: each tree id is judged only by its most recent test by
        /// TestDate. A device whose latest test is positive counts once as positive even if earlier
        /// tests failed, and other evaluations count nowhere. On any exception the error is logged
        /// and a new, unfilled result is returned.
        /// </summary>
        private SummaryRaportPositiveNegativ GetTestetdDevice(Test[] tests)
        {
            try
            {
                SummaryRaportPositiveNegativ localSum = new SummaryRaportPositiveNegativ();
                localSum.Positive = 0;
                localSum.Negative = 0;

                // One test per tree id is taken only to get the distinct ids; the latest test of
                // each is looked up below.
                Test[] groupByTreeId = tests.GroupBy(x => x.TreeId) // Group by dispositivo del test
                    .Select(x => x.FirstOrDefault())
                    .ToArray();


                for (int n = 0; n < groupByTreeId.Length; n++)
                {
                    var lastTest = tests.Where(x => x.TreeId == groupByTreeId[n].TreeId)
                    .OrderByDescending(x => x.TestDate)                 // Prendi la data del disposivo
                    .FirstOrDefault();
                    // Prendo l'ultima data del test effettuato dal dispositivo
                    if (lastTest.Evaluation == 1)              // Controllo la valutazione del test
                    {
                        localSum.Positive += 1;
                    }
                    else if (lastTest.Evaluation == -1)
                    {
                        localSum.Negative += 1;
                    }
                }

                return localSum;
            }
            catch (Exception ex)
            {
                Helpers.Logger.LogError(ex);
                return new SummaryRaportPositiveNegativ();
            }
        }

        /// <summary>
        /// Groups tests by evaluation and tree id. Every group holds a single evaluation, so it
        /// adds to Negative or to Positive but never to both.
        /// </summary>
        private List<SummaryRaportPositiveNegativ> GetTestetdMeasurment(Test[] test)
        {
            try
            {
                // For tree 5 with two positive tests and one negative test, this yields two items:
                // Positive 2 and Negative 1. A group for any other evaluation has both counts at
                // zero.
                List<SummaryRaportPositiveNegativ> localSum = test.GroupBy(x => new { x.Evaluation, x.TreeId })
               .Select(y => new SummaryRaportPositiveNegativ
               {

                   Negative = y.Where(z => z.Evaluation == -1).Count(),
                   Positive = y.Where(z => z.Evaluation == 1).Count()

               })
               .ToList();



                return localSum;
            }
            catch (Exception ex)
            {
                Helpers.Logger.LogError(ex);
                return new List<SummaryRaportPositiveNegativ>();
            }
        }

        /// <summary>
        /// Counts tests by the CLASS detail of their tree. Trees are joined to all their details
        /// and then to their tests, filtered to CLASS details and grouped by the detail value, so
        /// each group counts test-detail pairs. The values 1/I, 2/II and 3/III go to the matching
        /// class, and any other value goes to ClassZero.
        /// </summary>
        private SummaryRaportClass GetClass(Tree[] tree, Test[] testes)
        {
            try
            {
                SummaryRaportClass localSum = new SummaryRaportClass { ClassOne = 0, ClassTree = 0, ClassTwo = 0, ClassZero = 0 };

                using (DatabaseConnection entity = new DatabaseConnection())
                {
                    var treeDetail = entity.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails();
                    List<IGrouping<string, TreeDetails>> class3 = tree.Join(
                    treeDetail,
                    t => t.Id,
                    d => d.TreeId,
                    (t, d) => new{t,d})
                    .Join(
                    testes,
                    a => a.t.Id,
                    ts => ts.TreeId,
                    (a, ts) => new {a,ts})                    
                    .Where(a => a.a.d.Key == TREE_DETAILS_DEVICE_TYPES.CLASS.ToString()).GroupBy(a => a.a.d.Value, a => a.a.d).ToList();
                    // No test has a CLASS detail, so every test is without class.
                    if (class3.Count == 0)
                    {
                        localSum.ClassZero = localSum.ClassZero + testes.Count();
                    }
                    else
                    {
                        for (var n = 0; n < class3.Count; n++)
                        {
                            switch (class3[n].Key)
                            {
                                case "1":
                                    localSum.ClassOne = localSum.ClassOne + class3[n].Count();
                                    break;
                                case "I":
                                    localSum.ClassOne = localSum.ClassOne + class3[n].Count();
                                    break;

                                case "2":
                                    localSum.ClassTwo = localSum.ClassTwo + class3[n].Count();
                                    break;
                                case "II":
                                    localSum.ClassTwo = localSum.ClassTwo + class3[n].Count();
                                    break;

                                case "3":
                                    localSum.ClassTree = localSum.ClassTree + class3[n].Count();
                                    break;
                                case "III":
                                    localSum.ClassTree = localSum.ClassTree + class3[n].Count();
                                    break;

                                case "0":
                                    localSum.ClassZero = localSum.ClassZero + class3[n].Count();
                                    break;
                                default:
                                    localSum.ClassZero = localSum.ClassZero + class3[n].Count();
                                    break;
                            }
                        }
                    }

                    var local = localSum.ClassOne + localSum.ClassTree + localSum.ClassTwo;
                    var local2 = testes.Count() - local;
                    if (localSum.ClassZero != local2)
                    {
                        localSum.ClassZero = local2;
                    }

                }

                return localSum;
            }
            catch (Exception ex)
            {
                // The error is logged and a new, unfilled result is returned, so the report still
                // prints.
                Helpers.Logger.LogError(ex);
                return new SummaryRaportClass();
            }
        }
    }
}
