/*
 * Draws the reports page by page on bitmaps and records the texts they put in their cells, so that
 * tests can check a report's content and paging without a printer or a preview window. Each report
 * subclass overrides the base class's draw hooks to add every text to Texts before drawing it, and
 * returns null for the logo. The subclasses' ShowPrintPreView implementations call Draw. Draw
 * creates a PrintDocument and places it in the base report's private pdoc field, then calls its
 * private Pdoc_PrintPage handler once per page. PatReport2 also calls Place after each text, which
 * records its page and bottom edge.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Domain.Settings;
using MVVM.Interfaces;
using MVVM.Print;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Tests.Print
{
    /// <summary>
    /// Draws a report's pages as its preview does: the report's own page handler is called on an A4
    /// bitmap page after page while it asks for more pages.
    /// </summary>
    public static class ReportPages
    {
        /// <summary>
        /// Private fields and methods are looked up on the base report type, where they are
        /// declared, because reflection on the subclass type would not find them.
        /// </summary>
        private const BindingFlags Instance = BindingFlags.NonPublic | BindingFlags.Instance;
        private const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>The texts the reports put in their cells, in drawing order.</summary>
        public static readonly List<string> Texts = new List<string>();

        /// <summary>The page and the bottom of each visible text of PAT II, in drawing order.</summary>
        public static readonly List<(string Text, int Page, float Bottom)> Placed = new List<(string, int, float)>();
        /// <summary>
        /// The page being drawn, numbered from 1. It is set before each handler call so that Place
        /// tags texts with the right page.
        /// </summary>
        private static int _page;

        public static int Draw(object report, Type reportType)
        {
            var document = new PrintDocument();
            // The report prints through its private pdoc field, so it gets the same document that
            // is passed to the handler below.
            reportType.GetField("pdoc", Instance).SetValue(report, document);
            var handler = (PrintPageEventHandler)Delegate.CreateDelegate(typeof(PrintPageEventHandler), report, reportType.GetMethod("Pdoc_PrintPage", Instance));
            PageSettings page = A4();
            int pages = 0;
            bool more;
            do
            {
                // 827 × 1169 is A4 in hundredths of an inch. The margin bounds below subtract the
                // 100-unit margins on each side, giving 827 − 200 = 627 and 1169 − 200 = 969.
                using (var bitmap = new Bitmap(827, 1169))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    var args = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), page);
                    _page = pages + 1;
                    handler(document, args);
                    more = args.HasMorePages;
                    pages++;
                }
            } while (more && pages < 50);
            return pages;
        }

        /// <summary>
        /// An A4 page with one-inch margins as a printer gives it. Mono answers page settings only for
        /// an installed printer, so one is registered in its printing services first.
        /// </summary>
        private static PageSettings A4()
        {
            var printer = new PrinterSettings();
            // The type only exists in Mono's System.Drawing. Elsewhere it is null and the printer
            // registration is skipped.
            Type unix = typeof(PrinterSettings).Assembly.GetType("System.Drawing.Printing.PrintingServicesUnix");
            if (unix != null)
            {
                // The static constructor is run first so that it cannot later overwrite the fields
                // set here.
                RuntimeHelpers.RunClassConstructor(unix.TypeHandle);
                unix.GetField("cups_installed", Static).SetValue(null, true);
                ((Hashtable)unix.GetField("installed_printers", Static).GetValue(null))["Test printer"] = "Test printer";
                typeof(PrinterSettings).GetField("printer_name", Instance).SetValue(printer, "Test printer");
            }
            var page = new PageSettings(printer) { Landscape = false, Margins = new Margins(100, 100, 100, 100), PaperSize = new PaperSize("A4", 827, 1169) };
            // The ?. operator skips this when the runtime has no such field. Otherwise the
            // printable area becomes the whole page.
            typeof(PageSettings).GetField("printableArea", Instance)?.SetValue(page, new RectangleF(0, 0, 827, 1169));
            return page;
        }

        /// <summary>Records a PAT II text where it is seen on the page.</summary>
        public static void Place(Graphics graphics, string text, float bottom)
        {
            // A text is only recorded when some of it is inside the clip region. Y is the value
            // the base draw method wrote back through ref, so it is the bottom edge of that text.
            if (!graphics.IsVisibleClipEmpty)
                Placed.Add((text, _page, bottom));
        }

        /// <summary>The text drawn right after the first label that follows the heading.</summary>
        public static string After(string heading, string label)
        {
            // If the heading is missing, start is -1, and the IndexOf call below throws. If the
            // label is missing after the heading, the index is −1 + 1 = 0, so the first recorded
            // text is returned.
            int start = Texts.IndexOf(heading);
            return Texts[Texts.IndexOf(label, start) + 1];
        }
    }

    // The reports as the print window gets them; their preview draws the pages here, and their cell
    // texts are recorded. The logo is left out (it is read as a WPF picture).
    public class GeneralReport : GeneralRaport, IPrintRaport
    {
        /// <summary>
        /// The number of pages the last Draw produced.
        /// </summary>
        public int Pages;
        protected override Image PrintLogo() => null;
        protected override bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, bool isBoldFont = false)
        {
            // Recorded before the base draws the text, so Texts follows drawing order even for
            // cells that end up off the page.
            ReportPages.Texts.Add(text);
            return base.DrawStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, isBoldFont);
        }
        protected override bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawMainStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, rectangleColorFill, isBold);
        }
        bool IPrintRaport.ShowPrintPreView()
        {
            Pages = ReportPages.Draw(this, typeof(GeneralRaport));
            // After drawing, the base class's numbering fields are set back to 0 and 1.
            correctNumber = 0;
            currentRaportNumber = 1;
            return false;
        }
        /// <summary>What Print does once the printer dialog is confirmed.</summary>
        bool IPrintRaport.Print()
        {
            Pages = ReportPages.Draw(this, typeof(GeneralRaport));
            // Unlike the preview, printing also stores the report number under
            // NumberGeneralReport.
            SaveRaportNumber(SETTING_TYPES.NumberGeneralReport);
            return false;
        }
    }

    public class DetailReport : DetailRaport, IPrintRaport
    {
        /// <summary>
        /// The number of pages the last Draw produced.
        /// </summary>
        public int Pages;
        protected override Image PrintLogo() => null;
        protected override bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, bool isBoldFont = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, isBoldFont);
        }
        protected override bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawMainStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, rectangleColorFill, isBold);
        }
        bool IPrintRaport.ShowPrintPreView()
        {
            // The base type is passed because its pdoc field and Pdoc_PrintPage handler are
            // private to DetailRaport.
            Pages = ReportPages.Draw(this, typeof(DetailRaport));
            return false;
        }
    }

    public class PatReport : PatRaport, IPrintRaport
    {
        /// <summary>
        /// The number of pages the last Draw produced.
        /// </summary>
        public int Pages;
        protected override Image PrintLogo() => null;
        protected override bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, bool isBoldFont = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, isBoldFont);
        }
        protected override bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawMainStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, rectangleColorFill, isBold);
        }
        bool IPrintRaport.ShowPrintPreView()
        {
            Pages = ReportPages.Draw(this, typeof(PatRaport));
            return false;
        }
    }

    internal class PatReport2 : PATRaport2, IPrintRaport
    {
        /// <summary>
        /// The number of pages the last Draw produced.
        /// </summary>
        public int Pages;
        protected override Image PrintLogo() => null;
        protected override bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, bool isBoldFont = false)
        {
            ReportPages.Texts.Add(text);
            // The base method is called first so that y holds the bottom edge after drawing when
            // Place records it.
            bool drawn = base.DrawStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, isBoldFont);
            ReportPages.Place(graphics, text, y);
            return drawn;
        }
        protected override bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            ReportPages.Texts.Add(text);
            bool drawn = base.DrawMainStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, rectangleColorFill, isBold);
            ReportPages.Place(graphics, text, y);
            return drawn;
        }
        bool IPrintRaport.ShowPrintPreView()
        {
            Pages = ReportPages.Draw(this, typeof(PATRaport2));
            return false;
        }
    }

    public class SummaryReport : SummaryRaport, IPrintRaport
    {
        /// <summary>
        /// The number of pages the last Draw produced.
        /// </summary>
        public int Pages;
        protected override Image PrintLogo() => null;
        protected override bool DrawStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, bool isBoldFont = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, isBoldFont);
        }
        protected override bool DrawMainStringInRectangle(ref Graphics graphics, string text, float x, ref float y, int size, float enter, bool inCenter = false, Brush rectangleColorFill = null, bool isBold = false)
        {
            ReportPages.Texts.Add(text);
            return base.DrawMainStringInRectangle(ref graphics, text, x, ref y, size, enter, inCenter, rectangleColorFill, isBold);
        }
        bool IPrintRaport.ShowPrintPreView()
        {
            // Like the other reports, the preview returns false after the pages are drawn here.
            Pages = ReportPages.Draw(this, typeof(SummaryRaport));
            return false;
        }
    }
}
