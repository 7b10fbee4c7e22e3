using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using ClosedXML.Excel;
using Xunit;

namespace Bridetra.Tests.DrareTia.Export
{
    /// <summary>
    /// The export to accounting software, one layout per target family, read back cell by cell.
    /// The workbook dispatchers (GetWb_Misa, GetWb_Fast, ...) show a WPF MessageBox in their catch,
    /// and the view model's constructor builds WPF commands, so the layouts are reached through the
    /// builder each dispatcher calls, on a view model made without its constructor and given the
    /// accounts LoadedWindowCommand sets. Builders that fit rows to their content need libgdiplus.
    /// </summary>
    public class ExportPmktBuilderTests
    {
        /// <summary>
        /// Skips the constructor and field initializers, so every field the builders read must be
        /// set below; any other field stays null or zero.
        /// </summary>
        private static ExportPmktViewModel NewViewModel()
        {
            var vm = (ExportPmktViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ExportPmktViewModel));
            // The account numbers differ from each other ("1111", "5111", "156"), so a cell assert
            // shows which field reached which column.
            Set(vm, "_sTk111", "1111");
            Set(vm, "_sTk131", "131");
            Set(vm, "_sTk331", "331");
            Set(vm, "_sTk1331", "1331");
            Set(vm, "_sTk33311", "33311");
            Set(vm, "_sTk511", "5111");
            Set(vm, "_sTk632", "632");
            Set(vm, "_sTk15", "156");
            return vm;
        }

        private static void Set(object vm, string field, string value)
        {
            // A renamed field makes GetField return null, and the test then stops here with a
            // NullReferenceException.
            typeof(ExportPmktViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, value);
        }

        /// <summary>
        /// The builders get a workbook that already holds the named sheet; each test reads that
        /// sheet back by the same name.
        /// </summary>
        private static XLWorkbook Book(string sheet)
        {
            var wb = new XLWorkbook();
            wb.AddWorksheet(sheet);
            return wb;
        }

        // One goods line of a USD invoice: 2 x 100 USD at 25 000, 8 % VAT, 4 USD discount.
        private static Invoice Line(string soHoaDon = "0000123", decimal tongTien = 216, string tSuat = "8%")
        {
            // The amounts agree: ThTien 200 = 2 x 100, Tien_Thue 16 = 8 % of 200, Tong_Tien 216 =
            // 200 + 16. At rate 25 000 that gives 5 000 000, 400 000 and, for the discount of 4,
            // 100 000.
            return new Invoice
            {
                Ngay_Hoa_Don = new DateTime(2025, 3, 26), Mau_So = "1", So_Seri = "C25TAA", So_Hoa_Don = soHoaDon,
                MNCCap = "NCC01", MKHang = "KH01", Ten_Nban = "Công ty A", Ten_Nmua = "Công ty B", Ong_Ba_Mua = "Nguyễn Văn B",
                Mst_Nban = "0101234567", Mst_Nmua = "0309876543", Dchi_Nban = "Hà Nội", Dchi_Nmua = "TP HCM",
                InfoInvoiceBan = "Công ty A", InfoInvoiceMua = "Công ty B", Ma_Tte = "USD", Ty_Gia = 25000,
                MHHDVu = "VT01", THHDVu = "Dịch vụ tư vấn", DVTinh = "Gói", SLuong = 2, DGia = 100, ThTien = 200,
                TSuat = tSuat, Tien_Ckkm = 4, STCKhau = 4, Tien_Tthue = 200, Tien_Thue = 16, Tong_Tien = tongTien,
                TkVt = "642", TkDt = "5113", TkGv = "632"
            };
        }

        private static ObservableCollection<Invoice> List(params Invoice[] lines) => new ObservableCollection<Invoice>(lines);

        [Fact]
        public void MisaSmePurchaseKeepsInvoiceNumberAndChoosesAccountByTotal()
        {
            var wb = Book("Misa");
            var small = Line("0000123", 216);
            var large = Line("0000124", 30000000);
            // Dated a day after the small invoice; the asserts take row 2 as the small one and row
            // 3 as the large one.
            large.Ngay_Hoa_Don = small.Ngay_Hoa_Don.AddDays(1);
            NewViewModel().GetWb_Misa_MuaHang_KhongQuakho2(out _, out string colFinish, out _, out _, wb, List(small, large), "V");

            var ws = wb.Worksheet("Misa");
            Assert.Equal("AR", colFinish);
            Assert.Equal("0000123", ws.Cell("G2").GetString());
            Assert.Equal("0000123", ws.Cell("J2").GetString());
            Assert.Equal("NCC01", ws.Cell("L2").GetString());
            // The cash account on the 216 invoice and the payable account on the 30 000 000 one is
            // what shows that the total chooses the account.
            Assert.Equal("1111", ws.Cell("U2").GetString());
            Assert.Equal("331", ws.Cell("U3").GetString());
            // 200 USD x 25 000 = 5 000 000; below, the tax is 16 x 25 000 = 400 000.
            Assert.Equal(5000000, ws.Cell("Z2").GetDouble());
            Assert.Equal(400000, ws.Cell("AH2").GetDouble());
        }

        [Fact]
        public void MisaSmeMultiInvoiceLayoutEndsAtItsLastColumn()
        {
            var wb = Book("Misa");
            NewViewModel().GetWb_Misa_MuaHangNhieuHd_KhongQuakho3(out _, out string colFinish, out _, out _, wb, List(Line()), "V");

            Assert.Equal("AU", colFinish);
            Assert.Equal("TK thuế TTĐB", wb.Worksheet("Misa").Cell("AU1").GetString());
        }

        [Fact]
        public void Misa2017PurchaseViaStoreWritesStoreAccount()
        {
            var wb = Book("Misa");
            NewViewModel().GetWb_Ms17_MuaHangNhieuHd_Quakho(out _, out string colFinish, out _, out int rowOut, wb, List(Line()), "V");

            var ws = wb.Worksheet("Misa");
            Assert.Equal("AQ", colFinish);
            Assert.Equal(3, rowOut);
            Assert.Equal("0000123", ws.Cell("K2").GetString());
            Assert.Equal("642", ws.Cell("V2").GetString());
            Assert.Equal("1111", ws.Cell("W2").GetString());
            Assert.Equal("1331", ws.Cell("AH2").GetString());
        }

        [Fact]
        public void AmisPurchasePutsInvoiceReceiptInItsOwnColumn()
        {
            var wb = Book("Amis");
            NewViewModel().GetWb_Amis_MuaHang_Quakho0(out _, out _, out int rowDetail, out _, wb, List(Line()), "V");

            var ws = wb.Worksheet("Amis");
            // rowDetail is 8 and the first data line is read from row 9.
            Assert.Equal(8, rowDetail);
            Assert.Equal("Mua hàng trong nước nhập kho", ws.Cell("A9").GetString());
            Assert.Equal("", ws.Cell("B9").GetString());
            Assert.Equal("Nhận kèm hóa đơn", ws.Cell("C9").GetString());
            Assert.Equal(5000000, ws.Cell("AM9").GetDouble());
            Assert.Equal("1331", ws.Cell("AU9").GetString());
        }

        [Fact]
        public void FastSalesWithDeliveryNoteWritesEachAccountUnderItsHeader()
        {
            var wb = Book("Fast");
            NewViewModel().GetWb_Fast_HDKiemPx(out _, out _, out _, out _, wb, List(Line()), "R");

            var ws = wb.Worksheet("Fast");
            Assert.StartsWith("Tk doanh thu", ws.Cell("Z1").GetString());
            Assert.Equal("1111", ws.Cell("Y2").GetString());
            Assert.Equal("5111", ws.Cell("Z2").GetString());
            Assert.Equal("156", ws.Cell("AA2").GetString());
            Assert.Equal("632", ws.Cell("AB2").GetString());
            // The column between the cost account and the tax account stays empty for this layout.
            Assert.Equal("", ws.Cell("AC2").GetString());
            Assert.Equal("33311", ws.Cell("AD2").GetString());
        }

        [Fact]
        public void FastServiceSalesConvertsDiscountAndTaxToBaseCurrency()
        {
            var wb = Book("Fast");
            NewViewModel().GetWb_Fast_BanRaDichVu(out _, out _, out _, out _, wb, List(Line()), "R");

            var ws = wb.Worksheet("Fast");
            Assert.Equal("KH01", ws.Cell("B2").GetString());
            // 200 x 25 000 = 5 000 000, discount 4 x 25 000 = 100 000 and tax 16 x 25 000 = 400
            // 000.
            Assert.Equal(5000000, ws.Cell("V2").GetDouble());
            Assert.Equal(100000, ws.Cell("W2").GetDouble());
            Assert.Equal(400000, ws.Cell("Z2").GetDouble());
            Assert.Equal("33311", ws.Cell("AA2").GetString());
        }

        [Fact]
        public void FastFinancialOtherVoucherWritesPartnerCodeAndInvoiceNumber()
        {
            var wb = Book("FastFinancial");
            // This builder is static, so it needs no view model or accounts.
            ExportPmktViewModel.GetWb_Ffin_PhieuKhac(out _, out _, out _, out _, wb, List(Line()), "R");

            var ws = wb.Worksheet("FastFinancial");
            Assert.Equal("Mã khách", ws.Cell("B1").GetString());
            Assert.Equal("KH01", ws.Cell("B2").GetString());
            Assert.Equal(new DateTime(2025, 3, 26), ws.Cell("C2").GetDateTime());
            Assert.Equal("0000123", ws.Cell("D2").GetString());
        }

        [Fact]
        public void FastFinancialInvoiceKeepsInvoiceNumber()
        {
            var wb = Book("FastFinancial");
            NewViewModel().GetWb_Ffin_HoaDon(out _, out _, out _, out _, wb, List(Line()), "R");

            var ws = wb.Worksheet("FastFinancial");
            Assert.Equal("KH01", ws.Cell("B2").GetString());
            Assert.Equal("0000123", ws.Cell("F2").GetString());
            Assert.Equal("5113", ws.Cell("N2").GetString());
            Assert.Equal("33311", ws.Cell("AA2").GetString());
        }

        [Fact]
        public void G9GeneralVoucherKeepsNumberAndTakesTaxAccountBySide()
        {
            var wb = Book("G9");
            var vm = NewViewModel();
            vm.GetWb_G9Ac_ChungTuChung(out _, out _, out _, out _, wb, List(Line()), "V");
            var ws = wb.Worksheet("G9");
            Assert.Equal("0000123", ws.Cell("B2").GetString());
            // I2 keeps the foreign amount (200) and J2 holds it converted (200 x 25 000).
            Assert.Equal(200, ws.Cell("I2").GetDouble());
            Assert.Equal(5000000, ws.Cell("J2").GetDouble());
            Assert.Equal("1331", ws.Cell("O2").GetString());

            var wbSale = Book("G9");
            // Same line with "R" in place of "V": only the side changes, and the tax account
            // follows it from 1331 to 33311.
            vm.GetWb_G9Ac_ChungTuChung(out _, out _, out _, out _, wbSale, List(Line()), "R");
            Assert.Equal("33311", wbSale.Worksheet("G9").Cell("O2").GetString());
        }

        [Fact]
        public void OwnListConvertsForeignAmountsAndKeepsRevenueAccount()
        {
            var wb = Book("Bridetra_Invoice");
            ExportPmktViewModel.GetWb_Bridetra_Mau2(out _, out string colFinish, out _, out _, wb, List(Line()), "R");

            var ws = wb.Worksheet("Bridetra_Invoice");
            Assert.Equal("AA", colFinish);
            Assert.Equal("0000123", ws.Cell("C2").GetString());
            Assert.Equal("KH01", ws.Cell("H2").GetString());
            Assert.Equal(5000000, ws.Cell("T2").GetDouble());
            Assert.Equal(400000, ws.Cell("V2").GetDouble());
            Assert.Equal("5113", ws.Cell("W2").GetString());
        }

        [Fact]
        public void OwnListFirstLayoutWritesSigningDateWhateverTheCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // en-US reads dates month first, and 26 cannot be a month, so day-first text read
            // under this culture would not give 26 March.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                var line = Line();
                line.Ngay_Ky = new DateTime(2025, 3, 26, 10, 30, 0);
                var wb = Book("Bridetra_Invoice");
                ExportPmktViewModel.GetWb_Bridetra_Mau1(out _, out _, out int rowDetail, out _, wb, List(line), "V");

                var ws = wb.Worksheet("Bridetra_Invoice");
                Assert.Equal(2, rowDetail);
                Assert.Equal("0000123", ws.Cell("C3").GetString());
                // Only the date is expected: the 10:30 of Ngay_Ky does not reach the cell.
                Assert.Equal(new DateTime(2025, 3, 26), ws.Cell("R3").GetDateTime());
                Assert.Equal("NCC01", ws.Cell("W3").GetString());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void VatReductionAppendixSumsEightPercentLinesByGoods()
        {
            var wb = Book("Bridetra_Invoice");
            var tenPercent = Line("0000125", 220, "10%");
            tenPercent.THHDVu = "Hàng 10%";
            // Two 8 % lines of the same goods and one 10 % line of other goods; only the 8 % lines
            // may appear.
            ExportPmktViewModel.GetWb_Bridetra_Pl101(out _, out _, out _, out _, wb, List(Line("0000123"), Line("0000124"), tenPercent));

            var ws = wb.Worksheet("Bridetra_Invoice");
            var rows = ws.Column("C").CellsUsed().Where(c => c.GetString() == "Dịch vụ tư vấn").ToList();
            // The two 8 % lines must merge into one row.
            IXLCell name = Assert.Single(rows);
            Assert.DoesNotContain(ws.Column("C").CellsUsed(), c => c.GetString() == "Hàng 10%");
            int row = name.Address.RowNumber;
            // 2 lines x 200 x 25 000 = 10 000 000; G sums to 200 000 for the two lines.
            Assert.Equal(10000000, ws.Cell("D" + row).GetDouble());
            Assert.Equal(200000, ws.Cell("G" + row).GetDouble());
        }

        [Fact]
        public void PurchaseAppendixKeepsEachExchangeRateAndRoundsAfterConverting()
        {
            var wb = Book("Bridetra_Invoice");
            var usd = Line();
            // 100.4 x 25 000 = 2 510 000; rounding before converting would give 100 x 25 000 = 2
            // 500 000.
            usd.ThTien = 100.4m;
            var vnd = Line("0000124");
            vnd.Ma_Tte = "VND";
            vnd.Ty_Gia = 1;
            vnd.ThTien = 1000000;
            ExportPmktViewModel.GetWb_Bridetra_Pl142_Vao(out _, out _, out _, out _, wb, List(usd, vnd));

            var ws = wb.Worksheet("Bridetra_Invoice");
            var values = ws.Column("C").CellsUsed().Where(c => c.GetString() == "Dịch vụ tư vấn")
                .Select(c => ws.Cell("D" + c.Address.RowNumber).GetDouble()).OrderBy(v => v).ToList();
            Assert.Equal(new double[] { 1000000, 2510000 }, values);
        }
    }
}
