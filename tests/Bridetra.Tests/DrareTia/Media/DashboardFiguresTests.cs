using System;
using System.Collections.Generic;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using Xunit;

namespace Bridetra.Tests.DrareTia.Media
{
    /// <summary>
    /// The dashboard's figures from the year's invoices: amounts month by month and by partner.
    /// </summary>
    public class DashboardFiguresTests
    {
        /// <summary>
        /// Every invoice is dated the 10th of the given month of 2025. The defaults put all
        /// invoices under one seller at exchange rate 1.
        /// </summary>
        private static Invoice Inv(int thang, decimal tongTien, string mstNban = "0101", string tenNban = "A", decimal tyGia = 1)
        {
            return new Invoice { Ngay_Hoa_Don = new DateTime(2025, thang, 10), Tong_Tien = tongTien, Ty_Gia = tyGia, Mst_Nban = mstNban, Ten_Nban = tenNban };
        }

        [Fact]
        public void TongTienTheoThang_SumsEachMonthInVnd()
        {
            List<Invoice> list = new List<Invoice>
            {
                Inv(1, 1000000),
                Inv(1, 500000),
                Inv(3, 100, tyGia: 25000),
                Inv(12, 200000, tyGia: 0)
            };

            // Amounts are converted to VND by the exchange rate. March: 100 × 25,000 = 2,500,000.
            // A rate of 0 counts the amount as it stands, so December stays 200,000.
            decimal[] result = UcDashboardViewModel.TongTienTheoThang(list);

            // There is always one slot per month, indexed month − 1. A month without invoices
            // (February) holds 0, not a gap.
            Assert.Equal(12, result.Length);
            Assert.Equal(1500000m, result[0]);
            Assert.Equal(0m, result[1]);
            Assert.Equal(2500000m, result[2]);
            Assert.Equal(200000m, result[11]);
        }

        [Fact]
        public void TongTienTheoDoiTac_NamesTheLargestAndSumsTheOthers()
        {
            List<Invoice> list = new List<Invoice>
            {
                Inv(1, 100, "0101", "Công ty A"),
                Inv(2, 300, "0101", ""),
                Inv(1, 500, "0202", "Công ty B"),
                Inv(1, 50, "0303", "Công ty C"),
                Inv(1, 20, "", "Hộ kinh doanh D"),
                Inv(1, 10, "", "Hộ kinh doanh D")
            };

            // Partners are grouped by tax code. 0101 sums 100 + 300 = 400 and keeps its non-empty
            // name, "Công ty A". The top 2 are B (500) and A (400). The rest, 50 + 20 + 10 = 80,
            // go into one "Khác" row.
            List<KeyValuePair<string, decimal>> result = UcDashboardViewModel.TongTienTheoDoiTac(list, true, 2);

            Assert.Equal(3, result.Count);
            Assert.Equal(new KeyValuePair<string, decimal>("Công ty B", 500), result[0]);
            Assert.Equal(new KeyValuePair<string, decimal>("Công ty A", 400), result[1]);
            Assert.Equal(new KeyValuePair<string, decimal>("Khác", 80), result[2]);
        }

        [Fact]
        public void TongTienTheoDoiTac_BuyersOfSalesInvoices()
        {
            List<Invoice> list = new List<Invoice>
            {
                new Invoice { Tong_Tien = 10, Ty_Gia = 1, Mst_Nban = "0101", Mst_Nmua = "0909", Ten_Nmua = "Khách X" },
                new Invoice { Tong_Tien = 5, Ty_Gia = 1, Mst_Nban = "0101", Mst_Nmua = "0808", Ten_Nmua = "Khách Y" }
            };

            // With false, the grouping is by buyer. Since 5 exceeds the number of partners, no
            // "Khác" row is added. Order is by amount, largest first.
            List<KeyValuePair<string, decimal>> result = UcDashboardViewModel.TongTienTheoDoiTac(list, false, 5);

            Assert.Equal(new[] { "Khách X", "Khách Y" }, result.ConvertAll(x => x.Key));
        }
    }
}
