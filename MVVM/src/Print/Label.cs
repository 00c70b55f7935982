/*
 * Builds label pages for devices and sends them to a label printer. Generate turns a device, or
 * the devices collected under another tree node, into a FixedDocument with one page per device.
 * Each page holds a LabelView whose data context comes from PrepareData. Print renders every page
 * to an image file in the temp folder. It then sends the file raw to a printer whose name contains
 * CG208, or loads it into the picture object of a bpac label template for any other printer.
 * PaperType keeps the paper type of the last generated page.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.Views;
using QRCoder;
using SATOEngine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static MVVM.CustomControls.ImageProcessing;
using static QRCoder.QRCodeGenerator;

namespace MVVM.Print
{
    public class Label : PrintMain, ILabelBarcode
    {
        public List<PrintQueue> PrintersList { get; private set; }

        private PageMediaSizeName paperType = PageMediaSizeName.Unknown;
        public PageMediaSizeName PaperType { get => paperType; set => paperType = value; }

        /// <summary>
        /// Pages are sized from printerCoreSetting.GetPaperSize and take the selected printer's
        /// default print ticket, set to landscape.
        /// </summary>
        public FixedDocument Generate(PrinterCoreSetting printerCoreSetting, PrintQueue SelectedPrinter, Tree node, bool barcode)
        {
            Tree[] treeTable = null;

            // A node that is not a device is expanded through GetTreeChildElement, which fills
            // list while a connection is open. A device node is printed alone.
            if (node.Type != (int)NODE_TYPE.DEVICE)
            {
                using (var db = new Database.DatabaseConnection())
                {
                    List<Tree> list = new List<Tree>();
                    GetTreeChildElement(list, node, db);

                    treeTable = list.ToArray();
                }
            }
            else
            {
                treeTable = new Tree[1] { node };
            }

            FixedDocument document = new FixedDocument();
            document.Name = "TelbetorPATplus_label";

            PrintServer printServer = new PrintServer();

            for (int i = 0; i < treeTable.Length; i++)
            {
                // Reassigned for every page, so the document ends with the ticket as set for the
                // last page.
                document.PrintTicket = SelectedPrinter.DefaultPrintTicket;

                PrintTicket printTicket2 = document.PrintTicket as PrintTicket;

                printTicket2.PageOrientation = PageOrientation.Landscape;

                var elementSize = printerCoreSetting.GetPaperSize;

                // Every page gets the paper size in device-independent units.
                document.DocumentPaginator.PageSize = new System.Windows.Size(elementSize.Width, elementSize.Height);

                FixedPage fixedPage = new FixedPage();

                fixedPage.Height = document.DocumentPaginator.PageSize.Height;
                fixedPage.Width = document.DocumentPaginator.PageSize.Width;
                fixedPage.MaxWidth = fixedPage.Width;
                fixedPage.MaxHeight = fixedPage.Height;
                paperType = printerCoreSetting.PaperType;

                // PageMediaSize gets the page height as its width and the page width as its
                // height.
                printTicket2.PageMediaSize = new PageMediaSize(printerCoreSetting.PaperType, document.DocumentPaginator.PageSize.Height, document.DocumentPaginator.PageSize.Width);

                // With RequireCoordinatesSwap, the view's sides are swapped: on a 200 x 100 page
                // it is 100 wide and 200 high, and it is turned by 90 degrees below.
                LabelView layoutView = new LabelView() { MaxHeight = printerCoreSetting.RequireCoordinatesSwap ? fixedPage.Width : fixedPage.Height, MaxWidth = printerCoreSetting.RequireCoordinatesSwap ? fixedPage.Height : fixedPage.Width, Width = printerCoreSetting.RequireCoordinatesSwap ? fixedPage.Height : fixedPage.Width, Height = printerCoreSetting.RequireCoordinatesSwap ? fixedPage.Width : fixedPage.Height, DataContext = PrepareData(treeTable[i]) };

                layoutView.Margin = printerCoreSetting.GetRequiredMargin;
                // LabelView's content must be a Viewbox, or this cast throws. The Viewbox gets a
                // right and bottom margin and a width cap of 280.
                Viewbox viewbox1 = ((Viewbox)layoutView.Content);
                viewbox1.Margin = new Thickness(0, 0, 10, 5);
                viewbox1.MaxWidth = 280;
                fixedPage.Children.Add(layoutView);

                if (printerCoreSetting.RequireCoordinatesSwap)
                {
                    // Rotates the view 90 degrees around its top-left corner, the default
                    // transform origin.
                    layoutView.RenderTransform = new RotateTransform(90);
                }

                document.Pages.Add(new PageContent() { Child = fixedPage });
                printTicket2.PageOrientation = PageOrientation.Landscape;
            }
            return document;
        }

        /// <summary>
        /// Collects the label fields for a device. These are the newest test's date and verdict,
        /// the serial number, the next test date, owner contact details and a logo.
        /// </summary>
        private object PrepareData(Tree itemNode)
        {
            // Forces a full collection and waits for finalizers before the label images are
            // loaded.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Image256x256 imageSaver = new Image256x256(256, 256);

            Setting setingLogo = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.
                              GetSettingByType(SETTING_TYPES.LOGO);

            BitmapImage bitmapFooter = new BitmapImage();

            // The logo of the logo screen is preferred. When it is missing, the program's default
            // image is used instead; that setting must exist and hold Base64 image data.
            if (setingLogo != null)
            {
                bitmapFooter = imageSaver.ConvertImageToBitMapImage(Convert.FromBase64String(setingLogo.Value));
            }
            else
            {
                setingLogo = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.
                                       GetSettingByType(SETTING_TYPES.IMAGE);

                bitmapFooter = imageSaver.ConvertImageToBitMapImage(Convert.FromBase64String(setingLogo.Value));
            }

            List<TreeDetails> items = new List<TreeDetails>();
            Test test = new Test();
            using (var _db = new DatabaseConnection())
            {
                items = _db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == itemNode.Id).ToList();
                // The newest test by TestDate. It is null when the device has no tests, and then
                // the date and verdict stay empty.
                test = _db.DbClient.ClientControllerManager.TestControllers.GetTests().Where(x => x.TreeId == itemNode.Id).OrderByDescending(x => x.TestDate).FirstOrDefault();
            }
            // Detail rows are matched by the enum member's name stored in Key.
            var serialNumber = items.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString());

            var manufactureDate = items.FirstOrDefault(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString());
            var inventoryNumber = string.Empty;

            if (manufactureDate != null && manufactureDate.Value != string.Empty)
            {
                // Next2 shows the next test date (set from the cycle when a test is saved), parsed
                // with the current culture and reformatted with Constants.DateFormat. An
                // unparsable value throws.
                inventoryNumber = Convert.ToDateTime(manufactureDate.Value).ToString(Constants.DateFormat);
            }

            // Anonymous object set as the LabelView data context, so the view can reach these
            // values only by property name. Line breaks in the registration fields become spaces.
            return new
            {
                Name = LangDictionary.Properties.Resource.Name,
                ShortName = itemNode.ShortName,
                SN = LangDictionary.Properties.Resource.SN,
                Value = (serialNumber != null ? serialNumber.Value : string.Empty),
                Date = LangDictionary.Properties.Resource.Date,
                Value2 = test != null ? test.TestDate.ToString(Constants.DateFormat) : string.Empty,
                Next = LangDictionary.Properties.Resource.Next,
                Next2 = inventoryNumber,
                Result = (test != null) ? VerdictDictionary.GetValueName(Helpers.EnumTools.ParseEnum<DataTypes.Enums.EVALUATION>(test.Evaluation)) : "",
                Worker = Registration.UserName.Replace("\n", " "),
                Phone = Registration.PhoneNumber.Replace("\n", " ") + " " + Registration.Mail.Replace("\n", " "),
                Address = Registration.Address.Replace("\n", " "),
                Bitmap = bitmapFooter
            };
        }

        /// <summary>
        /// Names of the local queues and the connected queues on the local print server.
        /// </summary>
        public List<string> InstalledPrinters
        {
            get
            {
                return (from PrintQueue printer in new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }).ToList().Cast<PrintQueue>() select printer.Name).ToList();
            }
        }

        /// <summary>
        /// Returns false in every case.
        /// </summary>
        public bool Print(FixedDocument document, PrinterCoreSetting printerCoreSetting, PrintLabelAndBarcodeModel printLabelAndBarcodeModel)
        {
            // Printers whose name contains CG208 get each page as a bitmap sent through
            // RawDocument; any other printer goes through a bpac template.
            if (printLabelAndBarcodeModel.SelectedPrinter != null && printLabelAndBarcodeModel.SelectedPrinter.Name.Contains("CG208"))
            {
                RawDocument raw = new RawDocument(printLabelAndBarcodeModel.SelectedPrinter.Name);

                int i = 0;
                foreach (var page in document.Pages)
                {
                    // The page's laid-out ActualWidth and ActualHeight set the bitmap size at 96
                    // dpi.
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)page.Child.ActualWidth, (int)page.Child.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                    bmp.Render(page.Child);

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));


                    // The file name starts with the page index, so page 0 goes to 0raw_page.bmp in
                    // the temp folder. The data is PNG-encoded, and the same names are reused on
                    // every call.
                    string filePath = System.IO.Path.GetTempPath();
                    if (!filePath.EndsWith(@"\"))
                        filePath += @"\";
                    filePath = filePath + i + "raw_page.bmp";

                    FileStream st = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    encoder.Save(st);
                    st.Dispose();

                    // Each page is sent as its own raw document.
                    raw.BeginDocument();
                    raw.SendBitMap(filePath, 0, 40);
                    raw.EndDocument();

                    i++;
                }
            }
            else
            {
                string path = string.Empty;
                path = printerCoreSetting.TemplatePath;

                // Pages come from the paginator here. Each is drawn through a VisualBrush into a
                // bitmap of the paginator's page size.
                for (int i = 0; i < document.Pages.Count; i++)
                {
                    DocumentPage pagingdetails = document.DocumentPaginator.GetPage(i);
                    var img = new BitmapImage();

                    var bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(pagingdetails.Visual);

                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)pagingdetails.Size.Width, (int)pagingdetails.Size.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

                    DrawingVisual drawingVisual = new DrawingVisual();
                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        VisualBrush visualBrush = new VisualBrush(pagingdetails.Visual);
                        // The brush fills a rectangle from the origin with the size of the
                        // visual's descendant bounds.
                        drawingContext.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), bounds.Size));
                    }

                    // Render drawing into RenderTargetBitmap
                    bmp.Render(drawingVisual);

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));

                    string filePath = System.IO.Path.GetTempPath();
                    if (!filePath.EndsWith(@"\"))
                        filePath += @"\";
                    // Page 0 is written to 02raw_page.png in the temp folder.
                    filePath = filePath + i + "2raw_page.png";

                    using (var ms = new MemoryStream())
                    {
                        encoder.Save(ms);
                        System.IO.File.WriteAllBytes(filePath, ms.ToArray());
                    }

                    // The template at TemplatePath is opened for each page, its Obraz2 object gets
                    // the page image, and one copy is printed before the template is closed.
                    bpac.DocumentClass labelDocument = new bpac.DocumentClass();

                    labelDocument.Open(path);
                    ((bpac.IObject)labelDocument.GetObject("Obraz2")).SetData(0, filePath, 4);

                    labelDocument.StartPrint("", (bpac.PrintOptionConstants)(0x00010001));
                    labelDocument.PrintOut(1, (bpac.PrintOptionConstants)(0x00010001));
                    labelDocument.EndPrint();
                    labelDocument.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Copies from the stream's current position into a new or truncated file at path.
        /// </summary>
        private void SaveFileStream(string path, Stream stream)
        {
            var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            stream.CopyTo(fileStream);
            fileStream.Dispose();
        }

        /// <summary>
        /// Copies in 16 KB blocks until Read returns 0. Neither stream is flushed, rewound or
        /// closed here.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[16 * 1024];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }
}
