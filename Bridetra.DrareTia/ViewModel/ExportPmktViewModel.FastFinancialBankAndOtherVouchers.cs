/*
 * Writes invoices into the workbook's existing "FastFinancial" sheet as a header row plus one row
 * per invoice, in one of three fixed column layouts. Each builder writes bold, centred headers
 * into row 1, then walks a date-sorted copy of the invoices and fills each row column by column.
 * Text values get an apostrophe prefix and Text type, dates get DateTime type, and amounts get
 * Number type with a thousands format. The sLoaiHDon flag picks which invoice fields fill the
 * party columns. Each builder reports the header column range, the header row and the next free
 * row through out parameters, and returns the sheet.
 */
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region FastFin
        /// <summary>
        /// Builds the 15-column layout A to O on the "FastFinancial" sheet. Row 1 holds the headers
        /// and rows 2 onward hold the invoices in ascending Ngay_Hoa_Don order. The sheet is
        /// returned along with its column range and row positions. Several columns (A, F, G, L, O)
        /// hold only the apostrophe, so they leave a typed, blank-looking text cell to be filled in
        /// elsewhere.
        /// </summary>
        public static IXLWorksheet GetWb_Ffin_BaoCo(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The workbook must already contain a sheet with this exact name. The cells are
            // written into that existing sheet, so any values already in rows and columns it does
            // not touch are kept.
            IXLWorksheet wb_Ffin = workbook.Worksheet("FastFinancial");

            // These two letters bound the header range that is styled and are also passed back to
            // the caller, so they must match the last header column written below.
            string colStartName = "A";
            string colFinishName = "O";
            // The header goes in row 1, and the data rows start in the row after it.
            int rowDetail = 1;
            int row = rowDetail;
            wb_Ffin.Cell("A" + row).Value = "Mã đvcs";
            wb_Ffin.Cell("B" + row).Value = "Mã khách";
            wb_Ffin.Cell("C" + row).Value = "Địa chỉ";
            wb_Ffin.Cell("D" + row).Value = "Người nộp tiền";
            wb_Ffin.Cell("E" + row).Value = "Lý do nộp";
            wb_Ffin.Cell("F" + row).Value = "Tài khoản";
            wb_Ffin.Cell("G" + row).Value = "Loại phiếu thu";
            wb_Ffin.Cell("H" + row).Value = "Số c.từ";
            wb_Ffin.Cell("I" + row).Value = "Ngày c.từ";
            wb_Ffin.Cell("J" + row).Value = "Mã ngoại tệ";
            wb_Ffin.Cell("K" + row).Value = "Tỷ giá";
            wb_Ffin.Cell("L" + row).Value = "Tk có";
            wb_Ffin.Cell("M" + row).Value = "Diễn giải";
            wb_Ffin.Cell("N" + row).Value = "Tiền";
            wb_Ffin.Cell("O" + row).Value = "Mã vụ việc";
            // The row number is joined onto the column letters to build the range address, for
            // example "A1:O1" when row is 1.
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Only column A gets a width. Every other column keeps the sheet's existing width.
            wb_Ffin.Columns(colStartName).Width = 2;
            row++;

            // The items are copied and then sorted into new collections, so the caller's ListData
            // keeps its own order. OrderBy is a stable sort, so invoices with the same
            // Ngay_Hoa_Don stay in their input order.
            ObservableCollection<Invoice> ListData_ = new ObservableCollection<Invoice>(ListData);
            ListData_ = new ObservableCollection<Invoice>(ListData_.OrderBy(x => x.Ngay_Hoa_Don));
            // Each invoice fills exactly one row, and row is advanced at the end of the loop body.
            // An empty list writes only the header.
            foreach (var item in ListData_)
            {
                wb_Ffin.Cell("A" + row).Value = "'";
                wb_Ffin.Cell("A" + row).DataType = XLDataType.Text;
                // Only the exact, case-sensitive string "V" selects the MNCCap/Nban/Ban fields,
                // and any other value selects the MKHang/Nmua/Mua fields. sLoaiHDon must be
                // non-null whenever ListData has items, because Equals is called on it for every
                // row.
                wb_Ffin.Cell("B" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Ffin.Cell("B" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("C" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb_Ffin.Cell("C" + row).DataType = XLDataType.Text;
                // In the "V" case this cell holds only the apostrophe, because the empty string is
                // appended to it.
                wb_Ffin.Cell("D" + row).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb_Ffin.Cell("D" + row).DataType = XLDataType.Text;
                // Columns E and M receive the same InfoInvoiceBan or InfoInvoiceMua text.
                wb_Ffin.Cell("E" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("E" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("F" + row).Value = "'";
                wb_Ffin.Cell("F" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("G" + row).Value = "'";
                wb_Ffin.Cell("G" + row).DataType = XLDataType.Text;
                // The document number is stored with the apostrophe prefix and typed as Text, so
                // the number keeps its exact form, including leading zeros.
                wb_Ffin.Cell("H" + row).Value = "'" + item.So_Hoa_Don;
                wb_Ffin.Cell("H" + row).DataType = XLDataType.Text;
                // The invoice date is written as a date value, not a prefixed string, so it stays
                // usable for date sorting and arithmetic in the sheet.
                wb_Ffin.Cell("I" + row).Value = item.Ngay_Hoa_Don;
                wb_Ffin.Cell("I" + row).DataType = XLDataType.DateTime;
                wb_Ffin.Cell("J" + row).Value = "'" + item.Ma_Tte;
                wb_Ffin.Cell("J" + row).DataType = XLDataType.Text;
                // If setting the value, format or type throws, the catch writes the same value
                // again with a format whose comma and period are swapped. An exception inside the
                // catch is not handled here and leaves the method.
                try
                {
                    wb_Ffin.Cell("K" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("K" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                wb_Ffin.Cell("L" + row).Value = "'";
                wb_Ffin.Cell("L" + row).DataType = XLDataType.Text;
                // This is the same text as column E, written a second time for this layout.
                wb_Ffin.Cell("M" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("M" + row).DataType = XLDataType.Text;
                try
                {
                    // ThTien fills the amount column using the same try-then-fallback format
                    // pattern as the rate cell above.
                    wb_Ffin.Cell("N" + row).Value = item.ThTien;
                    wb_Ffin.Cell("N" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("N" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("N" + row).Value = item.ThTien;
                    wb_Ffin.Cell("N" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("N" + row).DataType = XLDataType.Number;
                }
                wb_Ffin.Cell("O" + row).Value = "'";
                wb_Ffin.Cell("O" + row).DataType = XLDataType.Text;
                row++;
            }

            // The out values let the caller locate the block it just wrote. For example, with 3
            // invoices, rows 2 to 4 are filled and rowOut is 5, the first empty row. With no
            // invoices, rowOut is 2.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;

            return wb_Ffin;
        }

        /// <summary>
        /// Builds the 16-column layout A to P on the same "FastFinancial" sheet, with the same
        /// sorting, the same sLoaiHDon choice and the same out-parameter convention as the
        /// 15-column builder. The document number and date move up to E and F, the reason text goes
        /// to G, and P is an extra blank text column. Calling this builder after another one on the
        /// same workbook overwrites the shared rows and columns.
        /// </summary>
        public static IXLWorksheet GetWb_Ffin_BaoNo(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            IXLWorksheet wb_Ffin = workbook.Worksheet("FastFinancial");

            string colStartName = "A";
            // P is the 16th column and closes the header range, which comes to "A1:P1".
            string colFinishName = "P";
            int rowDetail = 1;
            int row = rowDetail;
            wb_Ffin.Cell("A" + row).Value = "Mã đvcs";
            wb_Ffin.Cell("B" + row).Value = "Mã khách";
            wb_Ffin.Cell("C" + row).Value = "Địa chỉ";
            wb_Ffin.Cell("D" + row).Value = "Người nhận";
            // In this layout the document number and date come before the reason and account
            // columns, unlike the 15-column layout.
            wb_Ffin.Cell("E" + row).Value = "Số c.từ";
            wb_Ffin.Cell("F" + row).Value = "Ngày c.từ";
            wb_Ffin.Cell("G" + row).Value = "Lý do chi";
            wb_Ffin.Cell("H" + row).Value = "Loại phiếu chi";
            wb_Ffin.Cell("I" + row).Value = "Tài khoản";
            wb_Ffin.Cell("J" + row).Value = "Mã ngoại tệ";
            wb_Ffin.Cell("K" + row).Value = "Tỷ giá";
            wb_Ffin.Cell("L" + row).Value = "Tk nợ";
            wb_Ffin.Cell("M" + row).Value = "Diễn giải";
            wb_Ffin.Cell("N" + row).Value = "Tiền";
            wb_Ffin.Cell("O" + row).Value = "Thanh toán";
            wb_Ffin.Cell("P" + row).Value = "Mã vụ việc";
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wb_Ffin.Columns(colStartName).Width = 2;
            row++;

            ObservableCollection<Invoice> ListData_ = new ObservableCollection<Invoice>(ListData);
            ListData_ = new ObservableCollection<Invoice>(ListData_.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in ListData_)
            {
                wb_Ffin.Cell("A" + row).Value = "'";
                wb_Ffin.Cell("A" + row).DataType = XLDataType.Text;
                // The "V" check chooses between the same pairs of fields as in the 15-column
                // builder.
                wb_Ffin.Cell("B" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Ffin.Cell("B" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("C" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb_Ffin.Cell("C" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("D" + row).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb_Ffin.Cell("D" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("E" + row).Value = "'" + item.So_Hoa_Don;
                wb_Ffin.Cell("E" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("F" + row).Value = item.Ngay_Hoa_Don;
                wb_Ffin.Cell("F" + row).DataType = XLDataType.DateTime;
                // The reason in G and the description in M carry the same text.
                wb_Ffin.Cell("G" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("G" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("H" + row).Value = "'";
                wb_Ffin.Cell("H" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("I" + row).Value = "'";
                wb_Ffin.Cell("I" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("J" + row).Value = "'" + item.Ma_Tte;
                wb_Ffin.Cell("J" + row).DataType = XLDataType.Text;
                // This uses the same try-then-fallback number formatting as the other builders.
                // Only the column positions differ.
                try
                {
                    wb_Ffin.Cell("K" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("K" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                wb_Ffin.Cell("L" + row).Value = "'";
                wb_Ffin.Cell("L" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("M" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("M" + row).DataType = XLDataType.Text;
                try
                {
                    wb_Ffin.Cell("N" + row).Value = item.ThTien;
                    wb_Ffin.Cell("N" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("N" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("N" + row).Value = item.ThTien;
                    wb_Ffin.Cell("N" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("N" + row).DataType = XLDataType.Number;
                }
                // Columns O and P are written as apostrophe-only text cells.
                wb_Ffin.Cell("O" + row).Value = "'";
                wb_Ffin.Cell("O" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("P" + row).Value = "'";
                wb_Ffin.Cell("P" + row).DataType = XLDataType.Text;
                row++;
            }

            // The out parameters follow the same rule: rowOut equals 2 plus the number of
            // invoices.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;

            return wb_Ffin;
        }

        public static IXLWorksheet GetWb_Ffin_PhieuKhac(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            IXLWorksheet wb_Ffin = workbook.Worksheet("FastFinancial");

            string colStartName = "A";
            // AJ closes a 36-column header range, which comes to "A1:AJ1" for the styling calls.
            string colFinishName = "AJ";
            int rowDetail = 1;
            int row = rowDetail;
            wb_Ffin.Cell("A" + row).Value = "Đơn vị";
            wb_Ffin.Cell("B" + row).Value = "Mã khách";
            wb_Ffin.Cell("C" + row).Value = "Ngày ct";
            wb_Ffin.Cell("D" + row).Value = "Số chứng từ";
            wb_Ffin.Cell("E" + row).Value = "Mã nt";
            wb_Ffin.Cell("F" + row).Value = "Tỷ giá";
            wb_Ffin.Cell("G" + row).Value = "Tk";
            wb_Ffin.Cell("H" + row).Value = "Nhóm định khoản";
            wb_Ffin.Cell("I" + row).Value = "Diễn giải";
            wb_Ffin.Cell("J" + row).Value = "Ps nợ";
            wb_Ffin.Cell("K" + row).Value = "Ps có";
            wb_Ffin.Cell("L" + row).Value = "Diễn giải chi tiết";
            wb_Ffin.Cell("M" + row).Value = "Mã bp";
            wb_Ffin.Cell("N" + row).Value = "Mã phí";
            wb_Ffin.Cell("O" + row).Value = "Mã kh";
            wb_Ffin.Cell("P" + row).Value = "Mã vụ việc";
            wb_Ffin.Cell("Q" + row).Value = "Mẫu báo cáo";
            wb_Ffin.Cell("R" + row).Value = "Mã tính chất";
            wb_Ffin.Cell("S" + row).Value = "Ký hiệu mẫu";
            wb_Ffin.Cell("T" + row).Value = "Số hóa đơn";
            wb_Ffin.Cell("U" + row).Value = "Số seri";
            wb_Ffin.Cell("V" + row).Value = "Ngày hđ";
            wb_Ffin.Cell("W" + row).Value = "Mã ncc";
            wb_Ffin.Cell("X" + row).Value = "Tên ncc";
            wb_Ffin.Cell("Y" + row).Value = "Địa chỉ";
            wb_Ffin.Cell("Z" + row).Value = "Mã số thuế";
            wb_Ffin.Cell("AA" + row).Value = "Tên hàng hóa - dịch vụ";
            wb_Ffin.Cell("AB" + row).Value = "Tiền hàng";
            wb_Ffin.Cell("AC" + row).Value = "Mã thuế";
            wb_Ffin.Cell("AD" + row).Value = "Thuế suất";
            wb_Ffin.Cell("AE" + row).Value = "Tk thuế";
            wb_Ffin.Cell("AF" + row).Value = "Tk đối ứng";
            wb_Ffin.Cell("AG" + row).Value = "Thuế";
            wb_Ffin.Cell("AH" + row).Value = "Cục thuế";
            wb_Ffin.Cell("AI" + row).Value = "Ghi chú";
            wb_Ffin.Cell("AJ" + row).Value = "Vụ việc thuế";
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb_Ffin.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wb_Ffin.Columns(colStartName).Width = 2;
            row++;

            ObservableCollection<Invoice> ListData_ = new ObservableCollection<Invoice>(ListData);
            ListData_ = new ObservableCollection<Invoice>(ListData_.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in ListData_)
            {
                wb_Ffin.Cell("A" + row).Value = "'";
                wb_Ffin.Cell("A" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("B" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Ffin.Cell("B" + row).DataType = XLDataType.Text;
                // The date goes into column C here, and the same value is written again as the
                // invoice date in column V.
                wb_Ffin.Cell("C" + row).Value = item.Ngay_Hoa_Don;
                wb_Ffin.Cell("C" + row).DataType = XLDataType.DateTime;
                wb_Ffin.Cell("D" + row).Value = "'" + item.So_Hoa_Don;
                wb_Ffin.Cell("D" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("E" + row).Value = "'" + item.Ma_Tte;
                wb_Ffin.Cell("E" + row).DataType = XLDataType.Text;
                try
                {
                    wb_Ffin.Cell("F" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("F" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("F" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("F" + row).Value = item.Ty_Gia;
                    wb_Ffin.Cell("F" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("F" + row).DataType = XLDataType.Number;
                }
                wb_Ffin.Cell("G" + row).Value = "'";
                wb_Ffin.Cell("G" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("H" + row).Value = "'";
                wb_Ffin.Cell("H" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("I" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("I" + row).DataType = XLDataType.Text;
                // ThTien goes into column J, and column K always receives the number 0. Each row
                // therefore carries its full amount in J and zero in K.
                try
                {
                    wb_Ffin.Cell("J" + row).Value = item.ThTien;
                    wb_Ffin.Cell("J" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("J" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("J" + row).Value = item.ThTien;
                    wb_Ffin.Cell("J" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("J" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // The constant 0 goes through the same try-then-fallback formatting pattern as
                    // the real amounts.
                    wb_Ffin.Cell("K" + row).Value = 0;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("K" + row).Value = 0;
                    wb_Ffin.Cell("K" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("K" + row).DataType = XLDataType.Number;
                }
                // Column L repeats the InfoInvoiceBan or InfoInvoiceMua text already written to
                // column I.
                wb_Ffin.Cell("L" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Ffin.Cell("L" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("M" + row).Value = "'";
                wb_Ffin.Cell("M" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("N" + row).Value = "'";
                wb_Ffin.Cell("N" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("O" + row).Value = "'";
                wb_Ffin.Cell("O" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("P" + row).Value = "'";
                wb_Ffin.Cell("P" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("Q" + row).Value = "'";
                wb_Ffin.Cell("Q" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("R" + row).Value = "'";
                wb_Ffin.Cell("R" + row).DataType = XLDataType.Text;
                // Columns S, T and U carry the Mau_So, So_Hoa_Don and So_Seri fields as prefixed
                // text.
                wb_Ffin.Cell("S" + row).Value = "'" + item.Mau_So;
                wb_Ffin.Cell("S" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("T" + row).Value = "'" + item.So_Hoa_Don;
                wb_Ffin.Cell("T" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("U" + row).Value = "'" + item.So_Seri;
                wb_Ffin.Cell("U" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("V" + row).Value = item.Ngay_Hoa_Don;
                wb_Ffin.Cell("V" + row).DataType = XLDataType.DateTime;
                // Column W repeats the partner code from column B.
                wb_Ffin.Cell("W" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Ffin.Cell("W" + row).DataType = XLDataType.Text;
                // The name falls back from Ten_Nmua to Ong_Ba_Mua when Ten_Nmua is null or empty.
                // If reading either property throws, the empty catch leaves the name as "".
                var nguoiMua = "";
                try
                {
                    nguoiMua = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                }
                catch { }
                // The fallback name is used only outside the "V" case. For "V", Ten_Nban is
                // written directly, with no fallback.
                wb_Ffin.Cell("X" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : nguoiMua);
                wb_Ffin.Cell("X" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("Y" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb_Ffin.Cell("Y" + row).DataType = XLDataType.Text;
                // The tax code column follows the same "V" choice, using Mst_Nban or Mst_Nmua.
                wb_Ffin.Cell("Z" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Mst_Nban : item.Mst_Nmua);
                wb_Ffin.Cell("Z" + row).DataType = XLDataType.Text;
                // Unlike the other text cells, THHDVu is written without the apostrophe prefix,
                // though its cell is still typed as Text.
                wb_Ffin.Cell("AA" + row).Value = item.THHDVu;
                wb_Ffin.Cell("AA" + row).DataType = XLDataType.Text;
                try
                {
                    // This is the same ThTien value as column J, written again for the
                    // invoice-detail part of the row.
                    wb_Ffin.Cell("AB" + row).Value = item.ThTien;
                    wb_Ffin.Cell("AB" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("AB" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("AB" + row).Value = item.ThTien;
                    wb_Ffin.Cell("AB" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("AB" + row).DataType = XLDataType.Number;
                }
                wb_Ffin.Cell("AC" + row).Value = "'";
                wb_Ffin.Cell("AC" + row).DataType = XLDataType.Text;
                // TSuat is written as prefixed text, not as a number, so the cell gets no number
                // format.
                wb_Ffin.Cell("AD" + row).Value = "'" + item.TSuat;
                wb_Ffin.Cell("AD" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("AE" + row).Value = "'";
                wb_Ffin.Cell("AE" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("AF" + row).Value = "'";
                wb_Ffin.Cell("AF" + row).DataType = XLDataType.Text;
                // Both branches write Tien_Thue; only the number format differs.
                try
                {
                    wb_Ffin.Cell("AG" + row).Value = item.Tien_Thue;
                    wb_Ffin.Cell("AG" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Ffin.Cell("AG" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Ffin.Cell("AG" + row).Value = item.Tien_Thue;
                    wb_Ffin.Cell("AG" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Ffin.Cell("AG" + row).DataType = XLDataType.Number;
                }
                // The final three columns, AH to AJ, are apostrophe-only text cells.
                wb_Ffin.Cell("AH" + row).Value = "'";
                wb_Ffin.Cell("AH" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("AI" + row).Value = "'";
                wb_Ffin.Cell("AI" + row).DataType = XLDataType.Text;
                wb_Ffin.Cell("AJ" + row).Value = "'";
                wb_Ffin.Cell("AJ" + row).DataType = XLDataType.Text;
                row++;
            }

            // With 10 invoices, rows 2 to 11 are filled and rowOut is 12. The caller gets "A" and
            // "AJ" as the column bounds.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;

            return wb_Ffin;
        }
        #endregion
    }
}
