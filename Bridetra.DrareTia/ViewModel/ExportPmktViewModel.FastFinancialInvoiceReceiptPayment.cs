/*
 * Fills the worksheet named "FastFinancial" with a bold, centred header row at row 1 and then one
 * row per invoice. There are three layouts: a wide invoice layout through column AF, and two
 * shorter layouts through columns O and P. Each method copies the input list and sorts the copy by
 * Ngay_Hoa_Don, so the caller's collection is left in its order. Each reports the used column
 * span, the header row and the next free row through out parameters, for the caller to use on the
 * returned sheet. None of them clears the sheet, so running two on one workbook leaves cells of
 * the earlier layout that the later one does not reach.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Bridetra.Controls;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel
    {
        #region Export + In

        /// <summary>
        /// Writes the 32-column invoice layout (A to AF) and returns the sheet. Some cells depend
        /// on sLoaiHDon: exactly "V" picks MNCCap, InfoInvoiceBan and a blank buyer name, and any
        /// other value picks MKHang, InfoInvoiceMua and Ong_Ba_Mua. The comparison is
        /// case-sensitive, so "v" takes the non-"V" branch. A null sLoaiHDon throws as soon as the
        /// first invoice row is written, but not when the list is empty. This method reads the
        /// instance fields _sTk331, _sTk111 and _sTk33311, so unlike PhieuChi it cannot be static.
        /// </summary>
        public IXLWorksheet GetWb_Ffin_HoaDon(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is looked up by name, not added, so the workbook passed in must already
            // contain a worksheet called "FastFinancial".
            var wb = workbook.Worksheet("FastFinancial");
            // These two letters bound the header range that is styled below, and they are handed
            // back to the caller, so they must stay in step with the last header cell written.
            string colStartName = "A";
            string colFinishName = "AF";
            #region Thêm Tên Cột
            //Thêm Tên Cột
            int rowDetail = 1;
            // i is the current row; it starts on the header row and is advanced once after the
            // headers and once after each invoice.
            int i = rowDetail;

            wb.Cell("A" + i).Value = "Mã đvcs";
            wb.Cell("B" + i).Value = "Mã khách";
            wb.Cell("C" + i).Value = "Người mua";
            wb.Cell("D" + i).Value = "Diễn giải";
            wb.Cell("E" + i).Value = "TK nợ";
            wb.Cell("F" + i).Value = "Số c.từ";
            wb.Cell("G" + i).Value = "Ngày lc.từ";
            wb.Cell("H" + i).Value = "Ngày hạch toán";
            wb.Cell("I" + i).Value = "Mã nt";
            wb.Cell("J" + i).Value = "Tỷ giá";
            wb.Cell("K" + i).Value = "Số đơn hàng";
            wb.Cell("L" + i).Value = "Mã nvbh";
            wb.Cell("M" + i).Value = "Tk d.ứng tk thuế";
            wb.Cell("N" + i).Value = "Tk d.thu";
            wb.Cell("O" + i).Value = "Số lượng";
            wb.Cell("P" + i).Value = "Giá mua";
            wb.Cell("Q" + i).Value = "Tiền";
            wb.Cell("R" + i).Value = "Tl c.khấu (%)";
            wb.Cell("S" + i).Value = "Chiết khấu";
            wb.Cell("T" + i).Value = "Tk ch.khấu";
            wb.Cell("U" + i).Value = "Diễn giải 2";
            wb.Cell("V" + i).Value = "Phí";
            wb.Cell("W" + i).Value = "Vụ việc";
            wb.Cell("X" + i).Value = "Bộ phận";
            wb.Cell("Y" + i).Value = "Mã thuế";
            wb.Cell("Z" + i).Value = "Số seri";
            wb.Cell("AA" + i).Value = "TK thuế";
            wb.Cell("AB" + i).Value = "Cục thuế";
            wb.Cell("AC" + i).Value = "Hợp đồng";
            wb.Cell("AD" + i).Value = "Giao dịch";
            wb.Cell("AE" + i).Value = "Mã thanh toán";
            wb.Cell("AF" + i).Value = "Ghi chú thuế";

            // The range string is built from the column letters and the row, for example "A" + 1 +
            // ":" + "AF" + 1 gives "A1:AF1".
            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Font.Bold = true;
            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            // Column A gets a narrow width because every data row writes only an apostrophe
            // placeholder there.
            wb.Columns(colStartName).Width = 2;

            // Data rows start directly under the header, at row 2.
            i++;
            #endregion

            //Tạo list copy
            var listCurrentPrint = new ObservableCollection<Invoice>(ListData);
            // OrderBy is a stable sort, so invoices with the same Ngay_Hoa_Don keep the order they
            // had in ListData; a null ListData throws in the copy above before any row is written.
            listCurrentPrint = new ObservableCollection<Invoice>(listCurrentPrint.OrderBy(x => x.Ngay_Hoa_Don));

            foreach (var item in listCurrentPrint)
            {
                #region Nội dung
                // Cells written with a lone apostrophe and typed as Text are placeholders: the
                // column exists in the layout, but no invoice data goes into it.
                wb.Cell("A" + i).Value = "'";
                wb.Cell("A" + i).DataType = XLDataType.Text;
                // The apostrophe prefix together with the Text type keeps codes such as
                // numeric-looking customer codes from being turned into numbers.
                wb.Cell("B" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb.Cell("B" + i).DataType = XLDataType.Text;
                // When sLoaiHDon is "V", the buyer cell holds only the apostrophe, because "" is
                // concatenated.
                wb.Cell("C" + i).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb.Cell("C" + i).DataType = XLDataType.Text;
                wb.Cell("D" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("D" + i).DataType = XLDataType.Text;

                // The account is chosen by a strict comparison with Tong_Tien. For example,
                // 25,000,000 gives _sTk331, while exactly 20,000,000 or less gives _sTk111. Column
                // M below repeats the same choice, so the two cells always match.
                wb.Cell("E" + i).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wb.Cell("E" + i).DataType = XLDataType.Text;
                // The invoice number is written with the apostrophe prefix and typed as text, so
                // values with leading zeros are kept as text.
                wb.Cell("F" + i).Value = "'" + item.So_Hoa_Don;
                wb.Cell("F" + i).DataType = XLDataType.Text;
                // G and H both take the invoice date, so the two date columns always hold the same
                // value.
                wb.Cell("G" + i).Value = item.Ngay_Hoa_Don;
                wb.Cell("G" + i).DataType = XLDataType.DateTime;
                wb.Cell("H" + i).Value = item.Ngay_Hoa_Don;
                wb.Cell("H" + i).DataType = XLDataType.DateTime;
                wb.Cell("I" + i).Value = "'" + item.Ma_Tte;
                wb.Cell("I" + i).DataType = XLDataType.Text;
                // Each numeric cell is written inside a try. If setting the value, format or type
                // throws, the catch writes the same value again with the separators in the pattern
                // swapped ("#.##0,00"). Any exception in the catch is not handled and ends the
                // export.
                try
                {
                    wb.Cell("J" + i).Value = item.Ty_Gia;
                    wb.Cell("J" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("J" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("J" + i).Value = item.Ty_Gia;
                    wb.Cell("J" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("J" + i).DataType = XLDataType.Number;
                }

                wb.Cell("K" + i).Value = "'";
                wb.Cell("K" + i).DataType = XLDataType.Text;
                wb.Cell("L" + i).Value = "'";
                wb.Cell("L" + i).DataType = XLDataType.Text;

                // Same threshold rule as column E, applied to the same Tong_Tien.
                wb.Cell("M" + i).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wb.Cell("M" + i).DataType = XLDataType.Text;
                wb.Cell("N" + i).Value = "'" + item.TkDt;
                wb.Cell("N" + i).DataType = XLDataType.Text;
                try
                {
                    wb.Cell("O" + i).Value = item.SLuong;
                    wb.Cell("O" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("O" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("O" + i).Value = item.SLuong;
                    wb.Cell("O" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("O" + i).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("P" + i).Value = item.DGia;
                    wb.Cell("P" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("P" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("P" + i).Value = item.DGia;
                    wb.Cell("P" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("P" + i).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("Q" + i).Value = item.ThTien;
                    wb.Cell("Q" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("Q" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("Q" + i).Value = item.ThTien;
                    wb.Cell("Q" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("Q" + i).DataType = XLDataType.Number;
                }
                try
                {
                    // Column R is always written as the number 0, whatever the invoice holds.
                    wb.Cell("R" + i).Value = 0;
                    wb.Cell("R" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("R" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("R" + i).Value = 0;
                    wb.Cell("R" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("R" + i).DataType = XLDataType.Number;
                }
                try
                {
                    wb.Cell("S" + i).Value = item.STCKhau;
                    wb.Cell("S" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("S" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("S" + i).Value = item.STCKhau;
                    wb.Cell("S" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("S" + i).DataType = XLDataType.Number;
                }



                wb.Cell("T" + i).Value = "'";
                wb.Cell("T" + i).DataType = XLDataType.Text;
                wb.Cell("U" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("U" + i).DataType = XLDataType.Text;
                // The V column uses a pattern with no decimal places ("#,##0"), unlike the
                // two-decimal pattern used by the other amount columns.
                try
                {
                    wb.Cell("V" + i).Value = item.Tien_Phi;
                    wb.Cell("V" + i).Style.NumberFormat.Format = "#,##0";
                    wb.Cell("V" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("V" + i).Value = item.Tien_Phi;
                    wb.Cell("V" + i).Style.NumberFormat.Format = "#.##0";
                    wb.Cell("V" + i).DataType = XLDataType.Number;
                }

                wb.Cell("W" + i).Value = "'";
                wb.Cell("W" + i).DataType = XLDataType.Text;
                wb.Cell("X" + i).Value = "'";
                wb.Cell("X" + i).DataType = XLDataType.Text;
                wb.Cell("Y" + i).Value = "'";
                wb.Cell("Y" + i).DataType = XLDataType.Text;
                // So_Seri is typed as Text but, unlike most text cells here, has no apostrophe
                // prefix.
                wb.Cell("Z" + i).Value = item.So_Seri;
                wb.Cell("Z" + i).DataType = XLDataType.Text;

                // Every row gets the same _sTk33311 account, regardless of the invoice.
                wb.Cell("AA" + i).Value = "'" + _sTk33311;
                wb.Cell("AA" + i).DataType = XLDataType.Text;
                wb.Cell("AB" + i).Value = "'";
                wb.Cell("AB" + i).DataType = XLDataType.Text;
                wb.Cell("AC" + i).Value = "'";
                wb.Cell("AC" + i).DataType = XLDataType.Text;
                wb.Cell("AD" + i).Value = "'";
                wb.Cell("AD" + i).DataType = XLDataType.Text;
                wb.Cell("AE" + i).Value = "'";
                wb.Cell("AE" + i).DataType = XLDataType.Text;
                wb.Cell("AF" + i).Value = "'";
                wb.Cell("AF" + i).DataType = XLDataType.Text;
                // One row per invoice. With three invoices, data fills rows 2, 3 and 4, and i ends
                // at 5.
                i++;
                #endregion
            }


            // The out values describe the finished block: the start and end column letters, header
            // row 1, and in rowOut the first row after the data. For an empty list rowOut is 2,
            // with only the header written.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = i;
            return wb;
        }

        /// <summary>
        /// Writes the 15-column layout A to O on the same "FastFinancial" sheet. It uses the same
        /// header, sort, numeric fallback and out-parameter pattern as GetWb_Ffin_HoaDon. It takes
        /// the address cell and the accounts from other fields and reads no instance fields.
        /// sLoaiHDon = "V" picks Dchi_Nban, MNCCap and InfoInvoiceBan; any other value picks
        /// Dchi_Nmua, MKHang and InfoInvoiceMua.
        /// </summary>
        public IXLWorksheet GetWb_Ffin_PhieuThu(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            var wb = workbook.Worksheet("FastFinancial");
            string colStartName = "A";
            // O is the last column written in both the header and the data rows, so the bold,
            // centred header range ends at "O1".
            string colFinishName = "O";
            #region Thêm Tên Cột
            //Thêm Tên Cột
            int rowDetail = 1;
            int i = rowDetail;

            wb.Cell("A" + i).Value = "Mã đvcs";
            wb.Cell("B" + i).Value = "Mã khách";
            wb.Cell("C" + i).Value = "Địa chỉ";
            wb.Cell("D" + i).Value = "Người nộp tiền";
            wb.Cell("E" + i).Value = "Lý do nộp";
            wb.Cell("F" + i).Value = "Tài khoản";
            wb.Cell("G" + i).Value = "Loại phiếu thu";
            wb.Cell("H" + i).Value = "Số c.từ";
            wb.Cell("I" + i).Value = "Ngày c.từ";
            wb.Cell("J" + i).Value = "Mã ngoại tệ";
            wb.Cell("K" + i).Value = "Tỷ giá";
            wb.Cell("L" + i).Value = "Tk có";
            wb.Cell("M" + i).Value = "Diễn giải";
            wb.Cell("N" + i).Value = "Tiền";
            wb.Cell("O" + i).Value = "Mã vụ việc";


            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Font.Bold = true;
            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            wb.Columns(colStartName).Width = 2;

            i++;
            #endregion
            //Tạo list copy
            var listCurrentPrint = new ObservableCollection<Invoice>(ListData);
            listCurrentPrint = new ObservableCollection<Invoice>(listCurrentPrint.OrderBy(x => x.Ngay_Hoa_Don));

            foreach (var item in listCurrentPrint)
            {
                #region Nội dung

                wb.Cell("A" + i).Value = "'";
                wb.Cell("A" + i).DataType = XLDataType.Text;
                wb.Cell("B" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb.Cell("B" + i).DataType = XLDataType.Text;
                // The address follows the same "V" switch as the customer code in B, so both cells
                // describe the same party.
                wb.Cell("C" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb.Cell("C" + i).DataType = XLDataType.Text;
                // With "V" the person cell holds only the apostrophe; otherwise it holds
                // Ong_Ba_Mua.
                wb.Cell("D" + i).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb.Cell("D" + i).DataType = XLDataType.Text;
                // The text cells E and M carry the same text, chosen by the same "V" test.
                wb.Cell("E" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("E" + i).DataType = XLDataType.Text;
                wb.Cell("F" + i).Value = "'";
                wb.Cell("F" + i).DataType = XLDataType.Text;
                wb.Cell("G" + i).Value = "'";
                wb.Cell("G" + i).DataType = XLDataType.Text;
                // The invoice number goes in H here, because this layout puts two placeholder
                // columns (F, G) before it.
                wb.Cell("H" + i).Value = "'" + item.So_Hoa_Don;
                wb.Cell("H" + i).DataType = XLDataType.Text;
                wb.Cell("I" + i).Value = item.Ngay_Hoa_Don;
                wb.Cell("I" + i).DataType = XLDataType.DateTime;
                wb.Cell("J" + i).Value = "'" + item.Ma_Tte;
                wb.Cell("J" + i).DataType = XLDataType.Text;
                // Same fallback as the other numeric cells: the retry only swaps the separators in
                // the number format pattern.
                try
                {
                    wb.Cell("K" + i).Value = item.Ty_Gia;
                    wb.Cell("K" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("K" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("K" + i).Value = item.Ty_Gia;
                    wb.Cell("K" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("K" + i).DataType = XLDataType.Number;
                }
                wb.Cell("L" + i).Value = "'";
                wb.Cell("L" + i).DataType = XLDataType.Text;
                wb.Cell("M" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("M" + i).DataType = XLDataType.Text;
                // Column N takes ThTien, not Tong_Tien; this layout has no Tong_Tien-based account
                // choice.
                try
                {
                    wb.Cell("N" + i).Value = item.ThTien;
                    wb.Cell("N" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("N" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("N" + i).Value = item.ThTien;
                    wb.Cell("N" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("N" + i).DataType = XLDataType.Number;
                }
                wb.Cell("O" + i).Value = "'";
                wb.Cell("O" + i).DataType = XLDataType.Text;
                // After the loop, i is the row just below the last invoice and is returned as
                // rowOut.
                i++;
                #endregion
            }


            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = i;
            return wb;
        }

        /// <summary>
        /// Writes the 16-column layout A to P. It is declared static and uses only its parameters,
        /// so it can be called without an instance, unlike the other two. Rows are built in the
        /// same way: the sorted copy, the "V" switch for party fields and the numeric retry on
        /// exception. The column order differs: the document number and date come before the text
        /// column.
        /// </summary>
        public static IXLWorksheet GetWb_Ffin_PhieuChi(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Same named-sheet lookup as the other two methods, so this layout writes over
            // whatever those left in the overlapping cells.
            var wb = workbook.Worksheet("FastFinancial");
            string colStartName = "A";
            // P is the rightmost header, so the styled header range is "A1:P1".
            string colFinishName = "P";
            #region Thêm Tên Cột
            //Thêm Tên Cột
            int rowDetail = 1;
            int i = rowDetail;

            wb.Cell("A" + i).Value = "Mã đvcs";
            wb.Cell("B" + i).Value = "Mã khách";
            wb.Cell("C" + i).Value = "Địa chỉ";
            wb.Cell("D" + i).Value = "Người nhận";
            wb.Cell("E" + i).Value = "Số c.từ";
            wb.Cell("F" + i).Value = "Ngày c.từ";
            wb.Cell("G" + i).Value = "Lý do chi";
            wb.Cell("H" + i).Value = "Loại phiếu chi";
            wb.Cell("I" + i).Value = "Tài khoản";
            wb.Cell("J" + i).Value = "Mã ngoại tệ";
            wb.Cell("K" + i).Value = "Tỷ giá";
            wb.Cell("L" + i).Value = "Tk nợ";
            wb.Cell("M" + i).Value = "Diễn giải";
            wb.Cell("N" + i).Value = "Tiền";
            wb.Cell("O" + i).Value = "Thanh toán";
            wb.Cell("P" + i).Value = "Mã vụ việc";


            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Font.Bold = true;
            wb.Range(colStartName + i + ":" + colFinishName + i).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            wb.Columns(colStartName).Width = 2;

            i++;
            #endregion
            //Tạo list copy
            var listCurrentPrint = new ObservableCollection<Invoice>(ListData);
            listCurrentPrint = new ObservableCollection<Invoice>(listCurrentPrint.OrderBy(x => x.Ngay_Hoa_Don));

            foreach (var item in listCurrentPrint)
            {
                #region Nội dung

                wb.Cell("A" + i).Value = "'";
                wb.Cell("A" + i).DataType = XLDataType.Text;
                wb.Cell("B" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb.Cell("B" + i).DataType = XLDataType.Text;
                // Address, customer code and person follow the same "V" rule as in the other two
                // layouts.
                wb.Cell("C" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb.Cell("C" + i).DataType = XLDataType.Text;
                wb.Cell("D" + i).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua);
                wb.Cell("D" + i).DataType = XLDataType.Text;
                // Here the invoice number and date take columns E and F, immediately after the
                // party fields.
                wb.Cell("E" + i).Value = "'" + item.So_Hoa_Don;
                wb.Cell("E" + i).DataType = XLDataType.Text;
                wb.Cell("F" + i).Value = item.Ngay_Hoa_Don;
                wb.Cell("F" + i).DataType = XLDataType.DateTime;
                // The text cells G and M receive the same value.
                wb.Cell("G" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("G" + i).DataType = XLDataType.Text;
                wb.Cell("H" + i).Value = "'";
                wb.Cell("H" + i).DataType = XLDataType.Text;
                wb.Cell("I" + i).Value = "'";
                wb.Cell("I" + i).DataType = XLDataType.Text;
                wb.Cell("J" + i).Value = "'" + item.Ma_Tte;
                wb.Cell("J" + i).DataType = XLDataType.Text;
                try
                {
                    wb.Cell("K" + i).Value = item.Ty_Gia;
                    wb.Cell("K" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("K" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("K" + i).Value = item.Ty_Gia;
                    wb.Cell("K" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("K" + i).DataType = XLDataType.Number;
                }
                wb.Cell("L" + i).Value = "'";
                wb.Cell("L" + i).DataType = XLDataType.Text;
                wb.Cell("M" + i).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb.Cell("M" + i).DataType = XLDataType.Text;
                // ThTien is written with two decimals; if writing it throws, the swapped-separator
                // pattern is used instead.
                try
                {
                    wb.Cell("N" + i).Value = item.ThTien;
                    wb.Cell("N" + i).Style.NumberFormat.Format = "#,##0.00";
                    wb.Cell("N" + i).DataType = XLDataType.Number;
                }
                catch
                {
                    wb.Cell("N" + i).Value = item.ThTien;
                    wb.Cell("N" + i).Style.NumberFormat.Format = "#.##0,00";
                    wb.Cell("N" + i).DataType = XLDataType.Number;
                }
                wb.Cell("O" + i).Value = "'";
                wb.Cell("O" + i).DataType = XLDataType.Text;
                wb.Cell("P" + i).Value = "'";
                wb.Cell("P" + i).DataType = XLDataType.Text;
                // Moves to the next row. For N invoices the data occupies rows 2 through N + 1.
                i++;
                #endregion
            }


            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            // rowOut is one past the last data row, for example 4 when two invoices were written.
            rowOut = i;
            return wb;
        }
        #endregion
    }
}
