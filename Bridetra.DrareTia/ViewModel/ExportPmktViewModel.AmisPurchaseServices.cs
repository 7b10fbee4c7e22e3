/*
 * Writes a purchase-services sheet into the "Amis" worksheet of a workbook the caller supplies:
 * one bold, centered header row at row 8 across columns A to AJ, then one row per invoice sorted
 * by invoice date. The sLoaiHDon flag decides, column by column, whether seller-side or buyer-side
 * invoice fields fill the supplier, address, description and tax-code columns. Payable, cash and
 * VAT account codes come from the class fields _sTk331, _sTk111 and _sTk1331. The sheet is
 * returned with its column span, header row and next free row passed back through out parameters,
 * so a caller can style or extend exactly the range written.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region I. Properties
        /// <summary>
        /// The sheet is looked up by name, not created, so the workbook must already hold "Amis".
        /// The out values are "A", "AJ", 8 and the first row after the data; for three invoices the
        /// header is row 8, details fill rows 9 to 11, and rowOut is 12.
        /// </summary>
        public IXLWorksheet GetWb_Amis_MuaHang_DichVu(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut,XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            IXLWorksheet wb = workbook.Worksheet("Amis");

            // These two letters bound the header styling range and are handed back to the caller
            // unchanged.
            string colStartName = "A";
            string colFinishName = "AJ";
            int rowDetail = 8;


            // row is the write cursor shared by the header and detail sections.
            int row = rowDetail;

            #region Header
            // Header labels run left to right in the same column order the detail loop fills
            // below, so moving one column means changing both places.
            wb.Cell("A" + row).Value = "Phương thức thanh toán";
            wb.Cell("B" + row).Value = "Nhận kèm hóa đơn";
            wb.Cell("C" + row).Value = "Là CP mua hàng";
            wb.Cell("D" + row).Value = "Ngày hạch toán (*)";
            wb.Cell("E" + row).Value = "Ngày chứng từ (*)";
            wb.Cell("F" + row).Value = "Số chứng từ(*)";
            wb.Cell("G" + row).Value = "Số tài khoản chi";
            wb.Cell("H" + row).Value = "Tên ngân hàng chi";
            wb.Cell("I" + row).Value = "Nhà cung cấp";
            wb.Cell("J" + row).Value = "Địa chỉ";
            wb.Cell("K" + row).Value = "Diễn giải/Lý do chi/Nội dung thanh toán";
            wb.Cell("L" + row).Value = "Mã dịch vụ (*)";
            wb.Cell("M" + row).Value = "Tên dịch vụ";
            wb.Cell("N" + row).Value = "Là dòng ghi chú";
            wb.Cell("O" + row).Value = "TK kho/TK chi phí (*)";
            wb.Cell("P" + row).Value = "TK công nợ/TK tiền (*)";
            wb.Cell("Q" + row).Value = "Mã đối tượng";
            wb.Cell("R" + row).Value = "ĐVT";
            wb.Cell("S" + row).Value = "Số lượng";
            wb.Cell("T" + row).Value = "Đơn giá";
            wb.Cell("U" + row).Value = "Thành tiền";
            wb.Cell("V" + row).Value = "Tỷ lệ CK (%)";
            wb.Cell("W" + row).Value = "Tiền chiết khấu";
            wb.Cell("X" + row).Value = "% thuế GTGT";
            wb.Cell("Y" + row).Value = "% thuế suất KHAC";
            wb.Cell("Z" + row).Value = "Tiền thuế GTGT";
            wb.Cell("AA" + row).Value = "TK thuế GTGT";
            wb.Cell("AB" + row).Value = "Ngày hóa đơn";
            wb.Cell("AC" + row).Value = "Số hóa đơn";
            wb.Cell("AD" + row).Value = "Mẫu số HĐ";
            wb.Cell("AE" + row).Value = "Ký hiệu HĐ";
            wb.Cell("AF" + row).Value = "Nhóm HHDV mua vào";
            wb.Cell("AG" + row).Value = "Mã NCC";
            wb.Cell("AH" + row).Value = "Tên NCC";
            wb.Cell("AI" + row).Value = "Mã số thuế NCC";
            wb.Cell("AJ" + row).Value = "Địa chỉ NCC";


            // Only the header row A8:AJ8 gets bold, centered text; detail rows keep default
            // alignment.
            wb.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Column A is narrowed to width 2.
            wb.Columns(colStartName).Width = 2;
            #endregion

            #region Detail
            // Detail rows start directly under the header.
            row++;

            ObservableCollection<Invoice> temp = new ObservableCollection<Invoice>(ListData);

            // Sorting a copy leaves the caller's ListData order untouched; OrderBy is stable, so
            // invoices with the same Ngay_Hoa_Don keep their input order.
            temp = new ObservableCollection<Invoice>(temp.OrderBy(x => x.Ngay_Hoa_Don));

            foreach (Invoice x in temp)
            {
                // Columns A and B get an empty string, while C, G, H, N and AF below get a lone
                // apostrophe.
                wb.Cell("A" + row).Value = "";
                wb.Cell("A" + row).DataType = XLDataType.Text;
                wb.Cell("B" + row).Value = "";
                wb.Cell("B" + row).DataType = XLDataType.Text;
                wb.Cell("C" + row).Value = "'";
                wb.Cell("C" + row).DataType = XLDataType.Text;
                // The invoice date fills the posting date (D), the document date (E) and later the
                // invoice date (AB).
                wb.Cell("D" + row).Value = x.Ngay_Hoa_Don;
                wb.Cell("D" + row).DataType = XLDataType.DateTime;
                wb.Cell("E" + row).Value = x.Ngay_Hoa_Don;
                wb.Cell("E" + row).DataType = XLDataType.DateTime;
                wb.Cell("F" + row).Value = "'" + x.So_Hoa_Don;
                wb.Cell("F" + row).DataType = XLDataType.Text;
                wb.Cell("G" + row).Value = "'";
                wb.Cell("G" + row).DataType = XLDataType.Text;
                wb.Cell("H" + row).Value = "'";
                wb.Cell("H" + row).DataType = XLDataType.Text;
                // An sLoaiHDon of exactly "V" (case-sensitive) picks the seller-side fields; any
                // other value picks the buyer-side ones, and a null sLoaiHDon throws here.
                wb.Cell("I" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.MNCCap : "'" + x.MKHang;
                wb.Cell("I" + row).DataType = XLDataType.Text;
                wb.Cell("J" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.Dchi_Nban : "'" + x.Dchi_Nmua;
                wb.Cell("J" + row).DataType = XLDataType.Text;
                wb.Cell("K" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.InfoInvoiceBan : "'" + x.InfoInvoiceMua;
                wb.Cell("K" + row).DataType = XLDataType.Text;
                wb.Cell("L" + row).Value = "'" + x.MHHDVu;
                wb.Cell("L" + row).DataType = XLDataType.Text;
                wb.Cell("M" + row).Value = "'" + x.THHDVu;
                wb.Cell("M" + row).DataType = XLDataType.Text;
                wb.Cell("N" + row).Value = "'";
                wb.Cell("N" + row).DataType = XLDataType.Text;
                wb.Cell("O" + row).Value = "'" + x.TkVt;
                wb.Cell("O" + row).DataType = XLDataType.Text;
                // Totals above 20,000,000 post to _sTk331 and all others to _sTk111; a total of
                // exactly 20,000,000 therefore goes to _sTk111, while 25,000,000 goes to _sTk331.
                wb.Cell("P" + row).Value = "'" + (x.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wb.Cell("P" + row).DataType = XLDataType.Text;
                wb.Cell("Q" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.MNCCap : "'" + x.MKHang;
                wb.Cell("Q" + row).DataType = XLDataType.Text;
                wb.Cell("R" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.DVTinh : "'" + x.DVTinh;
                wb.Cell("R" + row).DataType = XLDataType.Text;
                // Each numeric column is written inside a try; if any step throws, the catch
                // writes the same value again with a dot-grouped, comma-decimal format string
                // instead.
                try
                {
                    wb.Cell("S" + row).Value = x.SLuong;
                    wb.Cell("S" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("S" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("S" + row).Value = x.SLuong;
                    wb.Cell("S" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("S" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // Unit price, amount, discount and tax amount are all multiplied by Ty_Gia, so
                    // a DGia of 10 with a Ty_Gia of 2 is written as 20.
                    wb.Cell("T" + row).Value = x.DGia * x.Ty_Gia;
                    wb.Cell("T" + row).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("T" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("T" + row).Value = x.DGia * x.Ty_Gia;
                    wb.Cell("T" + row).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("T" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("U" + row).Value = x.ThTien * x.Ty_Gia;
                    wb.Cell("U" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("U" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("U" + row).Value = x.ThTien * x.Ty_Gia;
                    wb.Cell("U" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("U" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // The discount rate (V) and the KHAC rate (Y) are always written as 0.
                    wb.Cell("V" + row).Value = 0;
                    wb.Cell("V" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("V" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("V" + row).Value = 0;
                    wb.Cell("V" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("V" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("W" + row).Value = x.Tien_Ckkm*x.Ty_Gia;
                    wb.Cell("W" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("W" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("W" + row).Value = x.Tien_Ckkm * x.Ty_Gia;
                    wb.Cell("W" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("W" + row).DataType = XLDataType.Number;
                }



                // sTL takes the rate from TSuat only when a "%" appears after the first character
                // and "KHAC" is absent: "10%" gives "10", while "KHAC:5%", "%" or a null TSuat
                // leave "0".
                string sTL = "0";
                if (!string.IsNullOrEmpty(x.TSuat) && x.TSuat.IndexOf("%") > 0 && x.TSuat.IndexOf("KHAC") < 0)
                {
                    sTL = x.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sTL))
                    {
                        sTL = "0";
                    }
                }
                // Anything after the first dot or comma is cut off, so "8.5" becomes "8" and
                // "5,25" becomes "5".
                if (sTL.Contains("."))
                {
                    sTL = sTL.Substring(0, sTL.IndexOf("."));
                }
                if (sTL.Contains(","))
                {
                    sTL = sTL.Substring(0, sTL.IndexOf(","));
                }
                // The fallback runs only when both amounts are positive; a Tien_Thue of 100,000 on
                // a Tien_Tthue of 1,000,000 gives 10. Math.Round here uses the default to-even
                // rounding, so an exact 7.5 becomes 8 and 8.5 also becomes 8.
                if (x.Tien_Thue > 0 && x.Tien_Tthue > 0 && sTL == "0")//Khai báo hay bị sai Thuế suất, cái này tự tính thuế suất để chính xác 
                {
                    sTL = Math.Round(x.Tien_Thue * 100 / x.Tien_Tthue, 0).ToString();
                }


                try
                {
                    // sTL is written as a string and then the cell type is set to Number.
                    wb.Cell("X" + row).Value = sTL;
                    wb.Cell("X" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("X" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("X" + row).Value = sTL;
                    wb.Cell("X" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("X" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("Y" + row).Value = 0;
                    wb.Cell("Y" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("Y" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("Y" + row).Value = 0;
                    wb.Cell("Y" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("Y" + row).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("Z" + row).Value = x.Tien_Thue * x.Ty_Gia;
                    wb.Cell("Z" + row).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("Z" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("Z" + row).Value = x.Tien_Thue * x.Ty_Gia;
                    wb.Cell("Z" + row).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("Z" + row).DataType = XLDataType.Number;
                }
                // Every row uses the same VAT account, _sTk1331.
                wb.Cell("AA" + row).Value = "'" + _sTk1331;
                wb.Cell("AA" + row).DataType = XLDataType.Text;
                wb.Cell("AB" + row).Value = x.Ngay_Hoa_Don;
                wb.Cell("AB" + row).DataType = XLDataType.DateTime;
                wb.Cell("AC" + row).Value = "'" + x.So_Hoa_Don;
                wb.Cell("AC" + row).DataType = XLDataType.Text;
                wb.Cell("AD" + row).Value = "'" + x.Mau_So;
                wb.Cell("AD" + row).DataType = XLDataType.Text;
                // The series symbol is written as is, with no apostrophe prepended.
                wb.Cell("AE" + row).Value = x.So_Seri;
                wb.Cell("AE" + row).DataType = XLDataType.Text;
                wb.Cell("AF" + row).Value = "'";
                wb.Cell("AF" + row).DataType = XLDataType.Text;
                wb.Cell("AG" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.MNCCap : "'" + x.MKHang;
                wb.Cell("AG" + row).DataType = XLDataType.Text;


                // sT is used only on the buyer side; it takes Ten_Nmua, falls back to Ong_Ba_Mua
                // when Ten_Nmua is null or empty, and stays empty if that lookup throws.
                string sT = "";
                try
                {
                    sT = string.IsNullOrEmpty(x.Ten_Nmua) ? x.Ong_Ba_Mua : x.Ten_Nmua;
                }
                catch
                {

                }
                // For "V" invoices the supplier name is the seller name; otherwise it is the buyer
                // name chosen above.
                wb.Cell("AH" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.Ten_Nban : "'" + sT;
                wb.Cell("AH" + row).DataType = XLDataType.Text;
                wb.Cell("AI" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.Mst_Nban : "'" + x.Mst_Nmua;
                wb.Cell("AI" + row).DataType = XLDataType.Text;
                wb.Cell("AJ" + row).Value = sLoaiHDon.Equals("V") ? "'" + x.Dchi_Nban : "'" + x.Dchi_Nmua;
                wb.Cell("AJ" + row).DataType = XLDataType.Text;
                // Advancing after each invoice leaves row one past the last written line when the
                // loop ends.
                row++;
            }
            #endregion

            // The out parameters are set only after the loop, so rowOut is always rowDetail + 1 +
            // the invoice count; an empty list gives 9.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return wb;
        }
        #endregion
    }
}
