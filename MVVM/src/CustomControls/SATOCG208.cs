using System.Collections.Generic;
using System.Printing;
using System.Windows;

namespace MVVM.CustomControls
{
    /// <summary>
    /// The SATO CG208 label printer: one 50 x 30 mm label, laid out as it is printed. Its pages go to the
    /// printer as bitmaps through SATOEngine, so it needs no template.
    /// </summary>
    public class SATOCG208 : MVVM.Print.PrinterCoreSetting
    {
        public override List<int> AvaiablePaperWidth
        {
            get { return new List<int>() { 50 }; }
        }

        public override Size GetPaperSize
        {
            get { return new Size(189, 113); }
        }

        public override PageOrientation DocumentOrientation
        {
            get { return PageOrientation.Landscape; }
        }

        public override Thickness GetRequiredMargin
        {
            get { return new Thickness(0); }
        }

        public override PageMediaSizeName PaperType
        {
            get { return PageMediaSizeName.BusinessCard; }
        }

        public override bool RequireCoordinatesSwap
        {
            get { return false; }
        }
    }
}
