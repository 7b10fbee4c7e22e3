/*
 * Writes a list of invoices into an existing worksheet named "Bridetra_Invoice" in one of two
 * column layouts, using ClosedXML. Each method writes a bold, centered header row and copies the
 * invoices sorted by invoice date. It then writes one row per invoice, switching between seller
 * and buyer fields on a one-letter type code and scaling foreign-currency amounts by the exchange
 * rate. The two methods share no state. Each returns the sheet plus out values for the used column
 * span and row range, which a caller can use to address the written block.
 */
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using System;
using System.Collections.ObjectModel;
using System.Linq;


namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Fills the "Bridetra_Invoice" sheet in the first layout: headers on row 2 (B to AC) and
        /// one row per invoice from row 3, sorted by invoice date. Column A is left empty and
        /// narrowed. sLoaiHDon "V" selects the seller-side fields; any other value selects the
        /// buyer side. The out values give the used column span, the header row and the first row
        /// after the data.
        /// </summary>
        public static IXLWorksheet GetWb_Bridetra_Mau1(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is looked up by name, not added, so the workbook passed in must already
            // contain "Bridetra_Invoice". Cells not written here keep whatever they held.
            IXLWorksheet wb_Bridetra = workbook.Worksheet("Bridetra_Invoice");
            // Headers go on row 2 and data starts on row 3. rowDetail is advanced after the header
            // and after every invoice, so it always points at the next free row.
            int rowDetailStart = 2;
            int rowDetail = rowDetailStart;
            // Column A belongs to the styled header range and the returned span even though this
            // layout writes nothing into it. The span A:AC covers 29 columns.
            string colStartName = "A";
            string colFinishName = "AC";
            // Header labels run B through AC in the same order the loop fills data cells, so
            // adding or moving a column means changing both the label here and the matching cell
            // write below.
            wb_Bridetra.Cell("B" + rowDetail).Value = "Stt";
            wb_Bridetra.Cell("C" + rowDetail).Value = "Số chứng từ";
            wb_Bridetra.Cell("D" + rowDetail).Value = "Ngày chứng từ";
            wb_Bridetra.Cell("E" + rowDetail).Value = "Diễn giải";
            wb_Bridetra.Cell("F" + rowDetail).Value = "Tk nợ";
            wb_Bridetra.Cell("G" + rowDetail).Value = "Tk có";
            wb_Bridetra.Cell("H" + rowDetail).Value = "Mã hàng hóa";
            wb_Bridetra.Cell("I" + rowDetail).Value = "Tên hàng hóa";
            wb_Bridetra.Cell("J" + rowDetail).Value = "Đơn vị tính";
            wb_Bridetra.Cell("K" + rowDetail).Value = "Số lượng";
            wb_Bridetra.Cell("L" + rowDetail).Value = "Đơn giá";
            wb_Bridetra.Cell("M" + rowDetail).Value = "Thành tiền";
            wb_Bridetra.Cell("N" + rowDetail).Value = "Mẫu số";
            wb_Bridetra.Cell("O" + rowDetail).Value = "Số seri";
            wb_Bridetra.Cell("P" + rowDetail).Value = "Số hóa đơn";
            wb_Bridetra.Cell("Q" + rowDetail).Value = "Ngày hóa đơn";
            wb_Bridetra.Cell("R" + rowDetail).Value = "Ngày ký";
            wb_Bridetra.Cell("S" + rowDetail).Value = "Thuế suất";
            wb_Bridetra.Cell("T" + rowDetail).Value = "Tiền thuế";
            wb_Bridetra.Cell("U" + rowDetail).Value = "Tiền Ckkm";
            wb_Bridetra.Cell("V" + rowDetail).Value = "Tiền Phí";
            wb_Bridetra.Cell("W" + rowDetail).Value = "Mã đối tượng";
            wb_Bridetra.Cell("X" + rowDetail).Value = "Tên đối tượng";
            wb_Bridetra.Cell("Y" + rowDetail).Value = "Mã số thuế";
            wb_Bridetra.Cell("Z" + rowDetail).Value = "Mã tiền tệ";
            wb_Bridetra.Cell("AA" + rowDetail).Value = "Tỷ giá";
            wb_Bridetra.Cell("AB" + rowDetail).Value = "Trạng thái";
            wb_Bridetra.Cell("AC" + rowDetail).Value = "Kết quả kiểm tra hóa đơn";
            // Bold and centering cover the whole A:AC header row, including the empty column A.
            wb_Bridetra.Range($"{colStartName}{rowDetail}:{colFinishName}{rowDetail}").Style.Font.Bold = true;
            wb_Bridetra.Range($"{colStartName}{rowDetail}:{colFinishName}{rowDetail}").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wb_Bridetra.Columns(colStartName).Width = 2;
            rowDetail++;
            // The input is copied before sorting, so the caller's collection keeps its order and
            // contents; a null ListData makes this constructor throw. OrderBy is a stable sort, so
            // invoices sharing a Ngay_Hoa_Don keep their input order. An empty list writes only
            // the header row.
            ObservableCollection<Invoice> listData_Sort = new ObservableCollection<Invoice>(ListData);
            listData_Sort = new ObservableCollection<Invoice>(listData_Sort.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in listData_Sort)
            {
                // STT comes from the invoice itself and is not recomputed, so after the date sort
                // the numbers in column B may not run in sequence.
                wb_Bridetra.Cell("B" + rowDetail).Value = item.STT;
                wb_Bridetra.Cell("B" + rowDetail).DataType = XLDataType.Text;
                // Text cells get an apostrophe joined in front of the value and are typed as text.
                // C# string concatenation treats a null property as an empty string, so a missing
                // value leaves a cell holding just the apostrophe instead of throwing.
                wb_Bridetra.Cell("C" + rowDetail).Value = "'" + item.So_Hoa_Don;
                wb_Bridetra.Cell("C" + rowDetail).DataType = XLDataType.Text;
                // Column D repeats the invoice date also written to Q, and column C repeats the
                // invoice number also written to P.
                wb_Bridetra.Cell("D" + rowDetail).Value = item.Ngay_Hoa_Don;
                wb_Bridetra.Cell("D" + rowDetail).DataType = XLDataType.DateTime;
                // sLoaiHDon is tested with Equals, which is case-sensitive and throws when
                // sLoaiHDon is null. Only an exact "V" picks the seller-side values, while "v", ""
                // or anything else picks the buyer side. The same test drives columns E, F, G, W,
                // X and Y.
                wb_Bridetra.Cell("E" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wb_Bridetra.Cell("E" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("E" + rowDetail).Style.Alignment.WrapText = true;
                // TkVt lands in exactly one of the two account columns: F when the type is "V", G
                // otherwise. The other column gets a lone apostrophe.
                wb_Bridetra.Cell("F" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.TkVt : "");
                wb_Bridetra.Cell("F" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("G" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.TkVt);
                wb_Bridetra.Cell("G" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("H" + rowDetail).Value = "'" + item.MHHDVu;
                wb_Bridetra.Cell("H" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("I" + rowDetail).Value = "'" + item.THHDVu;
                wb_Bridetra.Cell("I" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("J" + rowDetail).Value = "'" + item.DVTinh;
                wb_Bridetra.Cell("J" + rowDetail).DataType = XLDataType.Text;
                // A whole-number quantity gets a thousands-separated integer format, so 1200 shows
                // as 1,200. A fractional quantity gets a two-section conditional format whose
                // second section shows the decimals without trailing zeros, so 1234.125 shows as
                // 1,234.125. The first section only applies to a value of exactly 1, which this
                // branch never holds.
                var CommaSach = Convert.ToDecimal(item.SLuong);
                var cell_CommaSach = wb_Bridetra.Cell("K" + rowDetail);
                cell_CommaSach.Style.NumberFormat.Format = "General";
                cell_CommaSach.Value = CommaSach;
                cell_CommaSach.DataType = XLDataType.Number;
                if (CommaSach == Decimal.Truncate(CommaSach))
                    cell_CommaSach.Style.NumberFormat.Format = "#,##0";
                else
                    cell_CommaSach.Style.NumberFormat.Format = "[=1]0;#,##0.############################";
                // The unit price is multiplied by Ty_Gia only when the rate is above 1, Ma_Tte is
                // non-empty and Ma_Tte is not "VND" in any letter case; otherwise the factor is 1.
                // For example, DGia 12.5 with Ty_Gia 24000 and Ma_Tte "usd" gives 300000. The same
                // price with "VND", an empty code or Ty_Gia 1 stays 12.5.
                var Comma = Convert.ToDecimal(item.DGia * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1)));
                cell_CommaSach = wb_Bridetra.Cell("L" + rowDetail);
                cell_CommaSach.Value = Comma;
                cell_CommaSach.DataType = XLDataType.Number;
                // The price gets the same whole-versus-fractional format choice as the quantity,
                // judged on the converted value.
                if (Comma == Decimal.Truncate(Comma))
                    cell_CommaSach.Style.NumberFormat.Format = "#,##0";
                else
                    cell_CommaSach.Style.NumberFormat.Format = "[=1]0;#,##0.############################";
                // The line total gets the same currency factor but is always displayed as a
                // rounded integer with separators. For example, 1234.56 shows as 1,235 while the
                // cell keeps the full value.
                wb_Bridetra.Cell("M" + rowDetail).Value = item.ThTien * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));
                wb_Bridetra.Cell("M" + rowDetail).DataType = XLDataType.Number;
                // If setting the pattern throws, the catch sets a second pattern with the period
                // in place of the comma. The same pairing is repeated for every amount column and
                // for the rate.
                try
                {
                    wb_Bridetra.Cell("M" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("M" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                // Mau_So and So_Seri are written as raw values with no apostrophe and no explicit
                // data type, unlike the surrounding text columns.
                wb_Bridetra.Cell("N" + rowDetail).Value = item.Mau_So;
                wb_Bridetra.Cell("O" + rowDetail).Value = item.So_Seri; //"Số seri";
                wb_Bridetra.Cell("P" + rowDetail).Value = "'" + item.So_Hoa_Don;  //"Số hóa đơn";
                wb_Bridetra.Cell("P" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("Q" + rowDetail).Value = item.Ngay_Hoa_Don;  //"Ngày hóa đơn";
                wb_Bridetra.Cell("Q" + rowDetail).DataType = XLDataType.DateTime;
                // Only the signing date uses .Date, so its time of day is dropped, while D and Q
                // write Ngay_Hoa_Don as it is.
                wb_Bridetra.Cell("R" + rowDetail).Value = item.Ngay_Ky.Date;  //"Ngày ký";
                wb_Bridetra.Cell("R" + rowDetail).DataType = XLDataType.DateTime;
                // TSuat is written as apostrophe-prefixed text, not as a number, so it appears
                // exactly as stored.
                wb_Bridetra.Cell("S" + rowDetail).Value = "'" + item.TSuat;  //"Thuế suất";
                wb_Bridetra.Cell("S" + rowDetail).DataType = XLDataType.Text;
                // Tax, discount and fee all use the same currency factor and integer display as
                // the total, so the conversion rule affects every amount column together.
                wb_Bridetra.Cell("T" + rowDetail).Value = item.Tien_Thue * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));  //"Tiền thuế";
                wb_Bridetra.Cell("T" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("T" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("T" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                wb_Bridetra.Cell("U" + rowDetail).Value = item.Tien_Ckkm * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));  //"Tiền Ckkm";
                wb_Bridetra.Cell("U" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("U" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("U" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                wb_Bridetra.Cell("V" + rowDetail).Value = item.Tien_Phi * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));  //"Tiền Phí";
                wb_Bridetra.Cell("V" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("V" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("V" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                // Code, name and tax code switch sides together: MNCCap, Ten_Nban and Mst_Nban for
                // "V"; MKHang, the buyer name below and Mst_Nmua otherwise.
                wb_Bridetra.Cell("W" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);  //"Mã đối tượng";
                wb_Bridetra.Cell("W" + rowDetail).DataType = XLDataType.Text;
                // The buyer name falls back to Ong_Ba_Mua when Ten_Nmua is null or empty. It is
                // computed on every row, even when the seller side is chosen. Any exception while
                // reading either property is swallowed, leaving an empty name that the X cell
                // writes as a lone apostrophe.
                string name = "";
                try
                {
                    name = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                }
                catch
                {

                }
                wb_Bridetra.Cell("X" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : name);  //"Tên đối tượng";
                wb_Bridetra.Cell("X" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("Y" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.Mst_Nban : item.Mst_Nmua);  //"Mã số thuế";
                wb_Bridetra.Cell("Y" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("Z" + rowDetail).Value = "'" + item.Ma_Tte;  //"Mã tiền tệ";
                wb_Bridetra.Cell("Z" + rowDetail).DataType = XLDataType.Text;
                // The rate is written as the raw Ty_Gia, untouched by the conversion rule, with
                // two decimals shown. For example, 24000 appears as 24,000.00.
                wb_Bridetra.Cell("AA" + rowDetail).Value = item.Ty_Gia;  //"Tỷ giá";
                wb_Bridetra.Cell("AA" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("AA" + rowDetail).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb_Bridetra.Cell("AA" + rowDetail).Style.NumberFormat.Format = "#.##0,00";
                }
                // Trang_Thai and TThai_Xly are typed as text but written without the apostrophe
                // prefix the other text columns carry.
                wb_Bridetra.Cell("AB" + rowDetail).Value = item.Trang_Thai;  //"Trạng thái";
                wb_Bridetra.Cell("AB" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("AC" + rowDetail).Value = item.TThai_Xly;  //"Kết quả kiểm tra hóa đơn";
                wb_Bridetra.Cell("AC" + rowDetail).DataType = XLDataType.Text;
                // Incrementing after each invoice leaves rowDetail one past the last data row when
                // the loop ends.
                rowDetail++;
            }
            // For example, three invoices fill rows 3 to 5, so the method returns header row 2 and
            // next row 6. With no invoices it returns 2 and 3.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetailStart;
            rowOut = rowDetail;
            return wb_Bridetra;
        }
        /// <summary>
        /// Fills the "Bridetra_Invoice" sheet in the second layout: headers on row 1 (A to AA) and
        /// data from row 2. It uses the same sorting, "V" switch and exchange-rate rule as the
        /// first layout, and returns the same out values.
        /// </summary>
        public static IXLWorksheet GetWb_Bridetra_Mau2(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet lookup works as in the first layout. This layout has no spacer column, so
            // headers start at A on row 1 and data on row 2.
            IXLWorksheet wb_Bridetra = workbook.Worksheet("Bridetra_Invoice");
            int rowDetailStart = 1;
            int rowDetail = rowDetailStart;
            string colStartName = "A";
            // A to AA spans 27 columns. The same data sits under different letters than in the
            // first layout; for example, the invoice number is in F here but in P there, so edits
            // to one method do not carry over by position.
            string colFinishName = "AA";
            wb_Bridetra.Cell("A" + rowDetail).Value = "Ngày hạch toán (*)";
            wb_Bridetra.Cell("B" + rowDetail).Value = "Ngày chứng từ (*)";
            wb_Bridetra.Cell("C" + rowDetail).Value = "Số chứng từ (*)";
            wb_Bridetra.Cell("D" + rowDetail).Value = "Mẫu số HĐ";
            wb_Bridetra.Cell("E" + rowDetail).Value = "Ký hiệu HĐ";
            wb_Bridetra.Cell("F" + rowDetail).Value = "Số hóa đơn";
            wb_Bridetra.Cell("G" + rowDetail).Value = "Ngày hóa đơn";
            wb_Bridetra.Cell("H" + rowDetail).Value = "Mã đối tượng";
            wb_Bridetra.Cell("I" + rowDetail).Value = "Tên đối tượng";
            wb_Bridetra.Cell("J" + rowDetail).Value = "Địa chỉ";
            wb_Bridetra.Cell("K" + rowDetail).Value = "Mã số thuế";
            wb_Bridetra.Cell("L" + rowDetail).Value = "Diễn giải";
            wb_Bridetra.Cell("M" + rowDetail).Value = "Mã hàng (*)";
            wb_Bridetra.Cell("N" + rowDetail).Value = "Tên hàng";
            wb_Bridetra.Cell("O" + rowDetail).Value = "TK Tiền/Chi phí/Nợ (*)";
            wb_Bridetra.Cell("P" + rowDetail).Value = "Hình thức thanh toán";
            wb_Bridetra.Cell("Q" + rowDetail).Value = "ĐVT";
            wb_Bridetra.Cell("R" + rowDetail).Value = "Số lượng";
            wb_Bridetra.Cell("S" + rowDetail).Value = "Đơn giá";
            wb_Bridetra.Cell("T" + rowDetail).Value = "Thành tiền";
            wb_Bridetra.Cell("U" + rowDetail).Value = "% thuế GTGT";
            wb_Bridetra.Cell("V" + rowDetail).Value = "Tiền thuế GTGT";
            wb_Bridetra.Cell("W" + rowDetail).Value = "TK Doanh Thu";
            wb_Bridetra.Cell("X" + rowDetail).Value = "Mã tiền tệ";
            wb_Bridetra.Cell("Y" + rowDetail).Value = "Tỷ giá";
            wb_Bridetra.Cell("Z" + rowDetail).Value = "Trạng thái";
            wb_Bridetra.Cell("AA" + rowDetail).Value = "Kết quả kiểm tra hóa đơn";
            wb_Bridetra.Range($"{colStartName}{rowDetail}:{colFinishName}{rowDetail}").Style.Font.Bold = true;
            wb_Bridetra.Range($"{colStartName}{rowDetail}:{colFinishName}{rowDetail}").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wb_Bridetra.Columns(colStartName).Width = 2;
            rowDetail++;
            // The sort matches the first layout: a copy ordered by Ngay_Hoa_Don, ties kept in
            // input order, ListData left unchanged.
            ObservableCollection<Invoice> listData_Sort = new ObservableCollection<Invoice>(ListData);
            listData_Sort = new ObservableCollection<Invoice>(listData_Sort.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in listData_Sort)
            {
                // Ngay_Hoa_Don fills the three date columns A, B and G, so all three hold the same
                // value. So_Hoa_Don is likewise written to both C and F.
                wb_Bridetra.Cell("A" + rowDetail).Value = item.Ngay_Hoa_Don;
                wb_Bridetra.Cell("A" + rowDetail).DataType = XLDataType.DateTime;
                wb_Bridetra.Cell("B" + rowDetail).Value = item.Ngay_Hoa_Don;
                wb_Bridetra.Cell("B" + rowDetail).DataType = XLDataType.DateTime;
                wb_Bridetra.Cell("C" + rowDetail).Value = "'" + item.So_Hoa_Don;
                wb_Bridetra.Cell("C" + rowDetail).DataType = XLDataType.Text;
                // Unlike the first layout, Mau_So and So_Seri are apostrophe-prefixed and typed as
                // text here.
                wb_Bridetra.Cell("D" + rowDetail).Value = "'" + item.Mau_So;
                wb_Bridetra.Cell("D" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("E" + rowDetail).Value = "'" + item.So_Seri;
                wb_Bridetra.Cell("E" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("F" + rowDetail).Value = "'" + item.So_Hoa_Don;
                wb_Bridetra.Cell("F" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("G" + rowDetail).Value = item.Ngay_Hoa_Don;
                wb_Bridetra.Cell("G" + rowDetail).DataType = XLDataType.DateTime;
                // The "V" test switches code, name, address, tax code and description together.
                // The address pair Dchi_Nban and Dchi_Nmua appears only in this layout.
                wb_Bridetra.Cell("H" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wb_Bridetra.Cell("H" + rowDetail).DataType = XLDataType.Text;
                // Same buyer-name fallback as the first layout: Ong_Ba_Mua when Ten_Nmua is empty,
                // and an empty name if reading throws.
                string name = "";
                try
                {
                    name = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                }
                catch
                {

                }
                wb_Bridetra.Cell("I" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : name);
                wb_Bridetra.Cell("I" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("J" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wb_Bridetra.Cell("J" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("K" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.Mst_Nban : item.Mst_Nmua);
                wb_Bridetra.Cell("K" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("L" + rowDetail).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua); //"Diễn giải";
                wb_Bridetra.Cell("L" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("M" + rowDetail).Value = "'" + item.MHHDVu;
                wb_Bridetra.Cell("M" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("N" + rowDetail).Value = "'" + item.THHDVu;
                wb_Bridetra.Cell("N" + rowDetail).DataType = XLDataType.Text;
                // Column O holds only an apostrophe and no account value. TkVt, which the first
                // layout puts in F or G, is not written in this layout.
                wb_Bridetra.Cell("O" + rowDetail).Value = "'";
                wb_Bridetra.Cell("O" + rowDetail).DataType = XLDataType.Text;
                // Httt is typed as text but written without the apostrophe prefix.
                wb_Bridetra.Cell("P" + rowDetail).Value = item.Httt;
                wb_Bridetra.Cell("P" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("Q" + rowDetail).Value = "'" + item.DVTinh;
                wb_Bridetra.Cell("Q" + rowDetail).DataType = XLDataType.Text;
                // Quantity and price use the same whole-versus-fractional formats as the first
                // layout. The price gets the same currency factor: a rate above 1 with a
                // non-empty, non-VND code multiplies it, and anything else leaves it as is.
                var CommaSach = Convert.ToDecimal(item.SLuong);
                var cell_CommaSach = wb_Bridetra.Cell("R" + rowDetail);
                cell_CommaSach.Style.NumberFormat.Format = "General";
                cell_CommaSach.Value = CommaSach;
                cell_CommaSach.DataType = XLDataType.Number;
                if (CommaSach == Decimal.Truncate(CommaSach))
                    cell_CommaSach.Style.NumberFormat.Format = "#,##0";
                else
                    cell_CommaSach.Style.NumberFormat.Format = "[=1]0;#,##0.############################";
                var Comma = Convert.ToDecimal(item.DGia * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1)));
                cell_CommaSach = wb_Bridetra.Cell("S" + rowDetail);
                cell_CommaSach.Value = Comma;
                cell_CommaSach.DataType = XLDataType.Number;
                if (Comma == Decimal.Truncate(Comma))
                    cell_CommaSach.Style.NumberFormat.Format = "#,##0";
                else
                    cell_CommaSach.Style.NumberFormat.Format = "[=1]0;#,##0.############################";
                // Only the total and the tax are converted in this layout, since it has no
                // discount or fee columns.
                wb_Bridetra.Cell("T" + rowDetail).Value = item.ThTien * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));
                wb_Bridetra.Cell("T" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("T" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("T" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                wb_Bridetra.Cell("U" + rowDetail).Value = "'" + item.TSuat;
                wb_Bridetra.Cell("U" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("V" + rowDetail).Value = item.Tien_Thue * ((item.Ty_Gia > 1 && !string.IsNullOrEmpty(item.Ma_Tte) && !item.Ma_Tte.ToUpper().Equals("VND") ? item.Ty_Gia : 1));
                wb_Bridetra.Cell("V" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("V" + rowDetail).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb_Bridetra.Cell("V" + rowDetail).Style.NumberFormat.Format = "#.##0";
                }
                // TkDt is written for both sides, with no "V" switch.
                wb_Bridetra.Cell("W" + rowDetail).Value = "'" + item.TkDt;
                wb_Bridetra.Cell("W" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("X" + rowDetail).Value = "'" + item.Ma_Tte;  //"Mã tiền tệ";
                wb_Bridetra.Cell("X" + rowDetail).DataType = XLDataType.Text;
                // The rate keeps its raw value with two decimals shown, as in the first layout.
                wb_Bridetra.Cell("Y" + rowDetail).Value = item.Ty_Gia;  //"Tỷ giá";
                wb_Bridetra.Cell("Y" + rowDetail).DataType = XLDataType.Number;
                try
                {
                    wb_Bridetra.Cell("Y" + rowDetail).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb_Bridetra.Cell("Y" + rowDetail).Style.NumberFormat.Format = "#.##0,00";
                }
                // Here Trang_Thai does carry the apostrophe prefix, while TThai_Xly in AA does
                // not.
                wb_Bridetra.Cell("Z" + rowDetail).Value = "'" + item.Trang_Thai;  //"Trạng thái";
                wb_Bridetra.Cell("Z" + rowDetail).DataType = XLDataType.Text;
                wb_Bridetra.Cell("AA" + rowDetail).Value = item.TThai_Xly;  //"Kết quả kiểm tra hóa đơn";
                wb_Bridetra.Cell("AA" + rowDetail).DataType = XLDataType.Text;
                rowDetail++;
            }
            // For example, three invoices fill rows 2 to 4, so this returns header row 1 and next
            // row 5. An empty list returns 1 and 2.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetailStart;
            rowOut = rowDetail;
            return wb_Bridetra;
        }
    }
}
