/*
 * Part of the PATRaport2 report printer. It draws a four-column device table from the print
 * settings the user checked and the device's tree details. It also supplies the report logo and
 * offers three ways out: one PDF per device through the Microsoft Print to PDF printer, an
 * on-screen preview, and printing through a printer dialog. Each output path builds a fresh pdoc
 * and attaches Pdoc_PrintPage. Each sets printAction, true for printing and PDF and false for
 * preview. After a job, every path resets the static PrintMain.correctNumber and
 * currentRaportNumber counters to 0 and 1.
 */
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using MVVM.Interfaces;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MVVM.Print
{
    internal partial class PATRaport2 : PrintMain, IPrintRaport
	{
        bool printTitle = true;

        String cultureInfo = String.Empty;

        private void DrawDeviceInfoTable(ref System.Drawing.Graphics graphics, ref float startHeight, int pageWidth, int margineLeft, float enter, TreeDetails[] treeDetails)
        {
            // Integer division gives a quarter of the printable width, dropping any remainder. For
            // example, pageWidth 827 with both margins 50 gives 727 / 4 = 181.
            var columnWidth = (pageWidth - margineLeft - margineRight) / 4;
            var checkBoxes = new List<CheckBoxExtended>();

            // The order of these checks sets the order of the cells, filled left to right and then
            // row by row. A setting that is missing from printSettingExtension.Settings counts as
            // unchecked.
            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.MODEL.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.MODEL.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.POWER.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.POWER.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString()));

            if (IsChecked(TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString()))
                checkBoxes.Add(GetSettings(TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString()));

            // a holds the pending left cell of the current row and b holds the right one. Both are
            // cleared once a full row is drawn.
            CheckBoxExtended a = null;
            CheckBoxExtended b = null;

            for (int i = 0; i < checkBoxes.Count; i++)
            {
                var check = checkBoxes.ElementAt(i);
                var type = TREE_DETAILS_DEVICE_TYPES.INVALID;

                // Entries whose key is not a TREE_DETAILS_DEVICE_TYPES name are skipped and take
                // no cell.
                if (Enum.TryParse(check.Key, out type))
                {
                    if (a == null)
                    {

                        a = check;

                        // With an odd count, the last entry gets a row to itself with blank right
                        // cells. For example, five checked entries give the rows (1,2), (3,4) and
                        // (5, empty).
                        if (i == checkBoxes.Count - 1)
                        {
                            // The Date type reads its value through GetDeviceDetailValue, and
                            // every other type uses GetSettingsValue.
                            DrawRowInTable(
                                    ref graphics,
                                    ref startHeight,
                                    margineLeft, enter, columnWidth, pageWidth,
                                    GetLang(GetEnum(a.Key)),

                                    GetEnum(a.Key) == TREE_DETAILS_DEVICE_TYPES.Date ? GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.Date.ToString(), treeDetails) : GetSettingsValue(GetEnum(a.Key), treeDetails),
                                    "",
                                    ""
                                    );
                        }
                    }
                    else if (b == null)
                    {
                        b = check;
                        // The second cell completes the row, so both cells are drawn together.
                        DrawRowInTable(
                                    ref graphics,
                                    ref startHeight,
                                    margineLeft, enter, columnWidth, pageWidth,
                                    GetLang(GetEnum(a.Key)),
                                    GetEnum(a.Key) == TREE_DETAILS_DEVICE_TYPES.Date ? GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.Date.ToString(), treeDetails) : GetSettingsValue(GetEnum(a.Key), treeDetails),
                                    GetLang(GetEnum(b.Key)),
                                    GetEnum(b.Key) == TREE_DETAILS_DEVICE_TYPES.Date ? GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.Date.ToString(), treeDetails) : GetSettingsValue(GetEnum(b.Key), treeDetails));

                        // Clearing both slots lets the next entry start a new row.
                        a = null;
                        b = null;
                    }
                }

            }
         }
        /// <summary>
        /// Turns a setting key back into the enum and falls back to INVALID when the text does not
        /// parse.
        /// </summary>
        private TREE_DETAILS_DEVICE_TYPES GetEnum(String type)
        {
            var r = TREE_DETAILS_DEVICE_TYPES.INVALID;

            if (!Enum.TryParse(type, out r))
                r = TREE_DETAILS_DEVICE_TYPES.INVALID;
            return r;
        }

        private String GetLang(TREE_DETAILS_DEVICE_TYPES type)
        {
            // Maps each type to its localized label. Any unlisted value, INVALID included, returns
            // an empty label, so its row still prints with a blank key cell.
            switch (type)
            {
                case TREE_DETAILS_DEVICE_TYPES.MANUFACTURER:
                    return LangDictionary.Properties.Resource.Manufacturer;
                case TREE_DETAILS_DEVICE_TYPES.MODEL:
                    return LangDictionary.Properties.Resource.Model;
                case TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER:
                    return LangDictionary.Properties.Resource.SerialNumber;
                case TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE:
                    return LangDictionary.Properties.Resource.YearOfManufacture;
                case TREE_DETAILS_DEVICE_TYPES.NOMINAL_I:
                    return LangDictionary.Properties.Resource.NominalIWithUnit;
                case TREE_DETAILS_DEVICE_TYPES.VOLTAGE:
                    return LangDictionary.Properties.Resource.VoltageWithUnit;
                case TREE_DETAILS_DEVICE_TYPES.POWER:
                    return LangDictionary.Properties.Resource.PowerWithUnit;
                case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1:
                    return LangDictionary.Properties.Resource.Description1;
                case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2:
                    return LangDictionary.Properties.Resource.Description2;
                case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3:
                    return LangDictionary.Properties.Resource.Description3;
                case TREE_DETAILS_DEVICE_TYPES.CYCLE:
                    return LangDictionary.Properties.Resource.Cycle;
                case TREE_DETAILS_DEVICE_TYPES.Date:
                    return LangDictionary.Properties.Resource.Date;
                case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION:
                    return LangDictionary.Properties.Resource.Description;
                default:
                    return String.Empty;
            }
        }
        /// <summary>
        /// Returns the first setting whose key matches, so duplicates after it are ignored.
        /// </summary>
        private CheckBoxExtended GetSettings(String type)
        {
            foreach (CheckBoxExtended x in printSettingExtension.Settings)
            {
                if (x.Key == type)
                    return x;
            }
            // When nothing matches, a new empty CheckBoxExtended is returned instead of null.
            return new CheckBoxExtended();
        }
        /// <summary>
        /// Scans the details in array order, and the first one whose key text equals the enum name
        /// decides the result.
        /// </summary>
        private string GetSettingsValue(TREE_DETAILS_DEVICE_TYPES type, Domain.Client.TreeDetails[] treeDetails)
        {
            for (int i = 0; i < treeDetails.Length; i++)
            {
                var detail = treeDetails[i];
                if (detail.Key.ToString() == type.ToString())
                {
                    // The value is returned only when it is non-empty and its setting is checked.
                    // Otherwise the row shows an empty string, and later details with the same key
                    // are never consulted.
                    if (!String.IsNullOrEmpty(detail.Value) && (IsChecked(detail.Key)))
                        return detail.Value;
                    else
                        return String.Empty;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// The first matching setting decides, and an unknown key reads as unchecked.
        /// </summary>
        private bool IsChecked(String type)
        {
            foreach (CheckBoxExtended x in printSettingExtension.Settings)
            {
                if (x.Key == type.ToString())
                    return x.IsChecked;
            }
            return false;
        }
        /// <summary>
        /// Lays out one row as key, value, key, value across four equal columns, then moves
        /// startHeight down past it.
        /// </summary>
        private void DrawRowInTable(ref System.Drawing.Graphics graphics, ref float startHeight, int margineLeft, float enter, int columnWidth, Int32 pageWidth, String firstKey, String firstValue, String secondKey, String secondValue)
        {
            // upperMStart2 keeps the row top. upperMStart is passed by ref to every cell, and its
            // final value is used as the row bottom for the fills and lines.
            float leftMStart = margineLeft;
            float upperMStart = startHeight;
            float upperMStart2 = startHeight;

            leftMStart += columnWidth;
            // The value cells (columns 1 and 3) are drawn first so the row height they reach is
            // known before the key backgrounds are painted.
            DrawColumnInRow(ref graphics, firstValue, startHeight, enter, columnWidth, ref upperMStart, leftMStart, false);

            leftMStart += columnWidth;
            leftMStart += columnWidth;

            DrawColumnInRow(ref graphics, secondValue, startHeight, enter, columnWidth, ref upperMStart, leftMStart, false);
            leftMStart += columnWidth;
            // The key columns 0 and 2 are filled light grey from the row top down to the height
            // reached after the value cells.
            graphics.FillRectangle(Brushes.LightGray, new System.Drawing.RectangleF(margineLeft, upperMStart2, columnWidth, upperMStart - upperMStart2));
            graphics.FillRectangle(Brushes.LightGray, new System.Drawing.RectangleF(margineLeft + 2 * columnWidth, upperMStart2, columnWidth, upperMStart - upperMStart2));
            leftMStart = margineLeft;

            // The keys are drawn after the fill so the grey does not paint over their text.
            DrawColumnInRow(ref graphics, firstKey, startHeight, enter, columnWidth, ref upperMStart, leftMStart, false);
            leftMStart += columnWidth * 2;
            DrawColumnInRow(ref graphics, secondKey, startHeight, enter, columnWidth, ref upperMStart, leftMStart, false);

            // The caller's startHeight moves to this row's bottom, so the next row begins there.
            startHeight = upperMStart;

            // The bottom border runs from the left margin to the right margin.
            graphics.DrawLine(pen, new PointF(margineLeft, upperMStart), new PointF(pageWidth - margineRight, upperMStart));

            leftMStart = margineLeft;

            // Five vertical lines are drawn. The first four sit at the margin plus 0 to 3 column
            // widths, and the last at the right margin, which absorbs the division remainder. In
            // the 827-wide example, the last line falls at 777 instead of 774.
            DrawVerticalLine(ref graphics, upperMStart2, leftMStart, startHeight, false);

            leftMStart += columnWidth;
            DrawVerticalLine(ref graphics, upperMStart2, leftMStart, startHeight, false);

            leftMStart += columnWidth;
            DrawVerticalLine(ref graphics, upperMStart2, leftMStart, startHeight, false);

            leftMStart += columnWidth;
            DrawVerticalLine(ref graphics, upperMStart2, leftMStart, startHeight, false);

            leftMStart += columnWidth;
            DrawVerticalLine(ref graphics, upperMStart2, pageWidth - margineRight, startHeight, false);
        }


        /// <summary>
        /// The custom logo takes precedence, with the basic image used when it is absent. Nothing
        /// is shown unless the PRINT_ON_REPORTS_LOGO setting parses as true.
        /// </summary>
        protected override System.Drawing.Image PrintLogo()
        {
            try
            {
                // The LOGO setting is read first, and IMAGE is used only when LOGO is null.
                var logo = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LOGO);
                if (logo == null)
                    logo =
                        Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.IMAGE);
                var showPrintLogo = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PRINT_ON_REPORTS_LOGO);

                // Convert.ToBoolean accepts only "True" or "False" text in any letter case. Other
                // text throws and ends in the catch, which returns no logo.
                if (showPrintLogo != null && Convert.ToBoolean(showPrintLogo.Value) && logo != null)
                {
                    Image128x128 imageClass = new Image128x128(128, 128);
                    // The setting value is base64 image data. It is decoded, turned into a bitmap
                    // and resized through an Image128x128 built with 128 by 128.
                    return imageClass.ImageResize(new System.Drawing.Bitmap(imageClass.ConvertImageToBitMapImage(Convert.FromBase64String(logo.Value)).StreamSource));
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                // Any failure in reading settings, decoding or resizing is logged, and the report
                // prints without a logo.
                Logger.LogError(e);
                return null;
            }
        }


        /// <summary>
        /// Exports each device from GetTreeDevice to its own PDF file in a folder the user picks. A
        /// warning is shown instead when no PDF printer is installed.
        /// </summary>
        public void PrintToPDF()
        {

            var pdfPath = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES);

            // The printer is found by a substring of its name, in either capitalization of "To".
            var printQueue = GetAllAvailablePrinters().Where(x => x.Contains("Microsoft Print To PDF") || x.Contains("Microsoft Print to PDF")).FirstOrDefault();

            if (printQueue != null)
            {
                using (var folderBrowserDialog1 = new FolderBrowserDialog())
                {
                    folderBrowserDialog1.Description = LangDictionary.Properties.Resource.SelectTheFolderToExportThePDFFile;
                    if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // printSettingExtension is stored in printSettingExtensionReference before
                        // the per-device loop changes TreeSelected.
                        printSettingExtensionReference = printSettingExtension;

                        // When CATALOG_CONTAINING_PDF_OPEN parses as true, the selected folder is
                        // passed to Process.Start before the export begins.
                        if (Convert.ToBoolean(Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN).Value))
                        {
                            System.Diagnostics.Process.Start(folderBrowserDialog1.SelectedPath);
                        }
                        // The wait cursor stays on for the whole loop and is reset after the
                        // branch ends.
                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                        var treeToPrint = GetTreeDevice();

                        for (int i = 0; i < treeToPrint.Count(); i++)
                        {
                            // Each pass points TreeSelected at the next device and uses a new
                            // PrintDocument, so the page handler renders that device alone.
                            printSettingExtension.TreeSelected = treeToPrint[i];
                            pdoc = new System.Drawing.Printing.PrintDocument();



                            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
                            // Every document goes to the PDF printer found above, whatever the
                            // default printer is.
                            printerSettings.PrinterName = printQueue;

                            printAction = true;

                            System.Drawing.Printing.PaperSource paperSource = new System.Drawing.Printing.PaperSource();
                            paperSource.RawKind = (int)System.Drawing.Printing.PaperSourceKind.Manual;
                            var name = "";


                            // The PDF_FILE_NAME_TYPES setting chooses the file name. "Name" adds the loop
                            // index because device names may repeat, while "ID" uses the short
                            // name alone. Any other value leaves the name empty.
                            switch (pdfPath.Value)
                            {
                                case "ID":

                                    name = folderBrowserDialog1.SelectedPath + "\\\\ " + IllegalCharactersTool.ReplaceIllegalCharacter(treeToPrint[i].ShortName, "_") + ".pdf";
                                    break;
                                case "Name":
                                    name = folderBrowserDialog1.SelectedPath + "\\\\ " + IllegalCharactersTool.ReplaceIllegalCharacter(treeToPrint[i].Name, "_") + "_" + i.ToString() + ".pdf";
                                    break;
                            }

                            // StandardPrintController prints without the status dialog, so batch
                            // export shows no per-file progress window.
                            var controller = new System.Drawing.Printing.StandardPrintController();
                            pdoc.PrintController = controller;

                            printerSettings.PrintFileName = name;

                            // With PrintToFile set, output is written to PrintFileName, the name
                            // built by the switch above.
                            printerSettings.PrintToFile = true;
                            pdoc.PrinterSettings = printerSettings;

                            // The handler is attached to the new document on each pass, so it
                            // fires once per page of that document only.
                            pdoc.PrintPage += Pdoc_PrintPage;

                            if (PageSettings != null)
                                pdoc.DefaultPageSettings = PageSettings;

                            pdoc.DefaultPageSettings = PageSettings;
                            // The paper source is taken from the PDF printer's defaults.
                            pdoc.DefaultPageSettings.PaperSource = printerSettings.DefaultPageSettings.PaperSource;
                            var sizes = printerSettings.PaperSizes.Cast<System.Drawing.Printing.PaperSize>();
                            // A4 is applied only when the printer lists it. Otherwise the current
                            // page settings stay.
                            sizeA4 = sizes.FirstOrDefault<System.Drawing.Printing.PaperSize>(size => size.Kind == System.Drawing.Printing.PaperKind.A4);
                            if (sizeA4 != null)
                            {
                                this.pdoc.PrinterSettings.DefaultPageSettings.PaperSize = sizeA4;
                                pdoc.DefaultPageSettings.PaperSize = sizeA4;
                            }

                            // Print runs synchronously here, and Pdoc_PrintPage draws the pages.
                            pdoc.Print();

                            // After each file, the report number and filter settings are saved
                            // through SaveRaportNumber and SaveSettingFilter.
                            SaveRaportNumber(SETTING_TYPES.CurrentPrintNumber);
                            SaveSettingFilter();

                            // The static counters go back to 0 and 1 so the next device's file
                            // starts its count fresh.
                            PrintMain.correctNumber = 0;
                            PrintMain.currentRaportNumber = 1;

                        }
                    }
                }
            }
            else
            {
                // This warning appears when no printer name contains the PDF printer text.
                var p = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.OK);
                p.ShowDialog();
            }


            // The cursor is restored on every path, including after the warning and a cancelled
            // folder dialog.
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens a preview of the current report. It returns false after the preview closes and
        /// true when no printer is available.
        /// </summary>
        public bool ShowPrintPreView()
        {
            // Any installed printer is enough to allow the preview. The first one listed is used
            // only as a presence check.
            var message = GetAllAvailablePrinters().FirstOrDefault();

            if (message != null)
            {
                // printAction is false only on this path. Print and PrintToPDF set it to true.
                printAction = false;
                pdoc = new System.Drawing.Printing.PrintDocument();
                pdoc.PrintPage += Pdoc_PrintPage;
                if (PageSettings != null)
                    pdoc.DefaultPageSettings = PageSettings;
                dlg = new PrintPreviewDialog();

                // StandardPrintController keeps the preview rendering from showing the printing
                // status dialog.
                pdoc.PrintController = new System.Drawing.Printing.StandardPrintController();

                dlg.Document = pdoc;

                Size targetSize = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size;

                // The window is half the working-area width and 200 pixels taller than it,
                // starting 150 pixels above the top edge. For example, a 1920 by 1040 working area
                // gives 960 by 1240.
                dlg.DesktopBounds = new System.Drawing.Rectangle(0, -150, targetSize.Width / 2, targetSize.Height + 200);

                ((ToolStripButton)((ToolStrip)dlg.Controls[1]).Items[0]).Visible = false;

                dlg.Dock = DockStyle.Right;
                dlg.ShowInTaskbar = false;
                dlg.ShowIcon = false;

                dlg.ShowIcon = false;
                // The window is then moved to a third of the screen width at the top. In the
                // example above, that puts its left edge at x 640.
                dlg.SetDesktopLocation(targetSize.Width / 3, 0);
                dlg.TopLevel = true;

                
                // The call blocks until the user closes the preview, and only then are the
                // counters reset.
                dlg.ShowDialog();

                PrintMain.correctNumber = 0;
                PrintMain.currentRaportNumber = 1;

                // False is returned after a preview, whatever the user did in it.
                return false;
            }
            else
            {
                var p = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.MicrosoftPrintToPDFWasNotDetected, MESSAGE_POPUP_TYPES.OK);
                p.ShowDialog();
                return true;
            }
        }

        /// <summary>
        /// Prints to the printer picked in a standard print dialog. It always returns false.
        /// </summary>
        public bool Print()
        {
            pdoc = new System.Drawing.Printing.PrintDocument();
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();


            PrintDialog dialog = new PrintDialog();

            dialog.Document = pdoc;

            // Cancelling the dialog skips printing and saving, but the counters below are still
            // reset.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                printAction = true;

                System.Drawing.Printing.PaperSource paperSource = new System.Drawing.Printing.PaperSource();
                paperSource.RawKind = (int)System.Drawing.Printing.PaperSourceKind.Manual;

                // The dialog's printer settings replace the locally created ones before they are
                // attached to the document.
                printerSettings = dialog.PrinterSettings;

                pdoc.PrinterSettings = printerSettings;

                pdoc.PrintPage += Pdoc_PrintPage;

                if (PageSettings != null)
                    pdoc.DefaultPageSettings = PageSettings;
                pdoc.DefaultPageSettings = PageSettings;
                pdoc.DefaultPageSettings.PaperSource = printerSettings.DefaultPageSettings.PaperSource;
                // Print runs synchronously through Pdoc_PrintPage, and the report number and
                // filter are saved only after it returns.
                pdoc.Print();


                SaveRaportNumber(SETTING_TYPES.CurrentPrintNumber);
                SaveSettingFilter();
            }
            // These counters are reset whether the user printed or cancelled.
            PrintMain.correctNumber = 0;
            PrintMain.currentRaportNumber = 1;
            return false;
        }

        /// <summary>
        /// Gives the header label and value for one setting, or null when that item should not be
        /// shown.
        /// </summary>
        private Tuple<string, string> CheckIfDrawHeader(TreeDetails[] treeDetails, CheckBoxExtended check)
        {
            for (int i = 0; i < treeDetails.Length; i++)
            {
                // Object and Client settings are settled on the first pass: null when unchecked,
                // otherwise the tree loaded by the first detail's TreeId. With an empty detail
                // array, they fall through to the final check.
                if (check.Key == SETTING_TYPES.Object.ToString() ||
                    check.Key == SETTING_TYPES.Client.ToString())
                {

                    if (!check.IsChecked)
                        return null;
                    Tree c = null;
                    // A separate DatabaseConnection is opened for this single lookup and disposed
                    // right after it.
                    using (Database.DatabaseConnection DB = new Database.DatabaseConnection())
                    {
                        c = DB.DbClient.ClientControllerManager.TreeControllers.GetTreeById(treeDetails[i].TreeId);
                    }
                    // Object shows the tree's Name, while Client shows its ShortName.
                    if (check.Key == SETTING_TYPES.Object.ToString())
                    {
                        return new Tuple<string, string>(check.Content, c.Name);
                    }
                    return new Tuple<string, string>(check.Content, c.ShortName);
                }

                // Any other setting matches the first detail whose key parses to the setting's
                // Typ. That detail's value is used if the setting is checked, and null is returned
                // if it is not.
                if (check.Typ == EnumTools.TryParseEnum<TREE_DETAILS_DEVICE_TYPES>(treeDetails[i].Key))
                {
                    if (!check.IsChecked)
                        return null;

                    return new Tuple<string, string>(check.Content, treeDetails[i].Value);
                }
            }

            // With no matching detail, a checked setting that is not marked Ignore shows its own
            // Value, with null treated as an empty string.
            if (check.IsChecked && !check.Ignore)
                return new Tuple<string, string>(check.Content, check.Value != null ? check.Value : "");

            // Null means the caller leaves this item out of the header.
            return null;
        }
    }
}
