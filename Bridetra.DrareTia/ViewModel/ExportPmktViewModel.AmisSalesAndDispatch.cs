/*
 * Builds an Excel workbook that lays out invoice lines as an accounting import sheet, with one
 * worksheet, a Vietnamese caption row and one row per invoice. GetWb_Amis creates the workbook and
 * its single worksheet, then picks a sheet builder from SelectedLoaiBkCt.Id. Each builder fills
 * the sheet and reports through out parameters the first and last column letters, the caption row
 * and the row after its data. GetWb_Amis uses those four values to draw borders over the filled
 * block and to auto-fit the columns. Any exception in that sequence is shown in a message box, and
 * the partly built workbook is still returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Fills the existing worksheet with a bold, centred caption row at row 8 across columns A
        /// to AY, then writes one row per invoice, ordered by invoice date, starting at row 9. The
        /// out values are "A", "AY", 8 and the row after the last invoice row. For example, three
        /// invoices fill rows 9 to 11 and rowOut is 12, so the caller's border range covers
        /// A8:AY12. When sLoaiHDon is "V", the counterparty columns take the seller fields; any
        /// other value takes the buyer fields.
        /// </summary>
        public IXLWorksheet GetWb_Amis_BanHang(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Expects the workbook to already hold a sheet with this name, as GetWb_Amis adds one
            // before calling here.
            IXLWorksheet xLWorksheet = workbook.Worksheet("Amis");
            string text = "A";
            string text2 = "AY";
            // num stays at the caption row so it can be reported as rowDetailOut; num2 is the row
            // cursor, advanced once after the caption and once per invoice.
            int num = 8;
            int num2 = num;
            xLWorksheet.Cell("A" + num2).Value = "Hình thức bán hàng";
            xLWorksheet.Cell("B" + num2).Value = "Phương thức thanh toán";
            xLWorksheet.Cell("C" + num2).Value = "Kiêm phiếu xuất kho";
            xLWorksheet.Cell("D" + num2).Value = "Lập kèm hóa đơn";
            xLWorksheet.Cell("E" + num2).Value = "Đã lập hóa đơn";
            xLWorksheet.Cell("F" + num2).Value = "Ngày hạch toán (*)";
            xLWorksheet.Cell("G" + num2).Value = "Ngày chứng từ (*)";
            xLWorksheet.Cell("H" + num2).Value = "Số chứng từ (*)";
            xLWorksheet.Cell("I" + num2).Value = "Số phiếu xuất";
            xLWorksheet.Cell("J" + num2).Value = "Mẫu số HĐ";
            xLWorksheet.Cell("K" + num2).Value = "Ký hiệu HĐ";
            xLWorksheet.Cell("L" + num2).Value = "Số hóa đơn";
            xLWorksheet.Cell("M" + num2).Value = "Ngày hóa đơn";
            xLWorksheet.Cell("N" + num2).Value = "Mã khách hàng";
            xLWorksheet.Cell("O" + num2).Value = "Tên khách hàng";
            xLWorksheet.Cell("P" + num2).Value = "Địa chỉ";
            xLWorksheet.Cell("Q" + num2).Value = "Mã số thuế";
            xLWorksheet.Cell("R" + num2).Value = "Đơn vị giao đại lý";
            xLWorksheet.Cell("S" + num2).Value = "Người nộp";
            xLWorksheet.Cell("T" + num2).Value = "Nộp vào TK";
            xLWorksheet.Cell("U" + num2).Value = "Diễn giải/Lý do nộp";
            xLWorksheet.Cell("V" + num2).Value = "Lý do xuất";
            xLWorksheet.Cell("W" + num2).Value = "Mã hàng (*)";
            xLWorksheet.Cell("X" + num2).Value = "Tên hàng";
            xLWorksheet.Cell("Y" + num2).Value = "Là dòng ghi chú";
            xLWorksheet.Cell("Z" + num2).Value = "Hàng khuyến mại";
            xLWorksheet.Cell("AA" + num2).Value = "TK Tiền/Chi phí/Nợ (*)";
            xLWorksheet.Cell("AB" + num2).Value = "TK Doanh thu/Có (*)";
            xLWorksheet.Cell("AC" + num2).Value = "ĐVT";
            xLWorksheet.Cell("AD" + num2).Value = "Số lượng";
            xLWorksheet.Cell("AE" + num2).Value = "Đơn giá";
            xLWorksheet.Cell("AF" + num2).Value = "Thành tiền";
            xLWorksheet.Cell("AG" + num2).Value = "Tỷ lệ CK (%)";
            xLWorksheet.Cell("AH" + num2).Value = "Tiền chiết khấu";
            xLWorksheet.Cell("AI" + num2).Value = "TK chiết khấu";
            xLWorksheet.Cell("AJ" + num2).Value = "Giá tính thuế XK";
            xLWorksheet.Cell("AK" + num2).Value = "% thuế xuất khẩu";
            xLWorksheet.Cell("AL" + num2).Value = "Tiền thuế xuất khẩu";
            xLWorksheet.Cell("AM" + num2).Value = "TK thuế xuất khẩu";
            xLWorksheet.Cell("AN" + num2).Value = "% thuế GTGT";
            xLWorksheet.Cell("AO" + num2).Value = "% thuế suất KHAC";
            xLWorksheet.Cell("AP" + num2).Value = "Tiền thuế GTGT";
            xLWorksheet.Cell("AQ" + num2).Value = "TK thuế GTGT";
            xLWorksheet.Cell("AR" + num2).Value = "HH không TH trên tờ khai thuế GTGT";
            xLWorksheet.Cell("AS" + num2).Value = "Mã kho";
            xLWorksheet.Cell("AT" + num2).Value = "TK giá vốn";
            xLWorksheet.Cell("AU" + num2).Value = "TK Kho";
            xLWorksheet.Cell("AV" + num2).Value = "Đơn giá vốn";
            xLWorksheet.Cell("AW" + num2).Value = "Tiền vốn";
            xLWorksheet.Cell("AX" + num2).Value = "Hàng hóa giữ hộ/bán hộ";
            xLWorksheet.Cell("AY" + num2).Value = "Không cập nhật giá xuất";
            // Styling the caption range is done after every caption is written, so that it covers
            // exactly A8:AY8.
            xLWorksheet.Range(text + num2 + ":" + text2 + num2).Style.Font.Bold = true;
            xLWorksheet.Range(text + num2 + ":" + text2 + num2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // This width is later replaced when GetWb_Amis auto-fits columns A to AY.
            xLWorksheet.Columns(text).Width = 2.0;
            num2++;
            // The input is copied into a new collection before sorting, so ListData itself is not
            // reordered. OrderBy is stable, so invoices with the same Ngay_Hoa_Don keep their
            // input order. A null ListData throws in the collection constructor, and GetWb_Amis
            // catches that.
            IEnumerable<Invoice> sortedList = new ObservableCollection<Invoice>(ListData).OrderBy((Invoice x) => x.Ngay_Hoa_Don);
            foreach (Invoice item in sortedList)
            {
                // Columns A, C, D and E hold the same fixed text on every row. Columns with no
                // source value get a single-apostrophe string typed as text.
                xLWorksheet.Cell("A" + num2).Value = "Bán hàng hóa trong nước";
                xLWorksheet.Cell("A" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("B" + num2).Value = "'";
                xLWorksheet.Cell("B" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("C" + num2).Value = "Có";
                xLWorksheet.Cell("C" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("D" + num2).Value = "Có";
                xLWorksheet.Cell("D" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("E" + num2).Value = "Có";
                xLWorksheet.Cell("E" + num2).DataType = XLDataType.Text;
                // The invoice date is written to three columns: F, G and M.
                xLWorksheet.Cell("F" + num2).Value = item.Ngay_Hoa_Don;
                xLWorksheet.Cell("F" + num2).DataType = XLDataType.DateTime;
                xLWorksheet.Cell("G" + num2).Value = item.Ngay_Hoa_Don;
                xLWorksheet.Cell("G" + num2).DataType = XLDataType.DateTime;
                // The invoice number goes into both H and L, prefixed with an apostrophe and typed
                // as text.
                xLWorksheet.Cell("H" + num2).Value = "'" + item.So_Hoa_Don;
                xLWorksheet.Cell("H" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("I" + num2).Value = "'";
                xLWorksheet.Cell("I" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("J" + num2).Value = item.Mau_So;
                xLWorksheet.Cell("J" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("K" + num2).Value = item.So_Seri;
                xLWorksheet.Cell("K" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("L" + num2).Value = "'" + item.So_Hoa_Don;
                xLWorksheet.Cell("L" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("M" + num2).Value = item.Ngay_Hoa_Don;
                xLWorksheet.Cell("M" + num2).DataType = XLDataType.DateTime;
                // A null sLoaiHDon throws a NullReferenceException here, which ends the loop and
                // is reported by GetWb_Amis. Rows already written stay in the sheet.
                xLWorksheet.Cell("N" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.MKHang : item.MNCCap);
                xLWorksheet.Cell("N" + num2).DataType = XLDataType.Text;
                // The name column uses Ten_Nmua and falls back to Ong_Ba_Mua when Ten_Nmua is null
                // or empty. Any exception from reading these leaves the name as an empty string
                // instead of stopping the export.
                string text4 = "";
                try
                {
                    text4 = (string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua);
                }
                catch
                {
                }
                xLWorksheet.Cell("O" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? text4 : item.Ten_Nban);
                xLWorksheet.Cell("O" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("P" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.Dchi_Nmua : item.Dchi_Nban);
                xLWorksheet.Cell("P" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("Q" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.Mst_Nmua : item.Mst_Nban);
                xLWorksheet.Cell("Q" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("R" + num2).Value = "'";
                xLWorksheet.Cell("R" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("S" + num2).Value = "'";
                xLWorksheet.Cell("S" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("T" + num2).Value = "'";
                xLWorksheet.Cell("T" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("U" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.InfoInvoiceMua : item.InfoInvoiceBan);
                xLWorksheet.Cell("U" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("V" + num2).Value = "'";
                xLWorksheet.Cell("V" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("W" + num2).Value = "'" + item.MHHDVu;
                xLWorksheet.Cell("W" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("X" + num2).Value = "'" + item.THHDVu;
                xLWorksheet.Cell("X" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("Y" + num2).Value = "'";
                xLWorksheet.Cell("Y" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("Z" + num2).Value = "'";
                xLWorksheet.Cell("Z" + num2).DataType = XLDataType.Text;
                // The debit account depends on the invoice total. A total above 20,000,000 uses
                // _sTk331. A total of 20,000,000 or less, including exactly 20,000,000, uses
                // _sTk111. For example, 20,000,001 gives _sTk331.
                xLWorksheet.Cell("AA" + num2).Value = "'" + ((item.Tong_Tien > 20000000m) ? _sTk331 : _sTk111);
                xLWorksheet.Cell("AA" + num2).DataType = XLDataType.Text;
                // The revenue account is the same class field on every row.
                xLWorksheet.Cell("AB" + num2).Value = "'" + _sTk511;
                xLWorksheet.Cell("AB" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AC" + num2).Value = "'" + item.DVTinh;
                xLWorksheet.Cell("AC" + num2).DataType = XLDataType.Text;
                // Each numeric cell follows the same pattern: write the value with a
                // comma-thousands, dot-decimal format, and if anything throws, retry the same
                // value with the dot-thousands, comma-decimal format. Quantity, unit price and the
                // export-tax columns use two decimals. Amounts, discount and the tax rates use
                // none.
                try
                {
                    xLWorksheet.Cell("AD" + num2).Value = item.SLuong;
                    xLWorksheet.Cell("AD" + num2).Style.NumberFormat.Format = "#,##0.00";
                    xLWorksheet.Cell("AD" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AD" + num2).Value = item.SLuong;
                    xLWorksheet.Cell("AD" + num2).Style.NumberFormat.Format = "#.##0,00";
                    xLWorksheet.Cell("AD" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    xLWorksheet.Cell("AE" + num2).Value = item.DGia;
                    xLWorksheet.Cell("AE" + num2).Style.NumberFormat.Format = "#,##0.00";
                    xLWorksheet.Cell("AE" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AE" + num2).Value = item.DGia;
                    xLWorksheet.Cell("AE" + num2).Style.NumberFormat.Format = "#.##0,00";
                    xLWorksheet.Cell("AE" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    xLWorksheet.Cell("AF" + num2).Value = item.ThTien;
                    xLWorksheet.Cell("AF" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AF" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AF" + num2).Value = item.ThTien;
                    xLWorksheet.Cell("AF" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AF" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    // The discount rate in AG is always 0. The discount amount in AH still carries
                    // the invoice's Tien_Ckkm.
                    xLWorksheet.Cell("AG" + num2).Value = 0;
                    xLWorksheet.Cell("AG" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AG" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AG" + num2).Value = 0;
                    xLWorksheet.Cell("AG" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AG" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    xLWorksheet.Cell("AH" + num2).Value = item.Tien_Ckkm;
                    xLWorksheet.Cell("AH" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AH" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AH" + num2).Value = item.Tien_Ckkm;
                    xLWorksheet.Cell("AH" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AH" + num2).DataType = XLDataType.Number;
                }
                xLWorksheet.Cell("AI" + num2).Value = "'";
                xLWorksheet.Cell("AI" + num2).DataType = XLDataType.Text;
                try
                {
                    // Columns AJ to AL are always written as zero.
                    xLWorksheet.Cell("AJ" + num2).Value = 0;
                    xLWorksheet.Cell("AJ" + num2).Style.NumberFormat.Format = "#,##0.00";
                    xLWorksheet.Cell("AJ" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AJ" + num2).Value = 0;
                    xLWorksheet.Cell("AJ" + num2).Style.NumberFormat.Format = "#.##0,00";
                    xLWorksheet.Cell("AJ" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    xLWorksheet.Cell("AK" + num2).Value = 0;
                    xLWorksheet.Cell("AK" + num2).Style.NumberFormat.Format = "#,##0.00";
                    xLWorksheet.Cell("AK" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AK" + num2).Value = 0;
                    xLWorksheet.Cell("AK" + num2).Style.NumberFormat.Format = "#.##0,00";
                    xLWorksheet.Cell("AK" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    xLWorksheet.Cell("AL" + num2).Value = 0;
                    xLWorksheet.Cell("AL" + num2).Style.NumberFormat.Format = "#,##0.00";
                    xLWorksheet.Cell("AL" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AL" + num2).Value = 0;
                    xLWorksheet.Cell("AL" + num2).Style.NumberFormat.Format = "#.##0,00";
                    xLWorksheet.Cell("AL" + num2).DataType = XLDataType.Number;
                }
                xLWorksheet.Cell("AM" + num2).Value = "'";
                xLWorksheet.Cell("AM" + num2).DataType = XLDataType.Text;
                // Derives the VAT rate as a whole-number string, defaulting to "0". TSuat is used
                // only when it has a "%" after its first character and does not contain "KHAC".
                // For example, "10%" becomes "10", and "%10" or "KHAC" leave "0".
                string text5 = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    text5 = item.TSuat.Replace("%", "").Trim();
                    // A TSuat of just "%" strips to empty, so the rate is set back to "0".
                    if (string.IsNullOrEmpty(text5))
                    {
                        text5 = "0";
                    }
                }
                // Fractional rates are cut at the first dot or comma, not rounded. For example,
                // "8.5%" gives "8" and "5,5%" gives "5".
                if (text5.Contains("."))
                {
                    text5 = text5.Substring(0, text5.IndexOf("."));
                }
                if (text5.Contains(","))
                {
                    text5 = text5.Substring(0, text5.IndexOf(","));
                }
                // When no rate was found, or the rate was "0", it is computed from the amounts
                // when both are positive. For example, Tien_Thue 80,000 over Tien_Tthue 1,000,000
                // gives 8. Decimal Math.Round without a mode rounds halves to even, so 2.5 gives
                // 2.
                if (item.Tien_Thue > 0m && item.Tien_Tthue > 0m && text5 == "0")
                {
                    text5 = Math.Round(item.Tien_Thue * 100m / item.Tien_Tthue, 0).ToString();
                }
                try
                {
                    // The rate is written as a string and the cell is then typed as Number. The
                    // catch repeats the same steps with the alternate format.
                    xLWorksheet.Cell("AN" + num2).Value = text5;
                    xLWorksheet.Cell("AN" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AN" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AN" + num2).Value = text5;
                    xLWorksheet.Cell("AN" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AN" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    // The other-rate column AO is always 0.
                    xLWorksheet.Cell("AO" + num2).Value = 0;
                    xLWorksheet.Cell("AO" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AO" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AO" + num2).Value = 0;
                    xLWorksheet.Cell("AO" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AO" + num2).DataType = XLDataType.Number;
                }
                try
                {
                    // The VAT amount is written as given and is not recomputed from the rate
                    // above.
                    xLWorksheet.Cell("AP" + num2).Value = item.Tien_Thue;
                    xLWorksheet.Cell("AP" + num2).Style.NumberFormat.Format = "#,##0";
                    xLWorksheet.Cell("AP" + num2).DataType = XLDataType.Number;
                }
                catch
                {
                    xLWorksheet.Cell("AP" + num2).Value = item.Tien_Thue;
                    xLWorksheet.Cell("AP" + num2).Style.NumberFormat.Format = "#.##0";
                    xLWorksheet.Cell("AP" + num2).DataType = XLDataType.Number;
                }
                // The VAT account comes from a class field, the same for every row. The cost and
                // stock accounts that follow come from each invoice.
                xLWorksheet.Cell("AQ" + num2).Value = "'" + _sTk33311;
                xLWorksheet.Cell("AQ" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AR" + num2).Value = "'";
                xLWorksheet.Cell("AR" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AS" + num2).Value = "'";
                xLWorksheet.Cell("AS" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AT" + num2).Value = "'" + item.TkGv;
                xLWorksheet.Cell("AT" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AU" + num2).Value = "'" + item.TkVt;
                xLWorksheet.Cell("AU" + num2).DataType = XLDataType.Text;
                // The cost columns AV and AW are fixed at zero and typed as numbers directly,
                // without the format fallback.
                xLWorksheet.Cell("AV" + num2).Value = 0;
                xLWorksheet.Cell("AV" + num2).Style.NumberFormat.Format = "#,##0";
                xLWorksheet.Cell("AV" + num2).DataType = XLDataType.Number;
                xLWorksheet.Cell("AW" + num2).Value = 0;
                xLWorksheet.Cell("AW" + num2).Style.NumberFormat.Format = "#,##0";
                xLWorksheet.Cell("AW" + num2).DataType = XLDataType.Number;
                xLWorksheet.Cell("AX" + num2).Value = "'";
                xLWorksheet.Cell("AX" + num2).DataType = XLDataType.Text;
                xLWorksheet.Cell("AY" + num2).Value = "Không chọn";
                xLWorksheet.Cell("AY" + num2).DataType = XLDataType.Text;
                // After the last invoice, num2 points at the first row below the data, and that
                // row is reported as rowOut.
                num2++;
            }
            // These out values are what GetWb_Amis uses to build its border range and to pick
            // which columns to auto-fit.
            colStartNameOut = text;
            colFinishNameOut = text2;
            rowDetailOut = num;
            rowOut = num2;
            return xLWorksheet;
        }

        /// <summary>
        /// Creates a new workbook with one worksheet, fills it through the builder chosen by
        /// SelectedLoaiBkCt.Id, then borders and auto-fits the reported block. Id "0" and "2" go to
        /// the two purchase builders, and "1" goes to GetWb_Amis_BanHang. Any other Id leaves the
        /// sheet empty, with only A1 bordered. A null SelectedLoaiBkCt or any builder failure is
        /// caught, shown to the user, and the workbook is returned as far as it got.
        /// </summary>
        public XLWorkbook GetWb_Amis(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            XLWorkbook result = new XLWorkbook();
            try
            {
                // The sheet is added before any builder runs, because each builder looks up the
                // sheet by this same name.
                result.AddWorksheet("Amis");
                IXLWorksheet xLWorksheet = result.Worksheet("Amis");
                // These defaults apply only when no builder matches the Id, giving a one-cell
                // range A1:A1.
                string text = "A";
                string text2 = "A";
                int num = 1;
                int num2 = num;
                if (SelectedLoaiBkCt.Id.Equals("0"))
                {
                    xLWorksheet = GetWb_Amis_MuaHang_Quakho0(out text, out text2, out num, out num2, result, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("1"))
                {
                    xLWorksheet = GetWb_Amis_BanHang(out text, out text2, out num, out num2, result, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("2"))
                {
                    xLWorksheet = GetWb_Amis_MuaHang_DichVu(out text, out text2, out num, out num2, result, ListData, sLoaiHDon);
                }
                // The range runs from the builder's caption row to its rowOut, with thin outer
                // lines and dotted inner lines.
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                xLWorksheet.Range(text + num + ":" + text2 + num2).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // Auto-fitting every column from the first to the last reported column replaces
                // any fixed width a builder set.
                xLWorksheet.Columns(text, text2).AdjustToContents();
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown, and no exception
                // reaches the caller.
                MessageBox.Show(ex.ToString());
            }
            // The workbook is returned on both success and failure, so callers cannot tell from
            // the return value whether filling succeeded.
            return result;
        }
    }
}
