/*
 * Builds a ClosedXML workbook with a single "Misa" sheet that lays out invoice data as rows of an
 * accounting import table. GetWb_Misa creates the workbook and adds the sheet, then picks one
 * layout builder by SelectedLoaiBkCt.Id. The chosen builder writes a header row and one data row
 * per invoice. It reports its first and last column, header row and next free row through out
 * parameters, and GetWb_Misa uses them to draw borders and size columns. The builder shown, used
 * for Id "1", writes 41 columns from A to AO and looks the sheet up by name, so the sheet must be
 * added before it is called.
 */
using ClosedXML.Excel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Writes headers in row 1 and one row per item from row 2, then returns "A", "AO", 1 and
        /// the row after the last item through the outs; for 3 items rowOut is 5. An sLoaiHDon of
        /// exactly "V" selects seller-side fields; any other value selects buyer-side ones, and a
        /// null sLoaiHDon throws on the first Equals call.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaDichVu1(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The sheet is only fetched here, not created, so GetWb_Misa's AddWorksheet("Misa")
            // has to run first.
            IXLWorksheet wb = workbook.Worksheet("Misa");

            // These bounds limit the header styling below and become the border and
            // AdjustToContents range in GetWb_Misa, so they must match the last header column
            // written.
            string colStartName = "A";
            string colFinishName = "AO";
            int rowDetail = 1;
            int row = rowDetail;

            wb.Cell("A" + row).Value = "Hiển thị trên sổ";
            wb.Cell("B" + row).Value = "Phương thức thanh toán";
            wb.Cell("C" + row).Value = "Nhận kèm hóa đơn";
            wb.Cell("D" + row).Value = "Là CP mua hàng";
            wb.Cell("E" + row).Value = "Ngày hạch toán (*)";
            wb.Cell("F" + row).Value = "Ngày chứng từ (*)";
            wb.Cell("G" + row).Value = "Số chứng từ (*)";
            wb.Cell("H" + row).Value = "Mã nhà cung cấp";
            wb.Cell("I" + row).Value = "Tên nhà cung cấp";
            wb.Cell("J" + row).Value = "Địa chỉ";
            wb.Cell("K" + row).Value = "Diễn giải/Lý do chi/Nội dung thanh toán"; // Detail
            wb.Cell("L" + row).Value = "NV mua hàng";
            wb.Cell("M" + row).Value = "Loại tiền";
            wb.Cell("N" + row).Value = "Tỷ giá";
            wb.Cell("O" + row).Value = "Mã dịch vụ (*)";
            wb.Cell("P" + row).Value = "Tên dịch vụ";
            wb.Cell("Q" + row).Value = "TK chi phí/TK kho (*)"; // CPbh/561/5632
            wb.Cell("R" + row).Value = "TK công nợ/TK tiền (*)"; // 111/331
            wb.Cell("S" + row).Value = "Đối tượng";
            wb.Cell("T" + row).Value = "ĐVT";
            wb.Cell("U" + row).Value = "Số lượng";
            wb.Cell("V" + row).Value = "Đơn giá";
            wb.Cell("W" + row).Value = "Thành tiền";
            wb.Cell("X" + row).Value = "Thành tiền quy đổi";
            wb.Cell("Y" + row).Value = "Tỷ lệ CK";
            wb.Cell("Z" + row).Value = "Tiền chiết khấu";
            wb.Cell("AA" + row).Value = "Tiền chiết khấu quy đổi";
            wb.Cell("AB" + row).Value = "% thuế GTGT";
            wb.Cell("AC" + row).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
            wb.Cell("AD" + row).Value = "Tiền thuế GTGT";
            wb.Cell("AE" + row).Value = "Tiền thuế GTGT quy đổi";
            wb.Cell("AF" + row).Value = "TK thuế GTGT";
            wb.Cell("AG" + row).Value = "Mẫu số HĐ"; // PMH
            wb.Cell("AH" + row).Value = "Ký hiệu HĐ"; // NN/21E
            wb.Cell("AI" + row).Value = "Số hóa đơn";
            wb.Cell("AJ" + row).Value = "Ngày hóa đơn";
            wb.Cell("AK" + row).Value = "Nhóm HHDV mua vào";
            wb.Cell("AL" + row).Value = "Mã NCC";
            wb.Cell("AM" + row).Value = "Tên NCC";
            wb.Cell("AN" + row).Value = "Mã số thuế NCC";
            wb.Cell("AO" + row).Value = "Địa chỉ NCC";

            // Bold and centring are applied only to the header row, not to the data rows.
            wb.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            wb.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // GetWb_Misa later runs AdjustToContents over A..AO, which recomputes this width.
            wb.Columns($"{colStartName}").Width = 2;
            row++;
            // Sorting a copy leaves the caller's collection order unchanged; OrderBy is a stable
            // sort, so items with equal Ngay_Hoa_Don keep their input order.
            var ListDataClone = new ObservableCollection<Invoice>(ListData);
            ListDataClone = new ObservableCollection<Invoice>(ListDataClone.OrderBy(x => x.Ngay_Hoa_Don));

            // Each item produces exactly one row, and row advances once at the end of the body.
            foreach (var item in ListDataClone)
            {
                //Info
                wb.Cell("A" + row).Value = "'";
                // Columns A–D, and later J, L, S and AK–AO, receive only a lone apostrophe string
                // typed as Text.
                wb.Cell("A" + row).DataType = XLDataType.Text;
                wb.Cell("B" + row).Value = "'";
                wb.Cell("B" + row).DataType = XLDataType.Text;
                wb.Cell("C" + row).Value = "'";
                wb.Cell("C" + row).DataType = XLDataType.Text;
                wb.Cell("D" + row).Value = "'";
                wb.Cell("D" + row).DataType = XLDataType.Text;
                // Ngay_Hoa_Don fills the posting date (E), document date (F) and invoice date (AJ)
                // alike.
                wb.Cell("E" + row).Value = item.Ngay_Hoa_Don;
                wb.Cell("E" + row).DataType = XLDataType.DateTime;
                wb.Cell("F" + row).Value = item.Ngay_Hoa_Don;
                wb.Cell("F" + row).DataType = XLDataType.DateTime;
                // Text columns put an apostrophe before the value and set DataType to Text, so
                // codes that look numeric, such as invoice numbers, are not stored as numbers.
                wb.Cell("G" + row).Value = $"'{item.So_Hoa_Don}";
                wb.Cell("G" + row).DataType = XLDataType.Text;
                // "V" takes the supplier code MNCCap; every other type takes the customer code
                // MKHang.
                wb.Cell("H" + row).Value = $"'{(sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang)}"; // mã khách hàng
                wb.Cell("H" + row).DataType = XLDataType.Text;
                // Starts empty so the name is "" if reading the properties in the try throws,
                // because the catch swallows the exception.
                string _Ten_Nmua = "";
                try
                {
                    // Falls back to Ong_Ba_Mua when Ten_Nmua is null or empty.
                    _Ten_Nmua = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                }
                catch
                {
                }
                wb.Cell("I" + row).Value = $"'{(sLoaiHDon.Equals("V") ? item.Ten_Nban : _Ten_Nmua)}"; // khách hàng mua
                wb.Cell("I" + row).DataType = XLDataType.Text;
                wb.Cell("J" + row).Value = $"'";
                wb.Cell("J" + row).DataType = XLDataType.Text;
                // The description comes from InfoInvoiceBan for "V" and InfoInvoiceMua otherwise.
                wb.Cell("K" + row).Value = $"'{(sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua)}"; // Detail
                wb.Cell("K" + row).DataType = XLDataType.Text;
                wb.Cell("L" + row).Value = $"'"; // Nhân viên mua hàng
                wb.Cell("L" + row).DataType = XLDataType.Text;
                wb.Cell("M" + row).Value = $"'{item.Ma_Tte}";
                wb.Cell("M" + row).DataType = XLDataType.Text;
                wb.Cell("N" + row).Value = item.Ty_Gia;
                wb.Cell("N" + row).DataType = XLDataType.Number;
                try
                {
                    // Every numeric column uses this pattern: if setting the comma-grouped format
                    // throws, the dot-grouped format in the catch is set instead. Two-decimal
                    // formats are used for rate, quantity, price and tax rate; whole-number
                    // formats for money.
                    wb.Cell("N" + row).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb.Cell("N" + row).Style.NumberFormat.Format = "#.##0,00";
                }
                wb.Cell("O" + row).Value = $"'{item.MHHDVu}";
                wb.Cell("O" + row).DataType = XLDataType.Text;
                wb.Cell("P" + row).Value = $"'{item.THHDVu}";
                wb.Cell("P" + row).DataType = XLDataType.Text;
                wb.Cell("Q" + row).Value = $"'{item.TkVt}"; // 156,5112
                wb.Cell("Q" + row).DataType = XLDataType.Text;
                // Tong_Tien, not the row amount ThTien, picks the account: exactly 20,000,000
                // gives _sTk111, and 20,000,001 gives _sTk331.
                wb.Cell("R" + row).Value = $"'{(item.Tong_Tien > 20000000 ? _sTk331 : _sTk111)}"; //331, 111 < 20tr
                wb.Cell("R" + row).DataType = XLDataType.Text;
                wb.Cell("S" + row).Value = $"'";
                wb.Cell("S" + row).DataType = XLDataType.Text;

                //Amount
                wb.Cell("T" + row).Value = $"'{item.DVTinh}";
                wb.Cell("T" + row).DataType = XLDataType.Text;
                wb.Cell("U" + row).Value = item.SLuong;
                wb.Cell("U" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("U" + row).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb.Cell("U" + row).Style.NumberFormat.Format = "#.##0,00";
                }
                wb.Cell("V" + row).Value = item.DGia;
                wb.Cell("V" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("V" + row).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb.Cell("V" + row).Style.NumberFormat.Format = "#.##0,00";
                }
                wb.Cell("W" + row).Value = item.ThTien;
                wb.Cell("W" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("W" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("W" + row).Style.NumberFormat.Format = "#.##0";
                }
                // The converted amount is ThTien times Ty_Gia; 100 at rate 25,000 gives 2,500,000.
                wb.Cell("X" + row).Value = item.ThTien * item.Ty_Gia;
                wb.Cell("X" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("X" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("X" + row).Style.NumberFormat.Format = "#.##0";
                }
                // Discount rate is always the string "0" with Number type; the discount amount
                // itself comes from Tien_Ckkm.
                wb.Cell("Y" + row).Value = $"0";
                wb.Cell("Y" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("Y" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("Y" + row).Style.NumberFormat.Format = "#.##0";
                }
                wb.Cell("Z" + row).Value = item.Tien_Ckkm; // Tiền chiết khấu
                wb.Cell("Z" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("Z" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("Z" + row).Style.NumberFormat.Format = "#.##0";
                }
                // Converted discount uses the same multiplication by Ty_Gia as column X.
                wb.Cell("AA" + row).Value = item.Tien_Ckkm * item.Ty_Gia; // Tiền chiết khấu quy đổi
                wb.Cell("AA" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("AA" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("AA" + row).Style.NumberFormat.Format = "#.##0";
                }
                // The tax rate defaults to "0" and stays that way for a null or empty TSuat, one
                // without "%", one starting with "%", and any containing "KHAC".
                string sTS = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    // Removing "%" and trimming turns "10%" into "10"; a "%" with nothing before
                    // it would leave "", which is reset to "0".
                    sTS = item.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sTS))
                    {
                        sTS = "0";
                    }
                }
                // Anything from a decimal separator onward is dropped, so "8.5" becomes "8" and
                // "5,0" becomes "5". These two checks run on every value, not only parsed ones.
                if (sTS.Contains("."))
                {
                    sTS = sTS.Substring(0, sTS.IndexOf("."));
                }

                if (sTS.Contains(","))
                {
                    sTS = sTS.Substring(0, sTS.IndexOf(","));
                }
                // When no rate came from TSuat, or it parsed to "0", it is derived from the
                // amounts if both are positive: Tien_Thue 80,000 over Tien_Tthue 1,000,000 gives
                // 8. Math.Round with 0 digits rounds halves to even, so 2.5 becomes 2.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && sTS == "0")
                {
                    sTS = Math.Round((item.Tien_Thue * 100) / item.Tien_Tthue, 0).ToString();
                }
                // The rate is written as a string but typed as Number.
                wb.Cell("AB" + row).Value = $"{sTS}"; // Thuế suất
                wb.Cell("AB" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("AB" + row).Style.NumberFormat.Format = "#,##0.00";
                }
                catch
                {
                    wb.Cell("AB" + row).Style.NumberFormat.Format = "#.##0,00";
                }
                // The taxable-rate column for "KHAC" rates is always 0.
                wb.Cell("AC" + row).Value = 0;
                wb.Cell("AC" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("AC" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("AC" + row).Style.NumberFormat.Format = "#.##0";
                }
                // Tax amount and its converted form in AE follow the same pattern as columns W and
                // X.
                wb.Cell("AD" + row).Value = item.Tien_Thue; // Tiền thuế GTGT
                wb.Cell("AD" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("AD" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("AD" + row).Style.NumberFormat.Format = "#.##0";
                }
                wb.Cell("AE" + row).Value = item.Tien_Thue * item.Ty_Gia; // Tiền thuế GTGT quy đổi
                wb.Cell("AE" + row).DataType = XLDataType.Number;
                try
                {
                    wb.Cell("AE" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wb.Cell("AE" + row).Style.NumberFormat.Format = "#.##0";
                }
                // The VAT account is always _sTk1331, whatever the invoice type.
                wb.Cell("AF" + row).Value = $"'{_sTk1331}";
                wb.Cell("AF" + row).DataType = XLDataType.Text;
                // Form number and series are set without a DataType, unlike their neighbours, so
                // ClosedXML infers the type from the value.
                wb.Cell("AG" + row).Value = item.Mau_So;
                wb.Cell("AH" + row).Value = item.So_Seri;
                wb.Cell("AI" + row).Value = $"'{item.So_Hoa_Don}";
                wb.Cell("AI" + row).DataType = XLDataType.Text;
                wb.Cell("AJ" + row).Value = item.Ngay_Hoa_Don;
                wb.Cell("AJ" + row).DataType = XLDataType.DateTime;
                wb.Cell("AK" + row).Value = $"'";
                wb.Cell("AK" + row).DataType = XLDataType.Text;
                wb.Cell("AL" + row).Value = $"'";
                wb.Cell("AL" + row).DataType = XLDataType.Text;
                wb.Cell("AM" + row).Value = $"'";
                wb.Cell("AM" + row).DataType = XLDataType.Text;
                wb.Cell("AN" + row).Value = $"'";
                wb.Cell("AN" + row).DataType = XLDataType.Text;
                wb.Cell("AO" + row).Value = $"'";
                wb.Cell("AO" + row).DataType = XLDataType.Text;
                row++;
            }

            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            // rowOut is one past the last data row. GetWb_Misa uses it as the inclusive bottom of
            // the border range, so the bordered block ends one row below the data.
            rowOut = row;
            return wb;
        }

        /// <summary>
        /// Export Excel
        /// </summary>
        /// <returns></returns>
        public XLWorkbook GetWb_Misa(ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // The workbook is created outside the try so it is returned even when building fails
            // part way.
            XLWorkbook workbook = null;
            workbook = new XLWorkbook();
            try
            {
                // Adds the sheet that every builder fetches by name.
                workbook.AddWorksheet("Misa");
                IXLWorksheet wb = workbook.Worksheet("Misa");
                // These defaults stay in place when Id matches none of "0"–"6", leaving only A1:A1
                // to be bordered and sized.
                string colStartName = "A";
                string colFinishName = "A";
                int rowDetail=1;
                int row = rowDetail;
                // Ids are compared as strings. "0"–"4" form an else-if chain and "5" and "6" are
                // separate ifs, but because the values differ at most one builder runs. A null
                // SelectedLoaiBkCt throws and is caught below.
                if (SelectedLoaiBkCt.Id.Equals("0"))
                {
                    // Each builder overwrites the sheet reference and all four bounds that the
                    // border step below relies on.
                    wb = GetWb_Misa_MuaGiamGia0(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("1"))
                {
                    wb = GetWb_Misa_MuaDichVu1(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("2"))
                {
                    wb = GetWb_Misa_MuaHang_KhongQuakho2(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("3"))
                {
                    wb = GetWb_Misa_MuaHangNhieuHd_KhongQuakho3(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                else if (SelectedLoaiBkCt.Id.Equals("4"))
                {
                    wb = GetWb_Misa_MuaHang_Quakho4(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("5"))
                {
                    wb = GetWb_Misa_MuaHangNhieuHd_Quakho5(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }
                if (SelectedLoaiBkCt.Id.Equals("6"))//24/3/2025
                {
                    wb = GetWb_Misa_BanHang(out colStartName, out colFinishName, out rowDetail, out row, workbook, ListData, sLoaiHDon);
                }



                // With Id "1" and 3 items the bordered range is A1:AO5, covering headers, data and
                // the row after the data.
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // Inner cell borders are dotted while the outer edge is thin.
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.RightBorder = XLBorderStyleValues.Thin;
                wb.Range($"{colStartName}{rowDetail}:{colFinishName}{row}").Style.Border.TopBorder = XLBorderStyleValues.Thin;
                // Sizes every column between the bounds to fit its content after all values are
                // written.
                wb.Columns($"{colStartName}", $"{colFinishName}").AdjustToContents();
            }
            catch (Exception ex)
            {
                // Any failure from dispatch, builders or styling is shown in full in a WPF message
                // box instead of being rethrown, and the caller still receives the workbook.
                System.Windows.MessageBox.Show(ex.ToString());
            }
            // The caller cannot tell a partly built workbook from a complete one, because both are
            // returned the same way.
            return workbook;
        }
    }
}
