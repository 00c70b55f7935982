/*
 * Prints the PAT report through System.Drawing.Printing in three ways: to a printer chosen in a
 * print dialog, to a preview dialog, or as one PDF file per device through the Microsoft Print to
 * PDF printer. Print, ShowPrintPreView and PrintToPDF each build a new PrintDocument and hook up
 * Pdoc_PrintPage. That handler draws the title block when a test starts on a fresh page and then
 * calls PrintInspection, which passes the work to PrintHeaderArray. PrintPage is raised once per
 * page, so the place reached in the report lives in fields: the device index, the test index and
 * the flags for sections already drawn. PrintHeaderArray returns true to ask for another page, and
 * it resets the device index to zero after the last test, so the next run starts again from the
 * first device.
 */
using DataTypes;
using DataTypes.Enums;
using Database;
using Domain.Client;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MVVM.Interfaces;
using Application = System.Windows.Forms.Application;
using Cursor = System.Windows.Forms.Cursor;

namespace MVVM.Print
{
    public partial class PatRaport:PrintMain,IPrintRaport
    {

        #region private fields
        /// <summary>
        /// Index into GetTreeDevice() of the device being printed. It keeps its value between
        /// PrintPage events and is set back to 0 once all devices are done.
        /// </summary>
        private int numberOfSkipDevice = 0;
        /// <summary>
        /// Index of the current test within the current device's tests. Each finished test moves it
        /// forward, and it returns to 0 when the device changes.
        /// </summary>
        private int numberOfSkipTest = 0;
        private int numberOfSkipImage = 0;
        /// <summary>
        /// Set once the current test's device header has been drawn, so a page that carries on the
        /// same test does not draw it again. All four section flags are cleared together when a
        /// test ends.
        /// </summary>
        private bool skipHeader = false;
        private bool skipVisualTest = false;
        private bool skipVisualMeas = false;
        private bool skipImage = false;
        /// <summary>
        /// When true, Pdoc_PrintPage clears the whole page to white after drawing, so the page
        /// comes out blank.
        /// </summary>
        private bool clearPage = false;
        /// <summary>
        /// Device count from the last PrintHeaderArray call. Pdoc_PrintPage compares it with
        /// numberOfSkipDevice to decide on the title block.
        /// </summary>
        private int SizePrint = 0;
        private int numberOfSkipMeas = 0;
        private int numberOfSkipMeasRow = 0;
        /// <summary>
        /// The document of the current print, preview or PDF job. Each of those methods replaces
        /// it, and PrintToPDF replaces it once per device.
        /// </summary>
        private PrintDocument pdoc = null;
        /// <summary>
        /// Right margin of the page being printed, copied in Pdoc_PrintPage. DrawTitle uses it to
        /// narrow its text box.
        /// </summary>
        private int margineRight;
        /// <summary>
        /// Preview dialog opened by ShowPrintPreView. PreviewNextPage moves its first shown page
        /// forward by one.
        /// </summary>
        private PrintPreviewDialog dlg;
        /// <summary>
        /// True for real printing and PDF export, false for preview. It decides whether
        /// Pdoc_PrintPage shifts the drawing origin.
        /// </summary>
        private bool printAction = false;
        /// <summary>
        /// The A4 size found among the PDF printer's paper sizes. It is applied to every page in
        /// Pdoc_PrintPage. Print and ShowPrintPreView do not set it, so they use whatever value it
        /// already holds.
        /// </summary>
        private PaperSize sizeA4 = null;
        private Setting _currentLanguge;




        #endregion
        public PrintSettingExtension printSettingExtension { get; set; }

        /// <summary>
        /// Draws one page. It first draws the optional title block (logo, report name, main table),
        /// then as much of the report body as fits, and sets HasMorePages from PrintInspection's
        /// result.
        /// </summary>
        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.PageSettings.PaperSize = sizeA4;
            RectangleF marginBounds = e.MarginBounds;
            RectangleF printableArea = e.PageSettings.PrintableArea;
            // The shift by the printable area's offset happens only in preview. Real printing and
            // PDF export draw without it.
            if (!printAction)
            {
                e.Graphics.TranslateTransform(printableArea.X, printableArea.Y);
            }

            // Width is the printable width, or the printable height in landscape. With
            // OriginAtMargins set, the margin-bounds height is used instead. Height is worked out
            // the same way with the sides swapped.
            int pageWidth = (int)Math.Floor((double)(pdoc.OriginAtMargins ? marginBounds.Height : (e.PageSettings.Landscape ? printableArea.Height : printableArea.Width)));
            int pageHeight = (int)Math.Floor((double)(pdoc.OriginAtMargins ? marginBounds.Height : (e.PageSettings.Landscape ? printableArea.Width : printableArea.Height)));
            int margineLeft = e.PageSettings.Margins.Left;
            int margineRight = e.PageSettings.Margins.Right;
            int margineTop = e.PageSettings.Margins.Top;
            int margineButtom = e.PageSettings.Margins.Bottom;

            int pageWidth1 = (int)pageWidth;
            int pageHeight1 = (int)pageHeight;
            this.margineRight = margineRight;

            // Height of one text line in FontSize. It is the vertical step used throughout the
            // layout.
            float enter = e.Graphics.MeasureString("\n", FontSize).Height;
            // print is the running y position. It starts at the top margin and each drawing step
            // moves it down through the ref parameters.
            float print = margineTop;
            // Right edge for content: the page width minus the right margin.
            int with = pageWidth1 - margineRight;
            Graphics graphics = e.Graphics;
            minimumSizeOfHedear = 20;
            // A full garbage collection, plus a wait for pending finalizers, runs on every page
            // before drawing.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            printSettingExtensionReference = printSettingExtension;
           // The title block is drawn only when printTitle is true. PrintHeaderArray sets
           // printTitle to false while a test is in progress and back to true when a test ends, so
           // only pages that start a test get the title. On the first page both SizePrint and
           // numberOfSkipDevice are 0, so the 0 >= 0 check passes.
           if(numberOfSkipMeas == 0 && SizePrint >= numberOfSkipDevice && printTitle)
            {

                Image image = PrintLogo();
                if (image != null)
                {
                    // The logo is centred between the margins. The y position then drops by the
                    // logo height plus two line heights.
                    graphics.DrawImage(PrintLogo(), DrawAtMiddlePage(margineLeft, margineRight, pageWidth1, image.Width, print));
                    print += image.Height + (2 * enter);
                }

                PrintRaportName(ref graphics, SETTING_TYPES.PATReportName, ref print, margineLeft, SETTING_TYPES.NumberPATReport, with);
                print += 7;
                PrintMainArray(ref graphics, ref print, with, margineLeft, margineRight, enter);
                print += enter;
            }
           // printTitle is set to true before PrintInspection runs. PrintHeaderArray can then set
           // it to false if the test continues on the next page.
           printTitle = true;
            // A true result means the report body did not finish on this page, so the print system
            // raises PrintPage again.
            if (PrintInspection(ref graphics, ref print, with, margineLeft, enter, pageHeight1 - margineButtom))
                e.HasMorePages = true;

            PrintDemo(ref graphics, e.PageBounds);
            if (clearPage)
            {
                e.Graphics.Clear(Color.White);
            }


        }
        /// <summary>
        /// Shows the next page in the preview by moving the preview control's StartPage forward by
        /// one.
        /// </summary>
        public void PreviewNextPage(object sender, EventArgs e)
        {
            dlg.PrintPreviewControl.StartPage += 1;
        }

        /// <summary>
        /// Generates PDF files for all connected devices
        /// </summary>
        public void PrintToPDF()
        {
            // The setting whose Value ("ID" or "Name") picks the output file name for each device.
            Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES);
            // The PDF printer is looked up by name in both capitalisations. If it is not found,
            // the warning popup below is shown and nothing is exported.
            string printerName = GetAllAvailablePrinters().Where(x => x.Contains("Microsoft Print To PDF") || x.Contains("Microsoft Print to PDF")).FirstOrDefault();
            if (printerName != null)
            {
                using (FolderBrowserDialog saveFileDialog = new FolderBrowserDialog())
                {


                    saveFileDialog.Description = LangDictionary.Properties.Resource.SelectTheFolderToExportThePDFFile;
                    DialogResult result = saveFileDialog.ShowDialog();

                    if (result == System.Windows.Forms.DialogResult.OK)
                    {

                        printSettingExtensionReference = printSettingExtension;
                        // When the folder-open setting is true, the chosen folder is opened with
                        // Process.Start before any file is written.
                        if (Convert.ToBoolean(DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN).Value))
                        {
                            Process.Start(saveFileDialog.SelectedPath);
                        }

                        Cursor.Current = Cursors.WaitCursor;
                        // One PDF is printed per device in this array. Each pass sets TreeSelected
                        // to that device and builds a new document for it.
                        Tree[] treeDevice = GetTreeDevice();

                        for (int indexTree = 0; indexTree < treeDevice.Count(); indexTree++)
                        {

                            printSettingExtension.TreeSelected = treeDevice[indexTree];

                            pdoc = new System.Drawing.Printing.PrintDocument();
                            PrinterSettings printerSettings = new PrinterSettings();
                            printerSettings.PrinterName = printerName;
                            // PrintToFile together with PrintFileName makes the PDF printer write
                            // straight to path instead of asking for a file name.
                            printerSettings.PrintToFile = true;
                            printAction = true;
                            PaperSource PaperTray = new PaperSource();

                            PaperTray.RawKind = 4;


                            string path = "";
                            // The PDF_FILE_NAME_TYPES setting picks the file name. "ID" uses the device
                            // ShortName. "Name" uses the device name plus the loop index, so
                            // devices with the same name still get separate files. For any other
                            // value path stays empty.
                            switch (setting.Value)
                            {
                                case "ID":
                                    path = saveFileDialog.SelectedPath+"\\\\ " + IllegalCharactersTool.ReplaceIllegalCharacter(treeDevice[indexTree].ShortName, "_") + ".pdf";
                                    break;
                                case "Name":
                                    path = saveFileDialog.SelectedPath + "\\\\ " + IllegalCharactersTool.ReplaceIllegalCharacter(treeDevice[indexTree].Name, "_") + "_"+indexTree+".pdf";
                                    break;

                            }


                            PrintController printController = new StandardPrintController();
                            pdoc.PrintController = printController;
                            printerSettings.PrintFileName = path;
                            printerSettings.PrintToFile = true;
                            pdoc.PrinterSettings = printerSettings;
                            pdoc.PrintPage += Pdoc_PrintPage;
                            if (PageSettings != null)
                            {
                                pdoc.DefaultPageSettings = PageSettings;
                            }
                            // The document's default page settings come from PageSettings. The
                            // paper source is then taken from the printer's own defaults.
                            pdoc.DefaultPageSettings = PageSettings;
                            pdoc.DefaultPageSettings.PaperSource = printerSettings.DefaultPageSettings.PaperSource;



                            IEnumerable<PaperSize> paperSizes = printerSettings.PaperSizes.Cast<PaperSize>();


                            // If the printer offers A4, it is set on both the printer defaults and
                            // the document defaults. Pdoc_PrintPage also forces it on every page
                            // through the sizeA4 field.
                            sizeA4 = paperSizes.FirstOrDefault<PaperSize>(size => size.Kind == PaperKind.A4);

                            if (sizeA4 != null)
                            {
                                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = sizeA4;
                                pdoc.DefaultPageSettings.PaperSize = sizeA4;

                            }
                            // Print runs the whole PrintPage sequence for this device before
                            // returning. The report number and filter settings are then saved once
                            // per file.
                            pdoc.Print();


                            SaveRaportNumber(SETTING_TYPES.NumberPATReport);
                            SaveSettingFilter();


                            // These counters are reset after each file, so the next device's PDF
                            // starts from them fresh.
                            correctNumber = 0;
                            currentRaportNumber = 1;
                        }
                    }
                }
            }
            else
            {
                MessagePopupWindow info = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.Info);

                info.ShowDialog();

            }
           
            // The wait cursor is set only after the folder dialog closes. It is reset here on
            // every path.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Print method generates print document
        /// </summary>
        public bool Print()
        {
            // The print dialog is bound to the new document, so the printer the user picks becomes
            // the document's printer settings.
            pdoc = new System.Drawing.Printing.PrintDocument();
            PrinterSettings printerSettings = new PrinterSettings();
            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = pdoc;
            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // printAction true means pages are drawn without the preview-only origin shift.
                printAction = true;
                PaperSource PaperTray = new PaperSource();
                PaperTray.RawKind = 4;
                printerSettings = printDialog.PrinterSettings;

                pdoc.PrinterSettings = printerSettings;
                pdoc.PrintPage += Pdoc_PrintPage;
                if (PageSettings != null)
                {
                    pdoc.DefaultPageSettings = PageSettings;
                }
                pdoc.DefaultPageSettings = PageSettings;
                pdoc.DefaultPageSettings.PaperSource = printerSettings.DefaultPageSettings.PaperSource;
                // The report number and filter settings are saved only when the dialog is
                // confirmed. The counters below are reset on every path, and the method returns
                // false in every case.
                pdoc.Print();
                SaveRaportNumber(SETTING_TYPES.NumberPATReport);
                SaveSettingFilter();
            }

            correctNumber = 0;
            currentRaportNumber = 1;
            return false;
        }

        /// <summary>
        /// The method generates a preview of a print document
        /// </summary>
        public bool ShowPrintPreView()
        {
            // Preview needs at least one installed printer. With none, the warning popup is shown
            // and the method returns true; after a preview it returns false.
            if (GetAllAvailablePrinters().FirstOrDefault() != null)
            {
                // printAction false makes Pdoc_PrintPage shift the drawing by the printable-area
                // offset.
                printAction = false;

            pdoc = new System.Drawing.Printing.PrintDocument();

            pdoc.PrintPage += Pdoc_PrintPage;
            if (PageSettings != null)
            {
                pdoc.DefaultPageSettings = PageSettings;
            }
            dlg = new PrintPreviewDialog();
            // StandardPrintController renders the pages without the status dialog that the default
            // controller shows.
            PrintController printController = new StandardPrintController();
            pdoc.PrintController = printController;
            dlg.Document = pdoc;

                System.Drawing.Size workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size;
                // The bounds are half the working-area width wide and 200 pixels taller than the
                // working area, starting 150 above the top. SetDesktopLocation below then moves
                // the window to x = width / 3, y = 0. For a 1920×1040 working area that gives a
                // 960×1240 window placed at (640, 0).
                dlg.DesktopBounds = new Rectangle(0, -150, workingArea.Width / 2, workingArea.Height + 200);
                ((System.Windows.Forms.ToolStripButton)((System.Windows.Forms.ToolStrip)dlg.Controls[1]).Items[0]).Visible = false;



                dlg.Dock = System.Windows.Forms.DockStyle.Right;
                dlg.ShowInTaskbar = false;
                dlg.ShowIcon = false;
                dlg.ShowIcon = false;
                dlg.SetDesktopLocation(workingArea.Width / 3, 0);

            dlg.TopLevel = true;
                // ShowDialog blocks until the preview is closed. The counters are then reset for
                // the next run.
                dlg.ShowDialog();

            correctNumber = 0;
            currentRaportNumber = 1;
            return false;
            }
            else
            {
                MessagePopupWindow info = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.Info);

                info.ShowDialog();
                return true;
            }
         
        }

        /// <summary>
        /// Runs the base PrintInspection, whose result is not used, and then returns
        /// PrintHeaderArray's result: true means another page is needed.
        /// </summary>
        protected override bool PrintInspection(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight)
        {
            base.PrintInspection(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight);

            if (PrintHeaderArray(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, cultureInfo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The report of one test of a device per call, from numberOfSkipDevice and numberOfSkipTest
        /// on: the device's fields, the visual test, the measurements, the pictures (when attachments
        /// are chosen) and the summary. Returns true when the page is full (the test goes on on the
        /// next page, without the title) or when another test follows on a new page.
        /// </summary>
        private bool PrintHeaderArray(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, string cultureInfo)
        {
            // Every call opens its own connection and reloads the device list. It also loads all
            // tree details, values and value details and filters them in memory to the current
            // device and test.
            using (DatabaseConnection dbCon = new DatabaseConnection())
            {
                Tree[] devices = GetTreeDevice();
                SizePrint = devices.Length;
                // At the start of a device, any devices without tests are skipped by moving
                // numberOfSkipDevice forward. Running past the end resets the index and ends the
                // report.
                if (numberOfSkipTest == 0)
                    CheckIfNextDeviceHaveTest(devices, numberOfSkipDevice, dbCon);
                if (numberOfSkipDevice >= devices.Length)
                {
                    numberOfSkipDevice = 0;
                    return false;
                }

                Tree device = devices[numberOfSkipDevice];
                // Picks the current test by numberOfSkipTest from the device's tests.
                Test test = GetTreeElementTest(device, dbCon)[numberOfSkipTest];
                TreeDetails[] treeDetails = dbCon.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == device.Id).ToArray();
                Value[] values = dbCon.DbClient.ClientControllerManager.ValueControllers.GetValues().Where(x => x.TestId == test.Id).ToArray();
                int[] valueIds = values.Select(x => x.Id).ToArray();
                ValueDetails[] details = dbCon.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails().Where(x => valueIds.Contains(x.ValueId)).ToArray();
                // printTitle stays false if a section below fills the page, so the follow-on page
                // has no title block. The end of this method sets it back to true.
                printTitle = false;

                if (!skipHeader)
                {
                    // The ID and name fields show the device printed now.
                    printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.DEVICE_ID.ToString()).ToList().ForEach(x => x.Value = device.ShortName);
                    printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.DEVICE_NAME.ToString()).ToList().ForEach(x => x.Value = device.Name);
                    if (DrawHeaderRow(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, treeDetails, cultureInfo))
                        return true;
                }

                if (!skipVisualTest)
                {
                    ValueDetails visualText = details.FirstOrDefault(x => x.Key == VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT.ToString());
                    // The flag is set before drawing, so a page break during or after the visual
                    // test makes the next page start at the measurements.
                    skipVisualTest = true;
                    // The meter's text holds only name and verdict pairs; the empty comment and the two
                    // entries after it that DrawVisualTask reads are added.
                    if (visualText != null && DrawVisualTask(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, new { Details = new { Value = visualText.Value + "\u0001\u0002" } }))
                        return true;
                }

                if (!skipVisualMeas)
                {
                    // Each measured reading gives two entries of its value: the result, then the
                    // limit with the value's verdict (the layout DrawMeasurement reads).
                    List<dynamic> measurements = new List<dynamic>();
                    // Worked example: a value with details R = 0.1, R_Limit = 0.3 and Verdict = OK
                    // has one reading, R. It adds { Key = id, Value = 0.1 } and then { Key = id,
                    // Value = 0.1, Details = 0.3, Verdict = OK }.
                    foreach (Value value in values.Where(x => x.Type != (int)VALUE_TYPES.VISUAL))
                    {
                        ValueDetails[] own = details.Where(x => x.ValueId == value.Id).ToArray();
                        string verdict = own.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).Select(x => x.Value).FirstOrDefault();
                        ValueDetails[] readings = own.Where(x => own.Any(l => l.Key == x.Key + "_Limit")).ToArray();
                        // If no detail has a matching _Limit entry, every detail other than
                        // Verdict and DateTime counts as a reading. Only in that case can the
                        // limit come out as "---", because in the first selection every reading
                        // has its _Limit entry.
                        if (!readings.Any())
                            readings = own.Where(x => x.Key != VALUE_DETAILS_TYPES.Verdict.ToString() && x.Key != VALUE_DETAILS_TYPES.DateTime.ToString()).ToArray();
                        foreach (ValueDetails reading in readings)
                        {
                            string limit = own.Where(x => x.Key == reading.Key + "_Limit").Select(x => x.Value).FirstOrDefault() ?? "---";
                            measurements.Add(new { value.Id, value.Type, Key = value.Id.ToString(), reading.Value });
                            measurements.Add(new { value.Id, value.Type, Key = value.Id.ToString(), reading.Value, Details = limit, Verdict = verdict });
                        }
                    }
                    if (DrawMeasurement(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, measurements.ToArray(), test))
                        return true;
                }

                if (!skipImage)
                {
                    TreeDetails[] images = treeDetails.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.Picture.ToString()).ToArray();
                    // Pictures are drawn only when the device has Picture details and the
                    // ATTACHMENTS option is checked. If DrawImage fills the page, skipImage stays
                    // false, so the next page goes back into DrawImage.
                    if (images.Any() && printSettingExtension.Settings.Any(x => x.Key == SETTING_TYPES.ATTACHMENTS.ToString() && x.IsChecked)
                        && DrawImage(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, device.Id, images))
                        return true;
                    skipImage = true;
                }

                // The summary's return value is not checked, so it is drawn on the current page
                // whatever space remains.
                DrawSummary(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, test,
                    treeDetails.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()), cultureInfo);

                // The next test, of this device or of the next device with tests, starts a new page.
                skipHeader = skipVisualTest = skipVisualMeas = skipImage = false;
                printTitle = true;
                // Worked example with devices A (2 tests), B (0 tests) and C (1 test). Page 1
                // prints A test 0 (test index 1 < 2, so return true). Page 2 prints A test 1; the
                // device index moves to 1, B is skipped to 2, and 2 < 3 returns true. Page 3
                // prints C test 0; the index becomes 3, which is not < 3, so it resets to 0 and
                // returns false.
                numberOfSkipTest++;
                if (numberOfSkipTest < GetTreeElementTest(device, dbCon).Length)
                    return true;
                numberOfSkipTest = 0;
                numberOfSkipDevice++;
                CheckIfNextDeviceHaveTest(devices, numberOfSkipDevice, dbCon);
                if (numberOfSkipDevice < devices.Length)
                    return true;
                numberOfSkipDevice = 0;
                return false;
            }
        }

        /// <summary>
        /// Searches from index for the first device that has tests. Each device without tests adds
        /// one to numberOfSkipDevice. Returns false only once numberOfSkipDevice reaches the device
        /// count.
        /// </summary>
        private bool CheckIfNextDeviceHaveTest(Tree[] device, int index, DatabaseConnection dbCon)
        {
            // Each call looks only at device[index]. It returns true if that device has tests, and
            // otherwise moves numberOfSkipDevice forward and recurses on the next index. Callers
            // pass numberOfSkipDevice as index, so the two stay in step.
            for (int i = index; i < device.Length; i++)
            {
                Test[] tests = GetTreeElementTest(device[i], dbCon);
                if (tests == null || tests.Length == 0)
                {
                    if (device.Length <= numberOfSkipDevice)
                        return false;
                    numberOfSkipDevice++;
                    return CheckIfNextDeviceHaveTest(device, i + 1, dbCon);
                }
                else
                    return true;
            }
            // Reached when index is at or past the end of the array. It returns true unless index
            // is greater than the length. Callers in this class ignore the result and read
            // numberOfSkipDevice instead.
            if (device.Length >= index)
                return true;
            return false;
        }



        /// <summary>
        /// The method checks if the height of height + bottomBargim exceeds the height of the document.
        /// </summary>
        private bool CheckIfEndOfPageOnSummary(float height, float pageHight, float bottomBargim)
        {
            // Example: height 1000 with a bottom space of 120 against a page height of 1100 gives
            // 1120 >= 1100, so true.
            if (height + bottomBargim >= pageHight)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Draws the device fields as a table of six columns, that is three label and value pairs
        /// per row. It then moves height below the table, marks the header done and returns true if
        /// the page is full. The whole table is drawn before the page-end check.
        /// </summary>
        public bool DrawHeaderRow(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, TreeDetails[] treeDetails, string cultureInfo)
        {
            UpdateContentInSetting(printSettingExtension.Settings);
            float heightCurrent = height;
            float heightCurrentIcrease = height;
            // Column width is one sixth of the content width. The remainder goes to the last
            // column of each row. Example: 800 - 45 = 755 gives 125 per column, with 5 added to
            // the row's last value column.
            int SizeFromMargines = (pageWidth - margineLeft) / 6;
            int SizeFromMargines1 = (pageWidth - margineLeft) - (SizeFromMargines * 6);
            int margineLeftInternal = margineLeft;





            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            // lastMargine holds the settings index + 1 at which a row closes. It starts at 3
            // (three pairs) and grows by 3 per row. It also grows by 1 for each setting that is
            // left out or has no value, so skipped settings do not shorten a row.
            int lastMargine = 3;
            bool wasDraw = false;

            for (int i = 0; i < printSettingExtension.Settings.Count; i++)
            {

                // These setting keys never appear in the PAT header.
                if (
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceInspectionType.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceFactoryNummerPrint.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DevicePowerType.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceWarrantyStatus.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceInstallationDate.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceApplication.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DeviceApplicationPoint.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.DevicePhase.ToString() ||
                    printSettingExtension.Settings[i].Key == SETTING_TYPES.AutoprocedureNotes.ToString())
                {
                    lastMargine++;
                    continue;  /// pomijamy rekordy
                }

                wasDraw = false;

                // CheckIfDrawHeader gives the label and value for this setting, or null when it is
                // not to be drawn. A null result is handled like an excluded key.
                Tuple<string, string> DictionaryFormatet = CheckIfDrawHeader(treeDetails, printSettingExtension.Settings[i]);
                if (DictionaryFormatet == null)
                {
                    lastMargine++;
                    continue;
                }
                // The label goes in one column and its value in the next. DrawColumnInRow raises
                // heightCurrent through its ref parameter, and the row's lines later use that
                // height.
                DrawColumnInRow(ref graphics, DictionaryFormatet.Item1, height, enter, SizeFromMargines, ref heightCurrent, margineLeftInternal);
                margineLeftInternal += SizeFromMargines;


                // A "Date" value is parsed with the report culture and printed in
                // Constants.DateFormat. If it cannot be parsed, the current time is printed
                // instead. Only FormatException is caught.
                if (DictionaryFormatet.Item1 == "Date")
                {
                    DateTime dateTime = DateTime.Now;
                    try
                    {
                        dateTime = DateTime.Parse(DictionaryFormatet.Item2, new System.Globalization.CultureInfo(cultureInfo));
                    }
                    catch (FormatException)
                    {
                        dateTime = DateTime.Now;
                    }
                    if (lastMargine == i + 1)
                    {
                        DrawColumnInRow(ref graphics, dateTime.ToString(Constants.DateFormat), height, enter, (SizeFromMargines) + SizeFromMargines1, ref heightCurrent, margineLeftInternal);

                    }
                    else
                    {
                        DrawColumnInRow(ref graphics, dateTime.ToString(Constants.DateFormat), height, enter, SizeFromMargines, ref heightCurrent, margineLeftInternal);
                    }
                }
                else if (lastMargine == i + 1)
                {
                    DrawColumnInRow(ref graphics, DictionaryFormatet.Item2, height, enter, (SizeFromMargines) + SizeFromMargines1, ref heightCurrent, margineLeftInternal);
                }
                else
                {
                    DrawColumnInRow(ref graphics, DictionaryFormatet.Item2, height, enter, SizeFromMargines, ref heightCurrent, margineLeftInternal);
                }


                margineLeftInternal += SizeFromMargines;
                // Worked example: if settings 0, 1 and 2 are all drawn, the row closes at i = 2
                // (lastMargine 3) and lastMargine becomes 6. If setting 1 is skipped, lastMargine
                // becomes 4 and the row closes at i = 3 instead. The last setting always closes
                // the current row.
                if (lastMargine == i + 1 || printSettingExtension.Settings.Count - 1 == i)
                {

                    lastMargine += 3;
                    height = heightCurrent;

                    graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                    margineLeftInternal = margineLeft;
                    wasDraw = true;
                }
            }
            height = heightCurrent;
            // If the last drawn setting did not close a row, the table's bottom line is drawn
            // here.
            if (!wasDraw)
            {
                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            }
            margineLeftInternal = margineLeft;
            // Seven vertical lines run from the top of the table to its bottom: one at each of the
            // six column starts and one at pageWidth.
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, margineLeftInternal, height, false);
            margineLeftInternal += SizeFromMargines;
            DrawVerticalLine(ref graphics, heightCurrentIcrease, pageWidth, height, false);
            height = heightCurrent;

            height += enter;
            skipHeader = true;
            if (CheckIfEndOfPage(height, pageHeight))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Method updates setting content with updated text
        /// </summary>
        public void UpdateContentInSetting(List<CheckBoxExtended> settings)
        {
            // Maps setting keys to their localised labels. Settings whose key is not in this map
            // keep their current Content.
            Dictionary<string, string> NameType = new Dictionary<string, string>
            {
                { SETTING_TYPES.DEVICE_ID.ToString(), LangDictionary.Properties.Resource.ID },
                { SETTING_TYPES.DEVICE_NAME.ToString(), LangDictionary.Properties.Resource.Name },
                { TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(),LangDictionary.Properties.Resource.SerialNumber},
                { TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString(),LangDictionary.Properties.Resource.Manufacturer},
                { TREE_DETAILS_DEVICE_TYPES.MODEL.ToString(),LangDictionary.Properties.Resource.Model},
                { TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString(),LangDictionary.Properties.Resource.YearOfManufacture},
                { TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(),LangDictionary.Properties.Resource.Class},
                { TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(),LangDictionary.Properties.Resource.Cycle},
                { TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString(),LangDictionary.Properties.Resource.NominalIWithUnit},
                { TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString(),LangDictionary.Properties.Resource.VoltageWithUnit},
                { TREE_DETAILS_DEVICE_TYPES.POWER.ToString(),LangDictionary.Properties.Resource.PowerWithUnit},
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString(),LangDictionary.Properties.Resource.Description},
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString(),LangDictionary.Properties.Resource.Description1},
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString(),LangDictionary.Properties.Resource.Description2},
                { TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString(),LangDictionary.Properties.Resource.Description3},
                { TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString(),LangDictionary.Properties.Resource.Autoprocedure},
                { SETTING_TYPES.ATTACHMENTS.ToString(),LangDictionary.Properties.Resource.Attachments},

            };

            string content;
            foreach (var checkbox in settings)
            {
                if (NameType.TryGetValue(checkbox.Key, out content))
                {
                    checkbox.Content = content;
                }
            }
        }

        /// <summary>
        /// Draws text in a box with lines on all four sides and moves height below it. The text
        /// width is pageWidth minus the stored right margin. It always returns false.
        /// </summary>
        private bool DrawTitle(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, string text)
        {

            float heightCurrent = height;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            DrawMainStringInRectangle(ref graphics, text, margineLeft, ref height, pageWidth - margineRight, enter, false, FillColor, false);
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            DrawVerticalLine(ref graphics, heightCurrent, margineLeft, height, false);
            DrawVerticalLine(ref graphics, heightCurrent, pageWidth, height, false);

            return false;
        }

    }
}
