/*
 * Prepares and prints labels or barcodes for a selected tree entry on a few supported label
 * printers. When the model is built it lists the online print queues whose names match known
 * models. Choosing a printer selects that model's layout settings and offers its paper widths.
 * Generate rebuilds the layout with the current paper width before asking the ILabelBarcode
 * implementation for a FixedDocument. Print then sends that stored Document with the same
 * settings.
 */
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using MVVM.CustomControls;
using MVVM.Interfaces;
using MVVM.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Forms;

namespace MVVM.Models
{
    public class PrintLabelAndBarcodeModel : ObservableObject
    {
        private FixedDocument _document;
        private Tree _treeSelected;
        private List<PrintQueue> _availablePrinter;
        private PrintQueue _selectedPrinter;
        private List<int> _paperWidth;
        private int _selectedPaperWidth;
        private PrinterCoreSetting _printerCoreSetting;
        private bool _checkedCode;
        private bool _generateVisibile;
        private bool _printVisibile;
        private bool _codeVisible;
        public PrintLabelAndBarcodeModel(Tree treeSelected)
        {
            _treeSelected = treeSelected;
            PrepareView();
        }

        #region -   Public Properites   -
        public bool CodeVisible { get => _codeVisible; set => SetProperty(ref _codeVisible, value); }
        public bool CheckedCode { get => _checkedCode; set => SetProperty(ref _checkedCode, value); }
        public bool GenerateVisibile { get => _generateVisibile; set => SetProperty(ref _generateVisibile, value); }
        public bool PrintVisibile { get => _printVisibile; set => SetProperty(ref _printVisibile, value); }
        public FixedDocument Document { get => _document; set => SetProperty(ref _document, value); }
        public List<PrintQueue> AvailablePrinter { get => _availablePrinter; private set => SetProperty(ref _availablePrinter, value); }
        public PrintQueue SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                SetProperty(ref _selectedPrinter, value);
                // Selecting a printer immediately swaps the layout and replaces PaperWidth with
                // that printer's widths.
                ChoosePrinter();
            }
        }
        public List<int> PaperWidth { get => _paperWidth; set => SetProperty(ref _paperWidth, value); }
        public int SelectedPaperWidth { get => _selectedPaperWidth; set { SetProperty(ref _selectedPaperWidth, value); } }
        #endregion

        #region -   Public Methods   -
        public FixedDocument Generate(ILabelBarcode labelBarcode, bool checkCode)
        {
            // The WinForms wait cursor is shown while the document is built and reset afterwards.
            Cursor.Current = Cursors.WaitCursor;
            // Called again here so that a paper width picked after the printer is passed into a
            // fresh layout object.
            ChoosePrinter();
            Document = labelBarcode.Generate(_printerCoreSetting, SelectedPrinter, _treeSelected, checkCode);
            Cursor.Current = Cursors.Default;

            return Document;
        }
        /// <summary>
        /// Uses the Document from the last Generate call together with its printer settings, so
        /// Generate must run first.
        /// </summary>
        public void Print(ILabelBarcode labelBarcode, PrintLabelAndBarcodeModel printLabelAndBarcodeModel)
        {
            labelBarcode.Print(Document, _printerCoreSetting, printLabelAndBarcodeModel);
        }
        public void Close()
        {
            ((WindowExtensions)this).OnClosedWindow();
        }
        #endregion

        #region -   Private Methods   -
        private void PrepareView()
        {
            PrintServer print = new PrintServer();
            // Only queues whose name contains one of the supported model strings and that are not
            // offline are offered.
            AvailablePrinter = print.GetPrintQueues().Where(p => (p.Name.Contains("720NW") || p.Name.Contains("820NWB") || p.Name.Contains("9700") || p.Name.Contains("CG208")) && !p.IsOffline).ToList();
        }
        /// <summary>
        /// Matching uses the queue's full name and runs in order, so the first matching substring
        /// wins. When no substring matches, the previous _printerCoreSetting is kept.
        /// </summary>
        private void ChoosePrinter()
        {
            string printerType = SelectedPrinter.FullName;
            if (printerType.Contains("720NW"))
            {
                PrepareLayout(new BrotherQL720NWl(SelectedPaperWidth));
            }
            else if (printerType.Contains("NWB"))
            {
                PrepareLayout(new BrotherQL820NWB(SelectedPaperWidth));
            }
            else if (printerType.Contains("9700"))
            {
                PrepareLayout(new BrotherPT9700PC(SelectedPaperWidth));
            }
            else if (printerType.Contains("CG2"))
            {
                // This model is built without a paper width argument, unlike the other three.
                PrepareLayout(new SATOCG208());
            }
        }
        /// <summary>
        /// Stores the layout used by Generate and Print and exposes its paper widths for selection.
        /// </summary>
        public bool PrepareLayout(PrinterCoreSetting printCoreSetting)
        {
            _printerCoreSetting = printCoreSetting;
            PaperWidth = printCoreSetting.AvaiablePaperWidth;
            return false;
        }
        #endregion
    }
}
