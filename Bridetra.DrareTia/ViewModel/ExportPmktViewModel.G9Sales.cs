/*
 * Fills the "G9" worksheet of a workbook the caller supplies with a sales-invoice layout. It
 * writes one bold, centred header row of 58 columns (A to BF), then one data row per invoice,
 * taken in invoice-date order. Each row copies invoice fields into fixed columns and uses the
 * sLoaiHDon flag to choose between the seller-side and buyer-side party fields. It derives
 * converted amounts by multiplying by the exchange rate, picks the debit account from the invoice
 * total, and works out a VAT percent either from the rate text or from the tax amounts. The sheet,
 * its column span and its row bounds go back to the caller through out parameters, so the caller
 * can style or read the written range.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Report;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Writes the header and data rows and returns the worksheet. colStartNameOut and
        /// colFinishNameOut are always "A" and "BF". rowDetailOut is the header row (1). rowOut is
        /// one past the last data row: three invoices fill rows 2 to 4 and give rowOut 5, while an
        /// empty ListData leaves only the header and gives rowOut 2. sLoaiHDon must not be null,
        /// because each row calls Equals on it.
        /// </summary>
        public IXLWorksheet GetWb_G9Ac_BanHang(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is looked up by name rather than created, so the workbook must already
            // contain a sheet called "G9". Existing cell values in the rows written here are
            // overwritten.
            IXLWorksheet wb = workbook.Worksheet("G9");

            // These two letters bound every range built in this method and are also returned to
            // the caller, so they must match the first and last header columns written below.
            string colStartName = "A";
            string colFinishName = "BF";
            // The header sits on row 1, and data starts on the next row after the header is
            // written.
            int rowDetail = 1;
            int row = rowDetail;

            //tao header
            wb.Cell("A" + row.ToString()).Value = "Loại hóa đơn (*)";
            wb.Cell("B" + row.ToString()).Value = "Hình thức thanh toán (*)";
            wb.Cell("C" + row.ToString()).Value = "Kiêm phiếu xuất (*)";
            wb.Cell("D" + row.ToString()).Value = "Ngày hóa đơn (*)";
            wb.Cell("E" + row.ToString()).Value = "Mẫu số HĐ";
            wb.Cell("F" + row.ToString()).Value = "Ký hiệu HĐ";
            wb.Cell("G" + row.ToString()).Value = "Số hóa đơn (*)";
            wb.Cell("H" + row.ToString()).Value = "Số PT/GBC";
            wb.Cell("I" + row.ToString()).Value = "Số phiếu xuất";
            wb.Cell("J" + row.ToString()).Value = "Hạn thanh toán";
            wb.Cell("K" + row.ToString()).Value = "Mã hợp đồng";
            wb.Cell("L" + row.ToString()).Value = "Loại tiền (*)";
            wb.Cell("M" + row.ToString()).Value = "Tỷ giá (*)";
            wb.Cell("N" + row.ToString()).Value = "Mã khách hàng (*)";
            wb.Cell("O" + row.ToString()).Value = "Tên khách hàng (*)";
            wb.Cell("P" + row.ToString()).Value = "Địa chỉ";
            wb.Cell("Q" + row.ToString()).Value = "Mã số thuế";
            wb.Cell("R" + row.ToString()).Value = "Diễn giải";
            wb.Cell("S" + row.ToString()).Value = "NV bán hàng";
            wb.Cell("T" + row.ToString()).Value = "Kèm theo";
            wb.Cell("U" + row.ToString()).Value = "Người nộp";
            wb.Cell("V" + row.ToString()).Value = "Nộp vào TK ngân hàng";
            wb.Cell("W" + row.ToString()).Value = "Ngân hàng nhận tiền";
            wb.Cell("X" + row.ToString()).Value = "Mã hàng (*)";
            wb.Cell("Y" + row.ToString()).Value = "Tên hàng";
            wb.Cell("Z" + row.ToString()).Value = "Mã Kho";
            wb.Cell("AA" + row.ToString()).Value = "TK Nợ (*)";
            wb.Cell("AB" + row.ToString()).Value = "TK Có (*)";
            wb.Cell("AC" + row.ToString()).Value = "Đối tượng (Chi tiết) (*)";
            wb.Cell("AD" + row.ToString()).Value = "Đơn vị tính";
            wb.Cell("AE" + row.ToString()).Value = "Số lượng";
            wb.Cell("AF" + row.ToString()).Value = "Đơn giá";
            wb.Cell("AG" + row.ToString()).Value = "Đơn giá quy đổi";
            wb.Cell("AH" + row.ToString()).Value = "SL bán lẻ";
            wb.Cell("AI" + row.ToString()).Value = "Tổng SL chuyển đổi";
            wb.Cell("AJ" + row.ToString()).Value = "ĐG bán lẻ";
            wb.Cell("AK" + row.ToString()).Value = "ĐG bán lẻ QĐ";
            wb.Cell("AL" + row.ToString()).Value = "Thành tiền";
            wb.Cell("AM" + row.ToString()).Value = "Thành tiền quy đổi";
            wb.Cell("AN" + row.ToString()).Value = "Tỷ lệ CK (%)";
            wb.Cell("AO" + row.ToString()).Value = "Tiền chiết khấu";
            wb.Cell("AP" + row.ToString()).Value = "Tiền CK quy đổi";
            wb.Cell("AQ" + row.ToString()).Value = "TK chiết khấu";
            wb.Cell("AR" + row.ToString()).Value = "Số lô";
            wb.Cell("AS" + row.ToString()).Value = "Hạn dùng";
            wb.Cell("AT" + row.ToString()).Value = "Bảo hành";
            wb.Cell("AU" + row.ToString()).Value = "Khoản mục chi phí";
            wb.Cell("AV" + row.ToString()).Value = "Đối tượng THCP";
            wb.Cell("AW" + row.ToString()).Value = "Người vận chuyển";
            wb.Cell("AX" + row.ToString()).Value = "% thuế GTGT";
            wb.Cell("AY" + row.ToString()).Value = "Tiền thuế GTGT";
            wb.Cell("AZ" + row.ToString()).Value = "Tiền thuế GTGT quy đổi";
            wb.Cell("BA" + row.ToString()).Value = "TK thuế GTGT";
            wb.Cell("BB" + row.ToString()).Value = "Mã thống kê";
            wb.Cell("BC" + row.ToString()).Value = "TK Kho";
            wb.Cell("BD" + row.ToString()).Value = "TK giá vốn";
            wb.Cell("BE" + row.ToString()).Value = "Đơn giá xuất";
            wb.Cell("BF" + row.ToString()).Value = "Tiền vốn";
            // Bold and centring are applied to the whole header span A1:BF1 in one range rather
            // than cell by cell.
            wb.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Font.Bold = true;
            wb.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Alignment.Horizontal =
                XLAlignmentHorizontalValues.Center;

            // Only column A is narrowed. Every other column keeps its existing width.
            wb.Columns(colStartName).Width = 2;

            // Moves past the header so the first invoice lands on row 2.
            row++;

            // Copying into a new collection means the sort below never reorders the caller's
            // ListData.
            ObservableCollection<Invoice> mListData = new ObservableCollection<Invoice>(ListData);
            // OrderBy is a stable sort, so invoices with the same Ngay_Hoa_Don keep their original
            // relative order in the sheet.
            mListData = new ObservableCollection<Invoice>(mListData.OrderBy(x => x.Ngay_Hoa_Don));
            // Each invoice becomes exactly one row. Columns T to W, AQ to AW and BB are not
            // written for data rows and keep whatever the sheet already holds.
            foreach (Invoice d in mListData)
            {
                // Columns with no source field (A, B, C, H to K, S, Z) still get a lone apostrophe
                // and the Text type, so those cells are not left untouched.
                wb.Cell("A" + row.ToString()).Value = "'";
                wb.Cell("A" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("B" + row.ToString()).Value = "'";
                wb.Cell("B" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("C" + row.ToString()).Value = "'";
                wb.Cell("C" + row.ToString()).DataType = XLDataType.Text;
                // The date cell is typed DateTime, so it stays a real date value rather than text.
                wb.Cell("D" + row.ToString()).Value = d.Ngay_Hoa_Don;
                wb.Cell("D" + row.ToString()).DataType = XLDataType.DateTime;
                wb.Cell("E" + row.ToString()).Value = d.Mau_So;
                wb.Cell("F" + row.ToString()).Value = d.So_Seri;
                // The invoice number is prefixed with an apostrophe and typed Text, so a number
                // such as 0001234 keeps its leading zeros.
                wb.Cell("G" + row.ToString()).Value = "'" + d.So_Hoa_Don;
                wb.Cell("G" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("H" + row.ToString()).Value = "'";
                wb.Cell("H" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("I" + row.ToString()).Value = "'";
                wb.Cell("I" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("J" + row.ToString()).Value = "'";
                wb.Cell("J" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("K" + row.ToString()).Value = "'";
                wb.Cell("K" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("L" + row.ToString()).Value = d.Ma_Tte;
                wb.Cell("L" + row.ToString()).DataType = XLDataType.Text;
                // Each numeric cell is written inside a try. If the write throws, the catch writes
                // the same value again with a format that swaps the roles of comma and dot
                // ("#.##0,00" instead of "#,##0.00"). If the catch also throws, the exception
                // leaves the method.
                try
                {
                    wb.Cell("M" + row.ToString()).Value = d.Ty_Gia;
                    wb.Cell("M" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("M" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("M" + row.ToString()).Value = d.Ty_Gia;
                    wb.Cell("M" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("M" + row.ToString()).DataType = XLDataType.Number;
                }
                // When sLoaiHDon is "V", the party columns (N, O, P, Q, R, AC) take the
                // seller-side fields (MNCCap, Ten_Nban, Dchi_Nban, Mst_Nban, InfoInvoiceBan). For
                // any other value they take the buyer-side fields.
                wb.Cell("N" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.MNCCap : d.MKHang);
                wb.Cell("N" + row.ToString()).DataType = XLDataType.Text;
                // The buyer name falls back to Ong_Ba_Mua when Ten_Nmua is null or empty. If
                // reading either property throws, the exception is swallowed and the name stays an
                // empty string.
                string TenKhach = "";
                try
                {
                    TenKhach = string.IsNullOrEmpty(d.Ten_Nmua) ? d.Ong_Ba_Mua : d.Ten_Nmua;
                }
                catch
                {

                }
                // For "V" invoices the computed buyer name is ignored and the seller name is
                // written instead.
                wb.Cell("O" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.Ten_Nban : TenKhach);
                wb.Cell("O" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("P" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.Dchi_Nban : d.Dchi_Nmua);
                wb.Cell("P" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("Q" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.Mst_Nban : d.Mst_Nmua);
                wb.Cell("Q" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("R" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.InfoInvoiceBan : d.InfoInvoiceMua);
                wb.Cell("R" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("S" + row.ToString()).Value = "'";
                wb.Cell("S" + row.ToString()).DataType = XLDataType.Text;
                // The goods code and name come straight from the invoice, so each invoice
                // contributes a single goods line.
                wb.Cell("X" + row.ToString()).Value = "'" + d.MHHDVu;
                wb.Cell("X" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("Y" + row.ToString()).Value = "'" + d.THHDVu;
                wb.Cell("Y" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("Z" + row.ToString()).Value = "'";
                wb.Cell("Z" + row.ToString()).DataType = XLDataType.Text;
                // The debit account depends on the invoice total. A total above 20,000,000 (for
                // example 25,000,000) takes _sTk331, while exactly 20,000,000 or less takes
                // _sTk111.
                wb.Cell("AA" + row.ToString()).Value = "'" + (d.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wb.Cell("AA" + row.ToString()).DataType = XLDataType.Text;
                // The credit account is taken per invoice from TkVt, unlike the other account
                // columns, which come from the class's _sTk fields.
                wb.Cell("AB" + row.ToString()).Value = "'" + d.TkVt;
                wb.Cell("AB" + row.ToString()).DataType = XLDataType.Text;
                // The detail-object column repeats the party code written to column N.
                wb.Cell("AC" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? d.MNCCap : d.MKHang);
                wb.Cell("AC" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("AD" + row.ToString()).Value = "'" + d.DVTinh;
                wb.Cell("AD" + row.ToString()).DataType = XLDataType.Text;
                // Quantity is written to AE here and written again to AI further down, so both
                // columns always hold the same figure.
                try
                {
                    wb.Cell("AE" + row.ToString()).Value = d.SLuong;
                    wb.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AE" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AE" + row.ToString()).Value = d.SLuong;
                    wb.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AE" + row.ToString()).DataType = XLDataType.Number;
                }
                // After writing AE, AF, AG, AL, AM, AO and AP, the helper is called with that
                // column's letter and an empty string. The other columns have no such call.
                BridetraLibrary.CreateLogFile("AE", "");
                try
                {
                    wb.Cell("AF" + row.ToString()).Value = d.DGia;
                    wb.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AF" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AF" + row.ToString()).Value = d.DGia;
                    wb.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AF" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AF", "");
                try
                {
                    // The converted unit price is DGia times Ty_Gia. For example, a price of 100
                    // at a rate of 23,000 gives 2,300,000.
                    wb.Cell("AG" + row.ToString()).Value = d.DGia * d.Ty_Gia;
                    wb.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AG" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AG" + row.ToString()).Value = d.DGia * d.Ty_Gia;
                    wb.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AG" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AG", "");
                try
                {
                    // Columns AH, AJ, AK, AN, BE and BF are always written as numeric zero with a
                    // number format, not left blank.
                    wb.Cell("AH" + row.ToString()).Value = 0;
                    wb.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AH" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AH" + row.ToString()).Value = 0;
                    wb.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AH" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("AI" + row.ToString()).Value = d.SLuong;
                    wb.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AI" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AI" + row.ToString()).Value = d.SLuong;
                    wb.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AI" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("AJ" + row.ToString()).Value = 0;
                    wb.Cell("AJ" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AJ" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AJ" + row.ToString()).Value = 0;
                    wb.Cell("AJ" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AJ" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("AK" + row.ToString()).Value = 0;
                    wb.Cell("AK" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AK" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AK" + row.ToString()).Value = 0;
                    wb.Cell("AK" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AK" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    // Amount columns (AL, AM, AO, AP, AX, AY, AZ, BE, BF) use the whole-number
                    // format "#,##0". Quantities, prices, rates and the discount percent use two
                    // decimals.
                    wb.Cell("AL" + row.ToString()).Value = d.ThTien;
                    wb.Cell("AL" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AL" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AL" + row.ToString()).Value = d.ThTien;
                    wb.Cell("AL" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AL" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AL", "");
                try
                {
                    // The converted line amount is ThTien times Ty_Gia, written in the same way as
                    // the converted unit price in AG.
                    wb.Cell("AM" + row.ToString()).Value = d.ThTien * d.Ty_Gia;
                    wb.Cell("AM" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AM" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AM" + row.ToString()).Value = d.ThTien * d.Ty_Gia;
                    wb.Cell("AM" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AM" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AM", "");
                try
                {
                    wb.Cell("AN" + row.ToString()).Value = 0;
                    wb.Cell("AN" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("AN" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AN" + row.ToString()).Value = 0;
                    wb.Cell("AN" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("AN" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    // The discount amount is copied from Tien_Ckkm, and AP below holds Tien_Ckkm
                    // times Ty_Gia.
                    wb.Cell("AO" + row.ToString()).Value = d.Tien_Ckkm;
                    wb.Cell("AO" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AO" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AO" + row.ToString()).Value = d.Tien_Ckkm;
                    wb.Cell("AO" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AO" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AO", "");
                try
                {
                    wb.Cell("AP" + row.ToString()).Value = d.Tien_Ckkm * d.Ty_Gia;
                    wb.Cell("AP" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AP" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AP" + row.ToString()).Value = d.Tien_Ckkm * d.Ty_Gia;
                    wb.Cell("AP" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AP" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AP", "");
                // The VAT percent is built as a string that starts at "0" and is only replaced
                // when a usable rate or tax amounts exist.
                string vat = "0";

                // The rate text is used only when it contains "%" somewhere after its first
                // character and does not contain "KHAC". A value that starts with "%" or that has
                // no "%" leaves vat at "0".
                if (!string.IsNullOrEmpty(d.TSuat) && d.TSuat.IndexOf("%") > 0 && d.TSuat.IndexOf("KHAC") < 0)
                {
                    // Removing the percent sign and trimming turns "10%" into "10". If nothing
                    // remains after that, vat goes back to "0".
                    vat = d.TSuat.Replace("%", "").Trim();

                    if (string.IsNullOrEmpty(vat))
                    {
                        vat = "0";
                    }
                }
                // Cuts off any fraction, whether it is marked by a dot or a comma, so "8.5" or
                // "8,5" becomes "8". The percent is therefore always a whole number.
                if (vat.Contains(".")) vat = vat.Substring(0, vat.IndexOf("."));
                if (vat.Contains(",")) vat = vat.Substring(0, vat.IndexOf(","));

                // When the rate text gave no percent, it is derived from the amounts, but only if
                // both the tax amount and the taxable amount are positive. This also keeps the
                // division away from zero.
                if (d.Tien_Thue > 0 && d.Tien_Tthue > 0 && vat == "0")
                {
                    // For example, tax 800 on a taxable amount of 10,000 gives 800 × 100 / 10,000
                    // = 8, which is rounded to 0 decimals to give "8".
                    vat = (Math.Round((d.Tien_Thue * 100) / d.Tien_Tthue, 0)).ToString();
                }

                // Repeats the cut-off on the derived value, in case its text form carries a
                // decimal separator.
                if (vat.Contains(".")) vat = vat.Substring(0, vat.IndexOf("."));
                if (vat.Contains(",")) vat = vat.Substring(0, vat.IndexOf(","));
                try
                {
                    // vat is still a string when it is assigned here. The Number data type and the
                    // format are applied to the cell after the assignment.
                    wb.Cell("AX" + row.ToString()).Value = vat;
                    wb.Cell("AX" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AX" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AX" + row.ToString()).Value = vat;
                    wb.Cell("AX" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AX" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    // The tax amount is written as is. AZ below holds it multiplied by Ty_Gia.
                    wb.Cell("AY" + row.ToString()).Value = d.Tien_Thue;
                    wb.Cell("AY" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AY" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AY" + row.ToString()).Value = d.Tien_Thue;
                    wb.Cell("AY" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AY" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("AZ" + row.ToString()).Value = d.Tien_Thue * d.Ty_Gia;
                    wb.Cell("AZ" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("AZ" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("AZ" + row.ToString()).Value = d.Tien_Thue * d.Ty_Gia;
                    wb.Cell("AZ" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("AZ" + row.ToString()).DataType = XLDataType.Number;
                }
                // The VAT, inventory and cost-of-goods account columns take the same class-level
                // account codes on every row, no matter what the invoice contains.
                wb.Cell("BA" + row.ToString()).Value = "'" + _sTk33311;
                wb.Cell("BA" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("BC" + row.ToString()).Value = "'" + _sTk15;
                wb.Cell("BC" + row.ToString()).DataType = XLDataType.Text;
                wb.Cell("BD" + row.ToString()).Value = "'" + _sTk632;
                wb.Cell("BD" + row.ToString()).DataType = XLDataType.Text;
                // The export unit cost (BE) and the cost amount (BF) are always written as zero.
                try
                {
                    wb.Cell("BE" + row.ToString()).Value = 0;
                    wb.Cell("BE" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("BE" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("BE" + row.ToString()).Value = 0;
                    wb.Cell("BE" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("BE" + row.ToString()).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("BF" + row.ToString()).Value = 0;
                    wb.Cell("BF" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("BF" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("BF" + row.ToString()).Value = 0;
                    wb.Cell("BF" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("BF" + row.ToString()).DataType = XLDataType.Number;
                }
                // The row counter is advanced after each invoice, so after the loop it points to
                // the first empty row below the data.
                row++;
            }

            // The out parameters are assigned only here, after the loop. If anything above throws,
            // the caller receives no bounds.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            // rowOut is exclusive, so the last data row is rowOut − 1. When there are no invoices,
            // that is the header row itself.
            rowOut = row;

            // The returned worksheet is the same instance held by the caller's workbook, so saving
            // that workbook keeps these writes.
            return wb;
        }
    }
}
