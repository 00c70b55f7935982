/*
 * Draws the visual-test section of a report as a four-column table: a header row, then the test
 * entries as two name/verdict pairs per row, then an optional comment row spanning the table. The
 * entries come from one delimited string on valueDetails. The shared height value carries the
 * vertical position from row to row and back to the caller, which is told whether the page has
 * filled.
 */
using DataTypes;
using LangDictionary.Properties;
using MVVM.Interfaces;
using System;
using System.Drawing;

namespace MVVM.Print
{
    public partial class PatRaport: PrintMain, IPrintRaport
    {
        /// <summary>
        /// Rysuje obszar z testami wizualnymi
        /// </summary>
        private bool DrawVisualTask(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, dynamic valueDetails)
        {
            // Integer division: with pageWidth 800 and margineLeft 40, each column is 190 wide.
            int columnWidth = (pageWidth - margineLeft) / 4;
            float lengthColumnHeight = height;
            float xLineEnter = margineLeft;
            // lenghtHeight keeps the table's top so the vertical grid lines can later run from it
            // down to the final bottom.
            float lenghtHeight = height;

            // Both control characters act as separators, so names and flags become one flat array;
            // the last three entries are not pairs, and the third from the end holds the comment
            // text.
            dynamic details = valueDetails.Details.Value.Replace('\u0001', '\t').Replace('\u0002', '\t').Split('\t');

            DrawColumnInRow(ref graphics, Resource.Scope, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
            xLineEnter += columnWidth;
            DrawColumnInRow(ref graphics, Resource.Verdict, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
            xLineEnter += columnWidth;
            DrawColumnInRow(ref graphics, Resource.Scope, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
            xLineEnter += columnWidth;
            DrawColumnInRow(ref graphics, Resource.Verdict, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
            xLineEnter += columnWidth;

            // The first data row starts below the header, at the bottom read back through the ref
            // lengthColumnHeight.
            height = lengthColumnHeight;

            graphics.DrawLine(pen, new PointF(margineLeft, lengthColumnHeight), new PointF(pageWidth, lengthColumnHeight)); 
            xLineEnter = margineLeft;
            // Steps over name/flag pairs and stops before the three trailing entries; for seven
            // entries, i takes 0 and 2.
            for (int i = 0; i < details.Length - 3; i += 2)
            {
                // Every second pair begins a new row at the left edge, under the lowest bottom
                // recorded so far.
                if (i % 4 == 0 && i != 0)
                {
                    xLineEnter = margineLeft;
                    height = lengthColumnHeight;
                    graphics.DrawLine(pen, new PointF(margineLeft, lengthColumnHeight), new PointF(pageWidth, lengthColumnHeight));
                }

                DrawColumnInRow(ref graphics, details[i], height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
                xLineEnter += columnWidth;
                // Only the flag "1" prints as positive; any other value prints as negative.
                DrawColumnInRow(ref graphics, details[i + 1] == "1" ? Resource.Positive : Resource.Negative, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
                xLineEnter += columnWidth;
                // When i reaches details.Length - 5 (for seven entries, i = 2), height moves to
                // that row's bottom, because no later row start will update it.
                if (i == details.Length - 5)
                {
                    height = lengthColumnHeight;
                }
            }

            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

            xLineEnter = margineLeft;
            // Vertical lines at the four column starts and at the right edge run from the table
            // top to the current bottom.
            DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);
            xLineEnter += columnWidth;
            DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);
            xLineEnter += columnWidth;
            DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);
            xLineEnter += columnWidth;
            DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);
            xLineEnter += columnWidth;
            DrawVerticalLine(ref graphics, lenghtHeight, pageWidth, height, false);

            if (details.Length > 2 && !string.IsNullOrEmpty(details[details.Length - 3]))
            {
                xLineEnter = margineLeft;
                lengthColumnHeight = height;

                DrawColumnInRow(ref graphics, Resource.Comment, height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
                xLineEnter += columnWidth;
                // The comment text takes the remaining three quarters of the width; columnWidth is
                // set back to a quarter afterwards.
                columnWidth = pageWidth - margineLeft - columnWidth;

                DrawColumnInRow(ref graphics, details[details.Length - 3], height, enter, columnWidth, ref lengthColumnHeight, xLineEnter);
                xLineEnter += columnWidth;
                columnWidth = (pageWidth - margineLeft) / 4;
                xLineEnter = margineLeft;
                height = lengthColumnHeight;

                graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                // The comment row gets its own separators at the left edge, after the label column
                // and at the right edge, again drawn from the table top.
                DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);

                xLineEnter += columnWidth;
                DrawVerticalLine(ref graphics, lenghtHeight, xLineEnter, height, false);

                DrawVerticalLine(ref graphics, lenghtHeight, pageWidth, height, false);
            }

            height = height + enter;
            // Marks the section as drawn; the return value then reports whether the page has run
            // out after the added spacing.
            skipVisualTest = true;

            if(CheckIfEndOfPage(height, pageHeight))
            {
                return true;
            }

            return false;
        }
    }
}
