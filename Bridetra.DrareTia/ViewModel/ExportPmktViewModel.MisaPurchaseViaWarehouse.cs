/*
 * Fills the worksheet named "Misa" in a caller-supplied ClosedXML workbook with a purchase-import
 * table: one bold, centred header row, then one row per invoice, ordered by invoice date. Each
 * invoice row maps fields of Invoice into columns A through AW, reading the partial class's
 * account fields _sTk331, _sTk111 and _sTk1331. Some columns are left as blank text or fixed
 * zeros. The workbook must already contain a sheet with that name. The method returns that sheet
 * and reports the used column span and row bounds through out parameters, so the caller can format
 * or save the block.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.DrareTia.Model;
using Bridetra.BaseViewModel;
using Newtonsoft.Json;
using PuppeteerSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

using ClosedXML.Excel;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Returns the filled "Misa" sheet. On return colStartNameOut is "A", colFinishNameOut is
        /// "AW", rowDetailOut is 1 (the header row) and rowOut is the first row after the data.
        /// With three invoices, data fills rows 2 to 4 and rowOut is 5; with an empty list rowOut
        /// is 2. sLoaiHDon must not be null, because each row calls Equals on it.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaHang_Quakho4(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut,
           XLWorkbook workbook, ObservableCollection<Invoice> ListData, String sLoaiHDon)
        {
            // Worksheet(name) looks up an existing sheet; it does not create one.
            IXLWorksheet wsPO = workbook.Worksheet("Misa");
            // These bounds are used both for styling the header range and as the out values, so
            // they must stay in step with the last header column written below.
            string colStartName = "A", colFinishName = "AW";
            int rowDetail = 1, row = rowDetail;
            #region Tạo bảng
            // Header labels for columns A to AW; each label's column must match the column its
            // value is written to in the loop.
            wsPO.Cell("A" + row).Value = "Hiển thị trên sổ";
            wsPO.Cell("B" + row).Value = "Hình thức mua hàng";
            wsPO.Cell("C" + row).Value = "Phương thức thanh toán";
            wsPO.Cell("D" + row).Value = "Nhận kèm hóa đơn";
            wsPO.Cell("E" + row).Value = "Ngày hạch toán (*)";
            wsPO.Cell("F" + row).Value = "Ngày chứng từ (*)";
            wsPO.Cell("G" + row).Value = "Số phiếu nhập (*)";
            wsPO.Cell("H" + row).Value = "Số chứng từ thanh toán";
            wsPO.Cell("I" + row).Value = "Mẫu số HĐ";
            wsPO.Cell("J" + row).Value = "Ký hiệu HĐ";
            wsPO.Cell("K" + row).Value = "Số hóa đơn";
            wsPO.Cell("L" + row).Value = "Ngày hóa đơn";
            wsPO.Cell("M" + row).Value = "Mã nhà cung cấp";
            wsPO.Cell("N" + row).Value = "Tên nhà cung cấp";
            wsPO.Cell("O" + row).Value = "Người giao hàng";
            wsPO.Cell("P" + row).Value = "Diễn giải";
            wsPO.Cell("Q" + row).Value = "NV mua hàng";
            wsPO.Cell("R" + row).Value = "Loại tiền";
            wsPO.Cell("S" + row).Value = "Tỷ giá";
            wsPO.Cell("T" + row).Value = "Mã hàng (*)";
            wsPO.Cell("U" + row).Value = "Tên hàng";
            wsPO.Cell("V" + row).Value = "Kho";
            wsPO.Cell("W" + row).Value = "Hàng hóa giữ hộ/bán hộ";
            wsPO.Cell("X" + row).Value = "TK kho (*)";
            wsPO.Cell("Y" + row).Value = "TK công nợ/TK tiền (*)";
            wsPO.Cell("Z" + row).Value = "ĐVT";
            wsPO.Cell("AA" + row).Value = "Số lượng";
            wsPO.Cell("AB" + row).Value = "Đơn giá";
            wsPO.Cell("AC" + row).Value = "Thành tiền";
            wsPO.Cell("AD" + row).Value = "Thành tiền quy đổi";
            wsPO.Cell("AE" + row).Value = "Tỷ lệ CK";
            wsPO.Cell("AF" + row).Value = "Tiền chiết khấu";
            wsPO.Cell("AG" + row).Value = "Tiền chiết khấu quy đổi";
            wsPO.Cell("AH" + row).Value = "Phí hàng về kho/Chi phí mua hàng";
            wsPO.Cell("AI" + row).Value = "% thuế GTGT";
            wsPO.Cell("AJ" + row).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
            wsPO.Cell("AK" + row).Value = "Tiền thuế GTGT";
            wsPO.Cell("AL" + row).Value = "Tiền thuế GTGT quy đổi";
            wsPO.Cell("AM" + row).Value = "TKĐƯ thuế GTGT";
            wsPO.Cell("AN" + row).Value = "TK thuế GTGT";
            wsPO.Cell("AO" + row).Value = "Nhóm HHDV mua vào";
            wsPO.Cell("AP" + row).Value = "Phí trước hải quan";
            wsPO.Cell("AQ" + row).Value = "Giá tính thuế NK";
            wsPO.Cell("AR" + row).Value = "% thuế NK";
            wsPO.Cell("AS" + row).Value = "Tiền thuế NK";
            wsPO.Cell("AT" + row).Value = "TK thuế NK";
            wsPO.Cell("AU" + row).Value = "% thuế TTĐB";
            wsPO.Cell("AV" + row).Value = "Tiền thuế TTĐB";
            wsPO.Cell("AW" + row).Value = "TK thuế TTĐB";
            // Bold and centre alignment cover only the header row, from colStartName to
            // colFinishName.
            wsPO.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Font.Bold = true;
            wsPO.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Column A is narrowed to width 2; each of its data cells holds only an apostrophe.
            wsPO.Columns(colStartName).Width = 2;
            row++;
            #endregion
            #region Xuất excel
            // Copies the caller's items into a new collection before sorting, so ListData keeps
            // its own order.
            ObservableCollection<Invoice> List = new ObservableCollection<Invoice>(ListData);
            // OrderBy is a stable sort, so invoices sharing the same Ngay_Hoa_Don keep their
            // relative input order.
            List = new ObservableCollection<Invoice>(List.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (Invoice la in List)
            {
                // Placeholder text columns receive a lone apostrophe and are typed as Text, so
                // they are written rather than left empty.
                wsPO.Cell("A" + row).Value = "'";
                wsPO.Cell("A" + row).DataType = XLDataType.Text;
                wsPO.Cell("B" + row).Value = "'"; wsPO.Cell("B" + row).DataType = XLDataType.Text;
                wsPO.Cell("C" + row).Value = "'"; wsPO.Cell("C" + row).DataType = XLDataType.Text;
                wsPO.Cell("D" + row).Value = "'"; wsPO.Cell("D" + row).DataType = XLDataType.Text;
                // Columns E, F and L all receive the same Ngay_Hoa_Don, typed as DateTime.
                wsPO.Cell("E" + row).Value = la.Ngay_Hoa_Don; wsPO.Cell("E" + row).DataType = XLDataType.DateTime;
                wsPO.Cell("F" + row).Value = la.Ngay_Hoa_Don; wsPO.Cell("F" + row).DataType = XLDataType.DateTime;
                // So_Hoa_Don is written here and again in column K. Each copy gets a leading
                // apostrophe and Text type, so it is stored as text rather than converted to a
                // number.
                wsPO.Cell("G" + row).Value = "'" + la.So_Hoa_Don; wsPO.Cell("G" + row).DataType = XLDataType.Text;
                wsPO.Cell("H" + row).Value = "'"; wsPO.Cell("H" + row).DataType = XLDataType.Text;                
                wsPO.Cell("I" + row).Value = la.Mau_So;
                wsPO.Cell("J" + row).Value = la.So_Seri;
                wsPO.Cell("K" + row).Value = "'" + la.So_Hoa_Don; wsPO.Cell("K" + row).DataType = XLDataType.Text; 
                wsPO.Cell("L" + row).Value = la.Ngay_Hoa_Don; wsPO.Cell("L" + row).DataType = XLDataType.DateTime;
                // sLoaiHDon "V" selects the seller side: column M gets MNCCap, N gets Ten_Nban and
                // P gets InfoInvoiceBan. Any other value selects MKHang, the buyer name and
                // InfoInvoiceMua. The match is case-sensitive.
                wsPO.Cell("M" + row).Value = "'" + (sLoaiHDon.Equals("V") ? la.MNCCap : la.MKHang); wsPO.Cell("M" + row).DataType = XLDataType.Text; 
                string tenKhach = ""; 
                // Uses Ten_Nmua unless it is null or empty, then falls back to Ong_Ba_Mua. Any
                // exception while reading these leaves tenKhach as the empty string.
                try { tenKhach = string.IsNullOrEmpty(la.Ten_Nmua) ? la.Ong_Ba_Mua : la.Ten_Nmua; }
                catch { }
                wsPO.Cell("N" + row).Value = "'" + (sLoaiHDon.Equals("V") ? la.Ten_Nban : tenKhach); wsPO.Cell("N" + row).DataType = XLDataType.Text; 
                wsPO.Cell("O" + row).Value = "'"; wsPO.Cell("O" + row).DataType = XLDataType.Text;
                wsPO.Cell("P" + row).Value = "'" + (sLoaiHDon.Equals("V") ? la.InfoInvoiceBan : la.InfoInvoiceMua); wsPO.Cell("P" + row).DataType = XLDataType.Text;
                wsPO.Cell("Q" + row).Value = "'"; wsPO.Cell("Q" + row).DataType = XLDataType.Text;
                wsPO.Cell("R" + row).Value = "'" + la.Ma_Tte; wsPO.Cell("R" + row).DataType = XLDataType.Text; 
                // Records the column letter through BridetraLibrary.CreateLogFile once the
                // previous columns are written; similar calls follow several later columns.
                BridetraLibrary.CreateLogFile("S",""); 

                // Numeric cells follow one pattern: the value is set with a comma-grouped format
                // and Number type. If any of that throws, the catch writes the same value again
                // with the dot-grouped pattern.
                try
                {
                    wsPO.Cell("S" + row).Value = la.Ty_Gia; wsPO.Cell("S" + row).Style.NumberFormat.Format = "#,##0.00"; wsPO.Cell("S" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("S" + row).Value = la.Ty_Gia; wsPO.Cell("S" + row).Style.NumberFormat.Format = "#.##0,00"; wsPO.Cell("S" + row).DataType = XLDataType.Number; 
                }
                
                wsPO.Cell("T" + row).Value = "'" + la.MHHDVu; wsPO.Cell("T" + row).DataType = XLDataType.Text; 
                wsPO.Cell("U" + row).Value = "'" + la.THHDVu; wsPO.Cell("U" + row).DataType = XLDataType.Text; 
                wsPO.Cell("V" + row).Value = "'"; wsPO.Cell("V" + row).DataType = XLDataType.Text;
                wsPO.Cell("W" + row).Value = "'"; wsPO.Cell("W" + row).DataType = XLDataType.Text;
                wsPO.Cell("X" + row).Value = "'" + la.TkVt; wsPO.Cell("X" + row).DataType = XLDataType.Text; 
                // The account column depends on Tong_Tien. Above 20000000 it gets _sTk331; exactly
                // 20000000 or less gets _sTk111.
                wsPO.Cell("Y" + row).Value = "'" + (la.Tong_Tien > 20000000 ? _sTk331 : _sTk111); wsPO.Cell("Y" + row).DataType = XLDataType.Text; 
                wsPO.Cell("Z" + row).Value = "'" + la.DVTinh; wsPO.Cell("Z" + row).DataType = XLDataType.Text; 
                try
                {
                    wsPO.Cell("AA" + row).Value = la.SLuong; wsPO.Cell("AA" + row).Style.NumberFormat.Format = "#,##0.00"; wsPO.Cell("AA" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AA" + row).Value = la.SLuong; wsPO.Cell("AA" + row).Style.NumberFormat.Format = "#.##0,00"; wsPO.Cell("AA" + row).DataType = XLDataType.Number; 
                }
                BridetraLibrary.CreateLogFile("AA",""); 
                try
                {
                    wsPO.Cell("AB" + row).Value = la.DGia; wsPO.Cell("AB" + row).Style.NumberFormat.Format = "#,##0.00"; wsPO.Cell("AB" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AB" + row).Value = la.DGia; wsPO.Cell("AB" + row).Style.NumberFormat.Format = "#.##0,00"; wsPO.Cell("AB" + row).DataType = XLDataType.Number; 
                }
                BridetraLibrary.CreateLogFile("AB",""); 
                try { wsPO.Cell("AC" + row).Value = la.ThTien; wsPO.Cell("AC" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AC" + row).DataType = XLDataType.Number; }
                catch { wsPO.Cell("AC" + row).Value = la.ThTien; wsPO.Cell("AC" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AC" + row).DataType = XLDataType.Number; }
                BridetraLibrary.CreateLogFile("AC",""); 
                // Converted amount is ThTien times Ty_Gia, for example 1000 at rate 25 gives
                // 25000, shown with no decimals by the "#,##0" format.
                try { wsPO.Cell("AD" + row).Value = la.ThTien * la.Ty_Gia; wsPO.Cell("AD" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AD" + row).DataType = XLDataType.Number; }
                catch { wsPO.Cell("AD" + row).Value = la.ThTien * la.Ty_Gia; wsPO.Cell("AD" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AD" + row).DataType = XLDataType.Number; }
                BridetraLibrary.CreateLogFile("AD",""); 
                try
                {
                    // Fixed zero, like AH, AJ, AP, AQ, AR, AU and AV below; those columns carry no
                    // invoice data in this export.
                    wsPO.Cell("AE" + row).Value = 0;  wsPO.Cell("AE" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AE" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AE" + row).Value = 0;  wsPO.Cell("AE" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AE" + row).DataType = XLDataType.Number; 
                }
                BridetraLibrary.CreateLogFile("AE",""); 
                try
                {
                    wsPO.Cell("AF" + row).Value = la.Tien_Ckkm;  wsPO.Cell("AF" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AF" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AF" + row).Value = la.Tien_Ckkm;  wsPO.Cell("AF" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AF" + row).DataType = XLDataType.Number; 
                }
                BridetraLibrary.CreateLogFile("AF",""); 
                // Converted discount is Tien_Ckkm times Ty_Gia, mirroring the AD calculation for
                // amounts.
                try { wsPO.Cell("AG" + row).Value = la.Tien_Ckkm * la.Ty_Gia; wsPO.Cell("AG" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AG" + row).DataType = XLDataType.Number; }
                catch { wsPO.Cell("AG" + row).Value = la.Tien_Ckkm * la.Ty_Gia; wsPO.Cell("AG" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AG" + row).DataType = XLDataType.Number; }
                BridetraLibrary.CreateLogFile("AG",""); 
                try
                {
                    wsPO.Cell("AH" + row).Value = 0; wsPO.Cell("AH" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AH" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AH" + row).Value = 0; wsPO.Cell("AH" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AH" + row).DataType = XLDataType.Number; 
                }
                BridetraLibrary.CreateLogFile("AH",""); 
                {
                    // Derives a whole-number tax rate for column AI, starting from "0".
                    string tyLeThue = "0";
                    // The rate is read only when TSuat has a "%" after its first character and
                    // does not contain "KHAC". So "10%" gives "10", but "%" alone (index 0) or
                    // "KHAC:5%" keeps "0".
                    if (!string.IsNullOrEmpty(la.TSuat) && la.TSuat.IndexOf("%") > 0 && la.TSuat.IndexOf("KHAC") < 0)
                    {
                        // If stripping "%" and spaces leaves nothing, the rate falls back to "0".
                        tyLeThue = la.TSuat.Replace("%", "").Trim();
                        if (string.IsNullOrEmpty(tyLeThue)) { tyLeThue = "0"; }
                    }
                    // Cuts any fractional part at the first "." or ",", so "8.5" becomes "8" and
                    // "5,25" becomes "5"; the digits are truncated, not rounded.
                    if (tyLeThue.Contains(".")) { tyLeThue = tyLeThue.Substring(0, tyLeThue.IndexOf(".")); }
                    if (tyLeThue.Contains(",")) { tyLeThue = tyLeThue.Substring(0, tyLeThue.IndexOf(",")); }
                    // When no rate was taken from TSuat, it is computed from the amounts only if
                    // both Tien_Thue and Tien_Tthue are positive. For example, 500 and 10000 give
                    // 500*100/10000 = 5. Math.Round to zero digits uses round-half-to-even by
                    // default, so 2.5 becomes 2. If either amount is zero or negative, the rate
                    // stays "0".
                    if (la.Tien_Thue > 0 && la.Tien_Tthue > 0 && tyLeThue == "0")
                    {
                        tyLeThue = Math.Round(((la.Tien_Thue * 100) / la.Tien_Tthue), 0).ToString();
                    }
                    // Repeats the truncation because the computed rate's string form may carry a
                    // separator depending on the current culture.
                    if (tyLeThue.Contains(".")) { tyLeThue = tyLeThue.Substring(0, tyLeThue.IndexOf(".")); }
                    if (tyLeThue.Contains(",")) { tyLeThue = tyLeThue.Substring(0, tyLeThue.IndexOf(",")); }
                    try
                    {
                        // The rate is assigned as a string, then the cell's data type is set to
                        // Number with a whole-number format.
                        wsPO.Cell("AI" + row).Value = tyLeThue; wsPO.Cell("AI" + row).Style.NumberFormat.Format = "#,##0";  wsPO.Cell("AI" + row).DataType = XLDataType.Number; 
                    }
                    catch
                    {
                        wsPO.Cell("AI" + row).Value = tyLeThue; wsPO.Cell("AI" + row).Style.NumberFormat.Format = "#.##0";  wsPO.Cell("AI" + row).DataType = XLDataType.Number; 
                    }
                }
                try
                {
                    wsPO.Cell("AJ" + row).Value = 0; wsPO.Cell("AJ" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AJ" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AJ" + row).Value = 0; wsPO.Cell("AJ" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AJ" + row).DataType = XLDataType.Number; 
                }
                // Tax amount as given, then its converted value Tien_Thue times Ty_Gia in column
                // AL.
                try { wsPO.Cell("AK" + row).Value = la.Tien_Thue; wsPO.Cell("AK" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AK" + row).DataType = XLDataType.Number; }
                catch { wsPO.Cell("AK" + row).Value = la.Tien_Thue; wsPO.Cell("AK" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AK" + row).DataType = XLDataType.Number; }
                try { wsPO.Cell("AL" + row).Value = la.Tien_Thue * la.Ty_Gia; wsPO.Cell("AL" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AL" + row).DataType = XLDataType.Number; }
                catch { wsPO.Cell("AL" + row).Value = la.Tien_Thue * la.Ty_Gia; wsPO.Cell("AL" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AL" + row).DataType = XLDataType.Number; }
                wsPO.Cell("AM" + row).Value = "'"; wsPO.Cell("AM" + row).DataType = XLDataType.Text;
                // Column AN always takes _sTk1331, whatever the invoice's tax rate.
                wsPO.Cell("AN" + row).Value = "'" + _sTk1331; wsPO.Cell("AN" + row).DataType = XLDataType.Text; 
                wsPO.Cell("AO" + row).Value = "'"; wsPO.Cell("AO" + row).DataType = XLDataType.Text;
                try
                {
                    wsPO.Cell("AP" + row).Value = 0; wsPO.Cell("AP" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AP" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AP" + row).Value = 0; wsPO.Cell("AP" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AP" + row).DataType = XLDataType.Number; 
                }
                try
                {
                    wsPO.Cell("AQ" + row).Value = 0; wsPO.Cell("AQ" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AQ" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AQ" + row).Value = 0; wsPO.Cell("AQ" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AQ" + row).DataType = XLDataType.Number; 
                }
                try
                {
                    wsPO.Cell("AR" + row).Value = 0; wsPO.Cell("AR" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AR" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AR" + row).Value = 0; wsPO.Cell("AR" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AR" + row).DataType = XLDataType.Number; 
                }
                wsPO.Cell("AS" + row).Value = "'"; wsPO.Cell("AS" + row).DataType = XLDataType.Text;
                wsPO.Cell("AT" + row).Value = "'"; wsPO.Cell("AT" + row).DataType = XLDataType.Text;
                try
                {
                    wsPO.Cell("AU" + row).Value = 0; wsPO.Cell("AU" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AU" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AU" + row).Value = 0; wsPO.Cell("AU" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AU" + row).DataType = XLDataType.Number; 
                }
                try
                {
                    wsPO.Cell("AV" + row).Value = 0; wsPO.Cell("AV" + row).Style.NumberFormat.Format = "#,##0"; wsPO.Cell("AV" + row).DataType = XLDataType.Number; 
                }
                catch
                {
                    wsPO.Cell("AV" + row).Value = 0; wsPO.Cell("AV" + row).Style.NumberFormat.Format = "#.##0"; wsPO.Cell("AV" + row).DataType = XLDataType.Number; 
                }
                // Last column AW, matching colFinishName; new columns need a header, a value here
                // and an updated colFinishName.
                wsPO.Cell("AW" + row).Value = "'"; wsPO.Cell("AW" + row).DataType = XLDataType.Text;
                // Advances to the next row; after the loop row is one past the last data row and
                // is reported as rowOut.
                row++;
            }
            #endregion
            // Out parameters are assigned only after the loop completes. An exception that escapes
            // the loop, such as a null sLoaiHDon, propagates to the caller without returning the
            // sheet.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return wsPO;
        }
    }
}
