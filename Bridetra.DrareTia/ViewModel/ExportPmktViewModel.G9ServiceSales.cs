/*
 * Fills the worksheet named G9 of a ClosedXML workbook with a header row of 49 labelled columns
 * and one data row per invoice item, then returns the sheet together with the bounds of what it
 * wrote. The single method writes a bold, centred header in row 1, copies the incoming collection,
 * sorts the copy by invoice date and writes data rows from row 2 downward. The sLoaiHDon argument
 * switches the party columns between seller-side fields, when it is "V", and buyer-side fields
 * otherwise. Account codes are read from the class fields _sTk331, _sTk111, _sTk33311 and _sTk15.
 */
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Returns the G9 worksheet. The out values give the first and last header columns (A and
        /// AW), the header row (1) and the first row after the data. With three invoice items
        /// rowOut is 5, and with an empty list it is 2. sLoaiHDon has Equals called on it for every
        /// data row, so it must not be null when ListData has items.
        /// </summary>
        public IXLWorksheet GetWb_G9Ac_BanHangDv(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is looked up by name, so the workbook passed in has to already contain a
            // sheet called G9; this method does not add one.
            IXLWorksheet ws = workbook.Worksheet("G9");
            // Cells in column A has 2 character width
            string colStart = "A"; string colFinish = "AW";
            // row starts equal to rowDetail and is advanced by the loop, while rowDetail stays 1
            // and is returned as the header row.
            int rowDetail = 1; int row = rowDetail;
            // Write Header, Column 
            ws.Cell("A" + row).Value = "Loại hóa đơn (*)";
            ws.Cell("B" + row).Value = "Hình thức thanh toán (*)";
            ws.Cell("C" + row).Value = "Ngày hóa đơn (*)";
            ws.Cell("D" + row).Value = "Mẫu số HĐ";
            ws.Cell("E" + row).Value = "Ký hiệu HĐ";
            ws.Cell("F" + row).Value = "Số hóa đơn (*)";
            ws.Cell("G" + row).Value = "Số PT/GBC";
            ws.Cell("H" + row).Value = "Số phiếu";
            ws.Cell("I" + row).Value = "Hạn thanh toán";
            ws.Cell("J" + row).Value = "Loại tiền (*)";
            ws.Cell("K" + row).Value = "Tỷ giá (*)";
            ws.Cell("L" + row).Value = "Mã khách hàng (*)";
            ws.Cell("M" + row).Value = "Tên khách hàng (*)";
            ws.Cell("N" + row).Value = "Địa chỉ";
            ws.Cell("O" + row).Value = "Mã số thuế";
            ws.Cell("P" + row).Value = "Diễn giải";
            ws.Cell("Q" + row).Value = "Người liên hệ";
            ws.Cell("R" + row).Value = "NV bán hàng";
            ws.Cell("S" + row).Value = "Kèm theo";
            ws.Cell("T" + row).Value = "Người nộp";
            ws.Cell("U" + row).Value = "Nộp vào TK ngân hàng";
            ws.Cell("V" + row).Value = "Ngân hàng nhận tiền";
            ws.Cell("W" + row).Value = "Mã dịch vụ (*)";
            ws.Cell("X" + row).Value = "Tên dịch vụ (*)";
            ws.Cell("Y" + row).Value = "Mã Kho";
            ws.Cell("Z" + row).Value = "TK Nợ (*)";
            ws.Cell("AA" + row).Value = "TK Có (*)";
            ws.Cell("AB" + row).Value = "Đối tượng (Chi tiết) (*)";
            ws.Cell("AC" + row).Value = "Đơn vị tính";
            ws.Cell("AD" + row).Value = "Số lượng";
            ws.Cell("AE" + row).Value = "Đơn giá";
            ws.Cell("AF" + row).Value = "Đơn giá quy đổi";
            ws.Cell("AG" + row).Value = "Thành tiền";
            ws.Cell("AH" + row).Value = "Thành tiền quy đổi";
            ws.Cell("AI" + row).Value = "Tỷ lệ CK (%)";
            ws.Cell("AJ" + row).Value = "Tiền chiết khấu";
            ws.Cell("AK" + row).Value = "Tiền CK quy đổi";
            ws.Cell("AL" + row).Value = "TK chiết khấu";
            ws.Cell("AM" + row).Value = "Số lô";
            ws.Cell("AN" + row).Value = "Hạn dùng";
            ws.Cell("AO" + row).Value = "Bảo hành";
            ws.Cell("AP" + row).Value = "Khoản mục chi phí";
            ws.Cell("AQ" + row).Value = "Đối tượng THCP";
            ws.Cell("AR" + row).Value = "Người vận chuyển";
            ws.Cell("AS" + row).Value = "% thuế GTGT";
            ws.Cell("AT" + row).Value = "Tiền thuế GTGT";
            ws.Cell("AU" + row).Value = "Tiền thuế GTGT quy đổi";
            ws.Cell("AV" + row).Value = "TK thuế GTGT";
            ws.Cell("AW" + row).Value = "TK kho";

            // The styled range A1:AW1 is built from colStart, colFinish and row, so changing
            // colFinish widens or narrows both the bold and the centred areas.
            ws.Range(colStart + row + ":" + colFinish + row).Style.Font.Bold = true;
            ws.Range(colStart + row + ":" + colFinish + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Columns(colStart).Width = 2;
            row++;
            // Write Data
            var vd = new ObservableCollection<Invoice>(ListData);
            // The copy is wrapped again after OrderBy on Ngay_Hoa_Don, so rows come out in date
            // order and the caller's ListData is not reordered. Items that share a date keep their
            // input order because OrderBy is stable.
            vd = new ObservableCollection<Invoice>(vd.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var tmp in vd)
            {
                // The date cell is typed as DateTime so that it is held as a date rather than as
                // text.
                ws.Cell("C" + row).Value = tmp.Ngay_Hoa_Don; ws.Cell("C" + row).DataType = XLDataType.DateTime;
                ws.Cell("D" + row).Value = tmp.Mau_So;
                ws.Cell("E" + row).Value = tmp.So_Seri;
                // The invoice number is prefixed with an apostrophe and typed as Text so it is not
                // converted to a number, which keeps leading zeros. Column H repeats the same
                // number.
                ws.Cell("F" + row).Value = "'" + tmp.So_Hoa_Don; ws.Cell("F" + row).DataType = XLDataType.Text;
                ws.Cell("H" + row).Value = "'" + tmp.So_Hoa_Don; ws.Cell("H" + row).DataType = XLDataType.Text;
                ws.Cell("J" + row).Value = tmp.Ma_Tte; ws.Cell("J" + row).DataType = XLDataType.Text;
                // Each numeric column is written inside a try block with the pattern #,##0.00. If
                // any of the three steps throws, the catch writes the same value again with
                // #.##0,00, which swaps the roles of dot and comma. This pair repeats for every
                // number column below.
                try
                {
                    ws.Cell("K" + row).Value = tmp.Ty_Gia;
                    ws.Cell("K" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("K" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("K" + row).Value = tmp.Ty_Gia;
                    ws.Cell("K" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("K" + row).DataType = XLDataType.Number;
                }
                // When sLoaiHDon is "V", the customer code comes from MNCCap, otherwise from
                // MKHang. Column AB makes the same choice.
                ws.Cell("L" + row).Value = "'"+(sLoaiHDon.Equals("V") ? tmp.MNCCap : tmp.MKHang); ws.Cell("L" + row).DataType = XLDataType.Text;
                string ss = "";
                // ss falls back to Ong_Ba_Mua when Ten_Nmua is null or empty. If reading either
                // property throws, the empty catch leaves ss as an empty string and the row is
                // still written.
                try
                {
                    ss = string.IsNullOrEmpty(tmp.Ten_Nmua) ? tmp.Ong_Ba_Mua : tmp.Ten_Nmua;
                }
                catch { }
                // In the V case the name column ignores ss and uses Ten_Nban. Columns N, O and P
                // follow the same seller-or-buyer switch for address, tax code and description.
                ws.Cell("M" + row).Value = "'" + (sLoaiHDon.Equals("V") ? tmp.Ten_Nban : ss); ws.Cell("M" + row).DataType = XLDataType.Text;
                ws.Cell("N" + row).Value = "'" + (sLoaiHDon.Equals("V") ? tmp.Dchi_Nban : tmp.Dchi_Nmua); ws.Cell("N" + row).DataType = XLDataType.Text;
                ws.Cell("O" + row).Value = "'" + (sLoaiHDon.Equals("V") ? tmp.Mst_Nban : tmp.Mst_Nmua); ws.Cell("O" + row).DataType = XLDataType.Text;
                ws.Cell("P" + row).Value = "'" + (sLoaiHDon.Equals("V") ? tmp.InfoInvoiceBan : tmp.InfoInvoiceMua); ws.Cell("P" + row).DataType = XLDataType.Text;
                ws.Cell("W" + row).Value = "'" + tmp.MHHDVu; ws.Cell("W" + row).DataType = XLDataType.Text;
                ws.Cell("X" + row).Value = "'" + tmp.THHDVu; ws.Cell("X" + row).DataType = XLDataType.Text;
                // Y receives only the apostrophe prefix, so the column holds no code text.
                ws.Cell("Y" + row).Value = "'" + ""; ws.Cell("Y" + row).DataType = XLDataType.Text;
                // The debit account depends on the invoice total: above 20000000 it is _sTk331,
                // otherwise _sTk111. A total of exactly 20000000 therefore takes _sTk111, and
                // 20000001 takes _sTk331.
                ws.Cell("Z" + row).Value = "'" + (tmp.Tong_Tien > 20000000 ? _sTk331 : _sTk111); ws.Cell("Z" + row).DataType = XLDataType.Text;
                ws.Cell("AA" + row).Value = "'" + tmp.TkVt; ws.Cell("AA" + row).DataType = XLDataType.Text;
                ws.Cell("AB" + row).Value = "'" + (sLoaiHDon.Equals("V") ? tmp.MNCCap : tmp.MKHang); ws.Cell("AB" + row).DataType = XLDataType.Text;
                ws.Cell("AC" + row).Value = "'" + tmp.DVTinh; ws.Cell("AC" + row).DataType = XLDataType.Text;
                try
                {
                    ws.Cell("AD" + row).Value = tmp.SLuong;
                    ws.Cell("AD" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AD" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AD" + row).Value = tmp.SLuong;
                    ws.Cell("AD" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AD" + row).DataType = XLDataType.Number;
                }
                // After each of AD, AE, AF, AG, AH, AJ and AK, CreateLogFile is called with that
                // column letter and an empty second argument. AI, AS, AT and AU have no such call.
                Lib.BridetraLibrary.CreateLogFile("AD", "");
                try
                {
                    ws.Cell("AE" + row).Value = tmp.DGia;
                    ws.Cell("AE" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AE" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AE" + row).Value = tmp.DGia;
                    ws.Cell("AE" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AE" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AE", "");
                try
                {
                    // The converted unit price is DGia times Ty_Gia, so 100 at a rate of 23000
                    // gives 2300000. AH, AK and AU apply the same multiplication to ThTien,
                    // Tien_Ckkm and Tien_Thue.
                    ws.Cell("AF" + row).Value = tmp.DGia * tmp.Ty_Gia;
                    ws.Cell("AF" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AF" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AF" + row).Value = tmp.DGia * tmp.Ty_Gia;
                    ws.Cell("AF" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AF" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AF", "");
                try
                {
                    ws.Cell("AG" + row).Value = tmp.ThTien;
                    // Money columns use whole-number patterns such as #,##0, while the rate,
                    // quantity, unit-price and percentage columns keep two decimals.
                    ws.Cell("AG" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AG" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AG" + row).Value = tmp.ThTien;
                    ws.Cell("AG" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AG" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AG", "");
                try
                {
                    ws.Cell("AH" + row).Value = tmp.ThTien * tmp.Ty_Gia;
                    ws.Cell("AH" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AH" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AH" + row).Value = tmp.ThTien * tmp.Ty_Gia;
                    ws.Cell("AH" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AH" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AH", "");
                try
                {
                    // The discount percentage is always written as 0, even when Tien_Ckkm in AJ is
                    // non-zero.
                    ws.Cell("AI" + row).Value = 0;
                    ws.Cell("AI" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AI" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AI" + row).Value = 0;
                    ws.Cell("AI" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AI" + row).DataType = XLDataType.Number;
                }
                try
                {
                    ws.Cell("AJ" + row).Value = tmp.Tien_Ckkm;
                    ws.Cell("AJ" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AJ" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AJ" + row).Value = tmp.Tien_Ckkm;
                    ws.Cell("AJ" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AJ" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AJ", "");
                try
                {
                    ws.Cell("AK" + row).Value = tmp.Tien_Ckkm * tmp.Ty_Gia;
                    ws.Cell("AK" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AK" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AK" + row).Value = tmp.Tien_Ckkm * tmp.Ty_Gia;
                    ws.Cell("AK" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AK" + row).DataType = XLDataType.Number;
                }
                Lib.BridetraLibrary.CreateLogFile("AK", "");
                // ts builds the VAT percentage as a string and starts at 0.
                string ts = "0";
                // TSuat is used only if it has a % after its first character and does not contain
                // KHAC. For example, "10%" becomes "10", while "KHAC:5%" or a lone "%" leaves ts
                // at 0. A value that is blank once the % is removed also falls back to 0.
                if(!string.IsNullOrEmpty(tmp.TSuat) && tmp.TSuat.IndexOf("%")>0 && tmp.TSuat.IndexOf("KHAC") < 0)
                {
                    ts = tmp.TSuat.Replace("%", "").Trim();
                    if(string.IsNullOrEmpty(ts))
                    {
                        ts = "0";
                    }
                }
                // Any decimal part is cut off, not rounded, so "8.5" becomes "8". Both dot and
                // comma separators are checked.
                if(ts.Contains("."))
                {
                    ts = ts.Substring(0, ts.IndexOf("."));
                }
                if (ts.Contains(","))
                {
                    ts = ts.Substring(0, ts.IndexOf(","));
                }
                // When no usable rate was found, the rate is derived from the amounts as
                // Tien_Thue*100/Tien_Tthue, rounded to a whole number. For example, a tax of 80000
                // on 1000000 gives 8. If either amount is zero or below, ts stays 0.
                if (tmp.Tien_Thue > 0 && tmp.Tien_Tthue > 0 && ts == "0")
                {
                    ts = Math.Round((tmp.Tien_Thue * 100) / tmp.Tien_Tthue, 0).ToString();
                }
                // This second pair of cuts removes any fractional text that the string form of the
                // rounded value may carry, such as a trailing ".00" or ",00".
                if (ts.Contains("."))
                {
                    ts = ts.Substring(0, ts.IndexOf("."));
                }
                if (ts.Contains(","))
                {
                    ts = ts.Substring(0, ts.IndexOf(","));
                }
                try
                {
                    // ts is written as a string, and the following DataType assignment then marks
                    // the cell as Number.
                    ws.Cell("AS" + row).Value = ts;
                    ws.Cell("AS" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AS" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AS" + row).Value = ts;
                    ws.Cell("AS" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AS" + row).DataType = XLDataType.Number;
                }
                try
                {
                    ws.Cell("AT" + row).Value = tmp.Tien_Thue;
                    ws.Cell("AT" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AT" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AT" + row).Value = tmp.Tien_Thue;
                    ws.Cell("AT" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AT" + row).DataType = XLDataType.Number;
                }
                try
                {
                    ws.Cell("AU" + row).Value = tmp.Tien_Thue * tmp.Ty_Gia;
                    ws.Cell("AU" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AU" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AU" + row).Value = tmp.Tien_Thue * tmp.Ty_Gia;
                    ws.Cell("AU" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AU" + row).DataType = XLDataType.Number;
                }
                // The VAT and stock account columns take the field values _sTk33311 and _sTk15 on
                // every row.
                ws.Cell("AV" + row).Value = "'" + _sTk33311; ws.Cell("AV" + row).DataType = XLDataType.Text;
                ws.Cell("AW" + row).Value = "'" + _sTk15;  ws.Cell("AW" + row).DataType = XLDataType.Text;
                // row moves down once per invoice item, so after the loop it points at the first
                // empty row below the data.
                row++;
            }

            // The out values are set only after the loop, so rowOut reflects how many rows were
            // written.
            colStartNameOut = colStart;
            colFinishNameOut = colFinish;
            rowDetailOut = rowDetail;
            rowOut = row;
            return ws;
        }
    }
}
