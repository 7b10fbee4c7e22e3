/*
 * Fills the existing worksheet named "Misa" with a purchase import grid in columns A through AU.
 * Row 1 gets bold, centred headers, and each invoice in ListData then gets one data row, in
 * invoice-date order. The three account-code fields are read but not assigned by this method, so
 * they must already hold values before it is called. sLoaiHDon set to "V" picks the seller-side
 * supplier, name and description fields, and any other value picks the buyer-side ones. The
 * worksheet is returned, and the out values describe the column span, the header row and the next
 * free row.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Cash account code, written to column Q when an invoice's Tong_Tien is at most
        /// 20,000,000.
        /// </summary>
        private string _sTk111;
        /// <summary>
        /// Payable account code, written to column Q when Tong_Tien exceeds 20,000,000.
        /// </summary>
        private string _sTk331;
        /// <summary>
        /// VAT account code, written unchanged to column AG on every data row.
        /// </summary>
        private string _sTk1331;

        /// <summary>
        /// The method below has a parameter with the same name, so inside the method ListData means
        /// the argument, not this property.
        /// </summary>
        public ObservableCollection<Invoice> ListData { get; set; }

        /// <summary>
        /// ListData must not be null, because it is passed to the ObservableCollection constructor.
        /// sLoaiHDon is dereferenced once per invoice, so it must be non-null whenever ListData has
        /// items.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaHangNhieuHd_KhongQuakho3(out string colStartNameOut, out string colFinishNameOut,
         out int rowDetailOut, out int rowOut,
         XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Looks up a sheet that must already exist in the workbook; this method never creates
            // one.
            IXLWorksheet wsCopy = workbook.Worksheet("Misa");
            string colStartName = "A";
            // The header styling spans A..AU, the last column written, and the caller receives AU
            // as the last column.
            string colFinishName = "AU";
            // Row 1 holds the headers, and rowDetail keeps that number for the caller while row
            // advances.
            int rowDetail = 1;
            int row = rowDetail;

            wsCopy.Cell("A" + row).Value = "Hiển thị trên sổ";
            wsCopy.Cell("B" + row).Value = "Hình thức mua hàng";
            wsCopy.Cell("C" + row).Value = "Phương thức thanh toán";
            wsCopy.Cell("D" + row).Value = "Nhận kèm hóa đơn";
            wsCopy.Cell("E" + row).Value = "Ngày hạch toán (*)";
            wsCopy.Cell("F" + row).Value = "Ngày chứng từ (*)";
            wsCopy.Cell("G" + row).Value = "Số chứng từ (*)";
            wsCopy.Cell("H" + row).Value = "Mã nhà cung cấp";
            wsCopy.Cell("I" + row).Value = "Tên nhà cung cấp";
            wsCopy.Cell("J" + row).Value = "Diễn giải";
            wsCopy.Cell("K" + row).Value = "NV mua hàng";
            wsCopy.Cell("L" + row).Value = "Loại tiền";
            wsCopy.Cell("M" + row).Value = "Tỷ giá";
            wsCopy.Cell("N" + row).Value = "Mã hàng (*)";
            wsCopy.Cell("O" + row).Value = "Tên hàng";
            wsCopy.Cell("P" + row).Value = "TK chi phí (*)";
            wsCopy.Cell("Q" + row).Value = "TK công nợ/TK tiền (*)";
            wsCopy.Cell("R" + row).Value = "Đối tượng";
            wsCopy.Cell("S" + row).Value = "ĐVT";
            wsCopy.Cell("T" + row).Value = "Số lượng";
            wsCopy.Cell("U" + row).Value = "Đơn giá";
            wsCopy.Cell("V" + row).Value = "Thành tiền";
            wsCopy.Cell("W" + row).Value = "Thành tiền quy đổi";
            wsCopy.Cell("X" + row).Value = "Tỷ lệ CK";
            wsCopy.Cell("Y" + row).Value = "Tiền chiết khấu";
            wsCopy.Cell("Z" + row).Value = "Tiền chiết khấu quy đổi";
            wsCopy.Cell("AA" + row).Value = "Chi phí mua hàng";
            wsCopy.Cell("AB" + row).Value = "% thuế GTGT";
            wsCopy.Cell("AC" + row).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
            wsCopy.Cell("AD" + row).Value = "Tiền thuế GTGT";
            wsCopy.Cell("AE" + row).Value = "Tiền thuế GTGT quy đổi";
            wsCopy.Cell("AF" + row).Value = "TKĐƯ thuế GTGT";
            wsCopy.Cell("AG" + row).Value = "TK thuế GTGT";
            wsCopy.Cell("AH" + row).Value = "Ngày hóa đơn";
            wsCopy.Cell("AI" + row).Value = "Số hóa đơn";
            wsCopy.Cell("AJ" + row).Value = "Nhóm HHDV mua vào";
            wsCopy.Cell("AK" + row).Value = "Mã NCC";
            wsCopy.Cell("AL" + row).Value = "Tên NCC";
            wsCopy.Cell("AM" + row).Value = "Mã số thuế NCC";
            wsCopy.Cell("AN" + row).Value = "Địa chỉ NCC";
            wsCopy.Cell("AO" + row).Value = "Giá tính thuế NK";
            wsCopy.Cell("AP" + row).Value = "% thuế NK";
            wsCopy.Cell("AQ" + row).Value = "Tiền thuế NK";
            wsCopy.Cell("AR" + row).Value = "TK thuế NK";
            wsCopy.Cell("AS" + row).Value = "% thuế TTĐB";
            wsCopy.Cell("AT" + row).Value = "Tiền thuế TTĐB";
            wsCopy.Cell("AU" + row).Value = "TK thuế TTĐB";
            // Header styling uses the same start and finish names that are returned, so changing
            // the column span only needs these two variables.
            wsCopy.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wsCopy.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Only column A is narrowed; other widths are left as the sheet already has them.
            wsCopy.Columns(colStartName).Width = 2;
            row = row + 1;

            // Works on a copy, so sorting never reorders the caller's collection.
            ObservableCollection<Invoice> obsLstInvoice = new ObservableCollection<Invoice>(ListData);
            // OrderBy is a stable sort, so invoices with equal Ngay_Hoa_Don keep their input
            // order.
            obsLstInvoice = new ObservableCollection<Invoice>(obsLstInvoice.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (Invoice _iborder in obsLstInvoice)
            {
                // Columns with no source data get the same one-character apostrophe text value.
                wsCopy.Cell("A" + row).Value = "'"; wsCopy.Cell("A" + row).DataType = XLDataType.Text;
                wsCopy.Cell("B" + row).Value = "'"; wsCopy.Cell("B" + row).DataType = XLDataType.Text;
                wsCopy.Cell("C" + row).Value = "'"; wsCopy.Cell("C" + row).DataType = XLDataType.Text;
                wsCopy.Cell("D" + row).Value = "'"; wsCopy.Cell("D" + row).DataType = XLDataType.Text;
                // The posting date (E) and document date (F) both take the invoice date, and AH
                // repeats it.
                wsCopy.Cell("E" + row).Value = _iborder.Ngay_Hoa_Don; wsCopy.Cell("E" + row).DataType = XLDataType.DateTime;
                wsCopy.Cell("F" + row).Value = _iborder.Ngay_Hoa_Don; wsCopy.Cell("F" + row).DataType = XLDataType.DateTime;
                // The document number reuses the invoice number, which AI repeats.
                wsCopy.Cell("G" + row).Value = "'" + _iborder.So_Hoa_Don; wsCopy.Cell("G" + row).DataType = XLDataType.Text;

                // With "V" the code comes from MNCCap, otherwise from MKHang.
                wsCopy.Cell("H" + row).Value = "'" + (sLoaiHDon.Equals("V") ? _iborder.MNCCap : _iborder.MKHang); wsCopy.Cell("H" + row).DataType = XLDataType.Text;
                // The buyer name falls back to Ong_Ba_Mua when Ten_Nmua is null or empty; any
                // exception leaves it as an empty string.
                String sCongTy = "";
                try
                {
                    sCongTy = string.IsNullOrEmpty(_iborder.Ten_Nmua)
                                               ? _iborder.Ong_Ba_Mua
                                               : _iborder.Ten_Nmua;
                }
                catch { }
                // The buyer name computed above is only used when sLoaiHDon is not "V".
                wsCopy.Cell("I" + row).Value = "'" + ( sLoaiHDon.Equals("V") ? _iborder.Ten_Nban : sCongTy ); wsCopy.Cell("I" + row).DataType = XLDataType.Text;
                wsCopy.Cell("J" + row).Value = "'" + ( sLoaiHDon.Equals("V") ? _iborder.InfoInvoiceBan : _iborder.InfoInvoiceMua  ); wsCopy.Cell("J" + row).DataType = XLDataType.Text;

                wsCopy.Cell("K" + row).Value = "'"; wsCopy.Cell("K" + row).DataType = XLDataType.Text;

                wsCopy.Cell("L" + row).Value = "'" + _iborder.Ma_Tte; wsCopy.Cell("L" + row).DataType = XLDataType.Text; // Loại tiền
                // The exchange rate read here multiplies the amounts in W, Z and AE.
                wsCopy.Cell("M" + row).Value = _iborder.Ty_Gia; wsCopy.Cell("M" + row).DataType = XLDataType.Number; // Tỷ giá
                // If setting the comma-grouped format throws, the dot-grouped pattern is tried
                // instead. The same pairing repeats for every numeric column below.
                try { wsCopy.Cell("M" + row).Style.NumberFormat.Format = "#,##0.00"; }
                catch { wsCopy.Cell("M" + row).Style.NumberFormat.Format = "#.##0,00"; }

                wsCopy.Cell("N" + row).Value = "'" + _iborder.MHHDVu; wsCopy.Cell("N" + row).DataType = XLDataType.Text; // Mã hàng (*)
                wsCopy.Cell("O" + row).Value = "'" + _iborder.THHDVu; wsCopy.Cell("O" + row).DataType = XLDataType.Text; // Tên hàng

                wsCopy.Cell("P" + row).Value = "'"; wsCopy.Cell("P" + row).DataType = XLDataType.Text; // TK chi phí (*)
                // The comparison is strict. A Tong_Tien of exactly 20,000,000 gets _sTk111, while
                // 20,000,001 gets _sTk331.
                wsCopy.Cell("Q" + row).Value = "'" + (_iborder.Tong_Tien > (System.Decimal)20000000 ? _sTk331 : _sTk111); wsCopy.Cell("Q" + row).DataType = XLDataType.Text; // TK công nợ/TK tiền (*)
                wsCopy.Cell("R" + row).Value = "'"; wsCopy.Cell("R" + row).DataType = XLDataType.Text; // Đối tượng
                wsCopy.Cell("S" + row).Value = "'" + _iborder.DVTinh; wsCopy.Cell("S" + row).DataType = XLDataType.Text; // ĐVT
                wsCopy.Cell("T" + row).Value = _iborder.SLuong; wsCopy.Cell("T" + row).DataType = XLDataType.Number; // Số lượng
                try { wsCopy.Cell("T" + row).Style.NumberFormat.Format = "#,##0.00"; }
                catch { wsCopy.Cell("T" + row).Style.NumberFormat.Format = "#.##0,00"; }
                wsCopy.Cell("U" + row).Value = _iborder.DGia; wsCopy.Cell("U" + row).DataType = XLDataType.Number; // Đơn giá
                try { wsCopy.Cell("U" + row).Style.NumberFormat.Format = "#,##0.00"; }
                catch { wsCopy.Cell("U" + row).Style.NumberFormat.Format = "#.##0,00"; }
                wsCopy.Cell("V" + row).Value = _iborder.ThTien; wsCopy.Cell("V" + row).DataType = XLDataType.Number; // Thành tiền
                try { wsCopy.Cell("V" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("V" + row).Style.NumberFormat.Format = "#.##0"; }
                // Converted amount, for example ThTien 100 with Ty_Gia 24,000 gives 2,400,000.
                wsCopy.Cell("W" + row).Value = _iborder.ThTien * _iborder.Ty_Gia; wsCopy.Cell("W" + row).DataType = XLDataType.Number; // Thành tiền quy đổi
                try { wsCopy.Cell("W" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("W" + row).Style.NumberFormat.Format = "#.##0"; }

                // The discount rate is given as the string "0" but typed as Number, while the
                // neighbouring zero columns use integer 0.
                wsCopy.Cell("X" + row).Value = "0"; wsCopy.Cell("X" + row).DataType = XLDataType.Number; // Tỷ lệ CK
                try { wsCopy.Cell("X" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("X" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("Y" + row).Value = _iborder.Tien_Ckkm; wsCopy.Cell("Y" + row).DataType = XLDataType.Number; // Tiền chiết khấu
                try { wsCopy.Cell("Y" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("Y" + row).Style.NumberFormat.Format = "#.##0"; }
                // Converted discount follows the same product rule as W: Tien_Ckkm times Ty_Gia.
                wsCopy.Cell("Z" + row).Value = _iborder.Tien_Ckkm * _iborder.Ty_Gia; wsCopy.Cell("Z" + row).DataType = XLDataType.Number; // Tiền chiết khấu quy đổi
                try { wsCopy.Cell("Z" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("Z" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AA" + row).Value = 0; wsCopy.Cell("AA" + row).DataType = XLDataType.Number; // Chi phí mua hàng
                try { wsCopy.Cell("AA" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AA" + row).Style.NumberFormat.Format = "#.##0"; }
                // The VAT percentage defaults to "0". It is parsed from TSuat only when TSuat has
                // a '%' after its first character and does not contain "KHAC".
                string ssuat = "0";
                if (!string.IsNullOrEmpty(_iborder.TSuat) && _iborder.TSuat.IndexOf("%") > 0 && _iborder.TSuat.IndexOf("KHAC") < 0 )
                {
                    // "10%" becomes "10", while "%10" and "KHAC:5%" never reach this line and stay
                    // "0".
                    ssuat = _iborder.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(ssuat)) { ssuat = "0"; }
                }
                // Fractions are cut off, not rounded: "8.5" becomes "8" here, and "5,5" becomes
                // "5" on the next line.
                if (ssuat.Contains(".")) { ssuat = ssuat.Substring(0, ssuat.IndexOf(".")); }
                if (ssuat.Contains(",")) { ssuat = ssuat.Substring(0, ssuat.IndexOf(",")); }

                // When no usable rate was parsed, the rate is derived from the amounts. Requiring
                // Tien_Tthue > 0 rules out a division by zero.
                if (_iborder.Tien_Thue > 0 && _iborder.Tien_Tthue > 0 && ssuat == "0")
                {
                    // For example, Tien_Thue 80,000 over Tien_Tthue 1,000,000 gives 8. Math.Round
                    // rounds half to even, so a ratio of 12.5 becomes 12.
                    ssuat = (Math.Round(_iborder.Tien_Thue * 100 / _iborder.Tien_Tthue)).ToString();
                }
                // The rate is written as a string but typed as Number, like column X.
                wsCopy.Cell("AB" + row).Value = ssuat; wsCopy.Cell("AB" + row).DataType = XLDataType.Number; // % thuế GTGT
                try { wsCopy.Cell("AB" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AB" + row).Style.NumberFormat.Format = "#.##0"; }

                // The other-rate column is always 0, even when TSuat contained "KHAC".
                wsCopy.Cell("AC" + row).Value = 0; wsCopy.Cell("AC" + row).DataType = XLDataType.Number; // Tỷ lệ tính thuế (Thuế suất KHAC)
                try { wsCopy.Cell("AC" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AC" + row).Style.NumberFormat.Format = "#.##0"; }
                // The VAT amount is written as given and is not recomputed from the rate in AB.
                wsCopy.Cell("AD" + row).Value = _iborder.Tien_Thue; wsCopy.Cell("AD" + row).DataType = XLDataType.Number; // Tiền thuế GTGT
                try { wsCopy.Cell("AD" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AD" + row).Style.NumberFormat.Format = "#.##0"; }
                // Converted VAT is Tien_Thue times Ty_Gia; with 80,000 and 1 it stays 80,000.
                wsCopy.Cell("AE" + row).Value = _iborder.Tien_Thue * _iborder.Ty_Gia; wsCopy.Cell("AE" + row).DataType = XLDataType.Number; // Tiền thuế GTGT quy đổi
                try { wsCopy.Cell("AE" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AE" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AF" + row).Value = "'"; wsCopy.Cell("AF" + row).DataType = XLDataType.Text; // TKĐƯ thuế GTGT
                // Every row gets the same VAT account, whichever branch column Q took.
                wsCopy.Cell("AG" + row).Value = "'" + _sTk1331; wsCopy.Cell("AG" + row).DataType = XLDataType.Text; // TK thuế GTGT
                wsCopy.Cell("AH" + row).Value = _iborder.Ngay_Hoa_Don; wsCopy.Cell("AH" + row).DataType = XLDataType.DateTime; // Ngày hóa đơn ngay_hd
                // Repeats the invoice number from column G.
                wsCopy.Cell("AI" + row).Value = "'" + _iborder.So_Hoa_Don; wsCopy.Cell("AI" + row).DataType = XLDataType.Text; // Số hóa đơn so_hd
                wsCopy.Cell("AJ" + row).Value = "'"; wsCopy.Cell("AJ" + row).DataType = XLDataType.Text; // Nhóm HHDV mua vào
                wsCopy.Cell("AK" + row).Value = "'"; wsCopy.Cell("AK" + row).DataType = XLDataType.Text; // Mã NCC
                wsCopy.Cell("AL" + row).Value = "'"; wsCopy.Cell("AL" + row).DataType = XLDataType.Text; // Tên NCC
                wsCopy.Cell("AM" + row).Value = "'"; wsCopy.Cell("AM" + row).DataType = XLDataType.Text; // Mã số thuế NCC
                wsCopy.Cell("AN" + row).Value = "'"; wsCopy.Cell("AN" + row).DataType = XLDataType.Text; // Địa chỉ NCC
                // Import-tax and excise columns AO through AU receive fixed zero or apostrophe
                // values. No invoice data reaches them.
                wsCopy.Cell("AO" + row).Value = 0; wsCopy.Cell("AO" + row).DataType = XLDataType.Number; // Giá tính thuế NK
                try { wsCopy.Cell("AO" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AO" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AP" + row).Value = 0; wsCopy.Cell("AP" + row).DataType = XLDataType.Number; // % thuế NK
                try { wsCopy.Cell("AP" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AP" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AQ" + row).Value = "'"; wsCopy.Cell("AQ" + row).DataType = XLDataType.Text; // Tiền thuế NK
                wsCopy.Cell("AR" + row).Value = "'"; wsCopy.Cell("AR" + row).DataType = XLDataType.Text; // TK thuế NK
                wsCopy.Cell("AS" + row).Value = 0; wsCopy.Cell("AS" + row).DataType = XLDataType.Number; // % thuế TTĐB
                try { wsCopy.Cell("AS" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AS" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AT" + row).Value = 0; wsCopy.Cell("AT" + row).DataType = XLDataType.Number; // Tiền thuế TTĐB
                try { wsCopy.Cell("AT" + row).Style.NumberFormat.Format = "#,##0"; }
                catch { wsCopy.Cell("AT" + row).Style.NumberFormat.Format = "#.##0"; }
                wsCopy.Cell("AU" + row).Value = "'"; wsCopy.Cell("AU" + row).DataType = XLDataType.Text; // TK thuế TTĐB
                // Each invoice fills exactly one row, so row ends one past the last written row.
                row = row + 1;
            }

            // The out values are assigned only after the loop, so the caller gets the final row
            // position.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            // rowOut is the first empty row after the data. With an empty ListData it is 2,
            // directly under the header.
            rowOut = row;
            return wsCopy;
        }
    }
}
