using System;
using System.Collections.Generic;
using System.Data;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Xunit;

namespace Bridetra.Tests.Report
{
    /// <summary>
    /// The report library turns a list into the report's data table (Bridetra.Lib/ReportLib.cs). Building
    /// the invoice document itself is not run here: GetReportsDocument names MessageBox, so it needs
    /// the WPF assemblies at run time.
    /// </summary>
    public class ReportLibTests
    {
        /// <summary>
        /// The values are not positions, so a stored 3 can only come from the value of ChietKhau
        /// and not from its index.
        /// </summary>
        public enum LoaiDong
        {
            HangHoa = 1,
            ChietKhau = 3
        }

        /// <summary>
        /// The byte array and list properties are here to show that ConvertToDataTable leaves them
        /// out.
        /// </summary>
        public class DongBaoCao
        {
            public string Ten { get; set; }
            public int? So_Luong { get; set; }
            public LoaiDong Loai { get; set; }
            public byte[] Anh { get; set; }
            public List<string> Ghi_Chu { get; set; }
        }

        /// <summary>
        /// The parts add up to the total: 1100 = 1000 before tax + 100 tax.
        /// </summary>
        private static Invoice NewInvoice(string soHoaDon, decimal tongTien)
        {
            return new Invoice
            {
                So_Hoa_Don = soHoaDon,
                Ngay_Hoa_Don = new DateTime(2024, 3, 5),
                Tong_Tien = tongTien,
                Tien_Tthue = tongTien - 100,
                Tien_Thue = 100,
                Tien_Phi = 0,
                Tien_Ckkm = 0
            };
        }

        [Fact]
        public void InvoiceListBecomesTheReportTableWithTypedColumns()
        {
            List<Invoice> list = new List<Invoice> { NewInvoice("0000015", 1100m), NewInvoice("0000016", 2200m) };

            DataTable table = ReportLib.ConvertToDataTable(list);

            // The table takes the name of the element type.
            Assert.Equal("Invoice", table.TableName);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(typeof(DateTime), table.Columns["Ngay_Hoa_Don"].DataType);
            Assert.Equal(typeof(decimal), table.Columns["Tong_Tien"].DataType);
            Assert.Equal("0000016", table.Rows[1]["So_Hoa_Don"]);
            Assert.Equal(2200m, table.Rows[1]["Tong_Tien"]);
            // An unset text field is stored as DBNull, which the report prints as empty.
            Assert.Equal(DBNull.Value, table.Rows[0]["Trang_Thai"]);
        }

        [Fact]
        public void ConvertToDataTableUnwrapsNullablesAndEnumsAndSkipsArraysAndObjects()
        {
            List<DongBaoCao> list = new List<DongBaoCao>
            {
                new DongBaoCao { Ten = "A", So_Luong = 2, Loai = LoaiDong.ChietKhau, Anh = new byte[] { 1 }, Ghi_Chu = new List<string>() },
                new DongBaoCao { Ten = "B", So_Luong = null, Loai = LoaiDong.HangHoa }
            };

            DataTable table = ReportLib.ConvertToDataTable(list);

            // The columns follow property order, and Anh and Ghi_Chu get no column.
            Assert.Equal(new[] { "Ten", "So_Luong", "Loai" }, ColumnNames(table));
            Assert.Equal(typeof(int), table.Columns["So_Luong"].DataType);
            // An enum column holds the enum's underlying int.
            Assert.Equal(typeof(int), table.Columns["Loai"].DataType);
            Assert.Equal(2, table.Rows[0]["So_Luong"]);
            Assert.Equal(3, table.Rows[0]["Loai"]);
            // A null nullable becomes DBNull, not 0.
            Assert.Equal(DBNull.Value, table.Rows[1]["So_Luong"]);
        }

        private static List<DataColumn> ColumnsOf(DataTable table)
        {
            List<DataColumn> columns = new List<DataColumn>();
            // DataColumnCollection is not generic, so its columns are copied into a List to use
            // ConvertAll.
            foreach (DataColumn column in table.Columns)
            {
                columns.Add(column);
            }
            return columns;
        }

        private static string[] ColumnNames(DataTable table)
        {
            return ColumnsOf(table).ConvertAll(c => c.ColumnName).ToArray();
        }
    }
}
