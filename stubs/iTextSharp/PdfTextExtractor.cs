// Stands in for iTextSharp's PdfTextExtractor (iTextSharp.text.pdf.parser), handing on to PdfPig.
// Like iTextSharp's default (location) strategy, the text of a page is given line by line from the
// top of the page down, each line read left to right, lines joined by "\n", and a space put where
// two pieces of text on a line stand apart.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            Page page = reader.Document.GetPage(pageNumber);

            // Letters on one line share a baseline; a baseline that differs by less than a third
            // of the font size is taken as the same line.
            List<List<Letter>> lines = new List<List<Letter>>();
            foreach (Letter letter in page.Letters.OrderByDescending(x => x.StartBaseLine.Y))
            {
                List<Letter> line = lines.LastOrDefault();
                double tolerance = Math.Max(letter.PointSize, 1) / 3;
                if (line == null || Math.Abs(line[0].StartBaseLine.Y - letter.StartBaseLine.Y) > tolerance)
                {
                    line = new List<Letter>();
                    lines.Add(line);
                }
                line.Add(letter);
            }

            StringBuilder text = new StringBuilder();
            foreach (List<Letter> line in lines)
            {
                if (text.Length > 0)
                {
                    text.Append('\n');
                }
                Letter previous = null;
                foreach (Letter letter in line.OrderBy(x => x.StartBaseLine.X))
                {
                    // A gap wider than about half a space between two letters is a word break.
                    if (previous != null
                        && !string.IsNullOrWhiteSpace(previous.Value)
                        && !string.IsNullOrWhiteSpace(letter.Value)
                        && letter.StartBaseLine.X - previous.EndBaseLine.X > Math.Max(previous.PointSize, 1) * 0.12)
                    {
                        text.Append(' ');
                    }
                    text.Append(letter.Value);
                    previous = letter;
                }
            }
            return text.ToString();
        }
    }
}
