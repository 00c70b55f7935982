/*
 * Supplies the shared page setup, drawing, numbering and data-selection helpers that concrete
 * report printers build on. Page margins are read from and written to the settings store through
 * the marg* properties, and they are mirrored in static fields that every instance shares.
 * PageSetting shows the margin dialog and keeps the chosen PageSettings, which PrintDocumentToPDF
 * later applies to the document it prints. PrintRaportName draws a report title and can add a
 * running number held in static counters; SaveRaportNumber must follow the print to persist that
 * number and reset the counters. GetTreeDevice picks the tree elements to report on, and
 * GetTreeElementTest turns them into tests using the filters, inspector and dates in
 * printSettingExtensionReference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Database;
using Database.Controllers;
using Database.Controllers.Settings;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using System.Linq;
using DataTypes.Enums;
using Size = System.Drawing.Size;
using SystemColors = System.Drawing.SystemColors;

namespace MVVM.Print
{
   /// <summary>
   /// Subclasses are expected to override the virtual Print* hooks and use the drawing helpers,
   /// which advance a caller-owned height through ref parameters.
   /// </summary>
   public abstract class PrintMain
    {
        
        /// <summary>
        /// Regular, bold and header fonts shared by every text drawing helper; all table text uses
        /// the 9 pt Tahoma pair.
        /// </summary>
        protected readonly Font FontSize = new Font("Tahoma", 9);
        protected readonly Font FontSizeBold = new Font("Tahoma", 9, FontStyle.Bold);
        protected readonly Font FontSizeHeader = new Font("Tahoma", 15,  FontStyle.Bold);
        protected readonly Brush TextColor = Brushes.Black;
        /// <summary>
        /// The thin pen draws table grid lines; DrawVerticalLine switches to the 2-unit pen when
        /// isThick is set.
        /// </summary>
        protected readonly Pen pen = new Pen(Color.Black, (float)0.5);
        protected readonly Pen thickPen = new Pen(Color.Black, (float)2);

        /// <summary>
        /// These static backing fields are shared by all instances: the marg* getters overwrite
        /// them on each read, and SetMargin fills them before calling the setters.
        /// </summary>
        protected static int _topMargin;
        protected static int _bottomMargin;
        protected static int _leftMargin;
        protected static int _rightMargin;

        /// <summary>
        /// Space reserved at the page bottom by CheckIfEndOfPage: a row that starts within this
        /// distance of the page height forces a new page.
        /// </summary>
        protected int minimumSizeOfHedear = 50;
        /// <summary>
        /// Default background brush for header cells; PrintMainArray passes it for the Client and
        /// Performer headings.
        /// </summary>
        protected Brush FillColor = Brushes.LightBlue;
        
        #region Page settings

            /// <summary>
            /// Used only by SetMargin: the dialog margin is divided by 10, multiplied by _inch,
            /// rounded, then multiplied by mmConvert.
            /// </summary>
            private const double _inch = 2.54;
            private const int mmConvert = 10;
            /// <summary>
            /// Set when the user confirms PageSetting; PrintDocumentToPDF copies it onto the
            /// document only when it is not null.
            /// </summary>
            protected PageSettings PageSettings { get; set; }
            /// <summary>
            /// Each read goes to the settings store, and the value falls back to 100 when the
            /// MARGIN_LEFT setting is absent or its value does not parse as an integer.
            /// </summary>
            public int margLeft
            {
                get
                {
                    // Int32.TryParse writes 0 into the shared _leftMargin when parsing fails, so a
                    // bad stored value also clears the static field even though 100 is returned.
                    Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT);
                    if (setting != null && Int32.TryParse(setting.Value, out _leftMargin))
                    {
                        return _leftMargin;
                    }

                    return 100;
                }
                set
                {
                    // The setter stores the static _leftMargin rather than its argument, so that
                    // field has to hold the new value before assignment, as SetMargin arranges.
                    // The setting is added when no row exists yet and updated by name otherwise.
                    Setting setting = new Setting() { Key = SETTING_TYPES.MARGIN_LEFT.ToString(), Value = _leftMargin.ToString() };
                    if (DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_LEFT) == null)
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(setting);
                    }
                    else
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSettingByName(setting);
                    }
                }
            }
            /// <summary>
            /// Same read and write pattern as margLeft, using MARGIN_RIGHT and _rightMargin.
            /// </summary>
            public int margRight
            {
                get
                {
                    Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_RIGHT);
                    if (setting != null && Int32.TryParse(setting.Value, out _rightMargin))
                    {
                        return _rightMargin;
                    }

                    return 100;
                }
                set
                {
                    Setting setting = new Setting() { Key = SETTING_TYPES.MARGIN_RIGHT.ToString(), Value = _rightMargin.ToString() };
                    if (DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_RIGHT) == null)
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(setting);
                    }
                    else
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSettingByName(setting);
                    }
                }
            }
            /// <summary>
            /// Same read and write pattern as margLeft, using MARGIN_TOP and _topMargin.
            /// </summary>
            public int margTop
            {
                get
                {
                    Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_TOP);
                    if (setting != null && Int32.TryParse(setting.Value, out _topMargin))
                    {
                        return _topMargin;
                    }

                    return 100;
                }
                set
                {
                    Setting setting = new Setting() { Key = SETTING_TYPES.MARGIN_TOP.ToString(), Value = _topMargin.ToString() };
                    if (DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_TOP) == null)
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(setting);
                    }
                    else
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSettingByName(setting);
                    }
                }
            }
            /// <summary>
            /// Same read and write pattern as margLeft, using MARGIN_BOTTOM and _bottomMargin.
            /// </summary>
            public int margBottom
            {
                get
                {
                    Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_BOTTOM);
                    if (setting != null && Int32.TryParse(setting.Value, out _bottomMargin))
                    {
                        return _bottomMargin;
                    }

                    return 100;
                }
                set
                {
                    Setting setting = new Setting() { Key = SETTING_TYPES.MARGIN_BOTTOM.ToString(), Value = _bottomMargin.ToString() };
                    if (DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.MARGIN_BOTTOM) == null)
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(setting);
                    }
                    else
                    {
                        DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSettingByName(setting);
                    }
                }
            }

        #endregion

        /// <summary>
        /// When nonzero, DrawMainStringInRectangle uses the row-wide fill logic driven by
        /// maxHeightMain, margineLeftMain and pageWidthMain instead of filling only its own cell.
        /// </summary>
        protected int numberOfColumn;
        /// <summary>
        /// Static counter added to the stored last number in PrintRaportName; it rises by one per
        /// numbered title and is reset to 1 by SaveRaportNumber.
        /// </summary>
        public static int currentRaportNumber = 1;
        /// <summary>
        /// Number of the most recently printed numbered title; SaveRaportNumber persists it and
        /// then resets it to 0.
        /// </summary>
        public static int correctNumber = 0;
        /// <summary>
        /// Tallest cell height seen so far, kept by CheckMaxHeight; DrawMainStringInRectangle
        /// compares against it to decide whether the filled band must grow.
        /// </summary>
        protected float maxHeightMain;
        protected float margineLeftMain;
        protected float pageWidthMain;
        private int currentColumn;

        /// <summary>
        /// Carries the selected tree, filters, inspector, dates and checkbox settings; most methods
        /// dereference it directly, while SaveSettingFilter alone checks it for null.
        /// </summary>
        protected PrintSettingExtension printSettingExtensionReference { get; set; }
        /// <summary>
        /// Get all availble printers connected to pc
        /// </summary>
        /// <returns>List of printers connected to pc</returns>
        protected IEnumerable<string> GetAllAvailablePrinters()
        {
            // The iterator is lazy, so the installed printer list is read only when a caller
            // enumerates the result, as PrintDocumentToPDF does with Where and FirstOrDefault.
            PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;
            foreach (var printer in printers)
            {
                yield return Convert.ToString(printer);
            }

        }

        /// <summary>
        /// Print left logo on paper
        /// </summary>
        /// <returns>metode gets logo from database,convert it and resize and print</returns>
        protected virtual Image PrintLogo()
        {
            // Returns null instead of throwing: both a disabled logo option and any failure while
            // reading or decoding the image end up as no logo.
            try
            {
                Setting logo = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LOGO);
                // A LOGO setting takes priority; the IMAGE setting is only a fallback when LOGO is
                // absent.
                if (logo == null)
                    logo = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.IMAGE);

                Setting printLogoRaports = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PRINT_ON_REPORTS_LOGO);
                // Convert.ToBoolean accepts "True" or "False" in any case; any other stored text
                // throws, is logged by the catch, and yields null.
                if (printLogoRaports != null &&
                    Convert.ToBoolean(printLogoRaports.Value)
                    && logo != null)
                {
                    // The stored value is Base64 image data, which is decoded, turned into a
                    // bitmap and resized through Image150x620 built with 620 and 150.
                    Image150x620 image150X620 = new Image150x620(620, 150);
                    return image150X620.ImageResize(new Bitmap(image150X620
                        .ConvertImageToBitMapImage(Convert.FromBase64String(logo.Value)).StreamSource));
                }

                return null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex,"",true);
                return null;
            }
        }

        /// <summary>
        /// Popup for setting margines on paper
        /// </summary>
        /// <returns>Always false</returns>
        public virtual bool PageSetting()
        {
            // Seeds the dialog with the stored margins so the user edits the current values.
            // Cancelling leaves both the store and PageSettings unchanged.
            PageSetupDialog setupDialog = new PageSetupDialog();
            PrintDocument pd = new PrintDocument();

            Margins margins = new Margins() { Bottom = margBottom, Left = margLeft, Right = margRight, Top = margTop };

            setupDialog.Document = pd;
            setupDialog.Document.DefaultPageSettings.Margins = margins;

            // Only an OK result persists anything: SetMargin writes the four margins to the store,
            // and the dialog's PageSettings become the ones used for the next PDF print.
            if (setupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PageSettings pageSettings = new PageSettings();

                SetMargin(ref setupDialog);
                pageSettings = setupDialog.PageSettings;
                this.PageSettings = pageSettings;
            }

            return false;
        }

        /// <summary>
        /// Converts the four dialog margins, stores them in the static fields, then assigns the
        /// marg* properties, whose setters persist those static values.
        /// </summary>
        protected virtual void SetMargin(ref PageSetupDialog pageDialog)
        {


            // Worked example: a margin of 100 gives 100 / 10 = 10, times 2.54 = 25.4, which rounds
            // to 25 and becomes 250; a margin of 50 gives 12.7, rounding to 13, which becomes 130.
            _bottomMargin = (int)(System.Math.Round((pageDialog.Document.DefaultPageSettings.Margins.Bottom / 10d) * _inch) * mmConvert);
            _topMargin = (int)(System.Math.Round((pageDialog.Document.DefaultPageSettings.Margins.Top / 10d) * _inch) * mmConvert);
            _leftMargin = (int)(System.Math.Round((pageDialog.Document.DefaultPageSettings.Margins.Left / 10d) * _inch) * mmConvert);
            _rightMargin = (int)(System.Math.Round((pageDialog.Document.DefaultPageSettings.Margins.Right / 10d) * _inch) * mmConvert);

            // The static fields must be assigned first, because each setter saves the static field
            // and not its argument.
            margBottom = _bottomMargin;
            margTop = _topMargin;
            margLeft = _leftMargin;
            margRight = _rightMargin;
        }

        /// <summary>
        /// Print raport name
        /// </summary>
        /// <param name="graphics">Sets graphics</param>
        /// <param name="type">Gets type of raport</param>
        /// <param name="height">Sets height</param>
        /// <returns>true if none is error</returns>
        protected virtual bool PrintRaportName(ref Graphics graphics, SETTING_TYPES raportNameType, ref float height,
            int margineLeft, SETTING_TYPES type, float pageWidthMain)
        {
            // Draws the report title from the raportNameType setting at (margineLeft, height) and
            // moves height down by the measured title height. Returns false only when an exception
            // was caught and logged; in that case nothing is drawn and height stays as it was.
            try
            {
                // All settings are loaded once, and both the numbering flag and the stored last
                // number are looked up in that list.
                List<Setting> settings = new SettingsControllerManager().SettingControllers.GetAllSettings();
                Setting raportNumerManagment =
                 settings.Where(x => x.Key == SETTING_TYPES.NumberingReports.ToString()).FirstOrDefault();

                // A missing NumberingReports setting means numbering is off.
                bool isNumerManagmentEnable = raportNumerManagment != null ? Convert.ToBoolean(raportNumerManagment.Value) : false;

                string name = "";
                Setting raportName = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(raportNameType);
                if (raportName != null)
                {
                    SizeF size = graphics.MeasureString(raportName.Value, FontSizeHeader);
                    // The title is wrapped to the space between the left margin and pageWidthMain,
                    // which here is the parameter and not the field of the same name, and each
                    // wrapped line ends with "\n".
                    List<string> lines = TextHelper.WrapText(raportName.Value, pageWidthMain - margineLeft, FontSizeHeader);

                    foreach (var line in lines)
                    {
                        name += lines[lines.IndexOf(line)] + "\n";
                    }
                }

                // With numbering on, the number goes after the last newline, so it sits on its own
                // line behind a leading space; with no title setting the text is just " " plus the
                // number.
                if (isNumerManagmentEnable)
                {
                    Setting raportNumber = settings.Where(x => x.Key == SelectNumeringByRaportName(type).ToString()).FirstOrDefault();

                    if(raportNumber != null)
                    {
                        // An empty stored number counts as zero, so the first title prints
                        // currentRaportNumber.
                        if (raportNumber.Value.Equals(""))
                        {
                            correctNumber = currentRaportNumber;
                        }
                        else
                        {
                            // Example: a stored "41" gives 42 on the first call and 43 on the next
                            // call in the same run, because currentRaportNumber rises after each
                            // one. A value that is not a 16-bit integer throws and is caught
                            // below. When the lookup key has no setting at all, correctNumber
                            // keeps its previous value.
                            correctNumber = Convert.ToInt16(raportNumber.Value) + currentRaportNumber;
                        }
                    }

                    name += " " + correctNumber;

                    // The counter is static, so successive titles printed before SaveRaportNumber
                    // runs get consecutive numbers across all PrintMain instances.
                    currentRaportNumber++;
                }
                graphics.DrawString(name, FontSizeHeader, TextColor, new PointF(margineLeft, height));

                // The advance is the height of the whole multi-line string, number line included.
                height += graphics.MeasureString(name, FontSizeHeader).Height;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }
        }

        /// <summary>
        /// Persists correctNumber under type.ToString() when numbering is on, so type should be the
        /// last-number key that PrintRaportName reads. Example: after titles 42 and 43, the value
        /// 43 is saved and the next run starts at 44.
        /// </summary>
        protected bool SaveRaportNumber(SETTING_TYPES type)
        {
            try
            {
                Setting raportNumerManagment =
                    DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(
                        SETTING_TYPES.NumberingReports);
                // The counters are reset whenever the NumberingReports setting exists, even if it
                // is off; if the setting is missing they are left as they are.
                if (raportNumerManagment != null)
                {
                    if (Convert.ToBoolean(raportNumerManagment.Value))
                    {
                        // SaveUpdateSetting is used here rather than the add or update branching
                        // that the margin setters perform.
                        CustomControls.SettingController sc = new CustomControls.SettingController();
                        Setting setting = new Setting()
                        {
                            Key = type.ToString(),
                            Value = correctNumber.ToString()
                        };
                        sc.SaveUpdateSetting(setting);
                    }

                    correctNumber = 0;
                    currentRaportNumber = 1;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                // The counters are also reset on failure, so a failed save does not carry numbers
                // into the next print.
                correctNumber = 0;
                currentRaportNumber = 1;
                return false;
            }
        }

        /// <summary>
        /// Writes each checkbox option of printSettingExtensionReference back to the store as
        /// "True" or "False" under its own key. With no reference nothing is saved and true is
        /// still returned; false means an exception was logged.
        /// </summary>
        protected bool SaveSettingFilter()
        {
            try
            {
                if (printSettingExtensionReference != null)
                {
                    CustomControls.SettingController sc = new CustomControls.SettingController();
                    var list = printSettingExtensionReference.Settings;

                    for (int i = 0; i < list.Count(); i++)
                    {
                        Setting settings = new Setting()
                        {
                            Key = list[i].Key,
                            Value = list[i].IsChecked.ToString()
                        };

                        sc.SaveUpdateSetting(settings);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }
        }
        /// <summary>
        /// Prints the document in one file on the Windows "Microsoft Print to PDF" printer, into a
        /// folder the user picks, named after the selected element's ID or name (the
        /// PDF_FILE_NAME_TYPES setting); warns when that printer is missing. Returns true when the
        /// file was printed.
        /// </summary>
        protected bool PrintDocumentToPDF(PrintDocument document)
        {
            // Printer names are matched on both capitalizations of the PDF printer; the first
            // match is used.
            string printerName = GetAllAvailablePrinters().Where(x => x.Contains("Microsoft Print To PDF") || x.Contains("Microsoft Print to PDF")).FirstOrDefault();
            if (printerName == null)
            {
                new MVVM.WindowService.MessagePopupWindow(Resource.Warning, Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.Info).ShowDialog();
                return false;
            }
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                folderDialog.Description = Resource.SelectTheFolderToExportThePDFFile;
                if (folderDialog.ShowDialog() != DialogResult.OK)
                    return false;
                Tree tree = printSettingExtensionReference.TreeSelected;
                SettingControllers settingControllers = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
                // Only a stored value equal to the Name member selects tree.Name; any other value
                // uses tree.ShortName.
                string name = settingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES).Value == PDF_FILE_NAME_TYPES.Name.ToString() ? tree.Name : tree.ShortName;
                // Printing to file with PrintFileName makes the PDF printer write straight to that
                // path; characters not allowed in file names are replaced with "_".
                document.PrinterSettings = new PrinterSettings { PrinterName = printerName, PrintToFile = true, PrintFileName = System.IO.Path.Combine(folderDialog.SelectedPath, IllegalCharactersTool.ReplaceIllegalCharacter(name, "_") + ".pdf") };
                if (PageSettings != null)
                    document.DefaultPageSettings = PageSettings;
                // StandardPrintController prints without the progress dialog that WinForms shows
                // by default.
                document.PrintController = new StandardPrintController();
                document.Print();
                // When CATALOG_CONTAINING_PDF_OPEN is true, the chosen folder is opened in the
                // shell after printing.
                if (Convert.ToBoolean(settingControllers.GetSettingByType(SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN).Value))
                    System.Diagnostics.Process.Start(folderDialog.SelectedPath);
                return true;
            }
        }

        /// <summary>
        /// Container for demo version
        /// </summary>
        /// <param name="graphics">Current graphics</param>
        /// <param name="pageBounds">Current page settings</param>
        /// <returns>Always false</returns>
        protected bool PrintDemo(ref Graphics graphics, Rectangle pageBounds)
        {
            // Only demo registrations get the watermark. The translate and rotate stay on graphics
            // after return, so anything drawn afterwards with the same graphics is transformed
            // too.
            if (Registration.IsDemo)
            {
                // The origin moves to the bottom-left page corner so the text can run up toward
                // the top-right corner.
                graphics.TranslateTransform(pageBounds.Left, pageBounds.Bottom);
                // The angle follows the page diagonal. Example: width 850 and height 1100 give
                // atan2(-1100, 850) of about -52.3 degrees, which converts to -52.
                graphics.RotateTransform(Convert.ToInt32(Math.Atan2(-pageBounds.Height, pageBounds.Width) * 180 / Math.PI));
                // The user name is drawn in 200 pt bold black with alpha 100 of 255, so the page
                // content shows through.
                graphics.DrawString(Registration.UserName, new Font("Arial", 200, FontStyle.Bold), new SolidBrush(Color.FromArgb(100, Color.Black)), new PointF(200, -100));
            }

            return false;
        }

        /// <summary>
        /// Maps a report name setting to the key that holds its last saved number. Any unlisted
        /// type is that key itself.
        /// </summary>
        private SETTING_TYPES SelectNumeringByRaportName(SETTING_TYPES type)
        {
            switch (type)
            {
                case SETTING_TYPES.REPORT_NAME_PASS_FILTER:
                    return SETTING_TYPES.LAST_SAVE_PASS_FILTER_NUMBER;
                case SETTING_TYPES.REPORT_NAME_FAIL_FILTER:
                    return SETTING_TYPES.LAST_SAVE_FAIL_FILTER_NUMBER;
                case SETTING_TYPES.REPORT_NAME_UNTESTED_FILTER:
                    return SETTING_TYPES.LAST_SAVE_MISSING_FILTER_NUMBER;
                case SETTING_TYPES.REPORT_NAME_ALL_FILTER:
                    return SETTING_TYPES.LAST_SAVE_ALL_FILTER_NUMBER;
                default:
                    return type;
            }
        }

        /// <summary>
        /// Draws a two-column box with the client on the left and the performer on the right. Both
        /// columns start at the same height, and height ends below whichever column is taller, with
        /// vertical lines closing the box; the method always returns false.
        /// </summary>
        protected virtual bool PrintMainArray(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, int margineRight, float enter)
        {
            float startHeight = height;

            // Integer division splits the width. Example: pageWidth 800 and margin 100 give a
            // column width of 400 - 50 = 350 and a right column start of 450, so the columns span
            // 100 to 450 and 450 to 800.
            int sizeofRow = (pageWidth / 2) - margineLeft / 2;

            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            // startHeightFix is the separate running height for the right column, while height
            // tracks the left one.
            float startHeightFix = height;

            using (DatabaseConnection dbcConnection = new DatabaseConnection())
            {
                // The client is the first tree without a parent, and its details are read from
                // TreeDetails rows belonging to that tree.
                Tree deviceElement = dbcConnection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.ParentId == null).FirstOrDefault();
                TreeDetails[] deviceElementDetails = dbcConnection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == deviceElement.Id).ToArray();



                string address = "";
                string adressNumber = "";
                string type = "";
                string phoneNumber = "";
                string email = "";
                int rightColumn = pageWidth / 2 + margineLeft / 2;

                // Keys are compared as strings to the client detail types; when a key repeats, its
                // last value wins, and a key that never appears stays "".
                for (int i = 0; i < deviceElementDetails.Length; i++)
                {
                    if (deviceElementDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString())
                    {
                        address = deviceElementDetails[i].Value;
                    }
                    else if (deviceElementDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.ADDRESS_NUMBER.ToString())
                    {
                        adressNumber = deviceElementDetails[i].Value;
                    }
                    else if (deviceElementDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.TYPE.ToString())
                    {
                        type = deviceElementDetails[i].Value;
                    }
                    else if (deviceElementDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER.ToString())
                    {
                        phoneNumber = deviceElementDetails[i].Value;
                    }
                    else if (deviceElementDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString())
                    {
                        email = deviceElementDetails[i].Value;
                    }
                }

                // The performer header is one unit wider than the client header, so its fill
                // reaches the right border line.
                DrawMainStringInRectangle(ref graphics, Resource.Client, margineLeft, ref height, sizeofRow, enter, false, FillColor);
                DrawMainStringInRectangle(ref graphics, Resource.Performer, rightColumn, ref startHeightFix, sizeofRow + 1, enter, false, FillColor);
                // Both column heights are raised to the taller header so the line under the
                // headers and the detail text start level.
                if (height > startHeightFix)
                {
                    startHeightFix = height;
                }
                else
                {
                    height = startHeightFix;
                }

                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));



                // Empty fields are skipped so no blank rows appear; the address number and the
                // type share one line.
                if (deviceElement.Name != "")
                {
                    DrawStringInRectangle(ref graphics, deviceElement.Name, margineLeft, ref height, sizeofRow, enter);
                }
                if (address != "")
                {
                    DrawStringInRectangle(ref graphics, address, margineLeft, ref height, sizeofRow, enter);
                }
                if (adressNumber != "")
                {
                    DrawStringInRectangle(ref graphics, adressNumber + " " + type, margineLeft, ref height, sizeofRow, enter);
                }
                if (phoneNumber != "")
                {
                    DrawStringInRectangle(ref graphics, "☎" + phoneNumber, margineLeft, ref height, sizeofRow, enter);
                }
                if (email != "")
                {
                    DrawStringInRectangle(ref graphics, "e-mail:" + email, margineLeft, ref height, sizeofRow, enter);
                }


                // The right column holds only the registration text and advances its own height.
                DrawStringInRectangle(ref graphics, Registration.GetFullInfo(), rightColumn, ref startHeightFix, sizeofRow, enter);

                // The final height is the larger of the two columns so the closing line and
                // vertical lines cover both.
                if (height < startHeightFix)
                {
                    height = startHeightFix;
                }

                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                // Vertical lines at the left margin, the column split and the page width run from
                // the box top to its final bottom.
                DrawVerticalLine(ref graphics, startHeight, margineLeft, height);
                DrawVerticalLine(ref graphics, startHeight, rightColumn, height);
                DrawVerticalLine(ref graphics, startHeight, pageWidth, height);


            }
            return false;
        }

        /// <summary>
        /// Draws text clipped to a box measured with maximum width size and moves y below it. The
        /// new y is at least the measured text height below the start, or more when the width check
        /// adds enter steps; the method always returns false.
        /// </summary>
        protected virtual bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size,
            float enter,
            bool inCenter = false, bool isBoldFont = false)
        {
            // The 1-unit offsets keep the text off the grid lines drawn at the cell edge.
            y = y + 1;
            x++;
            SizeF charSize = graphics.MeasureString(text, isBoldFont ? FontSizeBold : FontSize, size);
            SizeF charSize2 = graphics.MeasureString(text, isBoldFont ? FontSizeBold : FontSize, size);
            StringFormat format = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            // startY is the lowest point the drawn text reaches; y is never left above it.
            float startY = y + charSize.Height;

            // Centering uses integer division on size. Example: size 200 and text width 120 shift
            // x by 100 - 60 = 40.
            if (inCenter && charSize2.Width < size)
            {
                float movePoitnering = 0;
                movePoitnering = (size / 2) - (charSize2.Width / 2);

                x = x + movePoitnering;
            }

            graphics.DrawString(text, isBoldFont ? FontSizeBold : FontSize, TextColor,
                new RectangleF(new PointF(x, y), charSize));

            if (charSize2.Width > size)
            {
                // The loop runs round(width / size) + 1 times. Example: a width of 450 with size
                // 200 gives 2.25, which rounds to 2, so y advances by three enter steps.
                for (int i = 0; i <= Convert.ToInt32(Math.Round((charSize2.Width / size))); i++)
                {
                    y += enter;
                }
            }
            else
            {
                y = y + enter;
            }

            // Example: enter 15 and a three-line text 45 high first move y by 15, then this raises
            // it to the start plus 1 plus 45.
            if (startY > y)
            {
                y = startY;
            }

            return false;
        }

        /// <summary>
        /// Fills the cell background with rectangleColorFill and then draws text like
        /// DrawStringInRectangle. The brush must not be null, because every path fills with it.
        /// When numberOfColumn is nonzero, the fill can stretch across the rest of the row as the
        /// row gets taller.
        /// </summary>
        protected virtual bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y,
            int size, float enter,
            bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            y = y + 1;
            SizeF charSize = graphics.MeasureString(text, isBold ? FontSizeBold : FontSize, size);
            // charSize2 is measured without a width limit, so its width shows whether the text is
            // wider than the column and will wrap.
            SizeF charSize2 = graphics.MeasureString(text, isBold ? FontSizeBold : FontSize);

            RectangleF rs = new RectangleF(new PointF(x + 1, y), charSize);

            // The cell fill starts 0.6 above the text and is 1.4 taller than it, so it covers the
            // grid line gap around the text.
            RectangleF rect = new RectangleF(new PointF(x, y - (float)0.6), new SizeF(size, charSize.Height + (float)1.4));
            float startY = 0;

            if (numberOfColumn != 0)
            {
                // oldMax is kept so the code can tell whether this cell made the row taller than
                // any earlier cell.
                float oldMax = maxHeightMain;
                CheckMaxHeight(charSize.Height + (float)1.4);
                RectangleF rectMain = new RectangleF(new PointF(x, y - (float)0.6), new SizeF(size, charSize.Height + (float)1.4));
                // if we have first row or new rows
                if(oldMax != maxHeightMain)
                {
                    // lastRow is the height by which this cell is taller than the previous
                    // maximum, plus padding, and it is used to fill only the band that is new.
                    float lastRow = 0;
                    //if multiple lines
                    if (charSize.Height > enter)
                    {
                        // Example: a 45-high wrapped cell, a previous maximum of 15 and enter 15
                        // give 45 - 15 + 15 + 5 = 50.
                        lastRow = charSize.Height - oldMax + enter + 5;
                    }
                    else
                    {
                        lastRow = charSize.Height - oldMax + 2;
                    }
                    float minY = y - (float)0.6;
                    // Text wider than the column also gets a strip filled at margineLeftMain,
                    // starting one enter below y.
                    if (charSize2.Width > size)
                    {

                        rectMain = new RectangleF(new PointF(margineLeftMain, y +enter), new SizeF(size , lastRow - enter + 2));
                        graphics.FillRectangle(rectangleColorFill, rectMain);
                    }
                    // The growth band runs from x to pageWidthMain, so cells to the right that are
                    // already drawn get the same background height.
                    rectMain = new RectangleF(new PointF(x, minY), new SizeF(pageWidthMain - x, lastRow));
                }
                // If the row did not grow, rectMain is still just this cell's own rectangle.
                graphics.FillRectangle(rectangleColorFill, rectMain);
            }
            else
            {
                graphics.FillRectangle(rectangleColorFill, rect);
            }


            if (inCenter && charSize2.Width < size)
            {
                float movePoitnering = 0;
                movePoitnering = (size / 2) - (charSize2.Width / 2);

                x = x + movePoitnering;
            }

            graphics.DrawString(text, isBold ? FontSizeBold : FontSize, TextColor,
                new RectangleF(new PointF(x, y), charSize));

            // The extra 1 keeps y below the text bottom, in line with the + 1 added after the line
            // steps.
            startY = y + charSize.Height + 1;

            if (charSize2.Width > size)
            {
                // Example: an unwrapped width of 500 in a 200-wide column gives 2.5, which
                // Math.Round takes to 2 (to even), so two enter steps.
                int line = Convert.ToInt32(Math.Round((charSize2.Width / size)));

                for (int i = 0; i < line; i++)
                {
                    y += enter;
                }
            }
            else
            {
                y = y + enter;
            }

            y = y + 1;

            if (startY > y)
            {
                y = startY;
            }

            return false;
        }

        /// <summary>
        /// maxHeightMain only ever increases here; anything that needs a fresh row maximum has to
        /// reset it directly.
        /// </summary>
        private void CheckMaxHeight(float height)
        {
            if (maxHeightMain < height )
            {
                maxHeightMain = height;
            }
        }
         
        /// <summary>
        /// The base implementation draws nothing and returns false; subclasses override it to add
        /// the inspection section.
        /// </summary>
        protected virtual bool PrintInspection(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,float pageHeight)
        
        {
            return false;
        }

        /// <summary>
        /// Returns null when there is no inspector or no attachment; otherwise the Base64
        /// attachment is decoded and resized through Image150x620 built with 150 and 620.
        /// </summary>
        protected Image GetInspectorAttachment(Person inspector)
        {
            if (inspector != null && !string.IsNullOrEmpty(inspector.Attachment))
            {
                Image150x620 image150X620 = new Image150x620(150, 620);
                return image150X620.ImageResize(new Bitmap(image150X620
                    .ConvertImageToBitMapImage(Convert.FromBase64String(inspector.Attachment)).StreamSource));
            }

            return null;
        }
        /// <summary>
        /// Draws the Approved label followed by a dotted line as one text cell as wide as
        /// pageWidth, and moves height below it.
        /// </summary>
        protected virtual bool PrintApproved(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,float pageHeight)
        {
            DrawStringInRectangle(ref graphics, Resource.Approved + " .......................................................................", margineLeft, ref height, pageWidth, enter);
            return false;
        }
    
        /// <summary>
        /// Centers an object in the space between the margins and adds the left margin back; a
        /// negative start is clamped to 0.
        /// </summary>
        protected virtual PointF DrawAtMiddlePage(int left, int right, int widthPage, int widthObject,float height)
        {
            // Example: widthPage 850, left 100, right 100 and widthObject 200 give 650 / 2 - 100 +
            // 100 = 325. All terms are int, so each division drops any fraction.
            var startX = ((widthPage - left - right) / 2) - (widthObject / 2) + left;
            return startX >= 0 ? new PointF(startX, height) : new PointF(0, height);
        }

        /// <summary>
        /// Builds a path of short names from the root down to the given element by walking up
        /// ParentId, one database lookup per level.
        /// </summary>
        protected virtual string GetLocationOfDevice(int? id, ref ClientControllerManager dbController)
        {
            string location = null;

            var tree = dbController.TreeControllers.GetTreeById(id);
            // The root ends with "/" so the child names follow it directly.
            if (tree.ParentId == null)
            {
                location = tree.ShortName + "/";
                return location;
            }
            else
            {
                location = GetLocationOfDevice(tree.ParentId,ref dbController);
                // Only a device adds its name without a trailing slash. Example: root B1, group R2
                // and device D3 give "B1/R2/D3", while a non-device element ends with "/".
                if (tree.Type == (int)TREE_TYPE.DEVICE)
                {
                    location = location + tree.ShortName;
                    return location;
                }
                else
                {
                    location = location + tree.ShortName + "/";
                    return location;
                }
            }
        }
        protected virtual bool DrawVerticalLine (ref Graphics graphics, float startHeight, float positionX, float endHeight,bool isThick = false)
        {
            graphics.DrawLine(isThick ? thickPen : pen, new PointF(positionX, startHeight), new PointF(positionX, endHeight));

            return false;
        }
        protected virtual float CalculatedHeight(float height, float newHeight)
        {
            return height < newHeight ? newHeight : height;
        }
        /// <summary>
        /// Draws one table cell at the row's starting height and raises calculatedHeight to this
        /// cell's bottom if it is lower. height is taken by value, so each cell in a row starts at
        /// the same top.
        /// </summary>
        protected virtual bool DrawColumnInRow(ref Graphics graphics, string text, float height, float enter,int sizeOfColumn,ref float calculatedHeight, float margine, bool inCenter = false, Brush brush = null)
        {
            if (text != null)
            {
                // Tabs and carriage returns are removed before drawing; line feeds are kept and
                // still break lines.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"\t|\r", "");
            }

            if (brush != null)
            {
                // With a brush the cell is filled as a header cell; with no brush it is drawn as
                // plain text.
                DrawMainStringInRectangle(ref graphics, text, margine, ref height, sizeOfColumn, enter, inCenter, brush);
            }
            else
            {
                DrawStringInRectangle(ref graphics, text, margine, ref height, sizeOfColumn, enter, inCenter);
            }

            // calculatedHeight holds the maximum over the cells of a row, which the caller uses as
            // the next row's top.
            calculatedHeight = CalculatedHeight(height, calculatedHeight);
            return false;
        }
        /// <summary>
        /// Example: height 1010 with pageHight 1060 gives 1010 + 50 = 1060, which is at least 1060,
        /// so the page is full.
        /// </summary>
        protected virtual bool CheckIfEndOfPage(float height, float pageHight)
        {
            if(height + minimumSizeOfHedear >= pageHight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the elements to report on, or an empty array after logging any exception.
        /// </summary>
        protected Tree[] GetTreeDevice()
        {
            try
            {
                List<Tree> deviceTrees = new List<Tree>();

                // Without IncludeChildObject only the selected element is returned, whatever its
                // type.
                if (!printSettingExtensionReference.IncludeChildObject)
                {
                    deviceTrees.Add(printSettingExtensionReference.TreeSelected);
                    return deviceTrees.ToArray();

                }

                using (DatabaseConnection dbcConnection = new DatabaseConnection())
                {
                    // With IncludeChildObject the selected subtree is walked and only device
                    // elements are collected.
                    GetTreeChildElement(deviceTrees, printSettingExtensionReference.TreeSelected, dbcConnection);

                    return deviceTrees.ToArray();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return new Tree[0];
            }
        }

        /// <summary>
        /// Depth-first walk that adds device elements in tree order. A device is a leaf here, so
        /// its children are not visited; non-device elements are never added themselves. Every
        /// level reloads all trees and filters them by ParentId.
        /// </summary>
        public void GetTreeChildElement(List<Tree> treeList, Tree treeElement, DatabaseConnection dbCon)
        {
            if (treeElement.Type == (int)TREE_TYPE.DEVICE)
            {
                treeList.Add(treeElement);
                return;
            }

            Tree[] trees = dbCon.DbClient.ClientControllerManager.TreeControllers.GetTrees()
                .Where(x => x.ParentId == treeElement.Id).ToArray();

            for (int i = 0; i < trees.Length; i++)
            {
                 GetTreeChildElement(treeList, trees[i], dbCon);
            }
        }


        /// <summary>
        /// Selects tests for the given elements. Pass is checked before Fail, and when neither is
        /// set all evaluations are kept; a set Inspector also restricts by InspectorId. Any
        /// exception is logged and gives an empty array.
        /// </summary>
        protected Test[] GetTreeElementTest(Tree[] treesElement, DatabaseConnection dbCon)
        {
            try
            {
                // All tests are loaded and joined in memory on Tree.Id = Test.TreeId, so elements
                // without tests add nothing.
                var tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests();

                // As in the single-tree overload, StartDate becomes midnight and EndDate 23:59:59
                // of its day, so tests from the whole last day are included.
                printSettingExtensionReference.StartDate = printSettingExtensionReference.StartDate.Date + new System.TimeSpan(00, 00, 00);
                printSettingExtensionReference.EndDate = printSettingExtensionReference.EndDate.Date + new System.TimeSpan(23, 59, 59);
                // Without IncludeLastTest every matching test inside the date range is returned.
                // An element that appears twice in treesElement gives its tests twice, since the
                // join pairs each copy.
                if (!printSettingExtensionReference.IncludeLastTest)
                {
                    // Pass is tested first, so when both Pass and Fail are set only passing tests
                    // are returned.
                    if (printSettingExtensionReference.Filter.Pass)
                    {
                        if (printSettingExtensionReference.Inspector != null)
                        {
                            return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                                .Where(a => a.ts.Evaluation == (int)EVALUATION.PASS &&
                                            a.ts.InspectorId == printSettingExtensionReference.Inspector.Id &&
                                            a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                            a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts).ToArray();
                        }

                        return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                            .Where(a => a.ts.Evaluation == (int)EVALUATION.PASS &&
                                        a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                        a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts).ToArray();
                    }

                    if (printSettingExtensionReference.Filter.Fail)
                    {
                        if (printSettingExtensionReference.Inspector != null)
                        {
                            return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new {t, ts})
                                .Where(a => a.ts.Evaluation == (int) EVALUATION.FAIL &&
                                            a.ts.InspectorId == printSettingExtensionReference.Inspector.Id &&
                                            a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                            a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts)
                                .ToArray();
                        }

                        return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                            .Where(a => a.ts.Evaluation == (int)EVALUATION.FAIL &&
                                        a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                        a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts)
                            .ToArray();
                    }

                    // Neither Pass nor Fail set: any evaluation, limited by inspector and dates.
                    if (printSettingExtensionReference.Inspector != null)
                    {
                        return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                            .Where(a => a.ts.InspectorId == printSettingExtensionReference.Inspector.Id &&
                                        a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                        a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts)
                            .ToArray();
                    }

                    // No evaluation or inspector filter; only the date range applies.
                    return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new {t, ts})
                        .Where(a => a.ts.TestDate >= printSettingExtensionReference.StartDate &&
                                    a.ts.TestDate <= printSettingExtensionReference.EndDate).Select(a => a.ts).ToArray();
                }


                //GetOnlyLast
                if (printSettingExtensionReference.Filter.Pass)
                {
                    if (printSettingExtensionReference.Inspector != null)
                    {
                        // With IncludeLastTest the date range is ignored. Tests are sorted newest
                        // first and then grouped by tree; GroupBy keeps the source order inside
                        // each group, so Take(1) picks each element's newest matching test.
                        // Evaluation 1 here is a pass.
                        return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new {t, ts})
                            .Where(a => a.ts.Evaluation == 1 &&
                                        a.ts.InspectorId == printSettingExtensionReference.Inspector.Id).Select(a => a.ts)
                            .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1))
                            .ToArray();
                    }

                    return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                        .Where(a => a.ts.Evaluation == 1).Select(a => a.ts)
                        .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1)).ToArray();
                }

                if (printSettingExtensionReference.Filter.Fail)
                {
                    if (printSettingExtensionReference.Inspector != null)
                    {
                        return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new {t, ts})
                            .Where(a => a.ts.Evaluation == -1 &&
                                        a.ts.InspectorId == printSettingExtensionReference.Inspector.Id).Select(a => a.ts)
                            .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1))
                            .ToArray();
                    }

                    return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                        .Where(a => a.ts.Evaluation == -1).Select(a => a.ts)
                        .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1)).ToArray();
                }

                if (printSettingExtensionReference.Inspector != null)
                {
                    return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new {t, ts})
                       .Where(a => a.ts.InspectorId == printSettingExtensionReference.Inspector.Id).Select(a => a.ts)
                       .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1))
                       .ToArray();
                }

                // No filter: the newest test per element, with duplicate input elements collapsed
                // to one result by the grouping.
                return treesElement.Join(tests, t => t.Id, ts => ts.TreeId, (t, ts) => new { t, ts })
                    .Select(a => a.ts)
                    .OrderByDescending(a => a.TestDate).GroupBy(x => x.TreeId).SelectMany(x => x.Take(1)).ToArray();

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return new Test[0];
            }
        }

        /// <summary>
        /// Single-element form of the selection above with the same filter order, but with
        /// IncludeLastTest it returns at most one test.
        /// </summary>
        protected Test[] GetTreeElementTest(Tree treeElement, DatabaseConnection dbCon)
        {
            // The date normalization runs before the try, so an exception here goes to the caller
            // instead of being logged. It also changes the shared reference's dates for later
            // readers.
            printSettingExtensionReference.StartDate = printSettingExtensionReference.StartDate.Date + new System.TimeSpan(00, 00, 00);
            printSettingExtensionReference.EndDate = printSettingExtensionReference.EndDate.Date + new System.TimeSpan(23, 59, 59);
            try
            {

                // Returns all tests of this element inside the date range, filtered by evaluation
                // 1 (pass) or -1 (fail) and by inspector.
                if (!printSettingExtensionReference.IncludeLastTest)
                {
                    if (printSettingExtensionReference.Filter.Pass)
                    {
                        if (printSettingExtensionReference.Inspector != null)
                        {
                            return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests()
                                .Where(x => x.TreeId == treeElement.Id && x.Evaluation == 1 && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate) &&
                                            x.InspectorId == printSettingExtensionReference.Inspector.Id).ToArray();
                        }
                            return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests()
                                .Where(x => x.TreeId == treeElement.Id  && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate) && x.Evaluation == 1).ToArray();
                        
                    }

                    if (printSettingExtensionReference.Filter.Fail)
                    {
                        if (printSettingExtensionReference.Inspector != null)
                        {
                            return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests()
                                .Where(x => x.TreeId == treeElement.Id && x.Evaluation == -1 && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate) &&
                                            x.InspectorId == printSettingExtensionReference.Inspector.Id).ToArray();
                        }
                            return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests()
                                .Where(x => x.TreeId == treeElement.Id  && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate) && x.Evaluation == -1).ToArray();
                        
                    }

                    if (printSettingExtensionReference.Inspector != null)
                    {
                        return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x =>
                                x.TreeId == treeElement.Id && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate) &&
                                x.InspectorId == printSettingExtensionReference.Inspector.Id).ToArray();
                    }

                        return dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == treeElement.Id && (x.TestDate >= printSettingExtensionReference.StartDate && x.TestDate <= printSettingExtensionReference.EndDate)).ToArray();
                    }

                // Newest-test mode ignores the date range and keeps only the latest test that
                // matches the evaluation and inspector filters.
                Test tests = null;
                // The else-if chain gives Pass priority over Fail, as in the array overload.
                if (printSettingExtensionReference.Filter.Pass)
                {
                    if (printSettingExtensionReference.Inspector != null)
                    {
                        tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x =>
                                x.TreeId == treeElement.Id && x.Evaluation == 1 &&
                                x.InspectorId == printSettingExtensionReference.Inspector.Id).OrderByDescending(x => x.TestDate)
                            .FirstOrDefault();
                    }
                    else
                    {
                        tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests()
                            .Where(x => x.TreeId == treeElement.Id && x.Evaluation == 1).OrderByDescending(x => x.TestDate)
                            .FirstOrDefault();
                    }
                }
                else if (printSettingExtensionReference.Filter.Fail)
                {

                    if (printSettingExtensionReference.Inspector != null)
                    {
                        tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x =>
                                x.TreeId == treeElement.Id && x.Evaluation == -1 &&
                                x.InspectorId == printSettingExtensionReference.Inspector.Id).OrderByDescending(x => x.TestDate)
                            .FirstOrDefault();
                    }
                    else
                    {
                            tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == treeElement.Id && x.Evaluation == -1).OrderByDescending(x => x.TestDate).FirstOrDefault();

                    }
                }
                else
                {
                        if (printSettingExtensionReference.Inspector != null)
                        {
                            tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x =>
                                    x.TreeId == treeElement.Id && x.InspectorId == printSettingExtensionReference.Inspector.Id).OrderByDescending(x => x.TestDate)
                                .FirstOrDefault();
                        }
                        else
                        {
                            tests = dbCon.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == treeElement.Id).OrderByDescending(x => x.TestDate).FirstOrDefault();
                        }
              
                }

                // Returns a one-element array, or an empty array when the element has no matching
                // test, so callers can treat both overloads alike.
                return tests != null ? new[] {tests} : new Test[0];
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return new Test[0];

            }
        }

    }
}
