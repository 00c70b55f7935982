/*
 * Builds printable label documents for tree nodes and sends them to a label printer. Generate
 * collects the nodes to print: the node itself when its Type is 2, otherwise the list filled by
 * GetTreeChildElement. For each node it reads the detail rows, builds a location path with
 * GetLocationOfDevice, and encodes either a Code 128 barcode of the short name or a QR code of a
 * '#'-separated record. The image goes into a view on one FixedPage per node. Print then
 * rasterises each page to a temporary PNG-encoded file and hands it either to the raw-document
 * engine, for printers whose name contains "CG208", or to a template document opened from the
 * configured template path.
 */
using Database;
using Database.Controllers;
using Domain.Client;
using Helpers;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.Print;
using MVVM.Views;
using Newtonsoft.Json;
using QRCoder;
using Spire.Barcode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DataTypes.Enums;

namespace MVVM.Print
{
    /// <summary>
    /// Label generator and printer; the page, paper type and barcode settings fields are
    /// overwritten on each Generate or image-generator call, so they only reflect the latest call.
    /// </summary>
    public class Barcode : PrintMain, ILabelBarcode
    {
        public List<PrintQueue> PrintersList { get; private set; }

        /// <summary>
        /// Page for printing
        /// </summary>
        private FixedPage page;

        /// <summary>
        /// Paper type need for printing
        /// </summary>
        private PageMediaSizeName paperType;

        /// <summary>
        /// Paper type need for printing
        /// </summary>
        public PageMediaSizeName PaperType { get => paperType; set => paperType = value; }

        /// <summary>
        /// Generator settings
        /// </summary>
        private BarcodeSettings settings;

        /// <summary>
        /// Generate FixesDocumenet
        /// </summary>
        /// <param name="printerCoreSetting"></param>
        /// <param name="SelectedPrinter"></param>
        /// <param name="node"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public FixedDocument Generate(PrinterCoreSetting printerCoreSetting, PrintQueue SelectedPrinter, Tree node, bool barcode)
        {
            // Filled in one of two ways below; for an empty child list the loop does nothing and
            // an empty document is returned.
            Tree[] treeArray = { };
            if (node.Type != 2)
            {
                using (DatabaseConnection dbConnection = new DatabaseConnection())
                {
                    List<Tree> devices = new List<Tree>();
                    GetTreeChildElement(devices, node, dbConnection);
                    treeArray = devices.ToArray();
                }
            }
            else
            {
                treeArray = new Tree[] { node };
            }

            FixedDocument document = new FixedDocument();
            document.Name = "TelbetorPATplus_label";
            //// Fix to prominit issue when default printer set another size of label
            PrintServer printServer = new PrintServer();
            // The printer's default ticket is taken first so orientation and media size are set on
            // top of the printer's own defaults.
            document.PrintTicket = SelectedPrinter.DefaultPrintTicket;
            PrintTicket printTicket = document.PrintTicket as PrintTicket;
            printTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
            System.Windows.Size printSize = printerCoreSetting.GetPaperSize;
            // The paginator page size drives each FixedPage's size and the media size set later in
            // the loop.
            document.DocumentPaginator.PageSize = printSize;
            using (DatabaseConnection dbConnection = new DatabaseConnection())
            {
                // One label page per tree element, but a page is only added when the element has
                // at least one detail row.
                for (int i = 0; i < treeArray.Length; i++)
                {
                    int treeElementID = treeArray[i].Id;
                    List<Domain.Client.TreeDetails> TreeDetails = dbConnection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == treeElementID).ToList();
                    // Defaults used when the matching detail row is missing; with all three
                    // missing the record ends in "#000# #".
                    string deviceTestID = "---";
                    string nextTestID = "00";
                    string insertion = "0";
                    // Page settings setting for printing
                    page = new FixedPage();
                    page.Height = document.DocumentPaginator.PageSize.Height;
                    page.Width = document.DocumentPaginator.PageSize.Width;
                    page.MaxWidth = page.Width;
                    page.MaxHeight = page.Height;
                    // Item paper type can be change
                    paperType = printerCoreSetting.PaperType;
                    // PageMediaSize takes width then height, so the page height is passed as the
                    // media width and the page width as the media height, matching the landscape
                    // orientation set above.
                    printTicket.PageMediaSize = new System.Printing.PageMediaSize(printerCoreSetting.PaperType, document.DocumentPaginator.PageSize.Height, document.DocumentPaginator.PageSize.Width);
                    if (TreeDetails.Any())
                    {
                        Domain.Client.TreeDetails deviceRegistrationItem = TreeDetails.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.DEVICE_REGISTRATION_ITEM.ToString()).FirstOrDefault();
                        Domain.Client.TreeDetails repairedFrequency = TreeDetails.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.REPAIRED_ON_FREQUENCY.ToString()).FirstOrDefault();
                        Domain.Client.TreeDetails insertionFrequency = TreeDetails.Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.INSERTION_FREQUENCY.ToString()).FirstOrDefault();

                        string location = GetLocationOfDevice(treeArray[i].Id, dbConnection.DbClient.ClientControllerManager);
                        if (deviceRegistrationItem != null)
                        {
                            deviceTestID = deviceRegistrationItem.Value;
                        }
                        if (repairedFrequency != null)
                        {
                            nextTestID = repairedFrequency.Value;
                        }
                        if (insertionFrequency != null)
                        {
                            // Values containing "I" are treated as Roman numerals and converted
                            // with RomanToInteger; any other value is used as stored.
                            if (insertionFrequency.Value.Contains("I"))
                            {
                                insertion = Helpers.RomanNumerals.RomanToInteger(insertionFrequency.Value).ToString();
                            }
                            else
                            {
                                insertion = insertionFrequency.Value;
                            }
                        }

                        // Keeps only the folder part of the location: separators are normalised to
                        // backslashes and the last segment is dropped. Example: "A/B/C" splits
                        // into A, B, C and gives "A\B\"; "A/B/" splits into A, B and an empty
                        // string, also giving "A\B\".
                        var loc = location.Replace('/', '\\');
                        string newLocation = string.Empty;
                        string[] arr = loc.Split('\\');
                        for (int j = 0; j < arr.Count() - 1; j++)
                        {
                            string item = arr[j];
                            newLocation = newLocation + item + "\\";
                        }
                        // Data to bardcode
                        Tree values = dbConnection.DbClient.ClientControllerManager.TreeControllers.GetTreeById(treeElementID);
                        // Fields are joined with '#', and the next-test value and insertion are
                        // written together with no separator, e.g. "00" and "0" give "000".
                        string code = $"1#{deviceTestID}#{values.ShortName}#{newLocation}#{values.Name}#{nextTestID}{insertion}# #";
                        // Generate string for code
                        System.Drawing.Image img = null;
                        if (barcode)
                        {
                            // Barcode mode encodes only the short name at module size 0.8, while
                            // QR mode below encodes the whole record string.
                            img = BarCodeGenerator(values.ShortName, 0.8f);
                        }
                        else
                        {
                            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
                            {
                                // Low error-correction level; the graphic below is drawn at 20
                                // pixels per module.
                                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(code, QRCodeGenerator.ECCLevel.L, false, false, QRCodeGenerator.EciMode.Default, -1))
                                {
                                    using (QRCode qrCode = new QRCode(qrCodeData))
                                    {
                                        img = qrCode.GetGraphic(20);
                                    }
                                }
                            }
                        }

                        BitmapImage biImg = null;
                        MemoryStream memory = new MemoryStream();
                        // The drawing image is converted to a WPF BitmapImage through an in-memory
                        // JPEG, so the source image can be disposed once EndInit has read the
                        // stream.
                        img.Save(memory, ImageFormat.Jpeg);
                        memory.Seek(0, SeekOrigin.Begin);
                        biImg = new BitmapImage();
                        biImg.BeginInit();
                        biImg.StreamSource = memory;
                        biImg.EndInit();
                        img.Dispose();

                        // Always zero here, so the label height equals the full page side.
                        int minusHeight = 0;
                        // When coordinates must be swapped, the view is sized with page width and
                        // height exchanged and rotated 90 degrees so it covers the page; otherwise
                        // a horizontal view takes the page size as is.
                        if (printerCoreSetting.RequireCoordinatesSwap)
                        {
                            BarcodeView horizontalBarcodeview = new BarcodeView
                            {
                                ////Size of label
                                MaxHeight = (printerCoreSetting.RequireCoordinatesSwap) ? page.Width - minusHeight : page.Height - minusHeight,
                                MaxWidth = (printerCoreSetting.RequireCoordinatesSwap) ? page.Height : page.Width,
                                Height = (printerCoreSetting.RequireCoordinatesSwap) ? page.Width - minusHeight : page.Height - minusHeight,
                                Width = (printerCoreSetting.RequireCoordinatesSwap) ? page.Height : page.Width,
                                DataContext = PrepareData(treeArray[i], biImg),
                                Margin = printerCoreSetting.GetRequiredMargin
                            };

                            page.Children.Add(horizontalBarcodeview);
                            horizontalBarcodeview.RenderTransform = new RotateTransform(90);
                        }
                        else
                        {
                            HorizontalBarcodeView view1 = new HorizontalBarcodeView
                            {
                                ////Size of label
                                MaxHeight = (printerCoreSetting.RequireCoordinatesSwap) ? page.Width - minusHeight : page.Height - minusHeight,
                                MaxWidth = (printerCoreSetting.RequireCoordinatesSwap) ? page.Height : page.Width,
                                Height = (printerCoreSetting.RequireCoordinatesSwap) ? page.Width - minusHeight : page.Height - minusHeight,
                                Width = (printerCoreSetting.RequireCoordinatesSwap) ? page.Height : page.Width,
                                DataContext = PrepareData(treeArray[i], biImg),
                                Margin = printerCoreSetting.GetRequiredMargin
                            };

                            page.Children.Add(view1);
                        }

                        // The page is added only after its view is placed, so each PageContent
                        // holds a finished label.
                        document.Pages.Add(new PageContent
                        {
                            Child = page
                        });

                        printTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                        biImg = null;

                        // Collect, run finalizers, then collect again so objects released by
                        // finalizers, such as the per-page bitmaps, are reclaimed before the next
                        // label.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                }
            }
            return document;
        }

        /// <summary>
        /// Recursively walks ParentId up to the root and builds a slash-separated path of short
        /// names. Non-Type-2 nodes get a trailing "/" and Type 2 nodes none. Example: root "A",
        /// folder "B", Type 2 node "C" gives "A/" then "A/B/" then "A/B/C".
        /// </summary>
        private string GetLocationOfDevice(int? id, ClientControllerManager dbController)
        {
            string location = null;
            Domain.Client.Tree test = dbController.TreeControllers.GetTreeById(id);
            if (test.ParentId == null)
            {
                location = test.ShortName + "/";
            }
            else
            {
                location = GetLocationOfDevice(test.ParentId, dbController);
                if (test.Type == 2)
                {
                    location = location + test.ShortName;
                }
                else
                    location = location + test.ShortName + "/";
            }
            return location;
        }

        /// <summary>
        /// Return objects for binding needs
        /// </summary>
        /// <param name="itemNode"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        private object PrepareData(Tree itemNode, BitmapImage code)
        {
            // Binding data is built with a separate connection from Generate's; the anonymous
            // object exposes Location, Code (the label image) and Name to the view.
            using (DatabaseConnection dbConnection = new DatabaseConnection())
            {
                ClientControllerManager dbController = dbConnection.DbClient.ClientControllerManager;
                return new
                {
                    Location = GetLocationOfDevice(itemNode.Id, ref dbController),
                    Code = code,
                    Name = itemNode.Name
                };
            }
        }

        /// <summary>
        /// QR Generator setting
        /// </summary>
        /// <param name="barCodeText"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap QRGenerator(string barCodeText, float size)
        {
            // Builds a QR image at module size X = Y = size with no text, then crops it.
            settings = new BarcodeSettings();
            settings.Type = BarCodeType.QRCode;
            settings.Data2D = barCodeText;
            settings.Data = barCodeText;
            this.settings.X = size;
            this.settings.Y = size;
            this.settings.ShowText = false;
            BarCodeGenerator generator = new BarCodeGenerator(settings);
            System.Drawing.Image img = generator.GenerateImage();
            Bitmap myBitmap = new Bitmap(img);
            Rectangle rect;
            // Both branches crop the same way: the image is redrawn 40 pixels higher on a canvas
            // of the same size, removing the top 40 rows and leaving the bottom 40 rows blank.
            if (size < 0.6)
            {
                rect = new Rectangle(0,
                    40,
                    img.Width,
                    img.Height);
                Bitmap target = new Bitmap(rect.Width, rect.Height);
                using (Graphics g = Graphics.FromImage(target))
                {
                    g.DrawImage(myBitmap, -rect.X, -rect.Y);
                }
                return target;
            }
            else
            {
                rect = new Rectangle(0,
                    40,
                    img.Width,
                    img.Height);
                Bitmap target = new Bitmap(rect.Width, rect.Height);
                using (Graphics g = Graphics.FromImage(target))
                {
                    g.DrawImage(myBitmap, -rect.X, -rect.Y);
                }
                return target;
            }
        }

        /// <summary>
        /// Barcode setting
        /// </summary>
        /// <param name="barCodeText"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap BarCodeGenerator(string barCodeText, float size)
        {
            // Builds a Code 128 image with no text, then removes the top 12 rows by redrawing it
            // 12 pixels higher on a same-size canvas; the bottom 12 rows stay blank.
            settings = new BarcodeSettings();
            settings.Type = BarCodeType.Code128;
            settings.Data = barCodeText;
            this.settings.X = size;
            this.settings.Y = size;
            this.settings.ShowTextOnBottom = false;
            this.settings.ShowText = false;
            BarCodeGenerator generator = new BarCodeGenerator(settings);
            System.Drawing.Image img = generator.GenerateImage();
            Bitmap myBitmap = new Bitmap(img);
            Rectangle rect = new Rectangle(0,
                12,
                img.Width,
                img.Height);
            Bitmap target = new Bitmap(rect.Width, rect.Height);
            using (Graphics g = Graphics.FromImage(target))
            {
                g.DrawImage(myBitmap, -rect.X, -rect.Y);
            }

            return target;
        }

        /// <summary>
        /// Sends an already generated document to a printer page by page. It returns false on every
        /// path, whether the pages were sent or an exception was logged.
        /// </summary>
        public bool Print(FixedDocument document, PrinterCoreSetting printerCoreSetting, PrintLabelAndBarcodeModel printLabelAndBarcodeModel)
        {

            try
            {
                //// If sato printer substitute printer driver and program
                if (printLabelAndBarcodeModel.SelectedPrinter != null && printLabelAndBarcodeModel.SelectedPrinter.Name.Contains("CG208"))
                {
                    SATOEngine.RawDocument rawDocument = new SATOEngine.RawDocument(printLabelAndBarcodeModel.SelectedPrinter.Name);
                    var index = 0;
                    foreach (PageContent page in document.Pages)
                    {
                        // Renders the page's root visual at its laid-out actual size and 96 DPI; a
                        // page that has not been laid out would give a zero-sized bitmap.
                        var renderBitmap = new RenderTargetBitmap((int)page.Child.ActualWidth, (int)page.Child.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                        renderBitmap.Render(page.Child);

                        var bitmapEncoder = new PngBitmapEncoder();
                        bitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                        // Temp path is normalised to end with a backslash before the file name is
                        // appended.
                        string destFileName = Path.GetTempPath();
                        if (!destFileName.EndsWith("\\"))
                            destFileName += "\\";
                        // File names depend only on the page index, so each print run overwrites
                        // the files of the previous one.
                        destFileName = destFileName + ((int)index).ToString() + "raw_page.bmp";
                        FilePathTool.SetAttributeForFile(destFileName);
                        var fileStream = new FileStream(destFileName, FileMode.Create, FileAccess.ReadWrite);
                        bitmapEncoder.Save(fileStream);
                        fileStream.Dispose();
                        // Each page is sent as its own raw document, with the bitmap placed at
                        // offsets 0 and 35.
                        rawDocument.BeginDocument();
                        rawDocument.SendBitMap(destFileName, 0, 35);
                        rawDocument.EndDocument();
                        index++;
                    }
                    return false;
                }

                //// If not sato
                string printer = string.Empty;

                // The other path reads the template file path from the settings, not a printer
                // name.
                printer = printerCoreSetting.TemplatePath;

                for (var pageNumber = 0; pageNumber < document.Pages.Count; ++pageNumber)
                {
                    // Pages are taken from the paginator here, so the rendered size is the
                    // paginator's page size, not the child's actual size.
                    DocumentPage fixedPage = document.DocumentPaginator.GetPage(pageNumber);

                    var renderBitmap = new RenderTargetBitmap((int)fixedPage.Size.Width,
                        (int)fixedPage.Size.Height,
                        96d,
                        96d,
                        PixelFormats.Default);

                    renderBitmap.Render(fixedPage.Visual);

                    var bitmapEncoder = new PngBitmapEncoder();
                    bitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                    string destFileName = Path.GetTempPath();
                    if (!destFileName.EndsWith("\\"))
                        destFileName += "\\";
                    // A "2" in the name keeps these files apart from the raw-engine files for the
                    // same index.
                    destFileName = destFileName + ((int)pageNumber).ToString() + "2raw_page.bmp";
                    FilePathTool.SetAttributeForFile(destFileName);
                    var fileStream = new FileStream(destFileName, FileMode.Create, FileAccess.Write);
                    bitmapEncoder.Save(fileStream);
                    fileStream.Close();


                    // The template is reopened for every page; the rendered file is loaded into
                    // its "Obraz2" object before printing.
                    bpac.Document btxt = new bpac.Document();
                    btxt.Open(printer);
                    bpac.IObject objText = btxt.GetObject("");
                    bpac.IObject objImage = btxt.GetObject("Obraz2");
                    objImage.SetData(0, destFileName, 4);

                    // Prints one copy of each page with auto-cut and quality options, then closes
                    // the template.
                    btxt.StartPrint("", bpac.PrintOptionConstants.bpoAutoCut | bpac.PrintOptionConstants.bpoQuality);
                    btxt.PrintOut(1, bpac.PrintOptionConstants.bpoAutoCut | bpac.PrintOptionConstants.bpoQuality);
                    btxt.EndPrint();
                    btxt.Close();
                }

            }
            catch (Exception ex)
            {
                // Any failure in either path is logged and swallowed, so printing stops at the
                // failing page.
                Logger.LogError(ex, Path.GetTempPath(), true);
            }

            return false;
        }
    }
}
