/*
 * Fills the worksheet named "Fast" in a given ClosedXML workbook with one header row and then one
 * row per invoice, in a purchase-of-services import layout spanning columns A to AI. A copy of the
 * invoices is sorted by invoice date. Each invoice becomes a row of apostrophe-prefixed text cells
 * and formatted number cells. Whether the invoice type string equals "V" decides if seller-side or
 * buyer-side fields are used. Account codes come from the class's _sTk fields. The column bounds,
 * the header row and the next free row are handed back through out parameters together with the
 * sheet.
 */
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Printing;

using System.Windows;
namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// The sheet is looked up by name, so the workbook must already contain a worksheet called
        /// "Fast". sLoaiHDon is only read inside the loop. With an empty ListData, only the header
        /// is written and rowOut comes back as 2.
        /// </summary>
        public IXLWorksheet GetWb_Fast_NhapMuaDichVu(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            var wb_Fast = workbook.Worksheet("Fast");
            // These bounds cover the 35 header cells written below. They drive the header styling
            // range and are returned to the caller unchanged.
            string colStartName = "A", colFinishName = "AI";
            var rowDetail = 1;
            var row = rowDetail;
            // Each header cell holds a label, a newline and the field code in parentheses. The
            // WrapText setting applied further down makes the newline show as a second line.
            wb_Fast.Cell("A" + row).Value = "Mã ĐVCS \n" + "(ma_dvcs)";
            wb_Fast.Cell("B" + row).Value = "Mã khách \n" + "(ma_kh)";
            wb_Fast.Cell("C" + row).Value = "Ng. giao hàng \n" + "(ong_ba)";
            wb_Fast.Cell("D" + row).Value = "Diễn giải \n" + "(dien_giai)";
            wb_Fast.Cell("E" + row).Value = "Tk có \n" + "(ma_nx)";
            wb_Fast.Cell("F" + row).Value = "Ngày lập c.từ \n" + "(ngay_ct)";
            wb_Fast.Cell("G" + row).Value = "Quyển sổ \n" + "(ma_qs)";
            wb_Fast.Cell("H" + row).Value = "Số c.từ \n" + "(so_ct)";
            wb_Fast.Cell("I" + row).Value = "Tk nợ \n" + "(tk_vt)";
            wb_Fast.Cell("J" + row).Value = "Tiền n.tệ:N1 \n" + "(tien_nt)";
            wb_Fast.Cell("K" + row).Value = "Mã n.tệ \n" + "(ma_nt)";
            wb_Fast.Cell("L" + row).Value = "Tỷ giá:R \n" + "(ty_gia)";
            wb_Fast.Cell("M" + row).Value = "Tiền: N0 \n" + "(tien)";
            wb_Fast.Cell("N" + row).Value = "Diễn giải \n" + "(dien_giaii)";
            wb_Fast.Cell("O" + row).Value = "Mã dự án \n" + "(ma_vv_i)";
            wb_Fast.Cell("P" + row).Value = "Mã phí \n" + "(ma_phi_i)";
            wb_Fast.Cell("Q" + row).Value = "Nhóm \n" + "(ma_ms)";
            wb_Fast.Cell("R" + row).Value = "Số hđ \n" + "(so_ct0)";
            wb_Fast.Cell("S" + row).Value = "Mẫu hđ \n" + "(kh_mau_hd)";
            wb_Fast.Cell("T" + row).Value = "Số seri \n" + "(so_seri0)";
            wb_Fast.Cell("U" + row).Value = "Ngày hđ \n" + "(ngay_ct0)";
            wb_Fast.Cell("V" + row).Value = "Mã khách \n" + "(ma_kh_thue)";
            wb_Fast.Cell("W" + row).Value = "Mã số thuế \n" + "(ma_so_thue)";
            wb_Fast.Cell("X" + row).Value = "Hàng hóa, dịch vu \n" + "(ten_vt)";
            wb_Fast.Cell("Y" + row).Value = "Tiền hàng n.tệ:N1 \n" + "(t_tien_nt)";
            wb_Fast.Cell("Z" + row).Value = "Tiền hàng:N0  \n" + "(t_tien)";
            wb_Fast.Cell("AA" + row).Value = "Mã thuế \n" + "(ma_thue)";
            wb_Fast.Cell("AB" + row).Value = "T.suất (%) \n" + "(thue_suat)";
            wb_Fast.Cell("AC" + row).Value = "Tiền thuế nt:N1 \n" + "(t_thue_nt)";
            wb_Fast.Cell("AD" + row).Value = "Tiền thuế:N0 \n" + "(t_thue)";
            wb_Fast.Cell("AE" + row).Value = "Hạn tt \n" + "(han_tt)";
            wb_Fast.Cell("AF" + row).Value = "Tk thuế \n" + "(tk_thue_no)";
            wb_Fast.Cell("AG" + row).Value = "Cục Thuế \n" + "(ma_kh2)";
            wb_Fast.Cell("AH" + row).Value = "Ghi chú \n" + "(ghi_chu)";
            wb_Fast.Cell("AI" + row).Value = "Mã đ/k tt \n" + "(ma_thck)";
            wb_Fast.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb_Fast.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wb_Fast.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.WrapText = true;
            // Only column A is narrowed here; the other columns keep their default width.
            wb_Fast.Columns(colStartName).Width = 2;
            // The row is sized to its wrapped two-line headers first, and that height is then
            // doubled.
            wb_Fast.Row(row).AdjustToContents();
            wb_Fast.Row(row).Height = wb_Fast.Row(row).Height * 2;
            row++;
            // Sorting yields a new collection, so the caller's ListData keeps its order. OrderBy
            // is stable, so invoices sharing a date stay in their input order.
            ObservableCollection<Invoice> ListDataSave = new ObservableCollection<Invoice>(ListData);
            ListDataSave = new ObservableCollection<Invoice>(ListDataSave.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in ListDataSave)
            {
                // Text cells get a leading apostrophe before the value and an explicit Text data
                // type. Columns left empty receive the apostrophe alone.
                wb_Fast.Cell("A" + row).Value = "'";
                wb_Fast.Cell("A" + row).DataType = XLDataType.Text;
                // The string comparison is case-sensitive. With type "V" the supplier code MNCCap
                // is used; any other value uses the customer code MKHang.
                wb_Fast.Cell("B" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Fast.Cell("B" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("C" + row).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb_Fast.Cell("C" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("D" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Fast.Cell("D" + row).DataType = XLDataType.Text;
                // The credit account depends on the invoice total. Above 20,000,000 it is _sTk331;
                // otherwise it is _sTk111, including a total of exactly 20,000,000. For example,
                // 20,000,001 picks _sTk331.
                wb_Fast.Cell("E" + row).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wb_Fast.Cell("E" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("F" + row).Value = item.Ngay_Hoa_Don;
                wb_Fast.Cell("F" + row).DataType = XLDataType.DateTime;
                wb_Fast.Cell("G" + row).Value = "'";
                wb_Fast.Cell("G" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("H" + row).Value = "'" + item.So_Hoa_Don;
                wb_Fast.Cell("H" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("I" + row).Value = "'" + _sTk15;
                wb_Fast.Cell("I" + row).DataType = XLDataType.Text;
                // If setting the value or format throws, the catch block writes the same value
                // again with the alternate pattern "#.##0". An exception from the second attempt
                // propagates out of the method. The same pattern repeats for every numeric column
                // below.
                try
                {
                    wb_Fast.Cell("J" + row).Value = item.ThTien;
                    wb_Fast.Cell("J" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("J" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("J" + row).Value = item.ThTien;
                    wb_Fast.Cell("J" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("J" + row).DataType = XLDataType.Number;
                }
                wb_Fast.Cell("K" + row).Value = "'" + item.Ma_Tte;
                wb_Fast.Cell("K" + row).DataType = XLDataType.Text;
                try
                {
                    wb_Fast.Cell("L" + row).Value = item.Ty_Gia;
                    wb_Fast.Cell("L" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb_Fast.Cell("L" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("L" + row).Value = item.Ty_Gia;
                    wb_Fast.Cell("L" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb_Fast.Cell("L" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // The converted amount is the foreign-currency amount times the exchange rate.
                    // For example, ThTien 100 with Ty_Gia 25,000 gives 2,500,000.
                    wb_Fast.Cell("M" + row).Value = item.ThTien * item.Ty_Gia;
                    wb_Fast.Cell("M" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("M" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("M" + row).Value = item.ThTien * item.Ty_Gia;
                    wb_Fast.Cell("M" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("M" + row).DataType = XLDataType.Number;
                }
                // Column N repeats the description written to column D under the same "V" rule.
                wb_Fast.Cell("N" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Fast.Cell("N" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("O" + row).Value = "'";
                wb_Fast.Cell("O" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("P" + row).Value = "'";
                wb_Fast.Cell("P" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("Q" + row).Value = "'";
                wb_Fast.Cell("Q" + row).DataType = XLDataType.Text;
                // Column R repeats the invoice number from column H. Form (S) and serial (T) are
                // written without the apostrophe prefix.
                wb_Fast.Cell("R" + row).Value = "'" + item.So_Hoa_Don;
                wb_Fast.Cell("R" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("S" + row).Value = item.Mau_So;
                wb_Fast.Cell("S" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("T" + row).Value = item.So_Seri;
                wb_Fast.Cell("T" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("U" + row).Value = item.Ngay_Hoa_Don;
                wb_Fast.Cell("U" + row).DataType = XLDataType.DateTime;
                wb_Fast.Cell("V" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Fast.Cell("V" + row).DataType = XLDataType.Text;
                // The tax code follows the same side as column B: the seller's Mst_Nban for "V",
                // otherwise the buyer's Mst_Nmua.
                wb_Fast.Cell("W" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.Mst_Nban : item.Mst_Nmua);
                wb_Fast.Cell("W" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("X" + row).Value = "'" + item.THHDVu;
                wb_Fast.Cell("X" + row).DataType = XLDataType.Text;
                try
                {
                    // Y holds the pre-tax amount in invoice currency, and Z holds that amount
                    // multiplied by Ty_Gia.
                    wb_Fast.Cell("Y" + row).Value = item.Tien_Tthue;
                    wb_Fast.Cell("Y" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("Y" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("Y" + row).Value = item.Tien_Tthue;
                    wb_Fast.Cell("Y" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("Y" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb_Fast.Cell("Z" + row).Value = item.Tien_Tthue * item.Ty_Gia;
                    wb_Fast.Cell("Z" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("Z" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("Z" + row).Value = item.Tien_Tthue * item.Ty_Gia;
                    wb_Fast.Cell("Z" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("Z" + row).DataType = XLDataType.Number;
                }
                wb_Fast.Cell("AA" + row).Value = "'";
                wb_Fast.Cell("AA" + row).DataType = XLDataType.Text;
                // The rate starts as "0". TSuat replaces it only if TSuat is non-empty, has "%"
                // somewhere after its first character, and lacks "KHAC". Examples: "10%" gives
                // "10"; "%" alone and "KHAC:5%" both stay "0".
                string tSuatFord = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    tSuatFord = item.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(tSuatFord))
                    {
                        tSuatFord = "0";
                    }
                }
                // Only the whole-number part is kept, whichever decimal separator appears. For
                // example, "5.5" becomes "5" and "8,0" becomes "8".
                if (tSuatFord.Contains("."))
                {
                    tSuatFord = tSuatFord.Substring(0, tSuatFord.IndexOf("."));
                }
                if (tSuatFord.Contains(","))
                {
                    tSuatFord = tSuatFord.Substring(0, tSuatFord.IndexOf(","));
                }
                // When no usable rate was found but both amounts are positive, the rate is derived
                // from them. For example, Tien_Thue 800,000 over Tien_Tthue 10,000,000 gives 8.
                // Math.Round with no mode rounds halves to even, so 2.5 becomes 2. A stated "0%"
                // rate is also replaced here whenever a positive tax amount exists.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && tSuatFord == "0")
                {
                    tSuatFord = Math.Round((item.Tien_Thue * 100) / item.Tien_Tthue, 0).ToString();
                }
                try
                {
                    // The rate is stored as the string built above and then typed as Number.
                    wb_Fast.Cell("AB" + row).Value = tSuatFord;
                    wb_Fast.Cell("AB" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("AB" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("AB" + row).Value = tSuatFord;
                    wb_Fast.Cell("AB" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("AB" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb_Fast.Cell("AC" + row).Value = item.Tien_Thue;
                    wb_Fast.Cell("AC" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("AC" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("AC" + row).Value = item.Tien_Thue;
                    wb_Fast.Cell("AC" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("AC" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // The tax amount is converted with the same Ty_Gia used for columns M and Z.
                    wb_Fast.Cell("AD" + row).Value = item.Tien_Thue * item.Ty_Gia;
                    wb_Fast.Cell("AD" + row).Style.NumberFormat.Format = "#,##0";
                    wb_Fast.Cell("AD" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb_Fast.Cell("AD" + row).Value = item.Tien_Thue * item.Ty_Gia;
                    wb_Fast.Cell("AD" + row).Style.NumberFormat.Format = "#.##0";
                    wb_Fast.Cell("AD" + row).DataType = XLDataType.Number;
                }
                wb_Fast.Cell("AE" + row).Value = "'";
                wb_Fast.Cell("AE" + row).DataType = XLDataType.Text;
                // The tax account is _sTk1331 for type "V" and _sTk33311 for every other type.
                wb_Fast.Cell("AF" + row).Value = "'" + (sLoaiHDon.Equals("V") ? _sTk1331 : _sTk33311);
                wb_Fast.Cell("AF" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("AG" + row).Value = "'";
                wb_Fast.Cell("AG" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("AH" + row).Value = "'";
                wb_Fast.Cell("AH" + row).DataType = XLDataType.Text;
                wb_Fast.Cell("AI" + row).Value = "'";
                wb_Fast.Cell("AI" + row).DataType = XLDataType.Text;
                // One sheet row per invoice; no blank or summary rows are inserted between them.
                row++;
            }
            // rowDetailOut is the header row (1), and rowOut is one past the last data row. With
            // three invoices, rows 2 to 4 are filled and rowOut is 5.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return wb_Fast;
        }
    }
}
