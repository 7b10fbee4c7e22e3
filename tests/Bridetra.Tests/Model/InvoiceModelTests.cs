using System;
using System.Collections.ObjectModel;
using System.Linq;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Resource;
using Xunit;

namespace Bridetra.Tests.Model
{
    public class InvoiceModelTests
    {
        // One invoice as the tax portal writes it: codes for the status, UTC times, numbers as
        // JSON numbers.
        private const string PortalInvoice = @"{
            ""nbmst"": ""0101234567"", ""nbten"": ""Công ty A"", ""nbdchi"": ""Hà Nội"",
            ""khmshdon"": 1, ""khhdon"": ""C24TAA"", ""shdon"": 123,
            ""tdlap"": ""2024-03-09T17:00:00Z"", ""nky"": ""2024-03-10T02:15:00Z"", ""ncma"": null,
            ""nmmst"": ""0309876543"", ""nmten"": ""Công ty B"", ""nmdchi"": ""TP HCM"",
            ""tgtcthue"": 1000000, ""tgtthue"": 100000.5, ""tgtttbso"": 1100000.5, ""dvtte"": ""VND"",
            ""tthai"": 3, ""ttxly"": 6, ""khmshdgoc"": ""1"", ""khhdgoc"": ""C24TAA"", ""shdgoc"": ""100""
        }";

        [Fact]
        public void RelatedInvoicesAreReadFromThePortalEnvelope()
        {
            // The list is taken from the "datas" array of the portal's reply envelope; totalRows,
            // error and code are not needed to read it.
            var list = InvoiceModel.Instance.JsonToRelateInvoice("{\"datas\":[" + PortalInvoice + "],\"totalRows\":1,\"error\":null,\"code\":0}");

            Invoice inv = Assert.Single(list);
            Assert.Equal("123", inv.So_Hoa_Don);
            Assert.Equal("C24TAA", inv.So_Seri);
            Assert.Equal("1", inv.Mau_So);
            // 17:00 UTC on 9 March is 10 March in Vietnam.
            Assert.Equal(new DateTime(2024, 3, 10), inv.Ngay_Hoa_Don);
            // The signing time keeps its clock time after the shift: 02:15 UTC plus seven hours
            // gives 09:15. The invoice date keeps only the day.
            Assert.Equal(new DateTime(2024, 3, 10, 9, 15, 0), inv.Ngay_Ky);
            // A null ncma becomes 1 January 1900 rather than a null date.
            Assert.Equal(new DateTime(1900, 1, 1), inv.Ngay_Cap_Ma);
            // Status code 3 and processing code 6 are stored as their display texts, not as
            // numbers.
            Assert.Equal("Hóa đơn điều chỉnh", inv.Trang_Thai);
            Assert.Equal("Tổng cục thuế đã nhận không mã", inv.TThai_Xly);
            // The fraction of tgtttbso survives the read, so the amounts are taken as decimal, not
            // integer.
            Assert.Equal(1000000m, inv.Tien_Tthue);
            Assert.Equal(1100000.5m, inv.Tong_Tien);
            // The JSON carries no exchange rate, and the invoice still gets 1.
            Assert.Equal(1m, inv.Ty_Gia);
            Assert.Equal("100", inv.So_Hd_Goc);
            Assert.Equal("0309876543", inv.Mst_Nmua);
            // Every invoice read from the portal is marked as checked on the portal.
            Assert.True(inv.IsKtra_Thue);
        }

        [Fact]
        public void RelatedInvoicesAreReadFromAnArrayAndFromTheRelatedList()
        {
            // A bare top-level array is read as a list of invoices.
            Assert.Equal(2, InvoiceModel.Instance.JsonToRelateInvoice("[" + PortalInvoice + "," + PortalInvoice + "]").Count);
            // For an object that holds hdonLquans, the related invoices are returned, not the
            // outer one: its shdon is 1, but the result's So_Hoa_Don is 123.
            var related = InvoiceModel.Instance.JsonToRelateInvoice("{\"shdon\":1,\"hdonLquans\":[" + PortalInvoice + "]}");
            Assert.Equal("123", Assert.Single(related).So_Hoa_Don);
        }

        [Fact]
        public void AReplyThatIsNoJsonThrowsSoTheWindowShowsItsMessage()
        {
            // Any exception type passes here; only the throw itself is held.
            Assert.ThrowsAny<Exception>(() => InvoiceModel.Instance.JsonToRelateInvoice("<html>Lỗi</html>"));
        }

        private static Invoice Valid()
        {
            return new Invoice
            {
                Mst_Nban = "0101234567",
                IsCheckTen_Nmua = true,
                IsCheckDc_Nmua = true,
                IsKtra_Thue = true,
                Cks_Nban = "{\"Subject\":\"CN=Công ty A, O=A\",\"NotBefore\":\"2023-01-01T00:00:00\",\"NotAfter\":\"2025-01-01T00:00:00\"}",
                Ngay_Hoa_Don = new DateTime(2024, 3, 10),
                Ngay_Ky = new DateTime(2024, 3, 10, 9, 15, 0),
                IsKtra_Nban = true,
                Ttrang_Nban = "NNT đang hoạt động (đã được cấp GCN ĐKT)"
            };
        }

        [Fact]
        public void AnInvoiceThatPassesEveryCheckHasNoWarning()
        {
            var list = new ObservableCollection<Invoice> { Valid() };
            // A stale warning is set first, so the check must clear it and not only leave it
            // unset.
            list[0].IsWarning = true;
            list[0].MsgWarning = "cũ";

            InvoiceModel.Instance.GetContentWarning(list);

            Assert.False(list[0].IsWarning);
            Assert.Equal("", list[0].MsgWarning);
        }

        [Fact]
        public void EachFailedCheckAddsItsLine()
        {
            Invoice inv = Valid();
            inv.IsCheckTen_Nmua = false;
            // A signing date after the certificate's NotAfter (2025-01-01) that also differs from
            // the invoice date gives two lines.
            inv.Ngay_Ky = new DateTime(2025, 2, 1);
            inv.Ttrang_Nban = "NNT ngừng hoạt động";
            var list = new ObservableCollection<Invoice> { inv };

            InvoiceModel.Instance.GetContentWarning(list);

            Assert.True(inv.IsWarning);
            string[] lines = inv.MsgWarning.Split('\n');
            Assert.Equal("Cần kiểm tra lại thông tin hóa đơn", lines[0]);
            Assert.Contains("Tên người mua chưa được chấp nhận", lines);
            Assert.Contains("Hiện tại không kiểm tra được thông tin ngày hiệu lực của CKS", lines);
            Assert.Contains("Ngày ký khác ngày hóa đơn (ngày ký: 01/02/2025; ngày hóa đơn: 10/03/2024)", lines);
            Assert.Contains(lines, l => l.StartsWith("Người bán không ở trạng thái đang hoạt động"));
            // The heading plus four failed checks: buyer name, certificate validity, signing date
            // and seller status.
            Assert.Equal(5, lines.Length);
        }

        [Fact]
        public void AnInvoiceCheckedOnThePortalWithoutSignatureIsWarned()
        {
            Invoice inv = Valid();
            inv.Cks_Nban = "";
            InvoiceModel.Instance.GetContentWarning(new ObservableCollection<Invoice> { inv });
            Assert.Equal("Cần kiểm tra lại thông tin hóa đơn\nKhông có thông tin về CKS người bán", inv.MsgWarning);

            // A missing signature is warned about only while the invoice is marked as checked on
            // the portal.
            inv.IsKtra_Thue = false;
            InvoiceModel.Instance.GetContentWarning(new ObservableCollection<Invoice> { inv });
            Assert.False(inv.IsWarning);
        }

        [Fact]
        public void AForeignContractorInvoiceIsCheckedForItsBuyerOnly()
        {
            // Meta's invoices carry no signature nor signing date; only the buyer data counts.
            var inv = new Invoice
            {
                Mst_Nban = "9000000327",
                IsCheckTen_Nmua = true,
                IsCheckDc_Nmua = true,
                Ten_Nmua = "Công ty B",
                Dchi_Nmua = "TP HCM",
                Ngay_Hoa_Don = new DateTime(2024, 3, 10)
            };
            // No Mst_Nmua is set, so the buyer tax-code line is the only one.
            InvoiceModel.Instance.GetContentWarning(new ObservableCollection<Invoice> { inv });
            Assert.Equal("Cần kiểm tra lại thông tin hóa đơn\nChưa kiểm tra được MST người mua", inv.MsgWarning);
        }

        [Fact]
        public void AnInvoiceThatCannotBeStoredIsReportedAsNotSaved()
        {
            // The missing-invoice window keeps an invoice in its list unless the result is 0 or 1.
            string old = PublicVariable.PubConnectionSTRSql;
            // Port 1 with a two-second timeout makes the connection fail fast instead of waiting
            // on a real server.
            PublicVariable.PubConnectionSTRSql = "Data Source=127.0.0.1,1; Initial Catalog=Bridetra; Integrated Security=false; user id=x; password=x; Connect Timeout=2";
            try
            {
                int result = InvoiceModel.Instance.SaveInvoiceAndCustomer(Guid.NewGuid().ToString(), Valid(), null, 3);
                Assert.Equal(2, result);
            }
            finally
            {
                // The connection string is static, so it is put back for every other test that
                // reads it.
                PublicVariable.PubConnectionSTRSql = old;
            }
        }
    }
}
