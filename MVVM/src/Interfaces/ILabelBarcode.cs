using Domain.Client;
using MVVM.Models;
using MVVM.Print;
using System.Printing;
using System.Windows.Documents;

namespace MVVM.Interfaces
{
    /// <summary>
    /// A label or barcode layout that PrintLabelAndBarcodeModel previews and prints on a label printer.
    /// </summary>
    public interface ILabelBarcode
    {
        FixedDocument Generate(PrinterCoreSetting printerCoreSetting, PrintQueue SelectedPrinter, Tree node, bool barcode);
        bool Print(FixedDocument document, PrinterCoreSetting printerCoreSetting, PrintLabelAndBarcodeModel printLabelAndBarcodeModel);
    }
}
