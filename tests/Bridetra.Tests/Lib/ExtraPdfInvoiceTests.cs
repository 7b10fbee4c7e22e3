using System;
using System.IO;
using Bridetra.Lib;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Bridetra.Tests.Lib
{
    /// <summary>
    /// An invoice PDF is written with PdfPig (DejaVu Sans, for the Vietnamese letters), read back
    /// through ExtraPdfInvoice.PdfToString and taken apart by the field readers. The buyer's
    /// fields are read after the seller's tax code, so the seller's address stands above it.
    /// </summary>
    public class ExtraPdfInvoiceTests
    {
        /// <summary>
        /// File.ReadAllBytes throws if the font is not at this path, so these tests need DejaVu
        /// Sans installed there.
        /// </summary>
        private const string FontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// Writes each string as its own line at size 10, 18 points below the previous one,
        /// starting from the top of the page.
        /// </summary>
        private static string WritePdf(params string[] lines)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddTrueTypeFont(File.ReadAllBytes(FontPath));
            PdfPageBuilder page = builder.AddPage(PageSize.A4);
            double y = 800;
            foreach (string line in lines)
            {
                page.AddText(line, 10, new PdfPoint(40, y), font);
                y -= 18;
            }
            string path = Path.Combine(Path.GetTempPath(), "bridetra_invoice_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        [Fact]
        public void ReadsTheFieldsOfAnInvoicePdf()
        {
            string path = WritePdf(
                "HÓA ĐƠN GIÁ TRỊ GIA TĂNG (VAT INVOICE)",
                "Ký hiệu (Serial): 1C24TAA",
                "Số (No.): 0000123",
                "Ngày (Date) 05 tháng (month) 03 năm (year) 2024",
                "Mã tra cứu hóa đơn (Invoice code): ABC123XYZ",
                "Đơn vị bán hàng (Seller): CÔNG TY TNHH AN BÌNH",
                "Địa chỉ (Address): 1 Phố Huế, Hà Nội",
                "Mã số thuế (Tax code): 0101234567",
                "Tên đơn vị (Company name): CÔNG TY CP HÒA PHÁT",
                "Mã số thuế (Tax code): 0309876543",
                "Địa chỉ (Address): 2 Lê Lợi, TP Hồ Chí Minh",
                "Hình thức thanh toán (Payment method): TM/CK",
                "Cộng tiền hàng (Total amount): 1.000.000",
                "Tiền thuế GTGT (VAT amount): 100.000",
                "Tổng tiền thanh toán (Total payment): 1.100.000",
                "Số tiền viết bằng chữ (Amount in words): Một triệu một trăm nghìn đồng",
                "(Cần kiểm tra, đối chiếu khi lập, giao, nhận hóa đơn)");
            try
            {
                string content = ExtraPdfInvoice.PdfToString(path);

                Assert.Equal("0000123", ExtraPdfInvoice.So_Hoa_Don(content));
                Assert.Equal("1C24TAA", ExtraPdfInvoice.So_Seri(content));
                // The date parts are found with the English words in parentheses in between:
                // 05/03/2024 is 5 March.
                Assert.Equal(new DateTime(2024, 3, 5), ExtraPdfInvoice.Ngay_Hoa_Don(content));
                Assert.Equal("ABC123XYZ", ExtraPdfInvoice.Ma_Tra_Cuu(content));
                Assert.Equal("0101234567", ExtraPdfInvoice.Mst_Nban(content));
                Assert.Equal("CÔNG TY CP HÒA PHÁT", ExtraPdfInvoice.Ten_Nmua(content));
                Assert.Equal("0309876543", ExtraPdfInvoice.Mst_Nmua(content));
                Assert.Equal("2 Lê Lợi, TP Hồ Chí Minh", ExtraPdfInvoice.Dchi_Nmua(content));
                // TM/CK is expanded to its full words.
                Assert.Equal("Tiền mặt / Chuyển khoản", ExtraPdfInvoice.Httt(content));
                // Dots group thousands, so 1.000.000 reads as 1,000,000.
                Assert.Equal(1000000m, ExtraPdfInvoice.Tien_Tthue(content));
                Assert.Equal(100000m, ExtraPdfInvoice.Tien_Thue(content));
                Assert.Equal(1100000m, ExtraPdfInvoice.Tong_Tien(content));
                Assert.Equal("Một triệu một trăm nghìn đồng", ExtraPdfInvoice.Tien_Chu(content));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InvoiceNumberPrintedBelowItsLabelIsTakenFromTheNextLine()
        {
            string path = WritePdf(
                "HÓA ĐƠN GIÁ TRỊ GIA TĂNG",
                "Số (No.):",
                "0000456",
                "Ngày 15 tháng 11 năm 2023");
            try
            {
                string content = ExtraPdfInvoice.PdfToString(path);

                // A label with nothing after it takes its value from the next line.
                Assert.Equal("0000456", ExtraPdfInvoice.So_Hoa_Don(content));
                Assert.Equal(new DateTime(2023, 11, 15), ExtraPdfInvoice.Ngay_Hoa_Don(content));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LabelsWithoutColonAreLeftOutOfTheValue()
        {
            // Plain text with no PDF: the labels carry no colon, and the value still starts after
            // them.
            string content = "Số hóa đơn 0000789\nMST 0101234567";

            Assert.Equal("0000789", ExtraPdfInvoice.So_Hoa_Don(content));
            Assert.Equal("0101234567", ExtraPdfInvoice.Mst_Nban(content));
        }

        [Fact]
        public void MissingFileGivesNoText()
        {
            // A missing file gives an empty string, not an exception.
            Assert.Equal("", ExtraPdfInvoice.PdfToString(Path.Combine(Path.GetTempPath(), "bridetra_none_" + Guid.NewGuid().ToString("N") + ".pdf")));
        }
    }
}
