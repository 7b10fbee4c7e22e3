/*
 * Builds an Excel workbook of invoice data with ClosedXML. GetWb_Ms17 creates the workbook and its
 * one fixed-name worksheet, picks a layout builder from SelectedLoaiBkCt.Id, then borders the cell
 * range the builder reports and fits the columns to their contents. The builder in this file is
 * the one used for Id "1". It writes a header row of 43 columns, A to AQ, and then one row per
 * invoice sorted by invoice date. Each cell is filled from the invoice, from the _sTk331, _sTk111
 * or _sTk1331 fields, or with an apostrophe or zero placeholder. Builders return their column
 * span, header row and next free row through out parameters, so they must be called only after the
 * worksheet has been added.
 */
namespace Bridetra.DrareTia.ViewModel {
    using Bridetra.Controls;
    using Bridetra.DrareTia.DTO;
    using Bridetra.DrareTia.Model;
    using Bridetra.Lib;
    using Bridetra.Resource;
    using System;
    using ClosedXML.Excel;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net.Http;
    using System.Windows;
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel {

        /// <summary>
        /// Expects the worksheet to exist in workbook already, as GetWb_Ms17 adds it before
        /// calling. sLoaiHDon must be non-null because Equals is called on it. Exactly "V" selects
        /// the seller-side fields and any other value selects the buyer-side fields. On return
        /// rowOut is one past the last written row: 3 invoices fill rows 2 to 4 and give rowOut 5,
        /// while an empty list gives 2.
        /// </summary>
        public IXLWorksheet GetWb_Ms17_MuaHangNhieuHd_Quakho(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon) {

            IXLWorksheet ws = workbook.Worksheet("Misa");
            string colStartName = "A";
            string colFinishName = "AQ";
            // Row 1 holds the headers, and rowDetail is handed back so the caller's border range
            // starts at the header.
            int rowDetail = 1;
            int row = rowDetail;
            ws.Cell($"A{row}").Value = "Hiển thị trên sổ";
            ws.Cell($"B{row}").Value = "Hình thức mua hàng";
            ws.Cell($"C{row}").Value = "Phương thức thanh toán";
            ws.Cell($"D{row}").Value = "Nhận kèm hóa đơn";
            ws.Cell($"E{row}").Value = "Ngày hạch toán (*)";
            ws.Cell($"F{row}").Value = "Ngày chứng từ (*)";
            ws.Cell($"G{row}").Value = "Số phiếu nhập (*)";
            ws.Cell($"H{row}").Value = "Số chứng từ thanh toán";
            ws.Cell($"I{row}").Value = "Mẫu số HĐ";
            ws.Cell($"J{row}").Value = "Ký hiệu HĐ";
            ws.Cell($"K{row}").Value = "Số hóa đơn";
            ws.Cell($"L{row}").Value = "Ngày hóa đơn";
            ws.Cell($"M{row}").Value = "Mã nhà cung cấp";
            ws.Cell($"N{row}").Value = "Tên nhà cung cấp";
            ws.Cell($"O{row}").Value = "Người giao hàng";
            ws.Cell($"P{row}").Value = "Diễn giải";
            ws.Cell($"Q{row}").Value = "NV mua hàng";
            ws.Cell($"R{row}").Value = "Mã hàng (*)";
            ws.Cell($"S{row}").Value = "Tên hàng";
            ws.Cell($"T{row}").Value = "Kho";
            ws.Cell($"U{row}").Value = "Hàng hóa giữ hộ/bán hộ";
            ws.Cell($"V{row}").Value = "TK kho (*)";
            ws.Cell($"W{row}").Value = "TK công nợ/TK tiền (*)";
            ws.Cell($"X{row}").Value = "ĐVT";
            ws.Cell($"Y{row}").Value = "Số lượng";
            ws.Cell($"Z{row}").Value = "Đơn giá";
            ws.Cell($"AA{row}").Value = "Thành tiền";
            ws.Cell($"AB{row}").Value = "Tỷ lệ CK";
            ws.Cell($"AC{row}").Value = "Tiền chiết khấu";
            ws.Cell($"AD{row}").Value = "Phí hàng về kho/Chi phí mua hàng";
            ws.Cell($"AE{row}").Value = "% thuế GTGT";
            ws.Cell($"AF{row}").Value = "Tiền thuế GTGT";
            ws.Cell($"AG{row}").Value = "TKĐƯ thuế GTGT";
            ws.Cell($"AH{row}").Value = "TK thuế GTGT";
            ws.Cell($"AI{row}").Value = "Nhóm HHDV mua vào";
            ws.Cell($"AJ{row}").Value = "Phí trước hải quan";
            ws.Cell($"AK{row}").Value = "Giá tính thuế NK";
            ws.Cell($"AL{row}").Value = "% thuế NK";
            ws.Cell($"AM{row}").Value = "Tiền thuế NK";
            ws.Cell($"AN{row}").Value = "TK thuế NK";
            ws.Cell($"AO{row}").Value = "% thuế TTĐB";
            ws.Cell($"AP{row}").Value = "Tiền thuế TTĐB";
            ws.Cell($"AQ{row}").Value = "TK thuế TTĐB";
            // Only the header row is made bold and centred, using the same A to AQ bounds that are
            // reported back to the caller.
            ws.Range($"{colStartName}{ row}:{colFinishName}{row}").Style.Font.Bold = true;
            ws.Range($"{colStartName}{ row}:{colFinishName}{row}").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Columns($"{colStartName}").Width = 2;
            row++;

            // Sorting a copy leaves the caller's collection in its original order. OrderBy is
            // stable, so invoices that share a date keep their input order.
            ObservableCollection<Invoice> lstData = new ObservableCollection<Invoice>(ListData);
            lstData = new ObservableCollection<Invoice>(lstData.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (Invoice item in lstData) {
                // Columns with no source value get a lone apostrophe stored as text rather than
                // being left empty.
                ws.Cell($"A{row}").Value = "'";
                ws.Cell($"A{row}").DataType = XLDataType.Text;

                ws.Cell($"B{row}").Value = "'";
                ws.Cell($"B{row}").DataType = XLDataType.Text;

                ws.Cell($"C{row}").Value = "'";
                ws.Cell($"C{row}").DataType = XLDataType.Text;

                ws.Cell($"D{row}").Value = "'";
                ws.Cell($"D{row}").DataType = XLDataType.Text;

                // The invoice date fills columns E, F and L, and the invoice number fills both G
                // and K.
                ws.Cell($"E{row}").Value = item.Ngay_Hoa_Don;
                ws.Cell($"E{row}").DataType = XLDataType.DateTime;

                ws.Cell($"F{row}").Value = item.Ngay_Hoa_Don;
                ws.Cell($"F{row}").DataType = XLDataType.DateTime;

                ws.Cell($"G{row}").Value = "'" + item.So_Hoa_Don;
                ws.Cell($"G{row}").DataType = XLDataType.Text;

                ws.Cell($"H{row}").Value = "'";
                ws.Cell($"H{row}").DataType = XLDataType.Text;

                ws.Cell($"I{row}").Value = item.Mau_So;
                ws.Cell($"J{row}").Value = item.So_Seri;

                ws.Cell($"K{row}").Value = "'" + item.So_Hoa_Don;
                ws.Cell($"K{row}").DataType = XLDataType.Text;

                ws.Cell($"L{row}").Value = item.Ngay_Hoa_Don;
                ws.Cell($"L{row}").DataType = XLDataType.DateTime;

                // The comparison is case-sensitive: only exactly "V" picks MNCCap, while "v" or
                // anything else picks MKHang. N and P follow the same rule.
                ws.Cell($"M{row}").Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                ws.Cell($"M{row}").DataType = XLDataType.Text;

                // Falls back to Ong_Ba_Mua when Ten_Nmua is null or empty, and any exception here
                // is swallowed, leaving the name empty. The result is written only when sLoaiHDon
                // is not "V".
                string sTenNCC = "";
                try {
                    sTenNCC = String.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                } catch { }
                ws.Cell($"N{row}").Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : sTenNCC);
                ws.Cell($"N{row}").DataType = XLDataType.Text;

                ws.Cell($"O{row}").Value = "'";
                ws.Cell($"O{row}").DataType = XLDataType.Text;

                ws.Cell($"P{row}").Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                ws.Cell($"P{row}").DataType = XLDataType.Text;

                ws.Cell($"Q{row}").Value = "'";
                ws.Cell($"Q{row}").DataType = XLDataType.Text;

                ws.Cell($"R{row}").Value = "'" + item.MHHDVu;
                ws.Cell($"R{row}").DataType = XLDataType.Text;
                ws.Cell($"S{row}").Value = "'" + item.THHDVu;
                ws.Cell($"S{row}").DataType = XLDataType.Text;
                ws.Cell($"T{row}").Value = "'";
                ws.Cell($"T{row}").DataType = XLDataType.Text;
                ws.Cell($"U{row}").Value = "'";
                ws.Cell($"U{row}").DataType = XLDataType.Text;
                ws.Cell($"V{row}").Value = "'" + item.TkVt;
                ws.Cell($"V{row}").DataType = XLDataType.Text;

                // The test is strictly greater than: a total of 20,000,001 gets _sTk331, while
                // exactly 20,000,000 or less gets _sTk111.
                ws.Cell($"W{row}").Value = "'" + (item.Tong_Tien > 20000000M ? this._sTk331 : this._sTk111);
                ws.Cell($"W{row}").DataType = XLDataType.Text;

                ws.Cell($"X{row}").Value = "'" + item.DVTinh;
                ws.Cell($"X{row}").DataType = XLDataType.Text;

                // Each numeric cell is first written with a comma-grouped format. If any of those
                // three calls throws, the catch repeats the write with the dot-grouped pattern. A
                // throw inside the catch leaves this method and reaches the handler in GetWb_Ms17.
                try {
                    ws.Cell($"Y{row}").Value = item.SLuong;
                    ws.Cell($"Y{row}").Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell($"Y{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"Y{row}").Value = item.SLuong;
                    ws.Cell($"Y{row}").Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell($"Y{row}").DataType = XLDataType.Number;
                }
                // Called once after each of columns Y through AD is written, with that column's
                // letter as the argument.
                BridetraLibrary.CreateLogFile("Y");

                try {
                    ws.Cell($"Z{row}").Value = item.DGia;
                    ws.Cell($"Z{row}").Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell($"Z{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"Z{row}").Value = item.DGia;
                    ws.Cell($"Z{row}").Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell($"Z{row}").DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("Z");

                try {
                    // AA and the columns after it are formatted with no decimals, unlike Y and Z,
                    // which show two.
                    ws.Cell($"AA{row}").Value = item.ThTien;
                    ws.Cell($"AA{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AA{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AA{row}").Value = item.ThTien;
                    ws.Cell($"AA{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AA{row}").DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AA");

                // The discount rate AB, the charge AD and the import and excise columns AJ to AM,
                // AO and AP are zero for every row.
                try {
                    ws.Cell($"AB{row}").Value = 0;
                    ws.Cell($"AB{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AB{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AB{row}").Value = 0;
                    ws.Cell($"AB{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AB{row}").DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AB");

                try {
                    ws.Cell($"AC{row}").Value = item.Tien_Ckkm;
                    ws.Cell($"AC{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AC{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AC{row}").Value = item.Tien_Ckkm;
                    ws.Cell($"AC{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AC{row}").DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AC");

                try {
                    ws.Cell($"AD{row}").Value = 0;
                    ws.Cell($"AD{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AD{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AD{row}").Value = 0;
                    ws.Cell($"AD{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AD{row}").DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AD");

                // A rate is parsed from TSuat only when it is non-empty, has a "%" somewhere after
                // its first character, and does not contain "KHAC" (case-sensitive). The "%" is
                // then removed and the rest trimmed, so "10%" gives "10". If nothing is left after
                // trimming, the rate goes back to "0".
                string sThue = "0";
                if (!String.IsNullOrEmpty(item.TSuat))
                    if (item.TSuat.IndexOf("%") > 0)
                        if (item.TSuat.IndexOf("KHAC") < 0) {
                            sThue = item.TSuat.Replace("%", "").Trim();
                            if (string.IsNullOrEmpty(sThue)) {
                                sThue = "0";
                            }
                        }

                // Keeps only the integer part, so "8.5" and "8,5" both become "8".
                if (sThue.Contains(".")) { sThue = sThue.Substring(0, sThue.IndexOf(".")); }
                if (sThue.Contains(",")) { sThue = sThue.Substring(0, sThue.IndexOf(",")); }
                // When no rate was parsed, including a literal "0%", the rate is derived from the
                // amounts if both are positive. For example, Tien_Thue 80,000 on Tien_Tthue
                // 1,000,000 gives 80,000*100/1,000,000 = 8. Math.Round without a mode rounds
                // halves to even, so 8.5 gives 8 and 9.5 gives 10.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && sThue == "0") {
                    sThue = Math.Round(item.Tien_Thue * 100 / (item.Tien_Tthue), 0).ToString();
                }
                // The derived value passes through ToString under the current culture, so the
                // truncation is repeated to drop any fractional part that output may carry.
                if (sThue.Contains(".")) { sThue = sThue.Substring(0, sThue.IndexOf(".")); }
                if (sThue.Contains(",")) { sThue = sThue.Substring(0, sThue.IndexOf(",")); }
                
                try {
                    // Unlike the other numeric columns, AE receives the text in sThue and is only
                    // then marked as a number. No log call follows AE or AF.
                    ws.Cell($"AE{row}").Value = sThue;
                    ws.Cell($"AE{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AE{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AE{row}").Value = sThue;
                    ws.Cell($"AE{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AE{row}").DataType = XLDataType.Number;
                }

                try {
                    ws.Cell($"AF{row}").Value = item.Tien_Thue;
                    ws.Cell($"AF{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AF{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AF{row}").Value = item.Tien_Thue;
                    ws.Cell($"AF{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AF{row}").DataType = XLDataType.Number;
                }

                ws.Cell($"AG{row}").Value = "'";
                ws.Cell($"AG{row}").DataType = XLDataType.Text;

                // AH carries the _sTk1331 field on every row whatever the rate, while its
                // neighbour AG stays a placeholder.
                ws.Cell($"AH{row}").Value = "'" + this._sTk1331;
                ws.Cell($"AH{row}").DataType = XLDataType.Text;

                ws.Cell($"AI{row}").Value = "'";
                ws.Cell($"AI{row}").DataType = XLDataType.Text;

                try {
                    ws.Cell($"AJ{row}").Value = 0;
                    ws.Cell($"AJ{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AJ{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AJ{row}").Value = 0;
                    ws.Cell($"AJ{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AJ{row}").DataType = XLDataType.Number;
                }
                try {
                    ws.Cell($"AK{row}").Value = 0;
                    ws.Cell($"AK{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AK{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AK{row}").Value = 0;
                    ws.Cell($"AK{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AK{row}").DataType = XLDataType.Number;
                }
                try {
                    ws.Cell($"AL{row}").Value = 0;
                    ws.Cell($"AL{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AL{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AL{row}").Value = 0;
                    ws.Cell($"AL{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AL{row}").DataType = XLDataType.Number;
                }
                try {
                    ws.Cell($"AM{row}").Value = 0;
                    ws.Cell($"AM{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AM{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AM{row}").Value = 0;
                    ws.Cell($"AM{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AM{row}").DataType = XLDataType.Number;
                }

                ws.Cell($"AN{row}").Value = "'";
                ws.Cell($"AN{row}").DataType = XLDataType.Text;
                try {
                    ws.Cell($"AO{row}").Value = 0;
                    ws.Cell($"AO{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AO{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AO{row}").Value = 0;
                    ws.Cell($"AO{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AO{row}").DataType = XLDataType.Number;
                }
                try {
                    ws.Cell($"AP{row}").Value = 0;
                    ws.Cell($"AP{row}").Style.NumberFormat.Format = "#,##0";
                    ws.Cell($"AP{row}").DataType = XLDataType.Number;
                } catch {
                    ws.Cell($"AP{row}").Value = 0;
                    ws.Cell($"AP{row}").Style.NumberFormat.Format = "#.##0";
                    ws.Cell($"AP{row}").DataType = XLDataType.Number;
                }
                ws.Cell($"AQ{row}").Value = "'";
                ws.Cell($"AQ{row}").DataType = XLDataType.Text;
                row++;
            }
            // The out parameters are assigned only after the loop completes, so the caller's
            // border range always reflects every row written.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return ws;
        }

        /// <summary>
        /// Returns a new workbook with one worksheet laid out according to SelectedLoaiBkCt.Id,
        /// passing ListData and sLoaiHDon straight to the chosen builder. Any exception during
        /// building or styling, including a null SelectedLoaiBkCt, is shown in a message box. The
        /// workbook is still returned afterwards, possibly only partly filled.
        /// </summary>
        public XLWorkbook GetWb_Ms17(ObservableCollection<Invoice> ListData, string sLoaiHDon) {
            XLWorkbook workbook = new XLWorkbook();
            try {
                workbook.AddWorksheet("Misa");
                IXLWorksheet worksheet = workbook.Worksheet("Misa");
                // These defaults stand when Id matches none of "0", "1" or "2": nothing is
                // written, and the border step below styles only cell A1.
                string colStartName = "A", colFinishName = "A";
                int rowDetail = 1;
                int row = rowDetail;

                if (SelectedLoaiBkCt.Id.Equals("1")) {
                    worksheet = GetWb_Ms17_MuaHangNhieuHd_Quakho(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                } else if (SelectedLoaiBkCt.Id.Equals("0")) {
                    worksheet = GetWb_Ms17_MuaDichVu1(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }

                // This is checked separately from the chain above. Id can equal at most one of
                // these values, so at most one builder runs.
                if (SelectedLoaiBkCt.Id.Equals("2")) {
                    worksheet = GetWb_Misa_BanHang(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }

                // The range runs from the header row to the row the builder returned, which is one
                // past the last data row, so it covers one extra empty row: 3 invoices give
                // A1:AQ5. Inner borders are dotted and the outer edges thin.
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.TopBorder = XLBorderStyleValues.Thin;
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.RightBorder = XLBorderStyleValues.Thin;
                worksheet.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.TopBorder = XLBorderStyleValues.Thin;

                // Column widths are fitted only after every value is written. Fitting earlier
                // would size the columns to the headers alone.
                worksheet.Columns($"{colStartName}", $"{colFinishName}").AdjustToContents();
            } catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
            return workbook;
        }
    }
}
