/*
 * Fills the worksheet named "G9" of a supplied ClosedXML workbook with one header row and then one
 * data row per invoice, ordered by invoice date. Each invoice's row holds its codes, names and
 * dates as text, its amounts as numbers, and several values multiplied by its Ty_Gia field. The
 * sLoaiHDon flag picks which party's code, name, address and info go into the party columns. The
 * VAT rate column is derived from the invoice's rate text, or from its tax and pre-tax amounts
 * when that text yields no rate. The sheet is returned with its column span, header row and next
 * free row, so the caller can style or extend the written block.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using ClosedXML.Excel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Takes the workbook and invoices and hands back the worksheet plus layout values through
        /// out parameters. ListData and sLoaiHDon must be non-null: ListData is copied and
        /// sLoaiHDon.Equals is called for every row. With three invoices the header sits on row 1,
        /// data fills rows 2 to 4, and rowOut is 5. With an empty list only the header is written
        /// and rowOut is 2.
        /// </summary>
        public IXLWorksheet GetWb_G9Ac_MuaHang(out string colStartNameOut
            , out string colFinishNameOut
            , out int rowDetailOut
            , out int rowOut
            ,XLWorkbook workbook
            ,ObservableCollection<Invoice> ListData,string sLoaiHDon)
        {
            // The sheet is looked up by name, not created, so the workbook must already contain a
            // sheet called "G9".
            var wsSheet1 = workbook.Worksheet("G9");

            // These two letters bound every column written below, from A to CA. They are used to
            // style the header and are returned so the caller can address the same span.
            string colStartName = "A";
            string colFinishName = "CA";

            // rowDetail marks the header row. row is the moving cursor, advanced once after the
            // header and once after each invoice.
            int rowDetail = 1;
            int row = rowDetail;
            // The header texts are written cell by cell. Each data row below must put its values
            // under the matching letters, so moving a header means moving its data cell too.
            wsSheet1.Cell("A" + row.ToString()).Value = "Hình thức thanh toán (*)";
            wsSheet1.Cell("B" + row.ToString()).Value = "Kiêm phiếu nhập (*)";
            wsSheet1.Cell("C" + row.ToString()).Value = "Hàng mua nhập khẩu";
            wsSheet1.Cell("D" + row.ToString()).Value = "Đã nhận hóa đơn";
            wsSheet1.Cell("E" + row.ToString()).Value = "Ngày phát sinh (*)";
            wsSheet1.Cell("F" + row.ToString()).Value = "Số chứng từ (*)";
            wsSheet1.Cell("G" + row.ToString()).Value = "Số phiếu nhập";
            wsSheet1.Cell("H" + row.ToString()).Value = "Số PC/GBN";
            wsSheet1.Cell("I" + row.ToString()).Value = "Hạn thanh toán";
            wsSheet1.Cell("J" + row.ToString()).Value = "Mã hợp đồng";
            wsSheet1.Cell("K" + row.ToString()).Value = "Loại tiền (*)";
            wsSheet1.Cell("L" + row.ToString()).Value = "Tỷ giá (*)";
            wsSheet1.Cell("M" + row.ToString()).Value = "Mã nhà cung cấp (*)";
            wsSheet1.Cell("N" + row.ToString()).Value = "Tên nhà cung cấp (*)";
            wsSheet1.Cell("O" + row.ToString()).Value = "Địa chỉ";
            wsSheet1.Cell("P" + row.ToString()).Value = "Người liên hệ";
            wsSheet1.Cell("Q" + row.ToString()).Value = "Diễn giải";
            wsSheet1.Cell("R" + row.ToString()).Value = "NV mua hàng";
            wsSheet1.Cell("S" + row.ToString()).Value = "Kèm theo";
            wsSheet1.Cell("T" + row.ToString()).Value = "Người nhận tiền";
            wsSheet1.Cell("U" + row.ToString()).Value = "Tài khoản trả tiền";
            wsSheet1.Cell("V" + row.ToString()).Value = "Ngân hàng trả tiền";
            wsSheet1.Cell("W" + row.ToString()).Value = "Tài khoản nhận tiền";
            wsSheet1.Cell("X" + row.ToString()).Value = "Ngân hàng nhận tiền";

            // From Y onward the headers describe the goods line: item code and name, accounts,
            // quantity, prices, amounts and taxes.
            wsSheet1.Cell("Y" + row.ToString()).Value = "Mã hàng (*)";
            wsSheet1.Cell("Z" + row.ToString()).Value = "Tên hàng";
            wsSheet1.Cell("AA" + row.ToString()).Value = "Mã Kho";
            wsSheet1.Cell("AB" + row.ToString()).Value = "TK Nợ(*)";
            wsSheet1.Cell("AC" + row.ToString()).Value = "TK Có (*)";
            wsSheet1.Cell("AD" + row.ToString()).Value = "Đối tượng (Chi tiết) (*)";
            wsSheet1.Cell("AE" + row.ToString()).Value = "Đơn vị tính";
            wsSheet1.Cell("AF" + row.ToString()).Value = "Số lượng (*)";
            wsSheet1.Cell("AG" + row.ToString()).Value = "Đơn giá (*)";
            wsSheet1.Cell("AH" + row.ToString()).Value = "Đơn giá QĐ (*)";
            wsSheet1.Cell("AI" + row.ToString()).Value = "SL mua lẻ";
            wsSheet1.Cell("AJ" + row.ToString()).Value = "ĐG mua lẻ";
            wsSheet1.Cell("AK" + row.ToString()).Value = "ĐG bán lẻ QĐ";
            wsSheet1.Cell("AL" + row.ToString()).Value = "Thành tiền";
            wsSheet1.Cell("AM" + row.ToString()).Value = "Thành tiền quy đổi";
            wsSheet1.Cell("AN" + row.ToString()).Value = "Tỷ lệ CK (%)";
            wsSheet1.Cell("AO" + row.ToString()).Value = "Tiền chiết khấu";
            wsSheet1.Cell("AP" + row.ToString()).Value = "Tiền CK quy đổi";
            wsSheet1.Cell("AQ" + row.ToString()).Value = "Số lô";
            wsSheet1.Cell("AR" + row.ToString()).Value = "Hạn dùng";
            wsSheet1.Cell("AS" + row.ToString()).Value = "Khoản mục chi phí";
            wsSheet1.Cell("AT" + row.ToString()).Value = "Đối tượng THCP";
            wsSheet1.Cell("AU" + row.ToString()).Value = "Người vận chuyển";
            wsSheet1.Cell("AV" + row.ToString()).Value = "Tiền sau chiết khấu";
            wsSheet1.Cell("AW" + row.ToString()).Value = "Tiền sau chiết khấu QĐ";
            wsSheet1.Cell("AX" + row.ToString()).Value = "Chi phí mua";
            wsSheet1.Cell("AY" + row.ToString()).Value = "Chi phí mua QĐ";
            wsSheet1.Cell("AZ" + row.ToString()).Value = "Chi phí tính thuế NK";
            wsSheet1.Cell("BA" + row.ToString()).Value = "Chi phí tính thuế NK QĐ";
            wsSheet1.Cell("BB" + row.ToString()).Value = "Đơn giá nhập";
            wsSheet1.Cell("BC" + row.ToString()).Value = "Giá trị nhập kho";
            wsSheet1.Cell("BD" + row.ToString()).Value = "Giá trị nhập kho QĐ";
            wsSheet1.Cell("BE" + row.ToString()).Value = "% Thuế nhập khẩu";
            wsSheet1.Cell("BF" + row.ToString()).Value = "Tiền thuế NK";
            wsSheet1.Cell("BG" + row.ToString()).Value = "Tiền thuế NK QĐ";

            // Headers from BH to CA cover the tax accounts, the tax rates and the invoice's own
            // identifiers, ending with CA, which matches colFinishName.
            wsSheet1.Cell("BH" + row.ToString()).Value = "TK thuế NK";
            wsSheet1.Cell("BI" + row.ToString()).Value = "% Thuế TTĐB";
            wsSheet1.Cell("BJ" + row.ToString()).Value = "Tiền thuế TTĐB";
            wsSheet1.Cell("BK" + row.ToString()).Value = "Tiền thuế TTĐB QĐ";
            wsSheet1.Cell("BL" + row.ToString()).Value = "TK thuế TTĐB";
            wsSheet1.Cell("BM" + row.ToString()).Value = "% Thuế GTGT";
            wsSheet1.Cell("BN" + row.ToString()).Value = "Tiền thuế GTGT";
            wsSheet1.Cell("BO" + row.ToString()).Value = "Tiền thuế GTGT QĐ";
            wsSheet1.Cell("BP" + row.ToString()).Value = "TK thuế GTGT";
            wsSheet1.Cell("BQ" + row.ToString()).Value = "TK đối ứng thuế GTGT";
            wsSheet1.Cell("BR" + row.ToString()).Value = "Ngày hạch toán thuế";
            wsSheet1.Cell("BS" + row.ToString()).Value = "Ngày hóa đơn";
            wsSheet1.Cell("BT" + row.ToString()).Value = "Loại hóa đơn";
            wsSheet1.Cell("BU" + row.ToString()).Value = "Mẫu số HĐ";
            wsSheet1.Cell("BV" + row.ToString()).Value = "Ký hiệu HĐ";
            wsSheet1.Cell("BW" + row.ToString()).Value = "Số hóa đơn";
            wsSheet1.Cell("BX" + row.ToString()).Value = "Nhóm HHDV";
            wsSheet1.Cell("BY" + row.ToString()).Value = "Mã người bán";
            wsSheet1.Cell("BZ" + row.ToString()).Value = "Tên người bán";
            wsSheet1.Cell("CA" + row.ToString()).Value = "Mã số thuế";
            // Bold and left alignment are applied to the header row only, over the whole A to CA
            // span.
            wsSheet1.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Font.Bold = true;
            wsSheet1.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            // Column A is narrowed to width 2. Data rows only ever put a lone apostrophe in it.
            wsSheet1.Columns(colStartName).Width = 2;
            row++;

            // OrderBy returns a new sequence, so rows come out by Ngay_Hoa_Don while the caller's
            // ListData keeps its own order. Invoices with equal dates stay in their input order,
            // since OrderBy is a stable sort.
            var listInv = new ObservableCollection<Invoice>(ListData);
            listInv = new ObservableCollection<Invoice>(listInv.OrderBy(x => x.Ngay_Hoa_Don));
            // Each invoice produces exactly one row, and its cells are written left to right.
            // Columns B, C, D, I, J, P, R to X, AQ to AU, BH, BL, BQ, BT and BX get no data.
            foreach (Invoice item in listInv)
            {
                // Columns A, H and AA receive only an apostrophe and are typed as text.
                wsSheet1.Cell("A" + row.ToString()).Value = "'";
                wsSheet1.Cell("A" + row.ToString()).DataType = XLDataType.Text;

                // The invoice date fills three columns: E here, then BR and BS further on, all
                // typed as dates.
                wsSheet1.Cell("E" + row.ToString()).Value = item.Ngay_Hoa_Don;
                wsSheet1.Cell("E" + row.ToString()).DataType = XLDataType.DateTime;

                // So_Hoa_Don is written to F, to G and later to BW. Each copy is prefixed with an
                // apostrophe and typed as text.
                wsSheet1.Cell("F" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                wsSheet1.Cell("F" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("G" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                wsSheet1.Cell("G" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("H" + row.ToString()).Value = "'";
                wsSheet1.Cell("H" + row.ToString()).DataType = XLDataType.Text;

                // Ma_Tte is written as text with no apostrophe prefix, unlike most other text
                // cells in the row.
                wsSheet1.Cell("K" + row.ToString()).Value = item.Ma_Tte;
                wsSheet1.Cell("K" + row.ToString()).DataType = XLDataType.Text;

                // Each numeric cell is written inside a try block with the "#,##0.00" pattern. If
                // anything there throws, the catch writes the same value again with the "#.##0,00"
                // pattern. The same pairing repeats for most numeric columns below.
                try
                {                
                    wsSheet1.Cell("L" + row.ToString()).Value = item.Ty_Gia;
                    wsSheet1.Cell("L" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("L" + row.ToString()).DataType = XLDataType.Number;                  
                }
                catch
                {
                    // This fallback keeps the row going rather than ending the export when the
                    // first attempt fails.
                    wsSheet1.Cell("L" + row.ToString()).Value = item.Ty_Gia;
                    wsSheet1.Cell("L" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("L" + row.ToString()).DataType = XLDataType.Number;                   
                }

                // When sLoaiHDon is exactly "V", the party columns M, N, O, Q and AD take the
                // seller-side fields. Any other value, including a different case, takes the
                // buyer-side fields.
                wsSheet1.Cell("M" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wsSheet1.Cell("M" + row.ToString()).DataType = XLDataType.Text;

                // The buyer name is resolved before the flag is checked. If Ten_Nmua is null or
                // empty, Ong_Ba_Mua is used instead. Any exception while reading these leaves the
                // name as an empty string. For example, a blank Ten_Nmua with Ong_Ba_Mua set
                // yields Ong_Ba_Mua.
                string Ten_Nmua = "";
                try
                {
                    Ten_Nmua = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                }
                catch (Exception)
                {
                }

                // Column N only uses the resolved buyer name when sLoaiHDon is not "V". Otherwise
                // it takes Ten_Nban.
                wsSheet1.Cell("N" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : Ten_Nmua);
                wsSheet1.Cell("N" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("O" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.Dchi_Nban : item.Dchi_Nmua);
                wsSheet1.Cell("O" + row.ToString()).DataType = XLDataType.Text;

                // Column Q takes the invoice's info text for whichever side the flag selects.
                wsSheet1.Cell("Q" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                wsSheet1.Cell("Q" + row.ToString()).DataType = XLDataType.Text;

                // The item code and item name go to Y and Z as text.
                wsSheet1.Cell("Y" + row.ToString()).Value = "'" + item.MHHDVu;
                wsSheet1.Cell("Y" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("Z" + row.ToString()).Value = "'" + item.THHDVu;
                wsSheet1.Cell("Z" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("AA" + row.ToString()).Value = "'";
                wsSheet1.Cell("AA" + row.ToString()).DataType = XLDataType.Text;

             
                // The debit account comes straight from the invoice's TkVt field.
                wsSheet1.Cell("AB" + row.ToString()).Value = "'" + item.TkVt;
                wsSheet1.Cell("AB" + row.ToString()).DataType = XLDataType.Text;

                // The credit account depends on Tong_Tien. Above 20000000 it takes _sTk331,
                // otherwise _sTk111. For example, 25,000,000 gives _sTk331, while exactly
                // 20,000,000 gives _sTk111. Both are instance fields of the view model.
                wsSheet1.Cell("AC" + row.ToString()).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                wsSheet1.Cell("AC" + row.ToString()).DataType = XLDataType.Text;

                // AD repeats the same party code written to M, chosen by the same flag.
                wsSheet1.Cell("AD" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                wsSheet1.Cell("AD" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("AE" + row.ToString()).Value = "'" + item.DVTinh;
                wsSheet1.Cell("AE" + row.ToString()).DataType = XLDataType.Text;

              
                // Quantity and unit price use two decimal places. Amount columns further on use
                // whole-number patterns.
                try
                {
                    wsSheet1.Cell("AF" + row.ToString()).Value =item.SLuong;
                    wsSheet1.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AF" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AF" + row.ToString()).Value = item.SLuong;
                    wsSheet1.Cell("AF" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AF" + row.ToString()).DataType = XLDataType.Number;
                }
                // CreateLogFile is called with the column letter after AF, AG, AH, AL, AM, AO, AP,
                // AV and AW are written.
                BridetraLibrary.CreateLogFile("AF","");

                try
                {
                    wsSheet1.Cell("AG" + row.ToString()).Value = item.DGia;
                    wsSheet1.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AG" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AG" + row.ToString()).Value = item.DGia;
                    wsSheet1.Cell("AG" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AG" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AG", "");

                try
                {
                    // AH is the unit price times Ty_Gia. For example, DGia 10.50 at Ty_Gia 2 gives
                    // 21.00.
                    wsSheet1.Cell("AH" + row.ToString()).Value = item.DGia * item.Ty_Gia;
                    wsSheet1.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AH" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AH" + row.ToString()).Value = item.DGia * item.Ty_Gia;
                    wsSheet1.Cell("AH" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AH" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AH", "");

                // AI, AJ, AK and AN always receive zero, formatted with two decimals.
                try
                {
                    wsSheet1.Cell("AI" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AI" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AI" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AI" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AI" + row.ToString()).DataType = XLDataType.Number;
                }

                try
                {
                    wsSheet1.Cell("AJ" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AJ" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AJ" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AJ" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AJ" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AJ" + row.ToString()).DataType = XLDataType.Number;
                }

                try
                {
                    wsSheet1.Cell("AK" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AK" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AK" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AK" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AK" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AK" + row.ToString()).DataType = XLDataType.Number;
                }
           

                // ThTien is written unconverted to AL with a whole-number pattern. Its
                // Ty_Gia-multiplied form goes to AM.
                try
                {
                    wsSheet1.Cell("AL" + row.ToString()).Value = item.ThTien;
                    wsSheet1.Cell("AL" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AL" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AL" + row.ToString()).Value = item.ThTien;
                    wsSheet1.Cell("AL" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AL" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AL", "");

                try
                {
                    // For example, ThTien 1,000,000 at Ty_Gia 2 puts 2,000,000 in AM.
                    wsSheet1.Cell("AM" + row.ToString()).Value = item.ThTien * item.Ty_Gia;
                    wsSheet1.Cell("AM" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AM" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AM" + row.ToString()).Value = item.ThTien * item.Ty_Gia;
                    wsSheet1.Cell("AM" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AM" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AM", "");

                try
                {
                    wsSheet1.Cell("AN" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AN" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    wsSheet1.Cell("AN" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AN" + row.ToString()).Value = 0;
                    wsSheet1.Cell("AN" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    wsSheet1.Cell("AN" + row.ToString()).DataType = XLDataType.Number;
                }

                // Tien_Ckkm fills AO, and the same value times Ty_Gia fills AP.
                try
                {
                    wsSheet1.Cell("AO" + row.ToString()).Value = item.Tien_Ckkm;
                    wsSheet1.Cell("AO" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AO" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AO" + row.ToString()).Value = item.Tien_Ckkm;
                    wsSheet1.Cell("AO" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AO" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AO", "");

                try
                {
                    wsSheet1.Cell("AP" + row.ToString()).Value = item.Tien_Ckkm * item.Ty_Gia;
                    wsSheet1.Cell("AP" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AP" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AP" + row.ToString()).Value = item.Tien_Ckkm * item.Ty_Gia;
                    wsSheet1.Cell("AP" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AP" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AP", "");

                try
                {
                    // AV is ThTien minus Tien_Ckkm. For example, 1,000,000 less 50,000 gives
                    // 950,000.
                    wsSheet1.Cell("AV" + row.ToString()).Value = item.ThTien - item.Tien_Ckkm;
                    wsSheet1.Cell("AV" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AV" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AV" + row.ToString()).Value = item.ThTien  -item.Tien_Ckkm;
                    wsSheet1.Cell("AV" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AV" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AV", "");

                try
                {
                    // AW multiplies each term by Ty_Gia before subtracting, so it equals AV times
                    // Ty_Gia. At Ty_Gia 2 the example above gives 2,000,000 minus 100,000, which
                    // is 1,900,000.
                    wsSheet1.Cell("AW" + row.ToString()).Value = item.ThTien * item.Ty_Gia - item.Tien_Ckkm*item.Ty_Gia;
                    wsSheet1.Cell("AW" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("AW" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("AW" + row.ToString()).Value = item.ThTien * item.Ty_Gia - item.Tien_Ckkm * item.Ty_Gia;
                    wsSheet1.Cell("AW" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("AW" + row.ToString()).DataType = XLDataType.Number;
                }
                BridetraLibrary.CreateLogFile("AW", "");

                // Columns AX to BG, and BI to BK below, are always zero and typed as numbers, with
                // no number format.
                wsSheet1.Cell("AX" + row.ToString()).Value = 0;
                wsSheet1.Cell("AX" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("AY" + row.ToString()).Value = 0;
                wsSheet1.Cell("AY" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("AZ" + row.ToString()).Value = 0;
                wsSheet1.Cell("AZ" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BA" + row.ToString()).Value = 0;
                wsSheet1.Cell("BA" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BB" + row.ToString()).Value = 0;
                wsSheet1.Cell("BB" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BC" + row.ToString()).Value = 0;
                wsSheet1.Cell("BC" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BD" + row.ToString()).Value = 0;
                wsSheet1.Cell("BD" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BE" + row.ToString()).Value = 0;
                wsSheet1.Cell("BE" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BF" + row.ToString()).Value = 0;
                wsSheet1.Cell("BF" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BG" + row.ToString()).Value = 0;
                wsSheet1.Cell("BG" + row.ToString()).DataType = XLDataType.Number;

              
                wsSheet1.Cell("BI" + row.ToString()).Value = 0;
                wsSheet1.Cell("BI" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BJ" + row.ToString()).Value = 0;
                wsSheet1.Cell("BJ" + row.ToString()).DataType = XLDataType.Number;

                wsSheet1.Cell("BK" + row.ToString()).Value = 0;
                wsSheet1.Cell("BK" + row.ToString()).DataType = XLDataType.Number;

             
                // tsuat starts as "0" and becomes the whole-number VAT percentage. It is read from
                // TSuat only when that text is non-empty, has "%" after its first character, and
                // does not contain "KHAC". For example, "8%" becomes "8". A lone "%" or text
                // without "%" leaves "0".
                string tsuat = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    tsuat = item.TSuat.Replace("%", "").Trim();
                    // Removing "%" from something like " %" leaves an empty string, which falls
                    // back to "0".
                    if (string.IsNullOrEmpty(tsuat))
                    {
                        tsuat = "0";
                    }
                }
                // Anything from the first "." or "," onward is dropped, so the rate is always an
                // integer. For example, "10.5" becomes "10".
                if (tsuat.Contains("."))
                {
                    tsuat = tsuat.Substring(0, tsuat.IndexOf("."));
                }
                if (tsuat.Contains(","))
                {
                    tsuat = tsuat.Substring(0, tsuat.IndexOf(","));
                }


                // If the text gave no rate but both Tien_Thue and Tien_Tthue are positive, the
                // rate is computed from the two amounts. For example, 80,000 on 1,000,000 gives 8.
                // Math.Round without a mode rounds midpoints to even, so 12.5 gives 12. An
                // explicit "0%" is also replaced this way when the amounts are positive.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && tsuat == "0")
                {
                    tsuat = (Math.Round((item.Tien_Thue * 100) / (item.Tien_Tthue), 0)).ToString();
                }
                // The computed number's ToString may carry a decimal part with either separator,
                // depending on culture. Both are cut off the same way as before.
                if (tsuat.Contains("."))
                {
                    tsuat = tsuat.Substring(0, tsuat.IndexOf("."));
                }
                if (tsuat.Contains(","))
                {
                    tsuat = tsuat.Substring(0, tsuat.IndexOf(","));
                }
                // The rate is written as a string into a cell typed as a number. The two-decimal
                // fallback does not apply here because BM uses whole-number patterns.
                try
                {
                    wsSheet1.Cell("BM" + row.ToString()).Value = tsuat;
                    wsSheet1.Cell("BM" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("BM" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("BM" + row.ToString()).Value = tsuat;
                    wsSheet1.Cell("BM" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("BM" + row.ToString()).DataType = XLDataType.Number;
                }

                // The VAT amount goes to BN unconverted, and BO holds it times Ty_Gia.
                try
                {
                    wsSheet1.Cell("BN" + row.ToString()).Value = item.Tien_Thue;
                    wsSheet1.Cell("BN" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("BN" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("BN" + row.ToString()).Value = item.Tien_Thue;
                    wsSheet1.Cell("BN" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("BN" + row.ToString()).DataType = XLDataType.Number;
                }

                try
                {
                    wsSheet1.Cell("BO" + row.ToString()).Value = item.Tien_Thue * item.Ty_Gia;
                    wsSheet1.Cell("BO" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    wsSheet1.Cell("BO" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    wsSheet1.Cell("BO" + row.ToString()).Value = item.Tien_Thue * item.Ty_Gia;
                    wsSheet1.Cell("BO" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    wsSheet1.Cell("BO" + row.ToString()).DataType = XLDataType.Number;
                }

                // The VAT account in BP is the same instance field for every row, regardless of
                // the invoice.
                wsSheet1.Cell("BP" + row.ToString()).Value = "'" + _sTk1331;
                wsSheet1.Cell("BP" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("BR" + row.ToString()).Value = item.Ngay_Hoa_Don;
                wsSheet1.Cell("BR" + row.ToString()).DataType = XLDataType.DateTime;

                wsSheet1.Cell("BS" + row.ToString()).Value = item.Ngay_Hoa_Don;
                wsSheet1.Cell("BS" + row.ToString()).DataType = XLDataType.DateTime;

             
                // Form number, series and invoice number go to BU, BV and BW as text.
                wsSheet1.Cell("BU" + row.ToString()).Value = "'" + item.Mau_So;
                wsSheet1.Cell("BU" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("BV" + row.ToString()).Value = "'" + item.So_Seri;
                wsSheet1.Cell("BV" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("BW" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                wsSheet1.Cell("BW" + row.ToString()).DataType = XLDataType.Text;

                // BY, BZ and CA always take the seller's code, name and tax code, whatever
                // sLoaiHDon is.
                wsSheet1.Cell("BY" + row.ToString()).Value = "'" + item.MNCCap;
                wsSheet1.Cell("BY" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("BZ" + row.ToString()).Value =  "'" + item.Ten_Nban;
                wsSheet1.Cell("BZ" + row.ToString()).DataType = XLDataType.Text;

                wsSheet1.Cell("CA" + row.ToString()).Value =  "'" +item.Mst_Nban;
                wsSheet1.Cell("CA" + row.ToString()).DataType = XLDataType.Text;
             
                // Advancing here makes row, after the loop, the first row below the data. That
                // value is returned as rowOut.
                row++;
            }

            // The out parameters are assigned only after every invoice is written. If an exception
            // escapes the loop, the method throws and returns none of them.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;

            // The returned sheet belongs to the caller's workbook. Nothing is saved here.
            return wsSheet1;
        }
    }

}
