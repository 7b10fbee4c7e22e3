/*
 * Builds Excel worksheets from invoice lists with ClosedXML. GetWb_G9Ac creates a workbook holding
 * a sheet named G9 and picks a sheet builder by SelectedLoaiBkCt.Id. It then draws borders and
 * fits column widths over the area that builder reports. Each builder shown writes a bold, centred
 * header row at row 1, copies the invoices and sorts them by Ngay_Hoa_Don, and writes one row per
 * invoice from row 2. It returns the first and last column names, the header row and the row after
 * its last data row through out parameters, which the caller needs for its range formatting.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.WebSockets;
using System.Windows;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region[[GetData]]
        /// <summary>
        /// Fills the existing G9 sheet with 27 columns, A through AA, from the invoices. sLoaiHDon
        /// equal to "V" (case-sensitive) picks the InfoInvoiceBan, MNCCap, Dchi_Nban and Mst_Nban
        /// fields and the _sTk1331 account; any other value picks the Mua/Nmua/MKHang fields and
        /// _sTk33311. A null sLoaiHDon throws once there is at least one invoice, and a null
        /// ListData throws when the collection is copied. Columns E, F, K, L, M, S, W and Y are
        /// given a header but no per-row value.
        /// </summary>
        public IXLWorksheet GetWb_G9Ac_ChungTuChung(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet must already exist in the workbook; GetWb_G9Ac adds it before calling this
            // builder.
            var wbSheet = workbook.Worksheet("G9");
            // colStart/colFinish bound the header styling below, while colStartName/colFinishNamew
            // are what the caller receives and uses for borders and width fitting.
            string colStart = "A";
            string colStartName = "A";
            string colFinish = "AA";
            string colFinishNamew = "AA";
            int rowDetail = 1;
            int rowStart = rowDetail;



            // The header texts are written as they stand and sit on rowDetail (row 1), which is
            // also the top row of the caller's border range.
            wbSheet.Cell("A" + rowStart).Value = "Ngày chứng từ (*)";
            wbSheet.Cell("B" + rowStart).Value = "Số chứng từ (*)";
            wbSheet.Cell("C" + rowStart).Value = "Diễn giải";
            wbSheet.Cell("D" + rowStart).Value = "Diễn giải (Chi tiết)";
            wbSheet.Cell("E" + rowStart).Value = "TK Nợ (*)";
            wbSheet.Cell("F" + rowStart).Value = "TK Có (*)";
            wbSheet.Cell("G" + rowStart).Value = "Loại tiền (*)";
            wbSheet.Cell("H" + rowStart).Value = "Tỷ giá (*)";
            wbSheet.Cell("I" + rowStart).Value = "Số tiền (*)";
            wbSheet.Cell("J" + rowStart).Value = "Quy đổi (*)";
            wbSheet.Cell("K" + rowStart).Value = "Đối tượng Nợ";
            wbSheet.Cell("L" + rowStart).Value = "Đối tượng Có";
            wbSheet.Cell("M" + rowStart).Value = "Nhân viên";
            wbSheet.Cell("N" + rowStart).Value = "Diễn giải (Thuế)";
            wbSheet.Cell("O" + rowStart).Value = "TK thuế GTGT";
            wbSheet.Cell("P" + rowStart).Value = "Tiền thuế";
            wbSheet.Cell("Q" + rowStart).Value = "Thuế suất";
            wbSheet.Cell("R" + rowStart).Value = "Giá tính thuế";
            wbSheet.Cell("S" + rowStart).Value = "Loại hóa đơn";
            wbSheet.Cell("T" + rowStart).Value = "Ngày hóa đơn";
            wbSheet.Cell("U" + rowStart).Value = "Ký hiệu HĐ";
            wbSheet.Cell("V" + rowStart).Value = "Số hóa đơn";
            wbSheet.Cell("W" + rowStart).Value = "Nhóm HHDV";
            wbSheet.Cell("X" + rowStart).Value = "Đối tượng (Thuế)";
            wbSheet.Cell("Y" + rowStart).Value = "Đối tượng khác (Thuế)";
            wbSheet.Cell("Z" + rowStart).Value = "Địa chỉ (Thuế)";
            wbSheet.Cell("AA" + rowStart).Value = "Mã số thuế";


            // Only the header row is bolded and centred, because rowStart is still 1 at this
            // point.
            wbSheet.Range(colStart + rowStart + ":" + colFinish + rowStart).Style.Font.Bold = true;
            wbSheet.Range(colStart + rowStart + ":" + colFinish + rowStart).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Column A is narrowed here, but GetWb_G9Ac calls AdjustToContents over
            // A..colFinishName afterwards, so the final width comes from the cell contents.
            wbSheet.Columns(colStart).Width = 2;

            rowStart = rowStart + 1;
            // Sorting works on a copy, so the caller's ListData keeps its order and no
            // collection-changed events are raised on it.
            var dataDetailsOrderDate = new ObservableCollection<Invoice>(ListData);

            // OrderBy is a stable sort, so invoices with the same Ngay_Hoa_Don keep their order
            // from ListData.
            dataDetailsOrderDate = new ObservableCollection<Invoice>(dataDetailsOrderDate.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in dataDetailsOrderDate)
            {

                // Column A holds the invoice date as a real date value, while column T below holds
                // the same date as text.
                wbSheet.Cell("A" + rowStart).Value = item.Ngay_Hoa_Don;
                wbSheet.Cell("A" + rowStart).DataType = XLDataType.DateTime;


                // Text cells carry a leading apostrophe and are typed as Text, so values such as
                // invoice numbers with leading zeros are not turned into numbers.
                wbSheet.Cell("B" + rowStart).Value = "'" + item.So_Hoa_Don;
                wbSheet.Cell("B" + rowStart).DataType = XLDataType.Text;


                // Columns C, D and N all receive the same description text, chosen by sLoaiHDon.
                wbSheet.Cell("C" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wbSheet.Cell("C" + rowStart).DataType = XLDataType.Text;


                wbSheet.Cell("D" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wbSheet.Cell("D" + rowStart).DataType = XLDataType.Text;



                wbSheet.Cell("G" + rowStart).Value = "'" + item.Ma_Tte;
                wbSheet.Cell("G" + rowStart).DataType = XLDataType.Text;


                // Each numeric cell is written inside a try block. If setting the value, format or
                // type throws, the catch writes the same value again with the alternate pattern
                // that swaps the group and decimal marks. If the second attempt also throws, the
                // exception leaves this method.
                try
                {
                    wbSheet.Cell("H" + rowStart).Value = item.Ty_Gia;
                    wbSheet.Cell("H" + rowStart).Style.NumberFormat.Format = "#,##0.00";
                    wbSheet.Cell("H" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("H" + rowStart).Value = item.Ty_Gia;
                    wbSheet.Cell("H" + rowStart).Style.NumberFormat.Format = "#.##0,00";
                    wbSheet.Cell("H" + rowStart).DataType = XLDataType.Number;
                }
                try
                {
                    wbSheet.Cell("I" + rowStart).Value = item.ThTien;
                    wbSheet.Cell("I" + rowStart).Style.NumberFormat.Format = "#,##0.00";
                    wbSheet.Cell("I" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("I" + rowStart).Value = item.ThTien;
                    wbSheet.Cell("I" + rowStart).Style.NumberFormat.Format = "#.##0,00";
                    wbSheet.Cell("I" + rowStart).DataType = XLDataType.Number;
                }
                try
                {
                    // The converted amount is ThTien times Ty_Gia. For example, 100 × 23000 gives
                    // 2300000, which the format displays as 2,300,000.00.
                    wbSheet.Cell("J" + rowStart).Value = item.ThTien * item.Ty_Gia;
                    wbSheet.Cell("J" + rowStart).Style.NumberFormat.Format = "#,##0.00";
                    wbSheet.Cell("J" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("J" + rowStart).Value = item.ThTien * item.Ty_Gia;
                    wbSheet.Cell("J" + rowStart).Style.NumberFormat.Format = "#.##0,00";
                    wbSheet.Cell("J" + rowStart).DataType = XLDataType.Number;
                }
                wbSheet.Cell("N" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wbSheet.Cell("N" + rowStart).DataType = XLDataType.Text;


                // The tax account depends on sLoaiHDon: "V" gives _sTk1331 and any other value
                // gives _sTk33311.
                wbSheet.Cell("O" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? _sTk1331 : _sTk33311);
                wbSheet.Cell("O" + rowStart).DataType = XLDataType.Text;


                try
                {
                    wbSheet.Cell("P" + rowStart).Value = item.Tien_Thue;
                    // The tax amount uses a pattern without decimals, unlike the two-decimal
                    // pattern used for amounts and rates.
                    wbSheet.Cell("P" + rowStart).Style.NumberFormat.Format = "#,##0";
                    wbSheet.Cell("P" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("P" + rowStart).Value = item.Tien_Thue;
                    wbSheet.Cell("P" + rowStart).Style.NumberFormat.Format = "#.##0";
                    wbSheet.Cell("P" + rowStart).DataType = XLDataType.Number;
                }
                // Derives an integer tax-rate string. TSuat is used only when it contains "%"
                // after the first character and does not contain "KHAC". For example, "10%"
                // becomes "10", while "KCT", "%" or null leave it at "0".
                string sThueSuat = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    sThueSuat = item.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sThueSuat))
                    {
                        sThueSuat = "0";
                    }
                }
                // Cuts at the first "." or "," so fractional rates keep only the integer part. For
                // example, "8.5" becomes "8" and "5,26" becomes "5".
                if (sThueSuat.Contains(".")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(".")); }
                if (sThueSuat.Contains(",")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(",")); }

                // When no usable rate was found but both Tien_Thue and Tien_Tthue are positive,
                // the rate is computed as Tien_Thue*100/Tien_Tthue rounded to a whole number. For
                // example, 50000*100/1000000 gives "5". The positive check on Tien_Tthue also
                // keeps a zero divisor out.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && sThueSuat == "0")
                {
                    sThueSuat = Math.Round(item.Tien_Thue * 100 / item.Tien_Tthue, 0).ToString();
                }
                // The computed rate goes through ToString, so it is trimmed again at either
                // separator to stay an integer string whatever separator the formatting produced.
                if (sThueSuat.Contains(".")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(".")); }
                if (sThueSuat.Contains(",")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(",")); }


                // Column Q receives the rate as a string and the cell is then typed as Number.
                try
                {
                    wbSheet.Cell("Q" + rowStart).Value = sThueSuat;
                    wbSheet.Cell("Q" + rowStart).Style.NumberFormat.Format = "#,##0";
                    wbSheet.Cell("Q" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("Q" + rowStart).Value = sThueSuat;
                    wbSheet.Cell("Q" + rowStart).Style.NumberFormat.Format = "#.##0";
                    wbSheet.Cell("Q" + rowStart).DataType = XLDataType.Number;
                }
                try
                {
                    wbSheet.Cell("R" + rowStart).Value = item.DGia;
                    wbSheet.Cell("R" + rowStart).Style.NumberFormat.Format = "#,##0.00";
                    wbSheet.Cell("R" + rowStart).DataType = XLDataType.Number;
                }
                catch
                {
                    wbSheet.Cell("R" + rowStart).Value = item.DGia;
                    wbSheet.Cell("R" + rowStart).Style.NumberFormat.Format = "#.##0,00";
                    wbSheet.Cell("R" + rowStart).DataType = XLDataType.Number;
                }

                // Column T stores the date through DateTime.ToString, so its text follows the
                // current culture's date format.
                wbSheet.Cell("T" + rowStart).Value = "'" + item.Ngay_Hoa_Don.ToString();
                wbSheet.Cell("T" + rowStart).DataType = XLDataType.Text;

                wbSheet.Cell("U" + rowStart).Value = "'" + item.So_Seri;
                wbSheet.Cell("U" + rowStart).DataType = XLDataType.Text;

                wbSheet.Cell("V" + rowStart).Value = "'" + item.So_Hoa_Don;
                wbSheet.Cell("V" + rowStart).DataType = XLDataType.Text;



                // Column X takes MNCCap for "V" and MKHang otherwise. Columns W and Y stay empty.
                wbSheet.Cell("X" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wbSheet.Cell("X" + rowStart).DataType = XLDataType.Text;


                wbSheet.Cell("Z" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wbSheet.Cell("Z" + rowStart).DataType = XLDataType.Text;

                // AA is the last column written, matching colFinishNamew, so the caller's borders
                // and width fitting cover every column filled here.
                wbSheet.Cell("AA" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.Mst_Nban : item.Mst_Nmua);
                wbSheet.Cell("AA" + rowStart).DataType = XLDataType.Text;
                rowStart++;
            }

            // rowOut is the row after the last data row. For example, three invoices fill rows 2–4
            // and rowOut is 5; with no invoices it is 2.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishNamew;
            rowDetailOut = rowDetail;
            rowOut = rowStart;
            return wbSheet;
        }
        /// <summary>
        /// Creates a new workbook, adds the G9 sheet and lets the builder matching
        /// SelectedLoaiBkCt.Id fill it. It then formats the header and data area. Any exception is
        /// shown in a message box and the workbook is still returned, possibly only partly filled.
        /// SelectedLoaiBkCt must be non-null.
        /// </summary>
        public XLWorkbook GetWb_G9Ac(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The workbook is created outside the try block so that it can be returned even after
            // a failure.
            XLWorkbook workbook = new XLWorkbook();
            try
            {


                //Create Sheet
                workbook.AddWorksheet("G9");
                var wbSheet = workbook.Worksheet("G9");


                //Table //Reports// Excel AC 
                string colStart = "A";
                // These defaults stand when no Id matches. The builders then leave the sheet empty
                // and only cell A1 gets borders.
                string colStartName = "A";
                string colFinish = "A";
                string colFinishName = "A";
                int rowDetail = 1;
                int rowStart = rowDetail;

                // Ids are compared as case-sensitive strings. Because the values are distinct, at
                // most one builder runs even though the checks mix if and else if.
                if (SelectedLoaiBkCt.Id.Equals("0"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_BanHang(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                // Each builder is called with the same argument list and overwrites wbSheet and
                // the four range values through its out parameters.
                if (SelectedLoaiBkCt.Id.Equals("2"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_BanHangDv(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("3"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_MuaHang(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("4"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_MuaHangDv(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("5"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_PhieuThu(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("6"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_PhieuChi(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("7"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_BaoCo(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("8"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_BaoNo(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }
                // Id "9" selects GetWb_G9Ac_ChungTuChung, which fills columns A–AA.
                if (SelectedLoaiBkCt.Id.Equals("9"))
                {
                    //create row ReportHead
                    wbSheet = GetWb_G9Ac_ChungTuChung(out colStartName, out colFinishName, out rowDetail, out rowStart, workbook, ListData, sLoaiHDon);
                }

                //Edit Excel
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // The borders span from rowDetail to rowStart, that is from the header row through
                // the row after the last data row. Inner lines are dotted and the outer edges
                // thin.
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                wbSheet.Range(colStartName + rowDetail + ":" + colFinishName + rowStart).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // Widths are fitted after all cells are filled, which overrides the width of 2 set
                // on column A by the builder.
                wbSheet.Columns(colStartName, colFinishName).AdjustToContents();
            }
            catch (Exception oEx)
            {
                // Shows the full exception text, including the stack trace, and lets the method go
                // on to return the workbook.
                MessageBox.Show(oEx.ToString());
            }
            return workbook;
        }
        /// <summary>
        /// Fills 34 columns, A through AH, with one row per invoice on a worksheet looked up by
        /// name, which must already exist in the workbook passed in. Like the G9 builder, it copies
        /// and sorts the invoices by date and reports its range through the same out parameters.
        /// Tax rates use the same TSuat parsing, and some columns receive only an apostrophe or
        /// fixed values.
        /// </summary>
        public IXLWorksheet GetWb_Ms17_MuaDichVu1(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Worksheet(name) looks the sheet up and does not create it, so the caller has to add
            // a sheet with this exact name first.
            var wbSheet = workbook.Worksheet("Misa");
            string colStart = "A";
            string colStartName = "A";
            string colFinish = "AH";
            string colFinishNamew = "AH";
            int rowDetail = 1;
            int rowStart = rowDetail;



            wbSheet.Cell("A" + rowStart).Value = "Hiển thị trên sổ";
            wbSheet.Cell("B" + rowStart).Value = "Phương thức thanh toán";
            wbSheet.Cell("C" + rowStart).Value = "Là CP mua hàng";
            wbSheet.Cell("D" + rowStart).Value = "Ngày hạch toán (*)";
            wbSheet.Cell("E" + rowStart).Value = "Ngày chứng từ (*)";
            wbSheet.Cell("F" + rowStart).Value = "Số chứng từ (*)";
            wbSheet.Cell("G" + rowStart).Value = "Mã nhà cung cấp";
            wbSheet.Cell("H" + rowStart).Value = "Tên nhà cung cấp";
            wbSheet.Cell("I" + rowStart).Value = "Địa chỉ";
            wbSheet.Cell("J" + rowStart).Value = "Diễn giải/Lý do chi/Nội dung thanh toán";
            wbSheet.Cell("K" + rowStart).Value = "NV mua hàng";
            wbSheet.Cell("L" + rowStart).Value = "Mã dịch vụ (*)";
            wbSheet.Cell("M" + rowStart).Value = "Tên dịch vụ";
            wbSheet.Cell("N" + rowStart).Value = "TK chi phí/TK kho (*)";
            wbSheet.Cell("O" + rowStart).Value = "TK công nợ/TK tiền (*)";
            wbSheet.Cell("P" + rowStart).Value = "Đối tượng";
            wbSheet.Cell("Q" + rowStart).Value = "ĐVT";
            wbSheet.Cell("R" + rowStart).Value = "Số lượng";
            wbSheet.Cell("S" + rowStart).Value = "Đơn giá";
            wbSheet.Cell("T" + rowStart).Value = "Thành tiền";
            wbSheet.Cell("U" + rowStart).Value = "Tỷ lệ CK";
            wbSheet.Cell("V" + rowStart).Value = "Tiền chiết khấu";
            wbSheet.Cell("W" + rowStart).Value = "% thuế GTGT";
            wbSheet.Cell("X" + rowStart).Value = "Tiền thuế GTGT";
            wbSheet.Cell("Y" + rowStart).Value = "TK thuế GTGT";
            wbSheet.Cell("Z" + rowStart).Value = "Mẫu số HĐ";
            wbSheet.Cell("AA" + rowStart).Value = "Ký hiệu HĐ";
            wbSheet.Cell("AB" + rowStart).Value = "Số hóa đơn";
            wbSheet.Cell("AC" + rowStart).Value = "Ngày hóa đơn";
            wbSheet.Cell("AD" + rowStart).Value = "Nhóm HHDV mua vào";
            wbSheet.Cell("AE" + rowStart).Value = "Mã NCC";
            wbSheet.Cell("AF" + rowStart).Value = "Tên NCC";
            wbSheet.Cell("AG" + rowStart).Value = "Mã số thuế NCC";
            wbSheet.Cell("AH" + rowStart).Value = "Địa chỉ NCC";


            wbSheet.Range(colStart + rowStart + ":" + colFinish + rowStart).Style.Font.Bold = true;
            wbSheet.Range(colStart + rowStart + ":" + colFinish + rowStart).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // As in the G9 builder, column A is narrowed to width 2 after the header row is
            // styled.
            wbSheet.Columns(colStart).Width = 2;

            rowStart = rowStart + 1;
            var dataDetailsOrderDate = new ObservableCollection<Invoice>(ListData);

            dataDetailsOrderDate = new ObservableCollection<Invoice>(dataDetailsOrderDate.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in dataDetailsOrderDate)
            {
                // Columns A, B and C are written with only an apostrophe as Text, so each row has
                // entries there but no visible content.
                wbSheet.Cell("A" + rowStart).Value = "'";
                wbSheet.Cell("A" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("B" + rowStart).Value = "'";
                wbSheet.Cell("B" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("C" + rowStart).Value = "'";
                wbSheet.Cell("C" + rowStart).DataType = XLDataType.Text;

                // The booking date (D), the document date (E) and the invoice date (AC) all take
                // Ngay_Hoa_Don as a date value.
                wbSheet.Cell("D" + rowStart).Value = (item.Ngay_Hoa_Don);
                wbSheet.Cell("D" + rowStart).DataType = XLDataType.DateTime;
                wbSheet.Cell("E" + rowStart).Value = (item.Ngay_Hoa_Don);
                wbSheet.Cell("E" + rowStart).DataType = XLDataType.DateTime;


                wbSheet.Cell("F" + rowStart).Value = "'" + item.So_Hoa_Don;
                wbSheet.Cell("F" + rowStart).DataType = XLDataType.Text;

                // Column G takes MNCCap when sLoaiHDon is "V" and MKHang otherwise.
                wbSheet.Cell("G" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wbSheet.Cell("G" + rowStart).DataType = XLDataType.Text;

                string name = "";
                // For non-"V" rows the name is Ten_Nmua, or Ong_Ba_Mua when Ten_Nmua is null or
                // empty. Any exception while reading these leaves the name as an empty string.
                try { name = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua; } catch { }
                wbSheet.Cell("H" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : name);
                wbSheet.Cell("H" + rowStart).DataType = XLDataType.Text;

                wbSheet.Cell("I" + rowStart).Value = "'" + "";
                wbSheet.Cell("I" + rowStart).DataType = XLDataType.Text;

                wbSheet.Cell("J" + rowStart).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wbSheet.Cell("J" + rowStart).DataType = XLDataType.Text;

                wbSheet.Cell("K" + rowStart).Value = "'" + "";
                wbSheet.Cell("K" + rowStart).DataType = XLDataType.Text;


                // The service code, service name and TkVt account come straight from the invoice
                // line, whatever the value of sLoaiHDon.
                wbSheet.Cell("L" + rowStart).Value = "'" + item.MHHDVu;
                wbSheet.Cell("L" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("M" + rowStart).Value = "'" + item.THHDVu;
                wbSheet.Cell("M" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("N" + rowStart).Value = "'" + item.TkVt;
                wbSheet.Cell("N" + rowStart).DataType = XLDataType.Text;
                // The payable/cash account depends on the total. When Tong_Tien is greater than
                // 20000000, _sTk331 is used; when it is exactly 20000000 or less, _sTk111 is used.
                wbSheet.Cell("O" + rowStart).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wbSheet.Cell("O" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("P" + rowStart).Value = "'";
                wbSheet.Cell("P" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("Q" + rowStart).Value = "'" + item.DVTinh;
                wbSheet.Cell("Q" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("R" + rowStart).Value = item.SLuong;
                wbSheet.Cell("R" + rowStart).DataType = XLDataType.Number;
                // Here only setting the format is inside the try block. The value and type are set
                // before it, so an exception there is not caught.
                try { wbSheet.Cell("R" + rowStart).Style.NumberFormat.Format = "#,##0.00"; } catch { wbSheet.Cell("R" + rowStart).Style.NumberFormat.Format = "#.##0,00"; }
                wbSheet.Cell("S" + rowStart).Value = item.DGia;
                wbSheet.Cell("S" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("S" + rowStart).Style.NumberFormat.Format = "#,##0.00"; } catch { wbSheet.Cell("S" + rowStart).Style.NumberFormat.Format = "#.##0,00"; }
                wbSheet.Cell("T" + rowStart).Value = item.ThTien;
                wbSheet.Cell("T" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("T" + rowStart).Style.NumberFormat.Format = "#,##0"; } catch { wbSheet.Cell("T" + rowStart).Style.NumberFormat.Format = "#.##0"; }
                // The discount rate column is always "0", while column V carries the invoice's
                // Tien_Ckkm amount.
                wbSheet.Cell("U" + rowStart).Value = "0";
                wbSheet.Cell("U" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("U" + rowStart).Style.NumberFormat.Format = "#,##0"; } catch { wbSheet.Cell("U" + rowStart).Style.NumberFormat.Format = "#.##0"; }
                wbSheet.Cell("V" + rowStart).Value = item.Tien_Ckkm;
                wbSheet.Cell("V" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("V" + rowStart).Style.NumberFormat.Format = "#,##0"; } catch { wbSheet.Cell("V" + rowStart).Style.NumberFormat.Format = "#.##0"; }
                // Uses the same rate parsing as the G9 builder. For example, "10%" gives "10" and
                // "8.5%" gives "8".
                string sThueSuat = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    sThueSuat = item.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sThueSuat))
                    {
                        sThueSuat = "0";
                    }
                }
                if (sThueSuat.Contains(".")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(".")); }
                if (sThueSuat.Contains(",")) { sThueSuat = sThueSuat.Substring(0, sThueSuat.IndexOf(",")); }

                // The fallback Tien_Thue*100/Tien_Tthue rounded to a whole number applies only
                // when both amounts are positive and no rate was parsed.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && sThueSuat == "0")
                {
                    sThueSuat = Math.Round(item.Tien_Thue * 100 / item.Tien_Tthue, 0).ToString();
                }
                // Unlike the G9 builder, the computed fallback rate is written without a second
                // trim at the separators, and the format here has two decimals.
                wbSheet.Cell("W" + rowStart).Value = sThueSuat;
                wbSheet.Cell("W" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("W" + rowStart).Style.NumberFormat.Format = "#,##0.00"; } catch { wbSheet.Cell("W" + rowStart).Style.NumberFormat.Format = "#.##0,00"; }
                wbSheet.Cell("X" + rowStart).Value = item.Tien_Thue;
                wbSheet.Cell("X" + rowStart).DataType = XLDataType.Number;
                try { wbSheet.Cell("X" + rowStart).Style.NumberFormat.Format = "#,##0"; } catch { wbSheet.Cell("X" + rowStart).Style.NumberFormat.Format = "#.##0"; }
                // The VAT account is always _sTk1331, whatever the value of sLoaiHDon.
                wbSheet.Cell("Y" + rowStart).Value = "'" + _sTk1331;
                wbSheet.Cell("Y" + rowStart).DataType = XLDataType.Text;
                // The form number and serial are assigned as they are, with no apostrophe and no
                // forced data type.
                wbSheet.Cell("Z" + rowStart).Value = (item.Mau_So);
                wbSheet.Cell("AA" + rowStart).Value = (item.So_Seri);
                wbSheet.Cell("AB" + rowStart).Value = "'" + item.So_Hoa_Don;
                wbSheet.Cell("AB" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("AC" + rowStart).Value = (item.Ngay_Hoa_Don);
                wbSheet.Cell("AC" + rowStart).DataType = XLDataType.DateTime;
                // Columns AD through AH receive only an apostrophe typed as Text.
                wbSheet.Cell("AD" + rowStart).Value = "'";
                wbSheet.Cell("AD" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("AE" + rowStart).Value = "'";
                wbSheet.Cell("AE" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("AF" + rowStart).Value = "'";
                wbSheet.Cell("AF" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("AG" + rowStart).Value = "'";
                wbSheet.Cell("AG" + rowStart).DataType = XLDataType.Text;
                wbSheet.Cell("AH" + rowStart).Value = "'";
                wbSheet.Cell("AH" + rowStart).DataType = XLDataType.Text;
                rowStart++;

            }

            // rowOut is the row after the last data row, the same convention the G9 builder
            // follows for the caller's range formatting.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishNamew;
            rowDetailOut = rowDetail;
            rowOut = rowStart;
            return wbSheet;
        }
        #endregion
    }
}
