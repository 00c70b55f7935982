/*
 * Supplies PrinterCoreSetting with layout values for two tape widths, 29 and 62, chosen by the
 * constructor argument. The two widths differ in paper size, margin and coordinate swap, but both
 * use portrait orientation and the BusinessCard media name. GetTemplatePath picks the matching
 * embedded template and writes it to a fixed temp file. Setters forward to the base, while getters
 * compute their values from the stored width.
 */
using MVVM.Print;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Printing;
using System.Reflection;

namespace MVVM.CustomControls
{
    public class BrotherQL720NWl : MVVM.Print.PrinterCoreSetting
    {
        private int _selectedPaperSize;
        public BrotherQL720NWl(int SelectedPaperSize)
        {
            _selectedPaperSize = SelectedPaperSize;
        }

        public override List<int> AvaiablePaperWidth
        {
            get
            {
                // A new list is built on each read, so changes made to the returned list are lost,
                // and a value passed to the setter is never returned here.
                return new List<int>() {29,62 };
            }
            set => base.AvaiablePaperWidth = value;
        }

        public override Size GetPaperSize
        {
            get 
            {
                Size p = new Size();
                switch (_selectedPaperSize)
                {
                    case 29:
                        // Width 29 gives a wide 341 by 110 page and width 62 a tall 150 by 234
                        // page; other widths yield 0 by 0.
                        p = new Size(341, 110);
                        break;
                    case 62:
                        p = new Size(150, 234);
                        break;
                }
                return p;
            }
            set => base.GetPaperSize = value;
        }

        public override PageOrientation DocumentOrientation
        {
            get
            {
                switch (_selectedPaperSize)
                {
                    case 29:
                        return PageOrientation.Portrait;
                    case 62:
                        return PageOrientation.Portrait;
                    default:
                        return PageOrientation.Unknown;
                }

            }
            set => base.DocumentOrientation = value;
        }

        public override Thickness GetRequiredMargin
        {
            get
            {
                Thickness p = new Thickness();
                switch (_selectedPaperSize)
                {
                    case 29:
                        p = new Thickness(20, 5, 0, 0);
                        break;
                    case 62:
                        p = new Thickness(-45, 65, 0, 0);
                        break;
                }
                return p;
            }
            set => base.GetRequiredMargin = value;
        }

        public override PageMediaSizeName PaperType
        {
            get { return PageMediaSizeName.BusinessCard; }
            set => base.PaperType = value;
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                // Only 29 turns the swap off; 62 and unknown widths both return true.
                switch (_selectedPaperSize)
                {
                    case 29:
                        return false;
                    case 62:
                        return true;
                    default:
                        return true;
                }
            }
            set => base.RequireCoordinatesSwap = value;
        }

        protected override string GetTemplatePath()
        {
            string resourceTemplateName = "MVVM.Print.BrotherQL720NW_62mm.lbx";
            string templateName = Path.GetTempPath();
            if (!templateName.EndsWith("\\"))
                templateName += "\\";
            // Any width other than 29, including unlisted ones, uses the 62mm resource and the
            // 62_QL.lbx file, so the file name always matches the resource copied into it.
            if (_selectedPaperSize == 29)
            {
                resourceTemplateName = "MVVM.Print.BrotherQL720NW_29mm.lbx";
                templateName += "29_QL.lbx";
            }
            else
            {
                templateName += "62_QL.lbx";
            }
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceTemplateName))
            {
                // FileMode.Create truncates an existing file, so repeated calls for the same width
                // rewrite the same temp file.
                using (Stream fileStream = new FileStream(templateName, FileMode.Create))
                {
                    resourceStream.CopyTo(fileStream);
                }
            }
            return templateName;
        }
    }
}
