/*
 * Builds an in-memory Excel workbook with one sheet named "Fast", filled as an invoice import
 * table. GetWb_Fast creates the workbook and adds the sheet. It then picks one of four table
 * builders by SelectedLoaiBkCt.Id and passes the same workbook and invoice list to it. Each
 * builder writes into the already-added sheet and reports back, through out parameters, the first
 * and last column letters, the header row and the row after its last data row. GetWb_Fast uses
 * those four values to draw borders and auto-fit the columns, so a builder must fill them all
 * before returning. GetWb_Fast_NhapMua0 is the builder for Id "0": a 44-column layout, A through
 * AR, with one header row and one row per invoice.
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
        #region Fast
        /// <summary>
        /// Writes the header in row 1 and one row per invoice from row 2 down, in date order.
        /// sLoaiHDon equal to "V" selects the supplier-side fields and any other value selects the
        /// customer-side fields. On return, colStartNameOut is "A", colFinishNameOut is "AR",
        /// rowDetailOut is 1 and rowOut is one past the last data row: three invoices fill rows 2
        /// to 4 and give rowOut 5, and an empty list gives 2. A null sLoaiHDon only throws once
        /// there is at least one invoice, because it is first read inside the loop.
        /// </summary>
        public IXLWorksheet GetWb_Fast_NhapMua0(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut
          , XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Looks the sheet up by name instead of creating it, so the caller must add a
            // worksheet called "Fast" to this workbook before calling.
            IXLWorksheet wsDet = workbook.Worksheet("Fast");
            // // table 1
            //tieuDe
            string colStartDetName = "A";
            // The last header column. It bounds the bold, centred header range below and is handed
            // back so the caller borders and auto-fits exactly A..AR.
            string colFinishDetName = "AR";

            // rowDetail stays fixed at the header row and is returned unchanged. rowTemp is the
            // cursor that moves down one row per invoice.
            int rowDetail = 1;
            int rowTemp = 0;

            rowTemp = rowDetail;

            // Each caption is a Vietnamese label, a line break, and then the field code in
            // parentheses; the 44 captions fill A through AR with no gaps.
            wsDet.Cell("A" + rowTemp).Value = "Mã ĐVCS \n(ma_dvcs)";
            wsDet.Cell("B" + rowTemp).Value = "Mã khách \n(ma_kh)";
            wsDet.Cell("C" + rowTemp).Value = "Ng. giao hàng \n(ong_ba)";
            wsDet.Cell("D" + rowTemp).Value = "Diễn giải \n(dien_giai)";
            wsDet.Cell("E" + rowTemp).Value = "Mã nx (tk có) \n(ma_nx)";
            wsDet.Cell("F" + rowTemp).Value = "Ngày c.từ \n(ngay_ct)";
            wsDet.Cell("G" + rowTemp).Value = "Quyển sổ \n(ma_qs)";
            wsDet.Cell("H" + rowTemp).Value = "Số pn \n(so_ct)";
            wsDet.Cell("I" + rowTemp).Value = "Mã n.tệ \n(ma_nt)";
            wsDet.Cell("J" + rowTemp).Value = "Tỷ giá:R \n(ty_gia)";
            wsDet.Cell("K" + rowTemp).Value = "Mã vật tư \n(ma_vt)";
            wsDet.Cell("L" + rowTemp).Value = "Mã kho \n(ma_kho)";
            wsDet.Cell("M" + rowTemp).Value = "Số lượng:Q \n(so_luong)";
            wsDet.Cell("N" + rowTemp).Value = "Đơn giá n.tệ:P1 \n(gia_nt0)";
            wsDet.Cell("O" + rowTemp).Value = "Đơn giá:P0 \n(gia0)";
            wsDet.Cell("P" + rowTemp).Value = "Tiền hàng n.tệ:N1 \n(tien_nt0)";
            wsDet.Cell("Q" + rowTemp).Value = "Tiền hàng:N0 \n(tien0)";

            wsDet.Cell("R" + rowTemp).Value = "Mã dự án \n(ma_vv_i)";
            wsDet.Cell("S" + rowTemp).Value = "Tổng chi phí n.tệ:N1 \n(t_cp_nt)";
            wsDet.Cell("T" + rowTemp).Value = "Tổng chi phí:N0 \n(t_cp)";
            wsDet.Cell("U" + rowTemp).Value = "Kiểu phân bổ \n(loai_pb)";
            wsDet.Cell("V" + rowTemp).Value = "Cp có tính thuế 0- Không, 1- Tính thuế \n(cp_thue_ck)";

            wsDet.Cell("W" + rowTemp).Value = "Nhóm hđ \n(ma_ms)";
            wsDet.Cell("X" + rowTemp).Value = "Số hđ \n(so_ct0)";
            wsDet.Cell("Y" + rowTemp).Value = "Mẫu hđ thuế \n(kh_mau_hd)";
            wsDet.Cell("Z" + rowTemp).Value = "Số seri \n(so_seri0)";
            wsDet.Cell("AA" + rowTemp).Value = "Ngày hđ \n(ngay_ct0)";
            wsDet.Cell("AB" + rowTemp).Value = "Mã khách hđ thuế \n(ma_kh_thue)";
            wsDet.Cell("AC" + rowTemp).Value = "Mã kho hđ thuế \n(ma_kho_thue)";
            wsDet.Cell("AD" + rowTemp).Value = "Số lượng hđ thuế:Q \n(so_luong_hdthue)";
            wsDet.Cell("AE" + rowTemp).Value = "Giá hđ thuế n.tệ:P1 \n(gia_hdthue_nt)";
            wsDet.Cell("AF" + rowTemp).Value = "Giá hđ thuế:P0 \n(gia_hdthue)";
            wsDet.Cell("AG" + rowTemp).Value = "Tiền hàng hđ thuế n.tệ:N1 \n(t_tien_nt)";
            wsDet.Cell("AH" + rowTemp).Value = "Tiền hàng hđ thuế:N0 \n(t_tien)";
            wsDet.Cell("AI" + rowTemp).Value = "Mã thuế \n(ma_thue)";
            wsDet.Cell("AJ" + rowTemp).Value = "T.suất (%) \n(thue_suat)";
            wsDet.Cell("AK" + rowTemp).Value = "Tiền thuế n.tệ:N1 \n(t_thue_nt)";
            wsDet.Cell("AL" + rowTemp).Value = "Tiền thuế:N0 \n(t_thue)";
            wsDet.Cell("AM" + rowTemp).Value = "Tổng tiền tt n.tệ:N1 \n(t_tt_nt)";
            wsDet.Cell("AN" + rowTemp).Value = "Tổng tiền tt:N0 \n(t_tt)";
            wsDet.Cell("AO" + rowTemp).Value = "Cục thuế \n(ma_kh2)";
            wsDet.Cell("AP" + rowTemp).Value = "Ghi chú \n(ghi_chu)";
            wsDet.Cell("AQ" + rowTemp).Value = "Hạn tt \n(han_tt)";
            wsDet.Cell("AR" + rowTemp).Value = "Mã đ/k tt \n(ma_thck)";

            // Bold and centring cover the whole header row A1:AR1. Data rows keep default styling
            // apart from their number formats.
            wsDet.Range(colStartDetName + rowTemp + ":" + colFinishDetName + rowTemp).Style.Font.Bold = true;
            wsDet.Range(colStartDetName + rowTemp + ":" + colFinishDetName + rowTemp).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // GetWb_Fast later runs AdjustToContents over A..AR on this sheet, which recomputes
            // column widths, including this one.
            wsDet.Columns("A").Width = 2;
            rowTemp++;

            // Copies the input before sorting, so the caller's collection keeps its own order.
            // OrderBy is a stable ascending sort, so invoices with the same Ngay_Hoa_Don stay in
            // their input order.
            ObservableCollection<Invoice> ListInvoiceOut = new ObservableCollection<Invoice>(ListData);
            ListInvoiceOut = new ObservableCollection<Invoice>(ListInvoiceOut.OrderBy(x => x.Ngay_Hoa_Don));

            foreach (var ivTemp in ListInvoiceOut)
            {
                // Columns with no source data get a lone apostrophe typed as Text. Code columns
                // are also typed Text, so numeric-looking codes are not turned into numbers.
                wsDet.Cell("A" + rowTemp).Value = "'";
                wsDet.Cell("A" + rowTemp).DataType = XLDataType.Text;

                // The comparison is exact and case-sensitive: only "V" picks MNCCap, while "v" or
                // any other value picks MKHang. The same choice is repeated in column AB.
                wsDet.Cell("B" + rowTemp).Value = "'" + (sLoaiHDon.Equals("V") ? ivTemp.MNCCap : ivTemp.MKHang);
                wsDet.Cell("B" + rowTemp).DataType = XLDataType.Text;
                // For "V" the delivery-person column holds only the apostrophe. Otherwise it takes
                // Ong_Ba_Mua.
                wsDet.Cell("C" + rowTemp).Value = "'" + (sLoaiHDon.Equals("V") ? "" : ivTemp.Ong_Ba_Mua);
                wsDet.Cell("C" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("D" + rowTemp).Value = "'" + (sLoaiHDon.Equals("V") ? ivTemp.InfoInvoiceBan : ivTemp.InfoInvoiceMua);
                wsDet.Cell("D" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("E" + rowTemp).Value = "'";
                wsDet.Cell("E" + rowTemp).DataType = XLDataType.Text;
                // The invoice date goes in as a DateTime value, not as text. The same date is
                // written again in column AA.
                wsDet.Cell("F" + rowTemp).Value = ivTemp.Ngay_Hoa_Don;
                wsDet.Cell("F" + rowTemp).DataType = XLDataType.DateTime;
                wsDet.Cell("G" + rowTemp).Value = "'";
                wsDet.Cell("G" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("H" + rowTemp).Value = "'" + ivTemp.So_Hoa_Don;
                wsDet.Cell("H" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("I" + rowTemp).Value = "'" + ivTemp.Ma_Tte;
                wsDet.Cell("I" + rowTemp).DataType = XLDataType.Text;
                // Every numeric cell follows this pattern. It first sets the value with a
                // comma-thousands, dot-decimal format. If any of those three statements throws,
                // the catch repeats them with a dot-thousands, comma-decimal format. If the catch
                // also throws, the exception leaves this method and reaches the handler in
                // GetWb_Fast, which still returns the partly filled workbook.
                try
                {
                    wsDet.Cell("J" + rowTemp).Value = ivTemp.Ty_Gia;
                    wsDet.Cell("J" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("J" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("J" + rowTemp).Value = ivTemp.Ty_Gia;
                    wsDet.Cell("J" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("J" + rowTemp).DataType = XLDataType.Number;
                }
                wsDet.Cell("K" + rowTemp).Value = "'" + ivTemp.MHHDVu;
                wsDet.Cell("K" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("L" + rowTemp).Value = "'";
                wsDet.Cell("L" + rowTemp).DataType = XLDataType.Text;
                try
                {
                    // Quantity uses two decimals, as unit prices do. Money amounts further on use
                    // whole-number formats.
                    wsDet.Cell("M" + rowTemp).Value = ivTemp.SLuong;
                    wsDet.Cell("M" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("M" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("M" + rowTemp).Value = ivTemp.SLuong;
                    wsDet.Cell("M" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("M" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("N" + rowTemp).Value = ivTemp.DGia;
                    wsDet.Cell("N" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("N" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("N" + rowTemp).Value = ivTemp.DGia;
                    wsDet.Cell("N" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("N" + rowTemp).DataType = XLDataType.Number;
                }

                try
                {
                    // Unit price converted by the rate. For example, DGia 2.5 with Ty_Gia 24000
                    // gives 60000. This product is computed in both the try and the catch.
                    wsDet.Cell("O" + rowTemp).Value = ivTemp.DGia * ivTemp.Ty_Gia;
                    wsDet.Cell("O" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("O" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("O" + rowTemp).Value = ivTemp.DGia * ivTemp.Ty_Gia;
                    wsDet.Cell("O" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("O" + rowTemp).DataType = XLDataType.Number;
                }

                try
                {
                    // Line amount in the invoice currency, shown with no decimal places; the
                    // stored value itself is not rounded.
                    wsDet.Cell("P" + rowTemp).Value = ivTemp.ThTien;
                    wsDet.Cell("P" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("P" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("P" + rowTemp).Value = ivTemp.ThTien;
                    wsDet.Cell("P" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("P" + rowTemp).DataType = XLDataType.Number;
                }

                try
                {
                    // Amount converted by the rate. For example, ThTien 100 with Ty_Gia 24000
                    // gives 2,400,000.
                    wsDet.Cell("Q" + rowTemp).Value = ivTemp.ThTien * ivTemp.Ty_Gia;
                    wsDet.Cell("Q" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("Q" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("Q" + rowTemp).Value = ivTemp.ThTien * ivTemp.Ty_Gia;
                    wsDet.Cell("Q" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("Q" + rowTemp).DataType = XLDataType.Number;
                }

                wsDet.Cell("R" + rowTemp).Value = "'";
                wsDet.Cell("R" + rowTemp).DataType = XLDataType.Text;
                // The two cost totals are written as the number 0, not as blank text, so these
                // cells are always numeric.
                wsDet.Cell("S" + rowTemp).Value = 0;
                wsDet.Cell("S" + rowTemp).DataType = XLDataType.Number;
                wsDet.Cell("T" + rowTemp).Value = 0;
                wsDet.Cell("T" + rowTemp).DataType = XLDataType.Number;
                wsDet.Cell("U" + rowTemp).Value = "'";
                wsDet.Cell("U" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("V" + rowTemp).Value = "'";
                wsDet.Cell("V" + rowTemp).DataType = XLDataType.Text;

                wsDet.Cell("W" + rowTemp).Value = "'";
                wsDet.Cell("W" + rowTemp).DataType = XLDataType.Text;
                // Column X repeats So_Hoa_Don from column H. Y and Z take Mau_So and So_Seri with
                // no leading apostrophe, but are still typed Text.
                wsDet.Cell("X" + rowTemp).Value = "'" + ivTemp.So_Hoa_Don;
                wsDet.Cell("X" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("Y" + rowTemp).Value = ivTemp.Mau_So;
                wsDet.Cell("Y" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("Z" + rowTemp).Value = ivTemp.So_Seri;
                wsDet.Cell("Z" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("AA" + rowTemp).Value = ivTemp.Ngay_Hoa_Don;
                wsDet.Cell("AA" + rowTemp).DataType = XLDataType.DateTime;
                wsDet.Cell("AB" + rowTemp).Value = "'" + (sLoaiHDon.Equals("V") ? ivTemp.MNCCap : ivTemp.MKHang);
                wsDet.Cell("AB" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("AC" + rowTemp).Value = "'";
                wsDet.Cell("AC" + rowTemp).DataType = XLDataType.Text;
                try
                {
                    // Columns AD to AH repeat the values of M to Q with the same formats and the
                    // same products with Ty_Gia.
                    wsDet.Cell("AD" + rowTemp).Value = ivTemp.SLuong;
                    wsDet.Cell("AD" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("AD" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AD" + rowTemp).Value = ivTemp.SLuong;
                    wsDet.Cell("AD" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("AD" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("AE" + rowTemp).Value = ivTemp.DGia;
                    wsDet.Cell("AE" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("AE" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AE" + rowTemp).Value = ivTemp.DGia;
                    wsDet.Cell("AE" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("AE" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("AF" + rowTemp).Value = ivTemp.DGia * ivTemp.Ty_Gia;
                    wsDet.Cell("AF" + rowTemp).Style.NumberFormat.Format = "#,##0.00";
                    wsDet.Cell("AF" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AF" + rowTemp).Value = ivTemp.DGia * ivTemp.Ty_Gia;
                    wsDet.Cell("AF" + rowTemp).Style.NumberFormat.Format = "#.##0,00";
                    wsDet.Cell("AF" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("AG" + rowTemp).Value = ivTemp.ThTien;
                    wsDet.Cell("AG" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("AG" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AG" + rowTemp).Value = ivTemp.ThTien;
                    wsDet.Cell("AG" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("AG" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("AH" + rowTemp).Value = ivTemp.ThTien * ivTemp.Ty_Gia;
                    wsDet.Cell("AH" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("AH" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AH" + rowTemp).Value = ivTemp.ThTien * ivTemp.Ty_Gia;
                    wsDet.Cell("AH" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("AH" + rowTemp).DataType = XLDataType.Number;
                }
                wsDet.Cell("AI" + rowTemp).Value = "'";
                wsDet.Cell("AI" + rowTemp).DataType = XLDataType.Text;
                // Derives a whole-number rate string, defaulting to "0". "10%" gives "10". "8.5%"
                // gives "8.5" and is then cut at the dot to "8". "%10" stays "0" because the
                // percent sign must come after position 0. Any text containing the upper-case
                // "KHAC", and null or empty input, also stay "0".
                string stsuat = "0";
                if (!String.IsNullOrEmpty(ivTemp.TSuat) && ivTemp.TSuat.IndexOf("%") > 0 && ivTemp.TSuat.IndexOf("KHAC") < 0)
                {
                    stsuat = ivTemp.TSuat.Replace("%", "").Trim();
                    // A value made only of a percent sign and spaces, such as " %", trims to empty
                    // and falls back to "0".
                    if (String.IsNullOrEmpty(stsuat))
                    {
                        stsuat = "0";
                    }
                }
                // Truncates rather than rounds: "5.9" becomes "5". The comma check below does the
                // same for a comma decimal separator, such as "7,5" giving "7".
                if (stsuat.Contains("."))
                {
                    stsuat = stsuat.Substring(0, stsuat.IndexOf("."));
                }
                if (stsuat.Contains(","))
                {
                    stsuat = stsuat.Substring(0, stsuat.IndexOf(","));
                }
                // Falls back to computing the rate when no usable rate was found or it parsed to
                // "0", such as from "0%", but only when both tax and pre-tax amounts are positive.
                // For example, 1,000,000 tax on 10,000,000 gives 10. Math.Round with no mode
                // rounds halves to even, so 2.5 becomes 2.
                if (ivTemp.Tien_Thue > 0 && ivTemp.Tien_Tthue > 0 && stsuat == "0")
                {
                    stsuat = Math.Round((ivTemp.Tien_Thue * 100) / ivTemp.Tien_Tthue, 0).ToString();
                }
                try
                {
                    // The rate is written as a string and the cell is then typed Number, with the
                    // same two-format try/catch as the other numeric cells.
                    wsDet.Cell("AJ" + rowTemp).Value = stsuat;
                    wsDet.Cell("AJ" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("AJ" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AJ" + rowTemp).Value = stsuat;
                    wsDet.Cell("AJ" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("AJ" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    // The tax amount is written as is. The next cell writes Tien_Thue multiplied
                    // by Ty_Gia, so with a rate of 1 both columns hold the same figure.
                    wsDet.Cell("AK" + rowTemp).Value = ivTemp.Tien_Thue;
                    wsDet.Cell("AK" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("AK" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AK" + rowTemp).Value = ivTemp.Tien_Thue;
                    wsDet.Cell("AK" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("AK" + rowTemp).DataType = XLDataType.Number;
                }
                try
                {
                    wsDet.Cell("AL" + rowTemp).Value = ivTemp.Tien_Thue * ivTemp.Ty_Gia;
                    wsDet.Cell("AL" + rowTemp).Style.NumberFormat.Format = "#,##0";
                    wsDet.Cell("AL" + rowTemp).DataType = XLDataType.Number;
                }
                catch
                {
                    wsDet.Cell("AL" + rowTemp).Value = ivTemp.Tien_Thue * ivTemp.Ty_Gia;
                    wsDet.Cell("AL" + rowTemp).Style.NumberFormat.Format = "#.##0";
                    wsDet.Cell("AL" + rowTemp).DataType = XLDataType.Number;
                }
                // The two grand-total columns are written as 0. No sum of amount and tax is
                // calculated here.
                wsDet.Cell("AM" + rowTemp).Value = 0;
                wsDet.Cell("AM" + rowTemp).DataType = XLDataType.Number;
                wsDet.Cell("AN" + rowTemp).Value = 0;
                wsDet.Cell("AN" + rowTemp).DataType = XLDataType.Number;
                wsDet.Cell("AO" + rowTemp).Value = "'";
                wsDet.Cell("AO" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("AP" + rowTemp).Value = "'";
                wsDet.Cell("AP" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("AQ" + rowTemp).Value = "'";
                wsDet.Cell("AQ" + rowTemp).DataType = XLDataType.Text;
                wsDet.Cell("AR" + rowTemp).Value = "'";
                wsDet.Cell("AR" + rowTemp).DataType = XLDataType.Text;
                // Moves down after every invoice, so after the loop rowTemp points to the first
                // row not written.
                rowTemp++;
            }
            // These assignments come after the loop, so they run only if no cell write above has
            // thrown.
            colStartNameOut = colStartDetName;
            colFinishNameOut = colFinishDetName;
            rowDetailOut = rowDetail;
            rowOut = rowTemp;
            return wsDet;
        }

        /// <summary>
        /// Returns a new workbook whose single "Fast" sheet is filled by the builder that matches
        /// SelectedLoaiBkCt.Id ("0" to "3"). Any exception in adding the sheet, building or styling
        /// is caught and shown in a message box. The workbook is still returned, possibly empty or
        /// half filled, and the caller then owns it, including saving and disposing it.
        /// </summary>
        public XLWorkbook GetWb_Fast(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            XLWorkbook wb = new XLWorkbook();

            try
            {
                // The sheet must be added before dispatch, because each builder looks it up by the
                // name "Fast" instead of creating it.
                wb.AddWorksheet("Fast");

                IXLWorksheet wsDet = wb.Worksheet("Fast");
                //Dữ liệu
                string colStartDetName = "A";
                // Defaults for when no Id matches: no builder runs and the borders and auto-fit
                // below apply only to cell A1 of the empty sheet.
                string colFinishDetName = "A";
                int rowDetail = 1;
                int rowTemp = rowDetail;
                // Ids are compared as exact strings, and SelectedLoaiBkCt must be set or the call
                // throws into the catch below. All four builders share the same out-parameter
                // contract.
                if (SelectedLoaiBkCt.Id.Equals("0"))
                {
                    wsDet = GetWb_Fast_NhapMua0(out colStartDetName, out colFinishDetName, out rowDetail, out rowTemp
                        , wb, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("1"))
                {
                    wsDet = GetWb_Fast_NhapMuaDichVu(out colStartDetName, out colFinishDetName, out rowDetail, out rowTemp
                        , wb, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("2"))
                {
                    wsDet = GetWb_Fast_HDKiemPx(out colStartDetName, out colFinishDetName, out rowDetail, out rowTemp
                        , wb, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("3"))
                {
                    wsDet = GetWb_Fast_BanRaDichVu(out colStartDetName, out colFinishDetName, out rowDetail, out rowTemp
                        , wb, ListData, sLoaiHDon);
                }
                // The range runs from the header row to the row the builder returned, which is one
                // past its last data row. Three invoices under Id "0" give A1:AR5. Inside borders
                // are dotted and outer edges thin, and the top border is assigned twice with the
                // same value.
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                wsDet.Range(colStartDetName + rowDetail + ":" + colFinishDetName + rowTemp).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // Auto-fits every column in the returned span, which recomputes any width the
                // builder set, such as column A under Id "0".
                wsDet.Columns(colStartDetName, colFinishDetName).AdjustToContents();
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack trace included, and then continues to
                // return the workbook instead of rethrowing.
                System.Windows.MessageBox.Show(ex.ToString());
            }
            // On success and on failure alike, the same workbook instance comes back to the
            // caller.
            return wb;
        }
        #endregion
    }
}
