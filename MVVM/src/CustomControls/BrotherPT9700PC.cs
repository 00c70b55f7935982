/*
 * Supplies PrinterCoreSetting with print layout values for one Brother label printer, keyed by the
 * tape width passed to the constructor: paper size, margin, orientation, media name and whether
 * coordinates are swapped. Only width 12 is offered, and unmatched widths get an empty Size and
 * Thickness. GetTemplatePath copies the embedded label template to the temp folder and returns
 * that path. The overridden setters write to the base property, but the getters here compute their
 * values from _selectedPaperSize and never read the base value back.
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
    public class BrotherPT9700PC : MVVM.Print.PrinterCoreSetting
    {
        private int _selectedPaperSize;
        /// <summary>
        /// The width is only stored. Nothing checks it against AvaiablePaperWidth, so an unlisted
        /// value falls through to the default branches below.
        /// </summary>
        public BrotherPT9700PC(int SelectedPaperSize)
        {
            _selectedPaperSize = SelectedPaperSize;
        }

        public override List<int> AvaiablePaperWidth
        {
            get
            {
                return new List<int>() { 12};
            }
            set => base.AvaiablePaperWidth = value;
        }

        public override Size GetPaperSize
        {
            get
            {
                // Width 12 gives a Size of 12 by 100. Any other width returns the default Size of
                // 0 by 0.
                Size p = new Size();
                switch (_selectedPaperSize)
                {
                    case 12:
                        p = new Size(12, 100);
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
                    case 12:
                        return PageOrientation.Portrait;
                    case 62:
                        return PageOrientation.Landscape;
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
                    case 12:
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
                // Every branch returns true, so this printer swaps coordinates for any width.
                switch (_selectedPaperSize)
                {
                    case 12:
                        return true;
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
            string resourceTemplateName = "MVVM.Print.BrotherPT9700PC_12mm.lbx";
            // Builds the target path as the temp folder plus a fixed file name, adding a backslash
            // if GetTempPath lacks one. For example, C:\Temp becomes C:\Temp\12_PT.lbx.
            string templateName = Path.GetTempPath();
            if (!templateName.EndsWith("\\"))
                templateName += "\\";
            templateName += "12_PT.lbx";
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceTemplateName))
            {
                // FileMode.Create overwrites a template left by an earlier call, so each call
                // rewrites the file from the embedded resource. If the resource name matches no
                // embedded resource, the stream is null and CopyTo throws.
                using (Stream fileStream = new FileStream(templateName, FileMode.Create))
                {
                    resourceStream.CopyTo(fileStream);
                }
            }
            return templateName;
        }
    }
}
