/*
 * Gives PrinterCoreSetting the same 29 and 62 layout values as the QL720NW settings and reuses
 * that model's embedded templates. It overrides only the getters, so assignments go to the base
 * setters while reads return the values computed here. Its GetTemplatePath prepares the target
 * file with FilePathTool before overwriting it, and it logs failures instead of throwing.
 */
using MVVM.Print;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Printing;
using System.Reflection;
using Helpers;

namespace MVVM.CustomControls
{
    public class BrotherQL820NWB : MVVM.Print.PrinterCoreSetting
    {
        private int _selectedPaperSize;
        public BrotherQL820NWB(int SelectedPaperSize)
        {
            _selectedPaperSize = SelectedPaperSize;
        }

        public override List<int> AvaiablePaperWidth
        {
            get
            {
                return new List<int>() { 29, 62 };
            }
        }
        public override Size GetPaperSize
        {
            get
            {
                Size p = new Size();
                switch (_selectedPaperSize)
                {
                    case 29:
                        p = new Size(341, 110);
                        break;
                    case 62:
                        p = new Size(150, 234);
                        break;
                }
                return p;
            }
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
        }

        public override PageMediaSizeName PaperType
        {
            get { return PageMediaSizeName.BusinessCard; }
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                // Width 29 turns the coordinate swap off; 62 and any other width turn it on.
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
        }

        protected override string GetTemplatePath()
        {
            // The path starts empty, so a failure before the temp path is read returns an empty
            // string. A later failure returns the path built so far, which may name a file that
            // was never written.
            string templateName = string.Empty;
            try
            {
                // The resource names are those of the QL720NW templates: 29 selects the 29mm one,
                // and every other width selects the 62mm one.
                string resourceTemplateName = "MVVM.Print.BrotherQL720NW_62mm.lbx";
                templateName = Path.GetTempPath();
                if (!templateName.EndsWith("\\"))
                    templateName += "\\";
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
                    // Called on the target path after the resource stream is opened and before
                    // FileStream creates or truncates the file.
                    FilePathTool.SetAttributeForFile(templateName);
                    using (Stream fileStream = new FileStream(templateName, FileMode.Create))
                    {
                        resourceStream.CopyTo(fileStream);
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged together with the temp folder path and is not rethrown,
                // so callers must cope with an empty or unwritten path.
                Logger.LogError(e, Path.GetTempPath());
            }
            return templateName;
        }
    }
}
