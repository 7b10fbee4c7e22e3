using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Bridetra.DrareTia;
using Bridetra.DrareTia.DTO;
using ClosedXML.Excel;
using Xunit;

namespace Bridetra.Tests.DrareTia.Portal
{
    /// <summary>
    /// The seller lookup page of tracuunnt.gdt.gov.vn, and the invoice-list workbook: the one the
    /// portal exports read by BangKeExcelReader, and the one the invoice screen exports.
    /// </summary>
    public class SellerAndWorkbookTests
    {
        /// <summary>
        /// The result row's cells run STT, tax code, name (inside a link, with &amp;amp;), padded
        /// address, tax office, status.
        /// </summary>
        private const string PageResult = @"<html><body><table class=""ta_border"">
            <tr><th>STT</th><th>MST</th><th>Tên</th><th>Địa chỉ</th><th>Cơ quan thuế</th><th>Trạng thái</th></tr>
            <tr><td>1</td><td>0101234567</td><td><a href=""#"">CÔNG TY A &amp; B</a></td><td> Số 1, Hà Nội </td><td>Chi cục Thuế Quận 1</td><td>NNT đang hoạt động (đã được cấp GCN ĐKT)</td></tr>
            </table></body></html>";

        [Fact]
        public void TheSellerIsReadFromTheLookupPage()
        {
            // The tax code argument is trimmed. The name is HTML-decoded and the address trimmed.
            TaxCus cus = BridetraHttpTraCuuNnt.ReadTaxCusFromHtml(PageResult, " 0101234567 ", out bool isCaptchaWrong);

            Assert.False(isCaptchaWrong);
            Assert.Equal("0101234567", cus.Ma_So_Thue);
            Assert.Equal("CÔNG TY A & B", cus.Ten_Doi_Tuong);
            Assert.Equal("Số 1, Hà Nội", cus.Dia_Chi);
            Assert.Equal("Chi cục Thuế Quận 1", cus.Ccuc_Qly);
            Assert.Contains("đang hoạt động", cus.Tinh_Trang);
        }

        [Fact]
        public void ARejectedCaptchaOrAnEmptyResultGivesNoSeller()
        {
            // The captcha message sets the flag. A table with only its header gives no seller and
            // leaves the flag false.
            Assert.Null(BridetraHttpTraCuuNnt.ReadTaxCusFromHtml("<p style='color:red;'>Vui lòng nhập đúng mã xác nhận!</p>", "0101", out bool isCaptchaWrong));
            Assert.True(isCaptchaWrong);

            Assert.Null(BridetraHttpTraCuuNnt.ReadTaxCusFromHtml("<table class=\"ta_border\"><tr><th>STT</th></tr></table>", "0101", out isCaptchaWrong));
            Assert.False(isCaptchaWrong);
        }

        [Fact]
        public void TheSellersCheckIsWrittenIntoEveryInvoiceOfThatSeller()
        {
            // The buyer checks start passed on all three, so any warning here comes from the
            // seller check.
            Invoice first = new Invoice { Mst_Nban = "0101234567", Ten_Nban = "Tên trên hóa đơn", Ngay_Ky = new DateTime(2024, 3, 10), Ngay_Hoa_Don = new DateTime(2024, 3, 10), IsCheckTen_Nmua = true, IsCheckDc_Nmua = true };
            Invoice second = new Invoice { Mst_Nban = " 0101234567 ", Ngay_Ky = new DateTime(2024, 3, 11), Ngay_Hoa_Don = new DateTime(2024, 3, 11), IsCheckTen_Nmua = true, IsCheckDc_Nmua = true };
            Invoice other = new Invoice { Mst_Nban = "0202", Ngay_Ky = new DateTime(2024, 3, 11), Ngay_Hoa_Don = new DateTime(2024, 3, 11), IsCheckTen_Nmua = true, IsCheckDc_Nmua = true };
            ObservableCollection<Invoice> list = new ObservableCollection<Invoice> { first, second, other };
            // The status is changed to a closed one, so the seller must come out inactive.
            TaxCus cus = BridetraHttpTraCuuNnt.ReadTaxCusFromHtml(PageResult.Replace("NNT đang hoạt động (đã được cấp GCN ĐKT)", "NNT ngừng hoạt động và đã đóng MST"), "0101234567", out _);

            // Invoices are matched by trimmed tax code, so second matches despite its spaces.
            Bridetra.DrareTia.ViewModel.CheckNguoiBanViewModel.GanThongTinNguoiBan(list, cus);
            Bridetra.DrareTia.Model.InvoiceModel.Instance.GetContentWarning(list);

            // A seller name already on the invoice is kept; only the empty one is filled from the
            // lookup.
            Assert.Equal("Tên trên hóa đơn", first.Ten_Nban);
            Assert.Equal("CÔNG TY A & B", second.Ten_Nban);
            // A closed seller makes GetContentWarning flag each of its invoices.
            Assert.All(new[] { first, second }, x => Assert.True(x.IsKtra_Nban && !x.IsActive_Nban && x.IsWarning));
            Assert.Equal("Chi cục Thuế Quận 1", second.Ccuc_Nban);
            // An invoice of another seller is left unchecked and without warning.
            Assert.False(other.IsKtra_Nban);
            Assert.False(other.IsWarning);
        }

        [Fact]
        public void ThePortalWorkbookIsReadIntoInvoices()
        {
            string path = Path.Combine(Path.GetTempPath(), "dtportal_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (XLWorkbook wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("Sheet1");
                // The title sits in row 1 and the header in row 3, so the reader has to find the
                // header row.
                ws.Cell(1, 1).Value = "DANH SÁCH HÓA ĐƠN";
                string[] headers = { "STT", "Ký hiệu mẫu số", "Ký hiệu hóa đơn", "Số hóa đơn", "Ngày lập", "MST người bán/MST người xuất hàng", "Tên người bán/Tên người xuất hàng",
                                     "Tổng tiền chưa thuế", "Tổng tiền thuế", "Tổng tiền thanh toán", "Đơn vị tiền tệ", "Trạng thái hóa đơn", "Kết quả kiểm tra hóa đơn" };
                for (int i = 0; i < headers.Length; i++) ws.Cell(3, i + 1).Value = headers[i];
                // The portal writes the date and the tax code as text.
                object[] row1 = { 1, "1", "C24TAA", "123", "'08/05/2026", "'0101234567", "Công ty A", 1000000, 80000, 1080000, "VND", "Hóa đơn điều chỉnh", "Đã cấp mã hóa đơn" };
                // The leading apostrophe is dropped, and the date reads day/month/year: 08/05/2026
                // is 8 May.
                for (int i = 0; i < row1.Length; i++) ws.Cell(4, i + 1).Value = row1[i];
                // A sheet saved again in Excel holds the date as a date cell.
                for (int i = 0; i < row1.Length; i++) ws.Cell(5, i + 1).Value = row1[i];
                ws.Cell(5, 4).Value = "124";
                ws.Cell(5, 5).Value = new DateTime(2026, 5, 9);
                // The totals row is not read as an invoice; only two rows come back.
                ws.Cell(6, 1).Value = "Tổng";
                ws.Cell(6, 8).Value = 1000000;
                wb.SaveAs(path);
            }
            try
            {
                string json = BangKeExcelReader.DocExcelHoaDonRaJson(path);
                List<Invoice> list = BridetraHttpToThue.JsonToListInvoice(json, 1);

                Assert.Equal(2, list.Count);
                Assert.Equal(new DateTime(2026, 5, 9), list[1].Ngay_Hoa_Don);
                Invoice inv = list[0];
                Assert.Equal("1", inv.Mau_So);
                Assert.Equal("C24TAA", inv.So_Seri);
                Assert.Equal("123", inv.So_Hoa_Don);
                Assert.Equal(new DateTime(2026, 5, 8), inv.Ngay_Hoa_Don);
                Assert.Equal("0101234567", inv.Mst_Nban);
                Assert.Equal(80000m, inv.Tien_Thue);
                Assert.Equal(1080000m, inv.Tong_Tien);
                Assert.Equal("Hóa đơn điều chỉnh", inv.Trang_Thai);
                Assert.Equal("Đã cấp mã hóa đơn", inv.TThai_Xly);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AWorkbookWithoutHeaderRowIsAnError()
        {
            string path = Path.Combine(Path.GetTempPath(), "dtportal_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (XLWorkbook wb = new XLWorkbook())
            {
                // A sheet without the header row gives text starting "ERRO", not an exception.
                wb.Worksheets.Add("Sheet1").Cell(1, 1).Value = "Số hóa đơn";
                wb.SaveAs(path);
            }
            try
            {
                Assert.StartsWith("ERRO", BangKeExcelReader.DocExcelHoaDonRaJson(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TheExportedListCanBeReadBackAsInvoices()
        {
            ObservableCollection<Invoice> list = new ObservableCollection<Invoice>
            {
                new Invoice { Mau_So = "1", So_Seri = "C24TAA", So_Hoa_Don = "0000123", Ngay_Hoa_Don = new DateTime(2026, 5, 8), Mst_Nban = "0101234567", Ten_Nban = "Công ty A", Tien_Tthue = 1000, Tien_Thue = 100, Tong_Tien = 1100 },
                new Invoice { Mau_So = "1", So_Seri = "C24TAB", So_Hoa_Don = "7", Ngay_Hoa_Don = new DateTime(2026, 5, 9), Mst_Nban = "0202", Tien_Tthue = 2000, Tien_Thue = 0, Tong_Tien = 2000 }
            };
            string path = Path.Combine(Path.GetTempPath(), "dtportal_" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                // Header and two invoices put the total of Tong_Tien at row 7, column 16: 1,100 +
                // 2,000 = 3,100.
                using (XLWorkbook wb = BridetraHttpToThue.GetWorkbookExport_NTNN(list, "Tháng này"))
                {
                    // The totals row sums every invoice.
                    Assert.Equal(3100m, wb.Worksheet(1).Cell(7, 16).GetValue<decimal>());
                    wb.SaveAs(path);
                }

                // The number "0000123" comes back as "123" after the round trip.
                List<Invoice> back = BridetraHttpToThue.JsonToListInvoice(BangKeExcelReader.DocExcelHoaDonRaJson(path), 1);

                Assert.Equal(new[] { "123", "7" }, back.Select(x => x.So_Hoa_Don));
                Assert.Equal(new[] { "C24TAA", "C24TAB" }, back.Select(x => x.So_Seri));
                Assert.Equal(new[] { 1100m, 2000m }, back.Select(x => x.Tong_Tien));
                Assert.Equal(new DateTime(2026, 5, 9), back[1].Ngay_Hoa_Don);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
