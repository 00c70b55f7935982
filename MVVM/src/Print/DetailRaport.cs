/*
 * Prints a detailed inspection report with System.Drawing printing, to a printer chosen in a
 * dialog, to PDF through the base class, or into a print preview window. Each entry point builds a
 * new PrintDocument wired to Pdoc_PrintPage, and the printing system calls that handler once per
 * page. On the first page the handler draws the logo, report name and main table and loads the
 * devices and their tests; on every page it then calls PrintInspection. PrintInspection walks the
 * tests, PrintHedearOfArray draws each test's header table and calls PrintValue, and PrintValue
 * calls PrintVisualTask, PrintComment, PrintValueRow and PrinEvaluation. Static counters and skip
 * flags record where a page stopped, so the next page call resumes at the same test, value and
 * section; they are cleared once the last test is drawn.
 */
using DataTypes;
using DataTypes.Enums;
using Database;
using Database.Controllers;
using Domain.Client;
using Domain.Settings;
using MVVM.Dictionary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using static Helpers.EnumTools;

namespace MVVM.Print
{

    /// <summary>
    /// Klasa odpowiedzialna za wydruk szczegółwego raporru
    /// </summary>
    ///
    public class DetailRaport : PrintMain, Interfaces.IPrintRaport
    {
        /// <summary>
        /// Passed as the centring argument of DrawColumnInRow for value and visual task cells;
        /// header, comment and verdict cells pass false instead.
        /// </summary>
        bool inCenter = true;
        /// <summary>
        /// Document of the current print, preview or PDF run; each entry point replaces it, and
        /// Pdoc_PrintPage reads its OriginAtMargins to choose the page size.
        /// </summary>
        private PrintDocument pdoc = null;
        /// <summary>
        /// Print action, if true print to the printer, else show the print preview.
        /// </summary>
        bool printAction = true;

        /// <summary>
        /// Tworzenie wydruku
        /// </summary>
        /// <returns>Czy udało się wykonać wydruk</returns>
        public bool Print()
        {
            // A new document per call, so the PrintPage handler is attached once to this document
            // and not stacked on an older one.
            pdoc = new PrintDocument();
            PrinterSettings PrinterSettings = new PrinterSettings();
            PrintDialog dlgSettings = new PrintDialog();
            dlgSettings.Document = pdoc;

            // Printing happens only when the dialog is confirmed; on cancel the method only resets
            // the base report counters below.
            if (dlgSettings.ShowDialog() == DialogResult.OK)
            {

                printAction = true;
                PaperSource paper = new PaperSource();
                paper.RawKind = (int)PaperSourceKind.Manual;
                // The printer chosen in the dialog replaces the PrinterSettings created above.
                PrinterSettings = dlgSettings.PrinterSettings;

                pdoc.PrinterSettings = PrinterSettings;
                // Print below raises this handler for each page until the handler leaves
                // HasMorePages false.
                pdoc.PrintPage += Pdoc_PrintPage;
                if (PageSettings != null)
                {
                    pdoc.DefaultPageSettings = PageSettings;
                }

                pdoc.DefaultPageSettings = this.PageSettings;
                // The paper source comes from the chosen printer's default page settings,
                // replacing the one in the page settings just assigned.
                pdoc.DefaultPageSettings.PaperSource = PrinterSettings.DefaultPageSettings.PaperSource;
                pdoc.Print();
                // The report number is stored only after Print has returned.
                SaveRaportNumber(DataTypes.Enums.SETTING_TYPES.NumberDetailReport);

            }

            // Reset in both branches, so the next report starts from the base counters' initial
            // values; the method returns false whether or not anything was printed.
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;
            return false;
        }

        /// <summary>
        /// Metoda zapisując wydruk do PDF'a
        /// </summary>
        public void PrintToPDF()
        {
            // Copied into the base field before rendering, as Pdoc_PrintPage also does on each
            // page.
            printSettingExtensionReference = printSettingExtension;
            // PDF output takes the printer path in Pdoc_PrintPage, with no shift by the printable
            // area.
            printAction = true;
            pdoc = new PrintDocument();
            pdoc.PrintPage += Pdoc_PrintPage;
            // The report number is saved only when PrintDocumentToPDF reports success.
            if (PrintDocumentToPDF(pdoc))
                SaveRaportNumber(SETTING_TYPES.NumberDetailReport);
            // Same reset as after printing, whether or not the PDF was written.
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;
        }
        /// <summary>
        /// Preview window of the last ShowPrintPreView call; PreviewNextPage pages through it, and
        /// it stays null until a preview is opened.
        /// </summary>
        public PrintPreviewDialog dlg = null;
        public MVVM.CustomControls.PrintSettingExtension printSettingExtension { get; set; }
        /// <summary>
        /// Set to the page's right margin on each page; Pdoc_PrintPage also declares a local of the
        /// same name holding width minus right margin, and the local is what the drawing methods
        /// receive.
        /// </summary>
        int margineRight;

        /// <summary>
        /// Podgląd wydruku
        /// </summary>
        /// <returns>Czy udało się wykonać wydruk</returns>
        public bool ShowPrintPreView()
        {
            // A preview needs at least one installed printer; with none, a warning popup is shown
            // and the method returns true instead of false.
            if (GetAllAvailablePrinters().FirstOrDefault() != null)
            {
                // printAction false makes Pdoc_PrintPage shift the drawing origin by the printable
                // area's offset.
                printAction = false;
                pdoc = new PrintDocument();
                pdoc.PrintPage += Pdoc_PrintPage;
                if (PageSettings != null)
                {
                    pdoc.DefaultPageSettings = PageSettings;
                }


                dlg = new PrintPreviewDialog();
                pdoc.PrintController = new System.Drawing.Printing.StandardPrintController();
                dlg.Document = pdoc;

                // The window is made half as wide as the working area and 200 units taller, placed
                // at the left edge, then moved to the right half by SetDesktopLocation. For a 1920
                // x 1040 working area it ends 960 wide and 1240 high with its corner at (960, 0).
                Size workingSize = Screen.PrimaryScreen.WorkingArea.Size;
                dlg.DesktopBounds = new Rectangle(0, -150, workingSize.Width / 2, workingSize.Height + 200);

                ((ToolStripButton)((ToolStrip)dlg.Controls[1]).Items[0]).Visible = false;

                dlg.Dock = DockStyle.Right;
                dlg.ShowInTaskbar = false;
                dlg.ShowIcon = false;
                dlg.ShowIcon = false;
                dlg.SetDesktopLocation(workingSize.Width / 2, 0);
                dlg.TopLevel = true;
                // ShowDialog blocks until the preview is closed, so the counters are reset only
                // after the user is done with it.
                dlg.ShowDialog();
                PrintMain.correctNumber = 0;
                PrintMain.currentRaportNumber = 1;
                return false;
            }
            else
            {
                // Shown when no printer is found; the popup's result is not read.
                WindowService.MessagePopupWindow messageBox = new WindowService.MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.MicrosoftPrintToPDFWasNotDetected, DataTypes.Enums.MESSAGE_POPUP_TYPES.YesNo);
                messageBox.ShowDialog();
                return true;
            }
        }

        /// <summary>
        /// Where the next page resumes: numberOfSkipTest indexes deviceTestRecord and
        /// numberOfSkipValue indexes the current test's values. They are static, so every instance
        /// shares them, and Pdoc_PrintPage treats both at zero with every skip flag false as the
        /// first page.
        /// </summary>
        static int numberOfSkipDevice, numberOfSkipTest, numberOfSkipValue;
        /// <summary>
        /// Loaded on the first page and kept for the later page calls of the same document.
        /// </summary>
        Tree[] deviceList;
        Test[] deviceTestRecord;

        /// <summary>
        /// skipVisualTask, skipVisualComment and skipTestComment are set when a section was drawn
        /// and the page ran out right after it, so the resumed page does not draw it again; all
        /// five flags take part in the first-page check in Pdoc_PrintPage.
        /// </summary>
        static bool skipVisualTask, skipValueRow, skipEvaluation, skipVisualComment, skipTestComment;

        /// <summary>
        /// Metoda wykonująca wydruk inspekcji ( przebieg itd.)
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <returns></returns>
        protected override bool PrintInspection(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight)
        {
            // The base part runs first with the same height reference, before any test is drawn.
            base.PrintInspection(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight);

            int columnWidth = (pageWidth - margineLeft) / 4;

            // One client database connection serves every test drawn on this page and is disposed
            // when the loop finishes or returns early.
            using (var dbContext = new DatabaseConnection())
            {
                ClientControllerManager dbCon = dbContext.DbClient.ClientControllerManager;

                // With no tests loaded the loop is skipped and the page goes straight to the
                // approval block.
                if (deviceTestRecord != null)
                {
                    // Starts at the first test the previous page did not finish. numberOfSkipTest
                    // is incremented in step with testNumber, so after each finished test it
                    // equals the index of the next one.
                    for (int testNumber = numberOfSkipTest; testNumber < deviceTestRecord.Length; testNumber++)
                    {

                        //Header
                        if (PrintHedearOfArray(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, deviceTestRecord[testNumber], dbCon))
                        {
                            // When the values broke the page, PrintHedearOfArray has decremented
                            // numberOfSkipTest; this increment cancels that, so the net change is
                            // what PrintValue did. Example: a value row ends the page while on
                            // test 2, the header method makes the counter 1, this makes it 2
                            // again, and the next page redraws test 2's header and goes on at the
                            // next value.
                            if (interruptPrint == true)
                            {
                                numberOfSkipTest++;
                                interruptPrint = false;
                            }
                            // A break at the header's space check or after a finished test leaves
                            // the counter as PrintHedearOfArray set it.
                            return true;
                        }
                        // Reached only when the test finished on this page, so the next test
                        // starts at its first value.
                        numberOfSkipValue = 0;

                        numberOfSkipTest++;
                        // Needs 20 units of room before the next test; otherwise the next page
                        // starts with that next test.
                        if (CheckIfEndOfPage(height + 20, pageHeight))
                        {
                            return true;
                        }

                        height = height + enter;

                    }
                }
                // Reached when every test has been drawn.
                numberOfSkipTest = 0;
                numberOfSkipValue = 0;

            }
            // All resume state is cleared so the next document starts from its first page;
            // skipTestComment is cleared by PrintValue instead.
            numberOfSkipTest = 0;
            numberOfSkipDevice = 0;
            numberOfSkipValue = 0;
            skipVisualTask = false;
            skipEvaluation = false;
            skipValueRow = false;
            skipVisualComment = false;
            //Approved

            PrintApproved(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight);
            // false tells Pdoc_PrintPage that no further page is needed.
            return false;
        }
        /// <summary>
        /// Set by PrintHedearOfArray when PrintValue ended the page in the middle of a test, then
        /// read and cleared by PrintInspection.
        /// </summary>
        private bool interruptPrint;
        /// <summary>
        /// Metoda wydrukująca nagłówek tablicy danych
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="test">Wyniki badania do wydruku</param>
        /// <param name="dbController">Kontroler bazy danych gdzie znajdują się dane do wydruku</param>
        /// <returns>
        /// true - zakończenie strony wydruku<br></br> 
        /// false - wykonywanie dalszego wydruku.
        /// </returns>
        private bool PrintHedearOfArray(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, Test test, ClientControllerManager dbController)
        {
            // Four equal columns; marginDifference is the remainder of the integer division and is
            // added to each row's last cell so the row reaches pageWidth. For pageWidth 780 and
            // margin 50: 730 / 4 = 182, 4 * 182 = 728, so the remainder is 2.
            int columnWidth = (pageWidth - margineLeft) / 4;
            int marginDifference = pageWidth - margineLeft - columnWidth * 4;
            // headerHeightLeft holds the x position of the next cell; heightString is updated by
            // DrawColumnInRow through ref and serves as each row's bottom.
            float headerHeightLeft = margineLeft;
            float headerStartHeight = height;
            float heightHelper = height;
            float heightString = height;

            // The header is not started unless 60 units fit above pageHeight; on a break the
            // column state is cleared and numberOfSkipTest is left as it is, so the next page
            // redraws this test from its header.
            if (CheckIfEndOfPage(height + 60, pageHeight))
            {
                numberOfColumn = 0;
                maxHeightMain = 0;
                return true;
            }


            // The device record named in the test supplies the name and short name of the first
            // row.
            Tree tree = dbController.TreeControllers.GetTreeById(test.TreeId);
            maxHeightMain = 0;
            // numberOfColumn and maxHeightMain are base fields; they are set for the four-column
            // header rows here and cleared again before leaving.
            numberOfColumn = 4;


            #region Device
            // Top border of the header table.
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Device, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            DrawColumnInRow(ref graphics, tree.Name, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            DrawColumnInRow(ref graphics, "ID:", heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            DrawColumnInRow(ref graphics, tree.ShortName, heightHelper, enter, columnWidth + marginDifference, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            // After each row, height moves to the row bottom and the next row starts there.
            height = heightString;
            heightHelper = height;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            #endregion
            #region Localization
            headerHeightLeft = margineLeft;
            // maxHeightMain is cleared before each row.
            maxHeightMain = 0;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Localization, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            DrawColumnInRow(ref graphics, GetLocationOfDevice(tree.Id, ref dbController), heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Date, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            // Test date in Constants.DateFormat; an empty cell when there is no test.
            DrawColumnInRow(ref graphics, test != null ? test.TestDate.ToString(Constants.DateFormat) : "", heightHelper, enter, columnWidth + marginDifference, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            height = heightString;
            heightHelper = height;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            #endregion
            #region Inspector,NumberInspector
            headerHeightLeft = margineLeft;
            maxHeightMain = 0;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Inspector, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;
            // Inspector and meter come from the settings database rather than the client one; a
            // missing record prints a single space.
            var personRecord = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(test.InspectorId);
            string personName = personRecord != null ? personRecord.Name : " ";
            DrawColumnInRow(ref graphics, test != null ? personName : " ", heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;

            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Meter, heightHelper, enter, columnWidth, ref heightString, headerHeightLeft, false, FillColor);
            headerHeightLeft += columnWidth;
            Meter meterRecord = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(test.MeterId);
            string meterName = meterRecord != null ? meterRecord.Name : " ";
            DrawColumnInRow(ref graphics, test != null ? meterName : " ", heightHelper, enter, columnWidth + marginDifference, ref heightString, headerHeightLeft, false, FillColor);
            height = heightString;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            // Vertical lines span the whole header from its top to the bottom of the third row:
            // left edge, three inner column borders and right edge.
            DrawVerticalLine(ref graphics, headerStartHeight, margineLeft, height, false);
            headerHeightLeft = margineLeft + columnWidth;
            DrawVerticalLine(ref graphics, headerStartHeight, headerHeightLeft, height, false);
            headerHeightLeft += columnWidth;
            DrawVerticalLine(ref graphics, headerStartHeight, headerHeightLeft, height, false);
            headerHeightLeft += columnWidth;
            DrawVerticalLine(ref graphics, headerStartHeight, headerHeightLeft, height, false);
            DrawVerticalLine(ref graphics, headerStartHeight, pageWidth, height, false);
            numberOfColumn = 0;
            maxHeightMain = 0;
            #endregion
            // The values follow right under the header. On a break inside them, numberOfSkipTest
            // is decremented and interruptPrint set, which PrintInspection reverses with one
            // increment.
            if (PrintValue(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, test.Id, dbController))
            {
                numberOfSkipTest--;
                interruptPrint = true;
                return true;
            }
            // The test is finished, so the next page goes on with the next test.
            if (CheckIfEndOfPage(height, pageHeight))
            {
                // PrintInspection adds nothing on this path, so this increment alone moves the
                // next page on to the next test.
                numberOfSkipTest++;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Metoda wydrukująca wartości danego badania
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="testId">Id  badania którego wartości nalezy wydrukować</param>
        /// <param name="dbController">Kontroler bazy danych gdzie znajdują się dane do wydruku</param>
        /// <returns>
        /// true - zakończenie strony wydruku<br></br> 
        /// false - wykonywanie dalszego wydruku.
        /// </returns>

        private bool PrintValue(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, int testId, ClientControllerManager dbController)
        {
            // Values of this test; numberOfSkipValue indexes this array across pages, so its order
            // must be the same on every page call.
            var valueRecords = dbController.ValueControllers.GetValues().Where(x => x.TestId == testId).ToArray();
            // A test without values prints neither its comment nor its verdict and returns false.
            if (valueRecords.Any())
            {
                // Resumes at the value the previous page stopped at.
                for (int valueNumber = numberOfSkipValue; valueNumber < valueRecords.Length; valueNumber++)
                {
                    int valueId = valueRecords[valueNumber].Id;
                    // Details of this value except the verdict and comment entries, which are
                    // drawn in their own sections.
                    var valueDetailsRecords = dbController.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == valueId && x.Key != VALUE_DETAILS_TYPES.Evaluation.ToString() && x.Key != VALUE_DETAILS_TYPES.Comment.ToString()).ToArray();
                    // Details of this value only when the value is a VISUAL_TASK; for any other
                    // type the list is empty, so the visual task and visual comment sections below
                    // are skipped.
                    var valueDetailVerdicts = dbController.ValueControllers.GetValues()
                        .Join(dbController.ValueDetailsControllers.GetValueDetails(), value => value.Id,
                        valueDetails => valueDetails.ValueId, (value, valueDetails) => new { value, valueDetails }).Where(x => x.value.Id == valueId && x.value.Type == (int)VALUE_TYPES.VISUAL_TASK)
                            .Select(vD => vD.valueDetails).ToList();


                    if (!skipVisualTask)
                    {
                        // Drawn only if the value has a Comment detail; skipVisualTask is set
                        // after drawing whether or not the page ended.
                        if (valueDetailVerdicts.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).FirstOrDefault() != null)
                        {
                            if (PrintVisualTask(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, valueDetailVerdicts, ValueDictionary.GetValueName(VALUE_TYPES.VISUAL_TASK)))
                            {
                                // The section is complete; the next page resumes this same value
                                // with the visual task skipped.
                                skipVisualTask = true;
                                return true;
                            }
                            skipVisualTask = true;
                        }
                    }

                    if (!skipVisualComment)
                    {
                        if (valueDetailVerdicts.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).FirstOrDefault() != null)
                        {
                            // The first Comment detail is split on the 0x01 and 0x02 characters,
                            // and the third part from the end is the comment text. For parts a, b,
                            // note, c, d the text is note; with fewer than three parts or an empty
                            // third-from-last part nothing is drawn.
                            string[] stringArray = valueDetailVerdicts.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).FirstOrDefault().Value.Replace('\x01', '\n').Replace('\x02', '\n').Split('\n');
                            if (stringArray.Length >= 3 && !string.IsNullOrEmpty(stringArray[stringArray.Length - 3]))
                            {
                                if (PrintComment(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, stringArray[stringArray.Length - 3], LangDictionary.Properties.Resource.Comment))
                                {
                                    skipVisualComment = true;
                                    return true;
                                }
                                skipVisualComment = true;
                            }
                        }
                    }


                    // Visual task values have no value row.
                    if (!valueRecords[valueNumber].Type.Equals((int)VALUE_TYPES.VISUAL_TASK))
                    {
                        if (!skipValueRow)
                        {
                            // Only MULTIPLE_CHOICE and ONE_CHOICE values pass their Evaluation
                            // details; other types pass an empty list.
                            List<ValueDetails> valueDetVerdict = new List<ValueDetails>();
                            if (valueRecords[valueNumber].Type == (int)VALUE_TYPES.MULTIPLE_CHOICE || valueRecords[valueNumber].Type == (int)VALUE_TYPES.ONE_CHOICE)
                            {
                                valueDetVerdict = (dbController.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == valueId && x.Key == VALUE_DETAILS_TYPES.Evaluation.ToString()).ToList());
                            }
                            // PrintValueRow returns true only when its row is drawn and the page
                            // is full.
                            if (PrintValueRow(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, valueDetailsRecords, (VALUE_TYPES)valueRecords[valueNumber].Type, valueDetVerdict))
                            {
                                // The row is already drawn, so the index moves past it and
                                // the next value starts with its row enabled.
                                skipValueRow = false;
                                numberOfSkipValue++;
                                return true;
                            }
                        }

                    }
                    // All three flags are cleared once a value is done, so the next value starts
                    // with every section enabled.
                    skipVisualTask = false;
                    skipValueRow = false;
                    skipVisualComment = false;
                    // After the last value this index stays past the end while the test comment
                    // and verdict follow, so a resumed page skips the value loop.
                    numberOfSkipValue++;
                }

                // The test comment and verdict come after the last value. A page break after the
                // comment is recorded, so the next page goes on with the verdict.
                var testData = dbController.TestControllers.GetTestById(testId);
                // Skipped when an earlier page already drew it or the test has no description.
                if (!skipTestComment && !string.IsNullOrEmpty(testData.Description))
                {
                    if (PrintComment(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, testData.Description, LangDictionary.Properties.Resource.Comment))
                    {
                        // numberOfSkipValue is already past the values and numberOfSkipTest ends
                        // unchanged, so the next page redraws the header and continues with the
                        // verdict.
                        skipTestComment = true;
                        return true;
                    }
                }
                // Cleared once the comment is drawn or not needed, so the next test starts with it
                // enabled.
                skipTestComment = false;

                if (!skipEvaluation)
                {
                    // When the verdict fills the page the test is finished: numberOfSkipTest is
                    // advanced here, and after PrintHedearOfArray's decrement and
                    // PrintInspection's increment the next page starts with the next test.
                    if (PrinEvaluation(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, testData.Evaluation, LangDictionary.Properties.Resource.Verdict))
                    {
                        height = height + enter;
                        numberOfSkipValue = 0;
                        numberOfSkipTest++;
                        return true;
                    }
                }


                // One blank line after the verdict and a reset value index for the next test.
                height = height + enter;
                numberOfSkipValue = 0;
            }
            return false;

        }

        /// <summary>
        /// Metoda wydrukująca komentarz
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="comment">Zawartość komentarza</param>
        private bool PrintComment(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, string comment, string headerName)
        {
            // Five-column grid: the header cell takes one fifth and the comment cell is pageWidth
            // - 2 * margin - 30 wide. For pageWidth 780 and margin 50 that is 146 and 650.
            int columnWidth = (pageWidth - margineLeft) / 5;
            float heightHeloper = height;
            float leftMargineHelper = margineLeft;
            float startVerticalHeight = height;

            // heightHeloper is passed by ref to both cells and becomes the row's bottom.
            DrawColumnInRow(ref graphics, headerName, height, enter, columnWidth, ref heightHeloper, margineLeft, false);
            leftMargineHelper += columnWidth;
            DrawColumnInRow(ref graphics, comment, height, enter, pageWidth - (margineLeft * 2) - 30, ref heightHeloper, leftMargineHelper, false);
            height = heightHeloper;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            DrawVerticalLine(ref graphics, startVerticalHeight, margineLeft, height, false);
            DrawVerticalLine(ref graphics, startVerticalHeight, leftMargineHelper, height, false);
            DrawVerticalLine(ref graphics, startVerticalHeight, pageWidth, height, false);

            // The check comes after drawing, so true means the comment is complete and only the
            // page is full; callers then mark it as done.
            if (CheckIfEndOfPage(height, pageHeight))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Metoda wydrukująca wartość Ewaluacji
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="evaluation">Ewaluacja do wydruku</param>

        private bool PrinEvaluation(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, int evaluation, string valueName)

        {
            int columnWidth = (pageWidth - margineLeft) / 5;
            float heightHeloper = height;
            float leftMargineHelper = margineLeft;
            float startVerticalHeight = height;

            DrawColumnInRow(ref graphics, valueName, height, enter, columnWidth, ref heightHeloper, margineLeft, false);
            leftMargineHelper += columnWidth;
            // -1 prints Negative; any other value, including 0, prints Positive.
            DrawColumnInRow(ref graphics, evaluation == -1 ? LangDictionary.Properties.Resource.Negative : LangDictionary.Properties.Resource.Positive, height, enter, columnWidth, ref heightHeloper, leftMargineHelper, false);
            height = heightHeloper;
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            DrawVerticalLine(ref graphics, startVerticalHeight, margineLeft, height, false);
            DrawVerticalLine(ref graphics, startVerticalHeight, leftMargineHelper, height, false);
            DrawVerticalLine(ref graphics, startVerticalHeight, pageWidth, height, false);

            // As with comments, true means the verdict is drawn and the page is full.
            if (CheckIfEndOfPage(height, pageHeight))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Metoda wydrukująca Visual Task
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="valueDetailsRecords">Lista szczegółów wartości w tym wartość z komentarzem w luce i ewentualnie data</param>
        /// <param name="valueName">Nazwa wartości</param>
        private bool PrintVisualTask(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, List<ValueDetails> valueDetailsRecords, string valueName)
        {
            // Five columns; the first holds the value name and the other four hold label and
            // verdict cells.
            int columnWidth = (pageWidth - margineLeft) / 5;
            float heightHelper = height;
            float widthHelper = margineLeft;
            float startVerticalHeight = height;
            // Upper bound on the elements laid out: 112 elements, two per label and verdict pair,
            // four per row.
            int maxColumn = 112;
            // An optional Date detail becomes a final label and value pair.
            ValueDetails dateValueDetail = valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Date.ToString()).FirstOrDefault();

            // Newlines already in the text become '\0' first so they do not split; the 0x01 and
            // 0x02 characters then split the first Comment detail into elements that alternate
            // label and verdict.
            List<string> visualTaskElements = valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).FirstOrDefault().Value.Replace('\n', '\0').Replace('\x01', '\n').Replace('\x02', '\n').Split('\n').ToList();

            // With several Comment details, each adds only its first two parts; a detail with a
            // single part adds that part, and the failed second index is caught.
            if (valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).Count() > 1)
            {
                visualTaskElements = new List<string>();
                var gVisualTaskValueDetails = valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).ToList();
                for (int visualTaskGGaP = 0; visualTaskGGaP < gVisualTaskValueDetails.Count(); visualTaskGGaP++)
                {


                    try
                    {
                        visualTaskElements.Add(valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).ElementAt(visualTaskGGaP).Value.Replace('\x01', '\n').Replace('\x02', '\n').Split('\n')[0]);
                        visualTaskElements.Add(valueDetailsRecords.Where(x => x.Key == VALUE_DETAILS_TYPES.Comment.ToString()).ElementAt(visualTaskGGaP).Value.Replace('\x01', '\n').Replace('\x02', '\n').Split('\n')[1]);

                    }
                    catch (Exception) { }
                }


            }

            // A trailing separator leaves an empty last element, which is dropped so it is not
            // drawn as a label.
            if (visualTaskElements.LastOrDefault().Equals(string.Empty))
                visualTaskElements.RemoveAt(visualTaskElements.Count - 1);
            if (dateValueDetail != null)
            {
                visualTaskElements.Add(LangDictionary.Properties.Resource.Date);
                visualTaskElements.Add(dateValueDetail.Value
                    );
            }


            // Lays the elements out four per row in columns two to five, with the first column
            // kept for the value name. With L1, V1, L2, V2, L3, V3, row one holds L1 V1 L2 V2 and
            // row two holds L3 V3.
            for (int commentNumber = 0; commentNumber < maxColumn; commentNumber++)
            {


                // Stops after the last element.
                if (visualTaskElements.ElementAtOrDefault(commentNumber) == null)
                {
                    // heightHelper, the bottom of the last drawn row, becomes the section's
                    // height.
                    height = heightHelper;
                    break;
                }



                // Every fourth element starts a new row: x returns to column two, height moves to
                // the previous row's bottom, and a line is drawn under that row from column two to
                // the right edge.
                if (commentNumber % 4 == 0 && commentNumber != 0)
                {
                    widthHelper = margineLeft + columnWidth;
                    height = heightHelper;
                    graphics.DrawLine(pen, new PointF(margineLeft + columnWidth, heightHelper), new PointF(pageWidth, heightHelper));



                }
                else
                {
                    // Otherwise x steps one column right; for element 0 this moves it from the
                    // margin into column two.
                    widthHelper += columnWidth;
                }
                // Even positions are labels and are drawn as they stand.
                if (commentNumber % 2 == 0)
                {

                    DrawColumnInRow(ref graphics, visualTaskElements[commentNumber], height, enter, columnWidth, ref heightHelper, widthHelper, inCenter);
                }
                else if (commentNumber % 2 == 1)
                {
                    if (dateValueDetail != null)
                    {
                        // With a Date detail, the last element is the date when the element before
                        // it is the Date label, and it is formatted with Constants.DateFormat;
                        // every other odd element is parsed as an EVALUATION and shown by its
                        // dictionary name.
                        if (visualTaskElements[visualTaskElements.Count() - 2].Equals(LangDictionary.Properties.Resource.Date) && commentNumber.Equals(visualTaskElements.Count() - 1))
                        {
                            DrawColumnInRow(ref graphics, Convert.ToDateTime(visualTaskElements[commentNumber]).ToString(DataTypes.Constants.DateFormat), height, enter, columnWidth, ref heightHelper, widthHelper, inCenter);
                        }

                        else
                        {
                            DrawColumnInRow(ref graphics, VerdictDictionary.GetValueName(Helpers.EnumTools.TryParseEnum<EVALUATION>(visualTaskElements[commentNumber])), height, enter, columnWidth, ref heightHelper, widthHelper, inCenter);
                        }

                    }
                    else
                        DrawColumnInRow(ref graphics, VerdictDictionary.GetValueName(Helpers.EnumTools.TryParseEnum<EVALUATION>(visualTaskElements[commentNumber])), height, enter, columnWidth, ref heightHelper, widthHelper, inCenter);
                }
                // With at least three elements, reaching the last one also moves height to its row
                // bottom.
                if (visualTaskElements.ElementAtOrDefault(visualTaskElements.Count - 3) != null)
                    if (commentNumber == visualTaskElements.Count() - 1)
                    {
                        height = heightHelper;
                    }
            }
            // The value name is drawn last, in column one from the section's top, so it sits
            // beside all rows.
            DrawColumnInRow(ref graphics, valueName, startVerticalHeight, enter, columnWidth, ref heightHelper, margineLeft, inCenter);

            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));


            // Six vertical lines: the margin, the four inner borders of the five-column grid and
            // the right edge.
            DrawVerticalLine(ref graphics, startVerticalHeight, margineLeft, height, false);
            widthHelper = margineLeft + columnWidth;
            DrawVerticalLine(ref graphics, startVerticalHeight, widthHelper, height, false);
            widthHelper += columnWidth;
            DrawVerticalLine(ref graphics, startVerticalHeight, widthHelper, height, false);
            widthHelper += columnWidth;
            DrawVerticalLine(ref graphics, startVerticalHeight, widthHelper, height, false);
            widthHelper += columnWidth;
            DrawVerticalLine(ref graphics, startVerticalHeight, widthHelper, height, false);
            widthHelper += columnWidth;
            DrawVerticalLine(ref graphics, startVerticalHeight, pageWidth, height, false);

            // As in the other sections the check comes after drawing; PrintValue then sets
            // skipVisualTask so the next page does not draw it again.
            if (CheckIfEndOfPage(height, pageHeight))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Metoda wydrukująca Wartość wraz z detalami
        /// </summary>
        /// <param name="graphics">Grafika na która bedzie wykonany wydruk</param>
        /// <param name="height">Wysokość na której znajduje się wydruk</param>
        /// <param name="pageWidth">Szerokość strony</param>
        /// <param name="margineLeft">Lewy margines</param>
        /// <param name="enter">Wysokość jednej linii</param>
        /// <param name="pageHeight">Wysokość strony</param>
        /// <param name="valueDetailsRecords">Lista szczegółów wartości w tym nazwy, wyniku, jednostki, ewentualnej wartości nacięcia</param>
        /// <param name="type">Typ wartości do rozpoznawania niektórych wartości w detalach takich jak procedura pomiarowa</param>
        /// <param name="valueDetailVerdicts">Lista szczegółów z oceną wartości</param>
        private bool PrintValueRow(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, ValueDetails[] valueDetailsRecords, VALUE_TYPES type, List<ValueDetails> valueDetailVerdicts)
        {
            string valueName = ValueDictionary.GetValueName(type);
            int columnWidth = (pageWidth - margineLeft) / 5;
            float headerHeightLeft = margineLeft;
            float startVerticalHeight = height;
            float heightStringHeight = 0;
            if (type == VALUE_TYPES.VISUAL_TASK)
                heightStringHeight = height = height + enter;
            else
                heightStringHeight = height;
            // Empty details draw nothing and return false, so the page is not ended here.
            if (valueDetailsRecords.Any())
            {
                // Each detail is a label and value pair of two cells, and two details share a row
                // across columns two to five: detail 0 fills columns two and three, detail 1
                // columns four and five, and detail 2 starts the next row in column two.
                for (int detailsNumber = 0; detailsNumber < valueDetailsRecords.Length; detailsNumber++)
                {
                    if (detailsNumber % 2 == 0)
                    {
                        headerHeightLeft = margineLeft + columnWidth;
                    }
                    else
                    {
                        headerHeightLeft += columnWidth;
                    }

                    // Keys must be names of VALUE_DETAILS_TYPES; Enum.Parse throws on any other
                    // key.
                    DrawColumnInRow(ref graphics, ValueDetailsDictionary.GetValueDetailsName((VALUE_DETAILS_TYPES)Enum.Parse(typeof(VALUE_DETAILS_TYPES), valueDetailsRecords[detailsNumber].Key)), height, enter, columnWidth, ref heightStringHeight, headerHeightLeft, inCenter);
                    headerHeightLeft += columnWidth;
                    if ((VALUE_DETAILS_TYPES)Enum.Parse(typeof(VALUE_DETAILS_TYPES), valueDetailsRecords[detailsNumber].Key) == VALUE_DETAILS_TYPES.Date)
                    {
                        // Date details are printed in Constants.DateFormat instead of their stored
                        // text.
                        DrawColumnInRow(ref graphics, Convert.ToDateTime(valueDetailsRecords[detailsNumber].Value).ToString(Constants.DateFormat), height, enter, columnWidth, ref heightStringHeight, headerHeightLeft, inCenter);
                    }
                    else
                    {
                        // Other values are mapped through ValueDetalisDictionary with the first
                        // verdict, if any, and the result is written back into the array element
                        // before drawing.
                        valueDetailsRecords[detailsNumber].Value = ValueDetailsDictionary.ValueDetalisDictionary(valueDetailsRecords[detailsNumber], valueDetailVerdicts.FirstOrDefault());
                        DrawColumnInRow(ref graphics, valueDetailsRecords[detailsNumber].Value, height, enter, columnWidth, ref heightStringHeight, headerHeightLeft, inCenter);
                    }
                    // After the second detail of a row, height moves to the row bottom and a line
                    // is drawn under columns two to five.
                    if (detailsNumber % 2 != 0)
                    {
                        height = heightStringHeight;
                        graphics.DrawLine(pen, new PointF(margineLeft + columnWidth, heightStringHeight), new PointF(pageWidth, heightStringHeight));
                    }
                    // An odd count leaves the last row half full; this still moves height to its
                    // bottom.
                    if (detailsNumber == valueDetailsRecords.Length - 1)
                    {
                        height = heightStringHeight;
                    }
                }



                // The value name is drawn last, in column one from the row's top, beside all
                // detail rows.
                DrawColumnInRow(ref graphics, valueName, startVerticalHeight, enter, columnWidth, ref heightStringHeight, margineLeft, inCenter);

                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                DrawVerticalLine(ref graphics, startVerticalHeight, margineLeft, height, false);
                headerHeightLeft = margineLeft + columnWidth;
                DrawVerticalLine(ref graphics, startVerticalHeight, headerHeightLeft, height, false);
                headerHeightLeft += columnWidth;
                DrawVerticalLine(ref graphics, startVerticalHeight, headerHeightLeft, height, false);
                headerHeightLeft += columnWidth;
                DrawVerticalLine(ref graphics, startVerticalHeight, headerHeightLeft, height, false);
                headerHeightLeft += columnWidth;
                DrawVerticalLine(ref graphics, startVerticalHeight, headerHeightLeft, height, false);
                headerHeightLeft += columnWidth;
                DrawVerticalLine(ref graphics, startVerticalHeight, pageWidth, height, false);


                // True means the row is drawn and the page is full; PrintValue then moves past
                // this value.
                if (CheckIfEndOfPage(height, pageHeight))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called once per page by the printing system; draws the first-page header only when all
        /// resume state is clear, then continues the inspection body and sets HasMorePages when it
        /// stops early.
        /// </summary>
        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            RectangleF marginBounds = e.MarginBounds;
            RectangleF printableArea = e.PageSettings.PrintableArea;
            // Preview only: the origin is shifted by the printable area's offset; printer and PDF
            // output are left unshifted.
            if (printAction == false)
            {
                e.Graphics.TranslateTransform(printableArea.X, printableArea.Y);
            }

            // With Landscape set, width comes from the printable area's height and height from its
            // width; a printable area 827 wide and 1169 high gives width 1169 and height 827 in
            // landscape.
            int pageWidth = (int)Math.Floor(pdoc.OriginAtMargins ? marginBounds.Height : e.PageSettings.Landscape ? printableArea.Height : printableArea.Width);
            int pageHeight = (int)Math.Floor(pdoc.OriginAtMargins ? marginBounds.Height : e.PageSettings.Landscape ? printableArea.Width : printableArea.Height);

            int leftMargin = e.PageSettings.Margins.Left;
            int rightMargin = e.PageSettings.Margins.Right;
            int topMargin = e.PageSettings.Margins.Top;
            int bottomMargin = e.PageSettings.Margins.Bottom;
            int width = (int)pageWidth;
            int height = (int)pageHeight;
            this.margineRight = rightMargin;
            // Var declaration
            float enter = e.Graphics.MeasureString("\n", FontSize).Height;
            // Drawing starts at the top margin.
            float height2 = (float)topMargin;
            // Local right edge of the drawable area, shadowing the field of the same name; this is
            // the pageWidth passed to every drawing method. For width 827 and right margin 100 it
            // is 727.
            int margineRight = width - rightMargin;
            // Base fields are set on every page before any drawing.
            margineLeftMain = leftMargin;
            pageWidthMain = margineRight;
            Graphics graphics = e.Graphics;
            printSettingExtensionReference = printSettingExtension;
            minimumSizeOfHedear = 70;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            // All counters at zero and every flag false means no page of this document has been
            // drawn yet; only then are the logo, report name and main table drawn and the devices
            // and tests loaded.
            if (numberOfSkipTest == 0 && numberOfSkipValue == 0 && !skipValueRow && !skipVisualTask && !skipEvaluation && !skipVisualComment && !skipTestComment)
            {
                //Logo.png
                Image image = PrintLogo();
                if (image != null)
                {
                    // Logo centred between the margins, followed by two blank lines.
                    graphics.DrawImage(image, DrawAtMiddlePage(leftMargin, rightMargin, width, image.Width, height2));
                    height2 = height2 + image.Size.Height + enter * 2;
                }
                PrintRaportName(ref graphics, DataTypes.Enums.SETTING_TYPES.DetailReportName, ref height2, leftMargin, DataTypes.Enums.SETTING_TYPES.NumberDetailReport, pageWidthMain);
                height2 = height2 + 7;
                //Print init header
                PrintMainArray(ref graphics, ref height2, margineRight, leftMargin, rightMargin, enter);
                height2 = height2 + enter;
                // Devices and their tests are read once here; later pages reuse deviceTestRecord.
                deviceList = GetTreeDevice();
                using (var dbContext = new DatabaseConnection())
                {
                    deviceTestRecord = GetTreeElementTest(deviceList, dbContext);
                }

            }

            // The bottom limit is the page height minus the bottom margin; true means the body
            // stopped early and another page call follows.
            if (PrintInspection(ref graphics, ref height2, margineRight, leftMargin, enter, height - bottomMargin))
                e.HasMorePages = true;

            // PrintDemo is called on every page with the full page bounds.
            PrintDemo(ref graphics, e.PageBounds);
        }

        /// <summary>
        /// Shows the next page in the open preview; with no preview opened it does nothing.
        /// </summary>
        public void PreviewNextPage(object sender, EventArgs e)
        {
            if (dlg != null)
            {
                dlg.PrintPreviewControl.StartPage++;
                dlg.Refresh();
            }
        }
    }
}
