using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bridetra.DrareTia;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridetra.Tests.DrareTia.Portal
{
    /// <summary>
    /// The tax portal's replies turned into the invoice screen's rows, the related invoices read
    /// from an invoice's details, the reconciliation of kept invoices with the portal's list, and
    /// the invoice XML read into the rows of the invoice report.
    /// </summary>
    public class PortalInvoiceTests
    {
        /// <summary>
        /// One invoice object as the portal sends it. shdon is a bare number, and related is raw
        /// JSON text, "null" by default.
        /// </summary>
        private static string PortalInvoice(string shdon, string related = "null")
        {
            return @"{ ""nbmst"": ""0101234567"", ""nbten"": ""Công ty A"", ""khmshdon"": 1, ""khhdon"": ""C24TAA"", ""shdon"": " + shdon + @",
                       ""tdlap"": ""2024-03-09T17:00:00Z"", ""nmmst"": ""0309876543"", ""nmten"": ""Công ty B"",
                       ""tgtcthue"": 1000000, ""tgtthue"": 100000, ""tgtttbso"": 1100000, ""tthai"": 1, ""ttxly"": 5,
                       ""hdonLquans"": " + related + " }";
        }

        [Fact]
        public void TheListOfThePortalBecomesRowsOfTheInvoiceScreen()
        {
            // The second invoice nests invoice 99 in hdonLquans. That nested invoice must not
            // become a row of its own.
            string json = "{\"datas\":[" + PortalInvoice("123") + "," + PortalInvoice("124", "[" + PortalInvoice("99") + "]") + "],\"total\":2,\"state\":null}";

            // The second argument becomes Loai_Hoa_Don of every row.
            List<Invoice> list = BridetraHttpToThue.JsonToListInvoice(json, 2);

            Assert.Equal(new[] { "123", "124" }, list.Select(x => x.So_Hoa_Don));
            Assert.All(list, x => Assert.Equal(2, x.Loai_Hoa_Don));
            Assert.All(list, x => Assert.Equal("", x.ThongTu));
            Assert.Equal("Hóa đơn mới", list[0].Trang_Thai);
            // 17:00 UTC on 9 March is midnight of 10 March at UTC+7, and the row's date is that
            // day.
            Assert.Equal(new DateTime(2024, 3, 10), list[0].Ngay_Hoa_Don);
            // Each row keeps its own JSON, the one the PDF download is given.
            Assert.Equal("124", (string)JObject.Parse(list[1].JsonInvoice)["shdon"]);
        }

        [Fact]
        public void RelatedInvoicesAreTheRelatedListOfTheDetails()
        {
            string detail = PortalInvoice("124", "[" + PortalInvoice("99") + "," + PortalInvoice("98") + "]");

            // Only the hdonLquans list is taken, in its order, and each entry is marked "Hóa đơn
            // liên quan".
            List<Invoice> related = InvoiceModel.Instance.JsonToRelateInvoice(BridetraHttpToThue.GetRelateFromDetail(detail));

            Assert.Equal(new[] { "99", "98" }, related.Select(x => x.So_Hoa_Don));
            Assert.All(related, x => Assert.Equal("Hóa đơn liên quan", x.ThongTu));
        }

        [Fact]
        public void AnInvoiceWithoutRelatedInvoicesAddsNone()
        {
            // Without the related list the invoice itself must not come back as related to itself.
            List<Invoice> related = InvoiceModel.Instance.JsonToRelateInvoice(BridetraHttpToThue.GetRelateFromDetail(PortalInvoice("124")));

            Assert.Empty(related);
        }

        [Fact]
        public void ReconcilingMarksTheKeptInvoicesAndAnswersTheMissingOnes()
        {
            // Matching trims the tax code, ignores the case of the serial and ignores leading
            // zeros: "0000123" matches 123.
            Invoice kept = new Invoice { Mst_Nban = "0101234567 ", So_Seri = "c24taa", So_Hoa_Don = "0000123", Trang_Thai = "" };
            // This invoice starts as existing on the portal, so the test shows the flag is cleared
            // when the portal lacks it.
            Invoice keptOnly = new Invoice { Mst_Nban = "0101234567", So_Seri = "C24TAA", So_Hoa_Don = "500", IsExistsOnTax = true };
            List<Invoice> portal = BridetraHttpToThue.JsonToListInvoice("[" + PortalInvoice("123") + "," + PortalInvoice("124") + "]", 1);

            // Returns the portal invoices with no kept counterpart; only 124 here.
            List<Invoice> missing = BridetraHttpToThue.SoSanhVoiThue(new List<Invoice> { kept, keptOnly }, portal);

            Assert.Equal("124", Assert.Single(missing).So_Hoa_Don);
            Assert.True(kept.IsExistsOnTax);
            Assert.True(kept.IsKtra_Thue);
            // The status texts come from the portal's tthai 1 and ttxly 5.
            Assert.Equal("Hóa đơn mới", kept.Trang_Thai);
            Assert.Equal("Đã cấp mã hóa đơn", kept.TThai_Xly);
            Assert.False(keptOnly.IsExistsOnTax);
            Assert.True(keptOnly.IsKtra_Thue);
        }

        [Fact]
        public void TheInvoiceXmlGivesOneReportRowPerGoodsLine()
        {
            string path = Path.Combine(Path.GetTempPath(), "dtportal_" + Guid.NewGuid().ToString("N") + ".xml");
            // Two goods lines, related original invoice 100, the authority code MCCQT, and the
            // seller's signing time under DSCKS.
            File.WriteAllText(path, @"<HDon><DLHDon><TTChung><KHMSHDon>1</KHMSHDon><KHHDon>C24TAA</KHHDon><SHDon>123</SHDon><NLap>2024-03-10</NLap><DVTTe>VND</DVTTe><TGia>1</TGia>
                <TTHDLQuan><TCHDon>2</TCHDon><KHMSHDCLQuan>1</KHMSHDCLQuan><KHHDCLQuan>C24TAA</KHHDCLQuan><SHDCLQuan>100</SHDCLQuan><NLHDCLQuan>2024-03-01</NLHDCLQuan></TTHDLQuan></TTChung>
                <NDHDon><NBan><Ten>Công ty A</Ten><MST>0101234567</MST><DChi>Hà Nội</DChi></NBan><NMua><Ten>Công ty B</Ten><MST>0309876543</MST><DChi>TP HCM</DChi></NMua>
                <DSHHDVu><HHDVu><STT>1</STT><THHDVu>Hàng 1</THHDVu><DVTinh>Cái</DVTinh><SLuong>2</SLuong><DGia>250000.5</DGia><TSuat>10%</TSuat><ThTien>500001</ThTien></HHDVu>
                <HHDVu><STT>2</STT><THHDVu>Hàng 2</THHDVu><SLuong>1</SLuong><DGia>499999</DGia><TSuat>10%</TSuat><ThTien>499999</ThTien></HHDVu></DSHHDVu>
                <TToan><TgTCThue>1000000</TgTCThue><TgTThue>100000</TgTThue><TgTTTBSo>1100000</TgTTTBSo></TToan></NDHDon></DLHDon>
                <MCCQT>00ABC</MCCQT><DSCKS><NBan><Signature><Object><SignatureProperties><SignatureProperty><SigningTime>2024-03-10T09:15:00</SigningTime></SignatureProperty></SignatureProperties></Object></Signature></NBan></DSCKS></HDon>");
            try
            {
                // The Trang_Thai of the template invoice is copied into every row.
                List<Invoice> rows = BridetraHttpToThue.ReadXmlToListInvoice(path, new Invoice { Trang_Thai = "Hóa đơn thay thế" });

                Assert.Equal(2, rows.Count);
                Assert.Equal(new[] { "Hàng 1", "Hàng 2" }, rows.Select(x => x.THHDVu));
                // The unit price keeps its decimals.
                Assert.Equal(250000.5m, rows[0].DGia);
                // Invoice-level totals and parties repeat on every goods row.
                Assert.All(rows, x => Assert.Equal(1100000m, x.Tong_Tien));
                Assert.All(rows, x => Assert.Equal("0101234567", x.Mst_Nban));
                Assert.Equal("0309876543", rows[1].Mst_Nmua);
                Assert.Equal("100", rows[0].So_Hd_Goc);
                Assert.Equal("00ABC", rows[0].Ma_Cqt);
                // Ngay_Ky comes from the seller signature's SigningTime, not from NLap.
                Assert.Equal(new DateTime(2024, 3, 10, 9, 15, 0), rows[0].Ngay_Ky);
                Assert.Equal("Hóa đơn thay thế", rows[1].Trang_Thai);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
