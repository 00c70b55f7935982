using MVVM.CustomControls;
using System;

namespace MVVM.Interfaces
{
    /// <summary>
    /// A report that the print window (PrintModel) previews, prints, saves as PDF or sets the page for.
    /// </summary>
    public interface IPrintRaport
    {
        PrintSettingExtension printSettingExtension { get; set; }
        bool ShowPrintPreView();
        bool Print();
        void PrintToPDF();
        bool PageSetting();
        void PreviewNextPage(object sender, EventArgs e);
    }
}
