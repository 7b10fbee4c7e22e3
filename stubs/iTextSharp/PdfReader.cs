// Stands in for iTextSharp's text extraction (iTextSharp.text.pdf.PdfReader and
// iTextSharp.text.pdf.parser.PdfTextExtractor), which is not served here. Only the members that
// Bridetra.Lib.ExtraPdfInvoice calls are given; the PDF is read by PdfPig (UglyToad.PdfPig).
using UglyToad.PdfPig;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// Opens a PDF file for reading; pages are numbered from 1, as in iTextSharp.
    /// </summary>
    public class PdfReader
    {
        internal PdfDocument Document { get; private set; }

        public PdfReader(string filename)
        {
            Document = PdfDocument.Open(filename);
        }

        public int NumberOfPages
        {
            get { return Document.NumberOfPages; }
        }

        public void Close()
        {
            if (Document != null)
            {
                Document.Dispose();
                Document = null;
            }
        }
    }
}
