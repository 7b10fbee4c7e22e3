/*
 * Fills the existing worksheet named "Fast" in the given workbook with a header row and one row
 * per invoice, sorted by Ngay_Hoa_Don. The header sits in row 1 and spans columns A to AL. Each
 * data row is filled column by column from the invoice's fields. sLoaiHDon selects which party
 * fields are used, and the value "V" picks the alternative branch. Tax-rate text is turned into a
 * whole-number percentage. The column span, header row and next free row are handed back through
 * out parameters, so the caller can style or extend the same range later.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.DrareTia;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.ViewModel;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Written into column AA of every data row as an apostrophe followed by this value;
        /// nothing in this method assigns it.
        /// </summary>
        string _sTk33311;

        /// <summary>
        /// Returns the same worksheet it fetched from the workbook. colStartNameOut and
        /// colFinishNameOut are "A" and "AL", rowDetailOut is the header row, and rowOut is the
        /// first row after the last invoice.
        /// </summary>
        public IXLWorksheet GetWb_Fast_BanRaDichVu(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is looked up by name, not added, so the workbook must already contain a
            // sheet called "Fast".
            IXLWorksheet wsFast = workbook.Worksheet("Fast");
            string colStartName = "A";
            string colFinishName = "AL";
            // rowDetail stays fixed at the header row, while row advances as data rows are
            // written.
            int rowDetail = 1;
            int row = rowDetail;

            // Each header holds a label, a line break and a code in parentheses; the wrap-text
            // setting below lets the break show inside the cell.
            wsFast.Cell("A" + row).Value = "Mã ĐVCS \n(ma_dvcs)";
            wsFast.Cell("B" + row).Value = "Mã khách \n(ma_kh)";
            wsFast.Cell("C" + row).Value = "Người mua hàng \n(ong_ba)";
            wsFast.Cell("D" + row).Value = "Diễn giải chung \n(dien_giai)";
            wsFast.Cell("E" + row).Value = "Tk nợ \n(ma_nx)";
            wsFast.Cell("F" + row).Value = "Ngày c.từ \n(ngay_ct)";
            wsFast.Cell("G" + row).Value = "Quyển sổ \n(ma_qs)";
            wsFast.Cell("H" + row).Value = "Số seri \n(so_seri)";
            wsFast.Cell("I" + row).Value = "Số hđ \n(so_ct)";
            wsFast.Cell("J" + row).Value = "Tk dt \n(tk_dt)";
            wsFast.Cell("K" + row).Value = "Diễn giải \n(ten_vt)";
            wsFast.Cell("L" + row).Value = "Đvt \n(dvt)";
            wsFast.Cell("M" + row).Value = "Số lượng:Q \n(so_luong)";
            wsFast.Cell("N" + row).Value = "Đơn giá n.tệ:P1 \n(gia_nt2)";
            wsFast.Cell("O" + row).Value = "Thành tiền n.tệ:N1 \n(tien_nt2)";
            wsFast.Cell("P" + row).Value = "Tỷ lệ ck  (%) \n(tl_ck)";
            wsFast.Cell("Q" + row).Value = "Tiền ck n.tệ:N1 \n(ck_nt)";
            wsFast.Cell("R" + row).Value = "Tiền thuế n.tệ:N1 \n(thue_nt)";
            wsFast.Cell("S" + row).Value = "Mã n.tệ \n(ma_nt)";
            wsFast.Cell("T" + row).Value = "Tỷ giá:R \n(ty_gia)";
            wsFast.Cell("U" + row).Value = "Đơn giá:P0 \n(gia2)";
            wsFast.Cell("V" + row).Value = "Thành tiền:N0 \n(tien2)";
            wsFast.Cell("W" + row).Value = "Tiền ck:N0 \n(ck)";
            wsFast.Cell("X" + row).Value = "Mã t.suất \n(ma_thue_i)";
            wsFast.Cell("Y" + row).Value = "Thuế suất \n(thue_suati)";
            wsFast.Cell("Z" + row).Value = "Tiền thuế:N0 \n(thue)";
            wsFast.Cell("AA" + row).Value = "Tk thuế \n(tk_thue_i)";
            wsFast.Cell("AB" + row).Value = "Tk ck \n(tk_ck)";
            wsFast.Cell("AC" + row).Value = "Mã đ/k tt \n(ma_thck)";
            wsFast.Cell("AD" + row).Value = "Hạn tt:N \n(han_tt)";
            wsFast.Cell("AE" + row).Value = "Hình thức tt \n(ht_tt)";
            wsFast.Cell("AF" + row).Value = "Mã dự án \n(ma_vv_i)";
            wsFast.Cell("AG" + row).Value = "Mã phí \n(ma_phi_i)";
            wsFast.Cell("AH" + row).Value = "Mã td 1 \n(ma_td_i)";
            wsFast.Cell("AI" + row).Value = "Mã td 2 \n(ma_td2_i)";
            wsFast.Cell("AJ" + row).Value = "Mã td 3 \n(ma_td3_i)";
            wsFast.Cell("AK" + row).Value = "Mã bpht \n(ma_bpht_i)";
            wsFast.Cell("AL" + row).Value = "Sử dụng HĐĐT \n(sd_hddt_yn)";

            // The three style calls cover the header range only, "A1:AL1" for rowDetail = 1.
            wsFast.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wsFast.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wsFast.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.WrapText = true;

            // Data cells in column A only ever get the placeholder apostrophe, so this column is
            // kept narrow.
            wsFast.Columns(colStartName).Width = 2;
            // AdjustToContents must run first, because the next line doubles the height it
            // measured so both lines of each header fit.
            wsFast.Row(row).AdjustToContents();
            wsFast.Row(row).Height = wsFast.Row(row).Height * 2;

            // Moves to row 2, the first data row.
            row++;

            // Copies the input before sorting, so ListData's own order is not touched. OrderBy is
            // stable, so invoices with the same Ngay_Hoa_Don keep their input order.
            ObservableCollection<Invoice> lstLinq = new ObservableCollection<Invoice>(ListData);
            lstLinq = new ObservableCollection<Invoice>(lstLinq.OrderBy(x => x.Ngay_Hoa_Don));

            // Each invoice produces exactly one row, and row is advanced once at the end of the
            // body.
            foreach (var item in lstLinq)
            {
                //A Ma_Dvcs (Hard)
                wsFast.Cell("A" + row).Value = "'";
                // Text columns take an apostrophe plus the value and are marked Text. Columns with
                // no source data get the apostrophe alone, so every column from A to AL is written
                // on every row.
                wsFast.Cell("A" + row).DataType = XLDataType.Text;
                //B Mã đối tượng
                wsFast.Cell("B" + row).Value = ("'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang));
                wsFast.Cell("B" + row).DataType = XLDataType.Text;
                //C Người Mua Hang
                wsFast.Cell("C" + row).Value = ("'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua));
                wsFast.Cell("C" + row).DataType = XLDataType.Text;
                //D Diễn giải
                wsFast.Cell("D" + row).Value = ("'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua));
                wsFast.Cell("D" + row).DataType = XLDataType.Text;
                //E Tài khoản nợ
                wsFast.Cell("E" + row).Value = ("'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111));
                wsFast.Cell("E" + row).DataType = XLDataType.Text;
                //F Ngày hóa đơn
                wsFast.Cell("F" + row).Value = item.Ngay_Hoa_Don;
                wsFast.Cell("F" + row).DataType = XLDataType.DateTime;
                //G Mã số quye 
                wsFast.Cell("G" + row).Value = "'";
                wsFast.Cell("G" + row).DataType = XLDataType.Text;
                //H Number
                wsFast.Cell("H" + row).Value = ("'" + (item.So_Seri));
                wsFast.Cell("H" + row).DataType = XLDataType.Text;
                wsFast.Cell("I" + row).Value = ("'" + (item.So_Hoa_Don));
                wsFast.Cell("I" + row).DataType = XLDataType.Text;
                //J Tài khoản doanh thu
                wsFast.Cell("J" + row).Value = "'";
                wsFast.Cell("J" + row).DataType = XLDataType.Text;
                //K Tên hàng hóa dịch vụ
                wsFast.Cell("K" + row).Value = ("'" + item.THHDVu);
                wsFast.Cell("K" + row).DataType = XLDataType.Text;
                //L DVT
                wsFast.Cell("L" + row).Value = ("'" + item.DVTinh);
                wsFast.Cell("L" + row).DataType = XLDataType.Text;
                //M Số lượng
                try
                {
                    wsFast.Cell("M" + row).Value = item.SLuong;
                    wsFast.Cell("M" + row).Style.NumberFormat.Format = "#,##0.00";
                    wsFast.Cell("M" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("M" + row).Value = item.SLuong;
                    wsFast.Cell("M" + row).Style.NumberFormat.Format = "#.##0,00";
                    wsFast.Cell("M" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wsFast.Cell("N" + row).Value = item.DGia;
                    wsFast.Cell("N" + row).Style.NumberFormat.Format = "#,##0.00";
                    wsFast.Cell("N" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("N" + row).Value = item.DGia;
                    wsFast.Cell("N" + row).Style.NumberFormat.Format = "#.##0,00";
                    wsFast.Cell("N" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wsFast.Cell("O" + row).Value = item.ThTien;
                    wsFast.Cell("O" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("O" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("O" + row).Value = item.ThTien;
                    wsFast.Cell("O" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("O" + row).DataType = XLDataType.Number;
                }

                // The percentage column P is always 0 and is not read from the invoice.
                wsFast.Cell("P" + row).Value = 0;
                wsFast.Cell("P" + row).Style.NumberFormat.Format = "#.##0,00";
                wsFast.Cell("P" + row).DataType = XLDataType.Number;
                try
                {
                    wsFast.Cell("Q" + row).Value = item.Tien_Ckkm;
                    wsFast.Cell("Q" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("Q" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("Q" + row).Value = item.Tien_Ckkm;
                    wsFast.Cell("Q" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("Q" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wsFast.Cell("R" + row).Value = item.Tien_Thue;
                    wsFast.Cell("R" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("R" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("R" + row).Value = item.Tien_Thue;
                    wsFast.Cell("R" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("R" + row).DataType = XLDataType.Number;
                }
                // Column S carries Ma_Tte as text; the amounts in N, O, Q and R are in that
                // currency.
                wsFast.Cell("S" + row).Value = "'" + item.Ma_Tte;
                wsFast.Cell("S" + row).DataType = XLDataType.Text;
                try
                {
                    wsFast.Cell("T" + row).Value = item.Ty_Gia;
                    wsFast.Cell("T" + row).Style.NumberFormat.Format = "#,##0.00";
                    wsFast.Cell("T" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("T" + row).Value = item.Ty_Gia;
                    wsFast.Cell("T" + row).Style.NumberFormat.Format = "#.##0,00";
                    wsFast.Cell("T" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // U and V convert the unit price and line amount with Ty_Gia. For example, a
                    // DGia of 10 with a Ty_Gia of 25000 gives 250000.
                    wsFast.Cell("U" + row).Value = (item.DGia * item.Ty_Gia);
                    wsFast.Cell("U" + row).Style.NumberFormat.Format = "#,##0.00";
                    wsFast.Cell("U" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("U" + row).Value = (item.DGia * item.Ty_Gia);
                    wsFast.Cell("U" + row).Style.NumberFormat.Format = "#.##0,00";
                    wsFast.Cell("U" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wsFast.Cell("V" + row).Value = (item.ThTien * item.Ty_Gia);
                    wsFast.Cell("V" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("V" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("V" + row).Value = (item.ThTien * item.Ty_Gia);
                    wsFast.Cell("V" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("V" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // W is the discount of Q in the base currency (× Ty_Gia), like U and V.
                    wsFast.Cell("W" + row).Value = item.Tien_Ckkm * item.Ty_Gia;
                    wsFast.Cell("W" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("W" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("W" + row).Value = item.Tien_Ckkm * item.Ty_Gia;
                    wsFast.Cell("W" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("W" + row).DataType = XLDataType.Number;
                }
                // Column X is left as a placeholder; the rate itself goes into Y.
                wsFast.Cell("X" + row).Value = "'";
                wsFast.Cell("X" + row).DataType = XLDataType.Text;

                // The rate starts at "0". It is taken from TSuat only when TSuat is non-empty, has
                // "%" after its first character and does not contain "KHAC". So "10%" gives "10",
                // "%" alone stays "0", and text with "KHAC" stays "0".
                string ssTSuatMax = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    ssTSuatMax = item.TSuat.Replace("%", "").Trim();
                    // Covers a TSuat that becomes blank after removing "%" and trimming, such as "
                    // %", which falls back to "0".
                    if (string.IsNullOrEmpty(ssTSuatMax))
                    {
                        ssTSuatMax = "0";
                    }
                }

                // Drops any fractional part, whichever separator it uses: "8.5" becomes "8" and
                // "8,5" becomes "8".
                if (ssTSuatMax.Contains("."))
                {
                    ssTSuatMax = ssTSuatMax.Substring(0, ssTSuatMax.IndexOf("."));
                }

                if (ssTSuatMax.Contains(","))
                {
                    ssTSuatMax = ssTSuatMax.Substring(0, ssTSuatMax.IndexOf(","));
                }

                // When no rate was found, or it came out as "0", it is computed from the amounts
                // if both are positive. For example, a Tien_Thue of 50000 on a Tien_Tthue of
                // 1000000 gives 5. Math.Round with no rounding mode rounds a midpoint such as 2.5
                // to the even value 2.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && ssTSuatMax == "0")
                {
                    ssTSuatMax = Math.Round(item.Tien_Thue * 100 / item.Tien_Tthue, 0).ToString();
                }

                try
                {
                    // The rate is assigned as a string and then typed as a number, with the same
                    // catch fallback as the other numeric cells.
                    wsFast.Cell("Y" + row).Value = (ssTSuatMax);
                    wsFast.Cell("Y" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("Y" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("Y" + row).Value = (ssTSuatMax);
                    wsFast.Cell("Y" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("Y" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // Converts the tax amount with Ty_Gia, the same way as U, V and W.
                    wsFast.Cell("Z" + row).Value = (item.Tien_Thue * item.Ty_Gia);
                    wsFast.Cell("Z" + row).Style.NumberFormat.Format = "#,##0";
                    wsFast.Cell("Z" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsFast.Cell("Z" + row).Value = (item.Tien_Thue * item.Ty_Gia);
                    wsFast.Cell("Z" + row).Style.NumberFormat.Format = "#.##0";
                    wsFast.Cell("Z" + row).DataType = XLDataType.Number;
                }
                wsFast.Cell("AA" + row).Value = ("'" + _sTk33311);
                wsFast.Cell("AA" + row).DataType = XLDataType.Text;
                wsFast.Cell("AB" + row).Value = "'";
                wsFast.Cell("AB" + row).DataType = XLDataType.Text;
                wsFast.Cell("AC" + row).Value = "'";
                wsFast.Cell("AC" + row).DataType = XLDataType.Text;
                // Column AD is always 0.
                wsFast.Cell("AD" + row).Value = 0;
                wsFast.Cell("AD" + row).Style.NumberFormat.Format = "#.##0";
                wsFast.Cell("AD" + row).DataType = XLDataType.Number;
                wsFast.Cell("AE" + row).Value = "'";
                wsFast.Cell("AE" + row).DataType = XLDataType.Text;
                wsFast.Cell("AF" + row).Value = "'";
                wsFast.Cell("AF" + row).DataType = XLDataType.Text;
                wsFast.Cell("AG" + row).Value = "'";
                wsFast.Cell("AG" + row).DataType = XLDataType.Text;
                // Column AH repeats the party code from column B, chosen by the same sLoaiHDon
                // test.
                wsFast.Cell("AH" + row).Value = ("'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang));
                wsFast.Cell("AH" + row).DataType = XLDataType.Text;
                wsFast.Cell("AI" + row).Value = "'";
                wsFast.Cell("AI" + row).DataType = XLDataType.Text;
                wsFast.Cell("AJ" + row).Value = "'";
                wsFast.Cell("AJ" + row).DataType = XLDataType.Text;
                wsFast.Cell("AK" + row).Value = "'";
                wsFast.Cell("AK" + row).DataType = XLDataType.Text;
                wsFast.Cell("AL" + row).Value = "'";
                wsFast.Cell("AL" + row).DataType = XLDataType.Text;
                row++;
            }

            // With three invoices, the header is row 1, the data is rows 2 to 4, and rowOut is 5.
            // With an empty list, rowOut is 2.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return wsFast;
        }
    }
}
