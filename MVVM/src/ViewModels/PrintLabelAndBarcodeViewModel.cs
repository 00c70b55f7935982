/*
 * Drives the label or barcode window through a model built from the element currently selected in
 * the tree. The ILabelBarcode it is given decides whether the code option is shown, and it is
 * passed to both generation and printing. Printing is switched on only in Generate, after the
 * output has been built from the CheckedCode choice.
 */
using Helpers;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.Print;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The label or barcode window: pick the printer and the paper width, preview the labels of the
    /// selected element, print them.
    /// </summary>
    public class PrintLabelAndBarcodeViewModel : ObservableObject
    {
        public PrintLabelAndBarcodeModel _printLabelAndBarcodeModel;
        private readonly ILabelBarcode _labelBarcode;

        public PrintLabelAndBarcodeViewModel(MainWindowModel mainWindowModel, ILabelBarcode labelBarcode)
        {
            _labelBarcode = labelBarcode;
            _printLabelAndBarcodeModel = new PrintLabelAndBarcodeModel(mainWindowModel.GetObserverTreeSelected.GetTreeSelected);
            // CodeVisible is true only for a Barcode; a Label or any other ILabelBarcode hides the
            // code option.
            _printLabelAndBarcodeModel.CodeVisible = labelBarcode is Barcode;
            _printLabelAndBarcodeModel.GenerateVisibile = true;

            GenerateCommand = new RelayCommand<object>(o => Generate());
            // The model is also handed to its own Print as the second argument.
            PrintCommand = new RelayCommand<object>(o => _printLabelAndBarcodeModel.Print(_labelBarcode, _printLabelAndBarcodeModel));
            CloseCommand = new RelayCommand<object>(o => _printLabelAndBarcodeModel.Close());
        }

        public PrintLabelAndBarcodeModel Model => _printLabelAndBarcodeModel;

        public ICommand GenerateCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand CloseCommand { get; }

        private void Generate()
        {
            _printLabelAndBarcodeModel.Generate(_labelBarcode, _printLabelAndBarcodeModel.CheckedCode);
            // This is set only after Generate returns without throwing, so a failed generation
            // does not switch printing on.
            _printLabelAndBarcodeModel.PrintVisibile = true;
        }
    }
}
