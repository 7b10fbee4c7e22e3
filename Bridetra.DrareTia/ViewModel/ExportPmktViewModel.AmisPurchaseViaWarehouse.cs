/*
 * Fills the existing "Amis" sheet of a ClosedXML workbook with a purchase-import layout. It writes
 * a bold, centred header row of 61 columns (A through BI) at row 8, then one row per invoice from
 * row 9 on, in invoice-date order. When sLoaiHDon is "V", the party columns are filled from the
 * seller-side invoice fields; otherwise they come from the buyer-side fields. Account columns come
 * from the class fields _sTk331, _sTk111 and _sTk1331, which this method reads but never sets. The
 * sheet is returned, and out parameters report the column span, the header row and the row after
 * the last invoice, so the caller can style or read back the block.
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

        /// <summary>
        /// The workbook must already contain a sheet named "Amis", because ClosedXML's
        /// Worksheet(name) throws when no sheet has that name. ListData must not be null, since it
        /// is copied into a new collection. sLoaiHDon is only dereferenced inside the loop, so a
        /// null value matters only when there is at least one invoice. Each invoice yields exactly
        /// one sheet row and no grouping is done.
        /// </summary>
        public IXLWorksheet GetWb_Amis_MuaHang_Quakho0(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Bridetra.DrareTia.DTO.Invoice> ListData, string sLoaiHDon)
        {
            IXLWorksheet ws = workbook.Worksheet("Amis");

            // These two letters bound every row written here, A to BI. They are used both for the
            // header styling range and for the values handed back through the out parameters.
            string colStartName = "A";
            string colFinishName = "BI";

            // The header goes on row 8 and data starts on the row below it. This method does not
            // touch rows 1 to 7.
            int rowDetail = 8;
            int row = rowDetail;
            ws.Cell("A" + row).Value = "Hình thức mua hàng";
            ws.Cell("B" + row).Value = "Phương thức thanh toán";
            ws.Cell("C" + row).Value = "Nhận kèm hóa đơn";
            ws.Cell("D" + row).Value = "Ngày hạch toán (*)";
            ws.Cell("E" + row).Value = "Ngày chứng từ (*)";
            ws.Cell("F" + row).Value = "Số phiếu nhập (*)";
            ws.Cell("G" + row).Value = "Số chứng từ ghi nợ/Số chứng từ thanh toán";
            ws.Cell("H" + row).Value = "Mẫu số HĐ";
            ws.Cell("I" + row).Value = "Ký hiệu HĐ";
            ws.Cell("J" + row).Value = "Số hóa đơn";
            ws.Cell("K" + row).Value = "Ngày hóa đơn";
            ws.Cell("L" + row).Value = "Số tài khoản chi";
            ws.Cell("M" + row).Value = "Tên ngân hàng chi";
            ws.Cell("N" + row).Value = "Mã nhà cung cấp";
            ws.Cell("O" + row).Value = "Tên nhà cung cấp";
            ws.Cell("P" + row).Value = "Địa chỉ";
            ws.Cell("Q" + row).Value = "Mã số thuế";
            ws.Cell("R" + row).Value = "Người giao hàng";
            ws.Cell("S" + row).Value = "Diễn giải";
            ws.Cell("T" + row).Value = "Số tài khoản nhận";
            ws.Cell("U" + row).Value = "Tên ngân hàng nhận";
            ws.Cell("V" + row).Value = "Lý do chi/nội dung thanh toán";
            ws.Cell("W" + row).Value = "Mã nhân viên mua hàng";
            ws.Cell("X" + row).Value = "Số lượng chứng từ kèm theo";
            ws.Cell("Y" + row).Value = "Hạn thanh toán";
            ws.Cell("Z" + row).Value = "Loại tiền";
            ws.Cell("AA" + row).Value = "Tỷ giá";
            ws.Cell("AB" + row).Value = "Mã hàng (*)";
            ws.Cell("AC" + row).Value = "Tên hàng";
            ws.Cell("AD" + row).Value = "Là dòng ghi chú";
            ws.Cell("AE" + row).Value = "Mã kho";
            ws.Cell("AF" + row).Value = "Hàng hóa giữ hộ/bán hộ";
            ws.Cell("AG" + row).Value = "TK kho/TK chi phí (*)";
            ws.Cell("AH" + row).Value = "TK công nợ/TK tiền (*)";
            ws.Cell("AI" + row).Value = "ĐVT";
            ws.Cell("AJ" + row).Value = "Số lượng";
            ws.Cell("AK" + row).Value = "Đơn giá";
            ws.Cell("AL" + row).Value = "Thành tiền";
            ws.Cell("AM" + row).Value = "Thành tiền quy đổi";
            ws.Cell("AN" + row).Value = "Tỷ lệ CK (%)";
            ws.Cell("AO" + row).Value = "Tiền chiết khấu";
            ws.Cell("AP" + row).Value = "Tiền chiết khấu quy đổi";
            ws.Cell("AQ" + row).Value = "% thuế GTGT";
            ws.Cell("AR" + row).Value = "% thuế suất KHAC";
            ws.Cell("AS" + row).Value = "Tiền thuế GTGT";
            ws.Cell("AT" + row).Value = "Tiền thuế GTGT quy đổi";
            ws.Cell("AU" + row).Value = "TK thuế GTGT";
            ws.Cell("AV" + row).Value = "Phí hàng về kho/Chi phí mua hàng";
            ws.Cell("AW" + row).Value = "Nhóm HHDV mua vào";
            ws.Cell("AX" + row).Value = "Số Lệnh sản xuất";
            ws.Cell("AY" + row).Value = "Mã khoản mục chi phí";
            ws.Cell("AZ" + row).Value = "Mã đơn vị";
            ws.Cell("BA" + row).Value = "Mã đối tượng THCP";
            ws.Cell("BB" + row).Value = "Mã công trình";
            ws.Cell("BC" + row).Value = "Số đơn đặt hàng";
            ws.Cell("BD" + row).Value = "Số đơn mua hàng";
            ws.Cell("BE" + row).Value = "Số hợp đồng mua";
            ws.Cell("BF" + row).Value = "Số hợp đồng bán";
            ws.Cell("BG" + row).Value = "Mã thống kê";
            ws.Cell("BH" + row).Value = "Số khế ước vay";
            ws.Cell("BI" + row).Value = "CP không hợp lý";
            // Bold and centre alignment are applied only to the header row range, for example
            // "A8:BI8". Data rows keep whatever styling the template sheet already has, apart from
            // the number formats set below.
            ws.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
            ws.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Only column A's width is changed here, and every other column keeps its existing
            // width.
            ws.Columns(colStartName).Width = 2;
            row += 1;

            // The input is copied before sorting, so the caller's collection keeps its order.
            // OrderBy is stable, so invoices with the same Ngay_Hoa_Don keep their original
            // relative order.
            ObservableCollection<Invoice> ListDataOrder = new ObservableCollection<Invoice>(ListData);
            ListDataOrder = new ObservableCollection<Invoice>(ListDataOrder.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (Invoice invoice in ListDataOrder)
            {
                // The purchase type, payment and invoice-receipt columns are constants, so every
                // exported row is labelled the same way whatever the invoice contains.
                ws.Cell("A" + row).Value = "Mua hàng trong nước nhập kho";
                ws.Cell("A" + row).DataType = XLDataType.Text;

                // Columns with no source data receive a lone apostrophe string typed as text
                // instead of being left empty. The same pattern repeats for many columns below.
                ws.Cell("B" + row).Value = "'";
                ws.Cell("B" + row).DataType = XLDataType.Text;

                ws.Cell("C" + row).Value = "Nhận kèm hóa đơn";
                ws.Cell("C" + row).DataType = XLDataType.Text;

                // The invoice date fills three columns, the posting date (D), the voucher date (E)
                // and the invoice date (K), all typed as DateTime.
                ws.Cell("D" + row).Value = invoice.Ngay_Hoa_Don;
                ws.Cell("D" + row).DataType = XLDataType.DateTime;

                ws.Cell("E" + row).Value = invoice.Ngay_Hoa_Don;
                ws.Cell("E" + row).DataType = XLDataType.DateTime;

                // The invoice number goes into both the receipt-number column (F) and the
                // invoice-number column (J). It is prefixed with an apostrophe and typed as text
                // so it stays a string rather than a number.
                ws.Cell("F" + row).Value = "'" + invoice.So_Hoa_Don;
                ws.Cell("F" + row).DataType = XLDataType.Text;

                ws.Cell("G" + row).Value = "'";
                ws.Cell("G" + row).DataType = XLDataType.Text;

                ws.Cell("H" + row).Value = invoice.Mau_So;
                ws.Cell("H" + row).DataType = XLDataType.Text;

                ws.Cell("I" + row).Value = invoice.So_Seri;
                ws.Cell("I" + row).DataType = XLDataType.Text;

                ws.Cell("J" + row).Value = "'" + invoice.So_Hoa_Don;
                ws.Cell("J" + row).DataType = XLDataType.Text;

                ws.Cell("K" + row).Value = invoice.Ngay_Hoa_Don;
                ws.Cell("K" + row).DataType = XLDataType.DateTime;

                ws.Cell("L" + row).Value = "'";
                ws.Cell("L" + row).DataType = XLDataType.Text;

                ws.Cell("M" + row).Value = "'";
                ws.Cell("M" + row).DataType = XLDataType.Text;

                // The party code depends on sLoaiHDon. With "V" it is invoice.MNCCap, and with any
                // other value, including "v" since Equals is case-sensitive, it is invoice.MKHang.
                ws.Cell("N" + row).Value = "'" + (sLoaiHDon.Equals("V") ? invoice.MNCCap : invoice.MKHang);
                ws.Cell("N" + row).DataType = XLDataType.Text;
                // The buyer name falls back from Ten_Nmua to Ong_Ba_Mua when Ten_Nmua is null or
                // empty. If evaluating that throws, the empty catch leaves the name as "". The
                // result is only written when sLoaiHDon is not "V".
                string sTencuahang = "";
                try
                {
                    sTencuahang = string.IsNullOrEmpty(invoice.Ten_Nmua) ? invoice.Ong_Ba_Mua : invoice.Ten_Nmua;
                }
                catch
                {
                }
                ws.Cell("O" + row).Value = "'" + (sLoaiHDon.Equals("V") ? invoice.Ten_Nban : sTencuahang);
                ws.Cell("O" + row).DataType = XLDataType.Text;

                ws.Cell("P" + row).Value = "'" + (sLoaiHDon.Equals("V") ? invoice.Dchi_Nban : invoice.Dchi_Nmua);
                ws.Cell("P" + row).DataType = XLDataType.Text;

                ws.Cell("Q" + row).Value = "'" + (sLoaiHDon.Equals("V") ? invoice.Mst_Nban : invoice.Mst_Nmua);
                ws.Cell("Q" + row).DataType = XLDataType.Text;

                ws.Cell("R" + row).Value = "'";
                ws.Cell("R" + row).DataType = XLDataType.Text;

                // The description column takes the prebuilt info text for the seller or buyer
                // side, chosen by the same "V" test as the party columns.
                ws.Cell("S" + row).Value = "'" + (sLoaiHDon.Equals("V") ? invoice.InfoInvoiceBan : invoice.InfoInvoiceMua);
                ws.Cell("S" + row).DataType = XLDataType.Text;

                ws.Cell("T" + row).Value = "'";
                ws.Cell("T" + row).DataType = XLDataType.Text;

                ws.Cell("U" + row).Value = "'";
                ws.Cell("U" + row).DataType = XLDataType.Text;

                ws.Cell("V" + row).Value = "'";
                ws.Cell("V" + row).DataType = XLDataType.Text;

                ws.Cell("W" + row).Value = "'";
                ws.Cell("W" + row).DataType = XLDataType.Text;

                ws.Cell("X" + row).Value = "'";
                ws.Cell("X" + row).DataType = XLDataType.Text;

                ws.Cell("Y" + row).Value = "'";
                ws.Cell("Y" + row).DataType = XLDataType.Text;

                ws.Cell("Z" + row).Value = "'" + invoice.Ma_Tte;
                ws.Cell("Z" + row).DataType = XLDataType.Text;

                // Each numeric cell uses the same pattern. The try block writes the value with a
                // format that has "," as the thousands separator and "." as the decimal separator.
                // If any step throws, the catch writes the same value again with those two
                // separators swapped.
                try
                {
                    ws.Cell("AA" + row).Value = invoice.Ty_Gia;
                    ws.Cell("AA" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AA" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AA" + row).Value = invoice.Ty_Gia;
                    ws.Cell("AA" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AA" + row).DataType = XLDataType.Number;
                }

                ws.Cell("AB" + row).Value = "'" + invoice.MHHDVu;
                ws.Cell("AB" + row).DataType = XLDataType.Text;

                ws.Cell("AC" + row).Value = "'" + invoice.THHDVu;
                ws.Cell("AC" + row).DataType = XLDataType.Text;

                ws.Cell("AD" + row).Value = "'";
                ws.Cell("AD" + row).DataType = XLDataType.Text;

                ws.Cell("AE" + row).Value = "'";
                ws.Cell("AE" + row).DataType = XLDataType.Text;

                ws.Cell("AF" + row).Value = "'";
                ws.Cell("AF" + row).DataType = XLDataType.Text;

                ws.Cell("AG" + row).Value = "'" + invoice.TkVt;
                ws.Cell("AG" + row).DataType = XLDataType.Text;

                // The payable/cash account is chosen by invoice total. A Tong_Tien of 25,000,000
                // is above 20,000,000 and takes _sTk331, while exactly 20,000,000 or less takes
                // _sTk111.
                ws.Cell("AH" + row).Value = "'" + (invoice.Tong_Tien > 20000000 ? _sTk331 : _sTk111);
                ws.Cell("AH" + row).DataType = XLDataType.Text;

                ws.Cell("AI" + row).Value = "'" + invoice.DVTinh;
                ws.Cell("AI" + row).DataType = XLDataType.Text;

                try
                {
                    // Quantity and unit price are formatted with two decimals, while the amount
                    // columns from AL on are formatted with none.
                    ws.Cell("AJ" + row).Value = invoice.SLuong;
                    ws.Cell("AJ" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AJ" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AJ" + row).Value = invoice.SLuong;
                    ws.Cell("AJ" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AJ" + row).DataType = XLDataType.Number;
                }

                try
                {
                    ws.Cell("AK" + row).Value = invoice.DGia;
                    ws.Cell("AK" + row).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell("AK" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AK" + row).Value = invoice.DGia;
                    ws.Cell("AK" + row).Style.NumberFormat.Format = "#.##0,00";
                    ws.Cell("AK" + row).DataType = XLDataType.Number;
                }
                try
                {
                    ws.Cell("AL" + row).Value = invoice.ThTien;
                    ws.Cell("AL" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AL" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AL" + row).Value = invoice.ThTien;
                    ws.Cell("AL" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AL" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // The converted amount is the line amount times the exchange rate. For
                    // example, ThTien 100 with Ty_Gia 25,000 gives 2,500,000, and with Ty_Gia 1 it
                    // equals ThTien.
                    ws.Cell("AM" + row).Value = invoice.ThTien * invoice.Ty_Gia;
                    ws.Cell("AM" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AM" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AM" + row).Value = invoice.ThTien * invoice.Ty_Gia;
                    ws.Cell("AM" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AM" + row).DataType = XLDataType.Number;
                }

                try
                {
                    // The discount rate column is always 0. Only the discount amount (AO) and its
                    // converted value (AP) carry invoice data.
                    ws.Cell("AN" + row).Value = 0;
                    ws.Cell("AN" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AN" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AN" + row).Value = 0;
                    ws.Cell("AN" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AN" + row).DataType = XLDataType.Number;
                }

                try
                {
                    ws.Cell("AO" + row).Value = invoice.Tien_Ckkm;
                    ws.Cell("AO" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AO" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AO" + row).Value = invoice.Tien_Ckkm;
                    ws.Cell("AO" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AO" + row).DataType = XLDataType.Number;
                }

                try
                {
                    // The converted discount is Tien_Ckkm times Ty_Gia, following the same rule as
                    // the converted line amount.
                    ws.Cell("AP" + row).Value = invoice.Tien_Ckkm * invoice.Ty_Gia;
                    ws.Cell("AP" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AP" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AP" + row).Value = invoice.Tien_Ckkm * invoice.Ty_Gia;
                    ws.Cell("AP" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AP" + row).DataType = XLDataType.Number;
                }
                // The VAT rate starts as "0" and is replaced from TSuat only when TSuat is
                // non-empty, has a "%" after its first character, and contains no "KHAC". So "10%"
                // becomes "10", a bare "%" stays "0", and "KHAC:5%" stays "0". If stripping the
                // "%" leaves nothing, the rate falls back to "0".
                string sTSuat = "0";

                if (!string.IsNullOrEmpty(invoice.TSuat) && invoice.TSuat.IndexOf("%") > 0 && invoice.TSuat.IndexOf("KHAC") < 0)
                {
                    sTSuat = invoice.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sTSuat))
                    {
                        sTSuat = "0";
                    }
                }
                // Any fractional part is cut off at the first "." or ",", not rounded. For
                // example, "8.5" becomes "8" and "5,26" becomes "5".
                if (sTSuat.Contains("."))
                {
                    sTSuat = sTSuat.Substring(0, sTSuat.IndexOf("."));
                }
                if (sTSuat.Contains(","))
                {
                    sTSuat = sTSuat.Substring(0, sTSuat.IndexOf(","));
                }
                // When no usable rate was found but both tax and taxable amounts are positive, the
                // rate is derived from them. For example, Tien_Thue 80,000 over Tien_Tthue
                // 1,000,000 gives 8. Math.Round with no mode rounds halves to even, so 12.5
                // becomes 12 and 13.5 becomes 14.
                if (invoice.Tien_Thue > 0 && invoice.Tien_Tthue > 0 && sTSuat == "0")
                {
                    sTSuat = Math.Round((invoice.Tien_Thue * 100) / invoice.Tien_Tthue, 0).ToString();
                }

                try
                {
                    // The rate is written as the string built above, and the cell is then given a
                    // Number data type and an integer format.
                    ws.Cell("AQ" + row).Value = sTSuat;
                    ws.Cell("AQ" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AQ" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AQ" + row).Value = sTSuat;
                    ws.Cell("AQ" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AQ" + row).DataType = XLDataType.Number;
                }

                try
                {
                    // The "other" tax rate column is always 0, regardless of TSuat, including when
                    // TSuat contained "KHAC".
                    ws.Cell("AR" + row).Value = 0;
                    ws.Cell("AR" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AR" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AR" + row).Value = 0;
                    ws.Cell("AR" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AR" + row).DataType = XLDataType.Number;
                }

                try
                {
                    ws.Cell("AS" + row).Value = invoice.Tien_Thue;
                    ws.Cell("AS" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AS" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AS" + row).Value = invoice.Tien_Thue;
                    ws.Cell("AS" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AS" + row).DataType = XLDataType.Number;
                }

                try
                {
                    // The converted VAT amount is Tien_Thue times Ty_Gia, using the same rule as
                    // the other converted columns.
                    ws.Cell("AT" + row).Value = invoice.Tien_Thue * invoice.Ty_Gia;
                    ws.Cell("AT" + row).Style.NumberFormat.Format = "#,##0";
                    ws.Cell("AT" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    ws.Cell("AT" + row).Value = invoice.Tien_Thue * invoice.Ty_Gia;
                    ws.Cell("AT" + row).Style.NumberFormat.Format = "#.##0";
                    ws.Cell("AT" + row).DataType = XLDataType.Number;
                }

                // The VAT account is the same class-level value for every row.
                ws.Cell("AU" + row).Value = "'" + _sTk1331;
                ws.Cell("AU" + row).DataType = XLDataType.Text;

                // The purchase-cost column is always 0, and the purchased goods group column (AW)
                // is always 1, both written as numbers.
                ws.Cell("AV" + row).Value = 0;
                ws.Cell("AV" + row).Style.NumberFormat.Format = "#,##0";
                ws.Cell("AV" + row).DataType = XLDataType.Number;

                ws.Cell("AW" + row).Value = 1;
                ws.Cell("AW" + row).Style.NumberFormat.Format = "#,##0";
                ws.Cell("AW" + row).DataType = XLDataType.Number;

                ws.Cell("AX" + row).Value = "'";
                ws.Cell("AX" + row).DataType = XLDataType.Text;

                ws.Cell("AY" + row).Value = "'";
                ws.Cell("AY" + row).DataType = XLDataType.Text;

                ws.Cell("AZ" + row).Value = "'";
                ws.Cell("AZ" + row).DataType = XLDataType.Text;

                ws.Cell("BA" + row).Value = "'";
                ws.Cell("BA" + row).DataType = XLDataType.Text;

                ws.Cell("BB" + row).Value = "'";
                ws.Cell("BB" + row).DataType = XLDataType.Text;

                ws.Cell("BC" + row).Value = "'";
                ws.Cell("BC" + row).DataType = XLDataType.Text;

                ws.Cell("BD" + row).Value = "'";
                ws.Cell("BD" + row).DataType = XLDataType.Text;

                ws.Cell("BE" + row).Value = "'";
                ws.Cell("BE" + row).DataType = XLDataType.Text;

                ws.Cell("BF" + row).Value = "'";
                ws.Cell("BF" + row).DataType = XLDataType.Text;

                ws.Cell("BG" + row).Value = "'";
                ws.Cell("BG" + row).DataType = XLDataType.Text;

                ws.Cell("BH" + row).Value = "'";
                ws.Cell("BH" + row).DataType = XLDataType.Text;

                // The non-deductible cost flag is always the text "Không" for every row.
                ws.Cell("BI" + row).Value = "Không";
                ws.Cell("BI" + row).DataType = XLDataType.Text;

                // The row advances once per invoice, so after n invoices it stands at 9 + n.
                row += 1;
            }
            // rowOut is one past the last data row, not the last row itself. With no invoices it
            // equals 9, which is rowDetail + 1, because the header advance has already happened.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;
            return ws;
        }
    }
}
