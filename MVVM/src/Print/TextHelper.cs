/*
 * Splits text into lines for drawing. Each newline-separated paragraph is filled word by word, and
 * a line is closed as soon as adding the next word would make its measured width in the font
 * exceed the given width.
 */
using System.Collections.Generic;
using System.Drawing;

namespace MVVM.Print
{
    /// <summary>
    /// Breaks a text into lines that fit a width when drawn in a font.
    /// </summary>
    public static class TextHelper
    {
        public static List<string> WrapText(string text, float width, Font font)
        {
            List<string> lines = new List<string>();
            // The 1x1 bitmap only supplies a Graphics to measure strings with; nothing is drawn on
            // it.
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                foreach (string paragraph in (text ?? "").Split('\n'))
                {
                    string line = "";
                    foreach (string word in paragraph.Split(' '))
                    {
                        string next = line == "" ? word : line + " " + word;
                        // The line != "" test keeps a word that is wider than width on a line of
                        // its own instead of adding an empty line first. For example, with width
                        // 50 and a word measuring 80, that word still becomes one line.
                        if (line != "" && graphics.MeasureString(next, font).Width > width)
                        {
                            lines.Add(line);
                            next = word;
                        }
                        line = next;
                    }
                    // The last line of every paragraph is added, so an empty paragraph (two
                    // newlines in a row) or null text yields one empty string.
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}
