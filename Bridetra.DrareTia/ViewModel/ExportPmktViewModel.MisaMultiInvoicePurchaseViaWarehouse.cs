/*
 * Builds one worksheet of a workbook in ClosedXML as a spreadsheet of invoice lines. Row 1 gets 52
 * bold, centred header labels across columns A to AZ. Each invoice, sorted by Ngay_Hoa_Don, then
 * gets one row: text cells get a leading apostrophe and Text type, and numeric cells get Number
 * type and a thousands-separated format. Whether sLoaiHDon equals "V" decides which invoice fields
 * fill the partner code, name and description columns. The column span and row bounds go back
 * through out parameters, so the caller can keep working on the same area of the sheet.
 */
using Bridetra.DrareTia.DTO;
using ClosedXML.Excel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel {
    /// <summary>
    /// ViewModel: ExportPmktViewModel
    /// </summary>
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel {
        /// <summary>
        /// Returns the filled sheet and reports the range it wrote: colStartNameOut "A",
        /// colFinishNameOut "AZ", rowDetailOut as the header row (1), and rowOut as the first row
        /// after the data. ListData must be non-null, since it is copied into a new collection, and
        /// sLoaiHDon must be non-null, since Equals is called on it for every row.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaHangNhieuHd_Quakho5(out string colStartNameOut, out string colFinishNameOut, out Int32 rowDetailOut, out Int32 rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon) {
            // Looks up an existing sheet named "Misa" in the given workbook rather than adding
            // one, so the workbook must already contain it.
            IXLWorksheet ws = workbook.Worksheet("Misa");
            // These two letters bound both the header styling range and the out values, so they
            // must stay in step with the first and last header cells written below.
            string colStartName = "A";
            string colFinishName = "AZ";
            // The header goes on rowDetail; row then advances past it, so the data starts on the
            // next row.
            Int32 rowDetail = 1;
            Int32 row = rowDetail;
            ws.Cell("A" + row.ToString()).Value = "Hiển thị trên sổ";
            ws.Cell("B" + row.ToString()).Value = "Hình thức mua hàng";
            ws.Cell("C" + row.ToString()).Value = "Phương thức thanh toán";
            ws.Cell("D" + row.ToString()).Value = "Nhận kèm hóa đơn";
            ws.Cell("E" + row.ToString()).Value = "Ngày hạch toán (*)";
            ws.Cell("F" + row.ToString()).Value = "Ngày chứng từ (*)";
            ws.Cell("G" + row.ToString()).Value = "Số phiếu nhập (*)";
            ws.Cell("H" + row.ToString()).Value = "Số chứng từ thanh toán";
            ws.Cell("I" + row.ToString()).Value = "Mã nhà cung cấp";
            ws.Cell("J" + row.ToString()).Value = "Tên nhà cung cấp";
            ws.Cell("K" + row.ToString()).Value = "Người giao hàng";
            ws.Cell("L" + row.ToString()).Value = "Diễn giải";
            ws.Cell("M" + row.ToString()).Value = "NV mua hàng";
            ws.Cell("N" + row.ToString()).Value = "Loại tiền";
            ws.Cell("O" + row.ToString()).Value = "Tỷ giá";
            ws.Cell("P" + row.ToString()).Value = "Mã hàng (*)";
            ws.Cell("Q" + row.ToString()).Value = "Tên hàng";
            ws.Cell("R" + row.ToString()).Value = "Kho";
            ws.Cell("S" + row.ToString()).Value = "Hàng hóa giữ hộ/bán hộ";
            ws.Cell("T" + row.ToString()).Value = "TK kho (*)";
            ws.Cell("U" + row.ToString()).Value = "TK công nợ/TK tiền (*)";
            ws.Cell("V" + row.ToString()).Value = "Đối tượng";
            ws.Cell("W" + row.ToString()).Value = "ĐVT";
            ws.Cell("X" + row.ToString()).Value = "Số lượng";
            ws.Cell("Y" + row.ToString()).Value = "Đơn giá";
            ws.Cell("Z" + row.ToString()).Value = "Thành tiền";
            ws.Cell("AA" + row.ToString()).Value = "Thành tiền quy đổi";
            ws.Cell("AB" + row.ToString()).Value = "Tỷ lệ CK";
            ws.Cell("AC" + row.ToString()).Value = "Tiền chiết khấu";
            ws.Cell("AD" + row.ToString()).Value = "Tiền chiết khấu quy đổi";
            ws.Cell("AE" + row.ToString()).Value = "Phí hàng về kho/Chi phí mua hàng";
            ws.Cell("AF" + row.ToString()).Value = "% thuế GTGT";
            ws.Cell("AG" + row.ToString()).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
            ws.Cell("AH" + row.ToString()).Value = "Tiền thuế GTGT";
            ws.Cell("AI" + row.ToString()).Value = "Tiền thuế GTGT quy đổi";
            ws.Cell("AJ" + row.ToString()).Value = "TKĐƯ thuế GTGT";
            ws.Cell("AK" + row.ToString()).Value = "TK thuế GTGT";
            ws.Cell("AL" + row.ToString()).Value = "Ngày hóa đơn";
            ws.Cell("AM" + row.ToString()).Value = "Số hóa đơn";
            ws.Cell("AN" + row.ToString()).Value = "Nhóm HHDV mua vào";
            ws.Cell("AO" + row.ToString()).Value = "Mã NCC";
            ws.Cell("AP" + row.ToString()).Value = "Tên NCC";
            ws.Cell("AQ" + row.ToString()).Value = "Mã số thuế NCC";
            ws.Cell("AR" + row.ToString()).Value = "Địa chỉ NCC";
            ws.Cell("AS" + row.ToString()).Value = "Phí trước hải quan";
            ws.Cell("AT" + row.ToString()).Value = "Giá tính thuế NK";
            ws.Cell("AU" + row.ToString()).Value = "% thuế NK";
            ws.Cell("AV" + row.ToString()).Value = "Tiền thuế NK";
            ws.Cell("AW" + row.ToString()).Value = "TK thuế NK";
            ws.Cell("AX" + row.ToString()).Value = "% thuế TTĐB";
            ws.Cell("AY" + row.ToString()).Value = "Tiền thuế TTĐB";
            ws.Cell("AZ" + row.ToString()).Value = "TK thuế TTĐB";
            // Bold and centre alignment cover the whole header span A1:AZ1 in one range call
            // instead of styling each cell.
            ws.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Font.Bold = true;
            ws.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Only column A is narrowed, to width 2; the widths of all other columns are left
            // unchanged.
            ws.Columns(colStartName).Width = 2;
            row++;
            // Copying into a new collection before sorting leaves the caller's ListData in its
            // original order.
            ObservableCollection<Invoice> lst = new ObservableCollection<Invoice>(ListData);
            // OrderBy is a stable sort, so invoices with the same Ngay_Hoa_Don keep their input
            // order relative to each other.
            lst = new ObservableCollection<Invoice>(lst.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (Invoice item in lst) {
                // Columns with no source value still get a lone apostrophe and Text type, so every
                // cell from A to AZ in a data row is written.
                ws.Cell("A" + row.ToString()).Value = "'";
                ws.Cell("A" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("B" + row.ToString()).Value = "'";
                ws.Cell("B" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("C" + row.ToString()).Value = "'";
                ws.Cell("C" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("D" + row.ToString()).Value = "'";
                ws.Cell("D" + row.ToString()).DataType = XLDataType.Text;
                // The invoice date fills three date columns: E and F here, and AL further on.
                ws.Cell("E" + row.ToString()).Value = item.Ngay_Hoa_Don;
                ws.Cell("E" + row.ToString()).DataType = XLDataType.DateTime;
                ws.Cell("F" + row.ToString()).Value = item.Ngay_Hoa_Don;
                ws.Cell("F" + row.ToString()).DataType = XLDataType.DateTime;
                // So_Hoa_Don is written twice, here in G and again in AM, each with an apostrophe
                // prefix and Text type.
                ws.Cell("G" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                ws.Cell("G" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("H" + row.ToString()).Value = "'";
                ws.Cell("H" + row.ToString()).DataType = XLDataType.Text;
                // When sLoaiHDon is "V", the partner code comes from MNCCap; for any other value
                // it comes from MKHang.
                ws.Cell("I" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                ws.Cell("I" + row.ToString()).DataType = XLDataType.Text;
                string sName = "";
                // The buyer name is Ten_Nmua, or Ong_Ba_Mua when Ten_Nmua is null or empty. If
                // reading these throws, sName stays empty.
                try {
                    sName = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                } catch {
                }
                // The "V" case uses Ten_Nban directly, and the computed sName is used only for
                // other values of sLoaiHDon.
                ws.Cell("J" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : sName);
                ws.Cell("J" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("K" + row.ToString()).Value = "'";
                ws.Cell("K" + row.ToString()).DataType = XLDataType.Text;
                // The description follows the same switch: InfoInvoiceBan for "V", InfoInvoiceMua
                // otherwise.
                ws.Cell("L" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                ws.Cell("L" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("M" + row.ToString()).Value = "'";
                ws.Cell("M" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("N" + row.ToString()).Value = "'" + item.Ma_Tte;
                ws.Cell("N" + row.ToString()).DataType = XLDataType.Text;
                // Ty_Gia is also the multiplier for the converted amounts in AA, AD and AI.
                ws.Cell("O" + row.ToString()).Value = item.Ty_Gia;
                ws.Cell("O" + row.ToString()).DataType = XLDataType.Number;
                // If setting the comma-and-dot pattern throws, the catch applies the same pattern
                // with the two separators swapped. Every numeric column below repeats this
                // pattern.
                try {
                    ws.Cell("O" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                } catch {
                    ws.Cell("O" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                }
                ws.Cell("P" + row.ToString()).Value = "'" + item.MHHDVu;
                ws.Cell("P" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("Q" + row.ToString()).Value = "'" + item.THHDVu;
                ws.Cell("Q" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("R" + row.ToString()).Value = "'";
                ws.Cell("R" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("S" + row.ToString()).Value = "'";
                ws.Cell("S" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("T" + row.ToString()).Value = "'" + item.TkVt;
                ws.Cell("T" + row.ToString()).DataType = XLDataType.Text;
                // The account picked depends on Tong_Tien. A total above 20000000 takes _sTk331,
                // and a total of 20000000 or less takes _sTk111. For example, 20000001 gives
                // _sTk331, while exactly 20000000 gives _sTk111.
                ws.Cell("U" + row.ToString()).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                ws.Cell("U" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("V" + row.ToString()).Value = "'";
                ws.Cell("V" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("W" + row.ToString()).Value = "'" + item.DVTinh;
                ws.Cell("W" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("X" + row.ToString()).Value = item.SLuong;
                ws.Cell("X" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("X" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                } catch {
                    ws.Cell("X" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                }
                ws.Cell("Y" + row.ToString()).Value = item.DGia;
                ws.Cell("Y" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("Y" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                } catch {
                    ws.Cell("Y" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                }
                ws.Cell("Z" + row.ToString()).Value = item.ThTien;
                ws.Cell("Z" + row.ToString()).DataType = XLDataType.Number;
                try {
                    // Z and the columns after it use a whole-number format with no decimals, while
                    // O, X and Y above keep two decimals.
                    ws.Cell("Z" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("Z" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // The converted amount is the line amount times the rate. For example, ThTien 100
                // with Ty_Gia 25000 writes 2500000.
                ws.Cell("AA" + row.ToString()).Value = item.ThTien * item.Ty_Gia;
                ws.Cell("AA" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AA" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AA" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // AB receives the string "0" but is still marked as a Number cell.
                ws.Cell("AB" + row.ToString()).Value = "0";
                ws.Cell("AB" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AB" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AB" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AC" + row.ToString()).Value = item.Tien_Ckkm;
                ws.Cell("AC" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AC" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AC" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // The converted discount is Tien_Ckkm times Ty_Gia, computed the same way as AA.
                ws.Cell("AD" + row.ToString()).Value = item.Tien_Ckkm * item.Ty_Gia;
                ws.Cell("AD" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AD" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AD" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AE" + row.ToString()).Value = 0;
                ws.Cell("AE" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // sTSuat starts at "0" and stays there unless TSuat holds a "%" after its first
                // character and does not contain "KHAC". For example, "10%" becomes "10",
                // "KHAC:5%" stays "0", and a bare "%" stays "0" because its index is 0.
                string sTSuat = "0";
                if (!string.IsNullOrEmpty(item.TSuat)) {
                    if (item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0) {
                        sTSuat = item.TSuat.Replace("%", "").Trim();
                        if (string.IsNullOrEmpty(sTSuat)) {
                            sTSuat = "0";
                        }
                    }
                }
                // Anything from the first dot or comma onward is dropped, so "5.5" or "5,5"
                // becomes "5". Only the whole-number part reaches AF.
                if (sTSuat.Contains(".")) {
                    sTSuat = sTSuat.Substring(0, sTSuat.IndexOf("."));
                }
                if (sTSuat.Contains(",")) {
                    sTSuat = sTSuat.Substring(0, sTSuat.IndexOf(","));
                }
                // The rate is derived from the amounts only when sTSuat is still "0" and both
                // Tien_Thue and Tien_Tthue are positive. This also guards the division against a
                // zero divisor.
                if (item.Tien_Thue > 0) {
                    if (item.Tien_Tthue > 0) {
                        if (sTSuat == "0") {
                            // The derived rate is Tien_Thue times 100 divided by Tien_Tthue,
                            // rounded to a whole number. For example, 80000 tax on 1000000 gives
                            // 8, and 53000 on 1000000 gives 5.3, which rounds to 5.
                            sTSuat = Math.Round(item.Tien_Thue * 100 / item.Tien_Tthue, 0).ToString();
                        }
                    }
                }
                // The rate goes in as a string and the cell is then marked as Number, as in AB.
                ws.Cell("AF" + row.ToString()).Value = sTSuat;
                ws.Cell("AF" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AG" + row.ToString()).Value = 0;
                ws.Cell("AG" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AH" + row.ToString()).Value = item.Tien_Thue;
                ws.Cell("AH" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // The converted tax is Tien_Thue times Ty_Gia, so a Ty_Gia of 1 leaves AH and AI
                // equal.
                ws.Cell("AI" + row.ToString()).Value = item.Tien_Thue * item.Ty_Gia;
                ws.Cell("AI" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AJ" + row.ToString()).Value = "'";
                ws.Cell("AJ" + row.ToString()).DataType = XLDataType.Text;
                // The same class field _sTk1331 fills AK on every row, whatever the invoice's
                // contents.
                ws.Cell("AK" + row.ToString()).Value = "'" + _sTk1331;
                ws.Cell("AK" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AL" + row.ToString()).Value = item.Ngay_Hoa_Don;
                ws.Cell("AL" + row.ToString()).DataType = XLDataType.DateTime;
                ws.Cell("AM" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                ws.Cell("AM" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AN" + row.ToString()).Value = "'";
                ws.Cell("AN" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AO" + row.ToString()).Value = "'";
                ws.Cell("AO" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AP" + row.ToString()).Value = "'";
                ws.Cell("AP" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AQ" + row.ToString()).Value = "'";
                ws.Cell("AQ" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AR" + row.ToString()).Value = "'";
                ws.Cell("AR" + row.ToString()).DataType = XLDataType.Text;
                // The columns from AS to AY that take no invoice data are zeros or lone
                // apostrophes, with the same typing and formatting as the filled columns.
                ws.Cell("AS" + row.ToString()).Value = 0;
                ws.Cell("AS" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AS" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AS" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AT" + row.ToString()).Value = 0;
                ws.Cell("AT" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AT" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AT" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AU" + row.ToString()).Value = 0;
                ws.Cell("AU" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AU" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AU" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                // AV and AW get the Text apostrophe rather than a numeric zero, unlike their
                // neighbours AU and AX.
                ws.Cell("AV" + row.ToString()).Value = "'";
                ws.Cell("AV" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AW" + row.ToString()).Value = "'";
                ws.Cell("AW" + row.ToString()).DataType = XLDataType.Text;
                ws.Cell("AX" + row.ToString()).Value = 0;
                ws.Cell("AX" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AX" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AX" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AY" + row.ToString()).Value = 0;
                ws.Cell("AY" + row.ToString()).DataType = XLDataType.Number;
                try {
                    ws.Cell("AY" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                } catch {
                    ws.Cell("AY" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                }
                ws.Cell("AZ" + row.ToString()).Value = "'";
                ws.Cell("AZ" + row.ToString()).DataType = XLDataType.Text;
                // row advances once per invoice, so after the loop it points at the first empty
                // row below the data.
                row++;
            }
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            // rowOut is therefore the header row plus the invoice count plus one. For example, 3
            // invoices fill rows 2 to 4 and give 5, and an empty list gives 2.
            rowOut = row;
            return ws;
        }
    }
}
