/*
 * Fills the existing "Misa" worksheet of a ClosedXML workbook with a purchase-import layout: a
 * bold, centred header row of 44 columns (A through AR), then one data row per invoice line,
 * ordered by invoice date. The invoice-type flag sLoaiHDon picks whether supplier code, name and
 * description come from the seller-side fields ("V") or the buyer-side fields (any other value).
 * Some columns come straight from the Invoice, some are derived (converted amounts, VAT percent,
 * payable or cash account), and the rest are fixed zeros or apostrophe placeholders. Account codes
 * come from the class fields _sTk331, _sTk111 and _sTk1331. The method returns the sheet, plus the
 * column span, the header row and the next free row through out parameters.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using Newtonsoft.Json;
using PuppeteerSharp;
using SAPBusinessObjects.WPF.Viewer;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.Serialization;
using Image = System.Drawing.Image;
using Invoice = Bridetra.DrareTia.DTO.Invoice;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using DataTable = System.Data.DataTable;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Media.Effects;
using System.IO.Compression;
using System.Printing;
using Path = System.IO.Path;
using ClosedXML.Attributes;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        #region function

        /// <summary>
        /// Looks up the sheet by name, so the workbook must already hold a sheet called "Misa";
        /// ClosedXML's Worksheet(name) throws if none exists. Outputs are colStartNameOut "A",
        /// colFinishNameOut "AR", rowDetailOut 1, and rowOut one past the last written row. For
        /// example, 3 invoices fill rows 2 to 4 and give rowOut 5, while an empty list gives rowOut
        /// 2. sLoaiHDon must not be null, since it is compared with Equals on every row.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaHang_KhongQuakho2(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            // Declared outside the try so it can be returned after the block; the catch always
            // rethrows, so it is never returned unassigned.
            IXLWorksheet wsExcel;
            try
            {
                wsExcel = workbook.Worksheet("Misa");
                // These two letters bound the header styling range and are handed back to the
                // caller, so they must change together with any column added or removed from the
                // layout.
                string colStartName = "A";
                string colFinishName = "AR";

                // The header sits on row 1; row then walks down one line per invoice, starting at
                // 2.
                int rowDetail = 1;
                int row = rowDetail;
                // Header text and column letters are paired by hand, so inserting a column means
                // shifting every later letter both here and in the data loop.
                wsExcel.Cell("A" + row).Value = "Hiển thị trên sổ";
                wsExcel.Cell("B" + row).Value = "Hình thức mua hàng";
                wsExcel.Cell("C" + row).Value = "Phương thức thanh toán";
                wsExcel.Cell("D" + row).Value = "Nhận kèm hóa đơn";
                wsExcel.Cell("E" + row).Value = "Ngày hạch toán (*)";
                wsExcel.Cell("F" + row).Value = "Ngày chứng từ (*)";
                wsExcel.Cell("G" + row).Value = "Số chứng từ (*)";
                wsExcel.Cell("H" + row).Value = "Mẫu số HĐ";
                wsExcel.Cell("I" + row).Value = "Ký hiệu HĐ";
                wsExcel.Cell("J" + row).Value = "Số hóa đơn";
                wsExcel.Cell("K" + row).Value = "Ngày hóa đơn";
                wsExcel.Cell("L" + row).Value = "Mã nhà cung cấp";
                wsExcel.Cell("M" + row).Value = "Tên nhà cung cấp";
                wsExcel.Cell("N" + row).Value = "Diễn giải";
                wsExcel.Cell("O" + row).Value = "NV mua hàng";
                wsExcel.Cell("P" + row).Value = "Loại tiền";
                wsExcel.Cell("Q" + row).Value = "Tỷ giá";
                wsExcel.Cell("R" + row).Value = "Mã hàng (*)";
                wsExcel.Cell("S" + row).Value = "Tên hàng";
                wsExcel.Cell("T" + row).Value = "TK chi phí (*)";
                wsExcel.Cell("U" + row).Value = "TK công nợ/TK tiền (*)";
                wsExcel.Cell("V" + row).Value = "ĐVT";
                wsExcel.Cell("W" + row).Value = "Số lượng";
                wsExcel.Cell("X" + row).Value = "Đơn giá";
                wsExcel.Cell("Y" + row).Value = "Thành tiền";
                wsExcel.Cell("Z" + row).Value = "Thành tiền quy đổi";
                wsExcel.Cell("AA" + row).Value = "Tỷ lệ CK";
                wsExcel.Cell("AB" + row).Value = "Tiền chiết khấu";
                wsExcel.Cell("AC" + row).Value = "Tiền chiết khấu quy đổi";
                wsExcel.Cell("AD" + row).Value = "Chi phí mua hàng";
                wsExcel.Cell("AE" + row).Value = "% thuế GTGT";
                wsExcel.Cell("AF" + row).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
                wsExcel.Cell("AG" + row).Value = "Tiền thuế GTGT";
                wsExcel.Cell("AH" + row).Value = "Tiền thuế GTGT quy đổi";
                wsExcel.Cell("AI" + row).Value = "TKĐƯ thuế GTGT";
                wsExcel.Cell("AJ" + row).Value = "TK thuế GTGT";
                wsExcel.Cell("AK" + row).Value = "Nhóm HHDV mua vào";
                wsExcel.Cell("AL" + row).Value = "Giá tính thuế NK";
                wsExcel.Cell("AM" + row).Value = "% thuế NK";
                wsExcel.Cell("AN" + row).Value = "Tiền thuế NK";
                wsExcel.Cell("AO" + row).Value = "TK thuế NK";
                wsExcel.Cell("AP" + row).Value = "% thuế TTĐB";
                wsExcel.Cell("AQ" + row).Value = "Tiền thuế TTĐB";
                wsExcel.Cell("AR" + row).Value = "TK thuế TTĐB";
                // Bold and centring are applied over the whole A..AR span built from the two
                // bounds above.
                wsExcel.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
                wsExcel.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                // Column A only ever receives a placeholder in data rows, so it is narrowed to
                // width 2.
                wsExcel.Columns(colStartName).Width = 2;
                // Bắt đầu từ dòng 2
                row += 1;
                // Works on a copy, so the caller's collection keeps its order. OrderBy is a stable
                // sort, so invoices with the same Ngay_Hoa_Don keep their original relative order.
                ObservableCollection<Invoice> ListData1 = new ObservableCollection<Invoice>(ListData);
                ListData1 = new ObservableCollection<Invoice>(ListData1.OrderBy(x => x.Ngay_Hoa_Don));

                foreach (Invoice item3 in ListData1)
                {
                    // Columns with no source value get a lone apostrophe typed as Text. Text
                    // columns that do carry data are prefixed with an apostrophe and typed as
                    // Text, so codes made of digits stay text cells.
                    wsExcel.Cell("A" + row).Value = "'";//Hiển thị trên sổ
                    wsExcel.Cell("A" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("B" + row).Value = "'";//Hình thức mua hàng
                    wsExcel.Cell("B" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("C" + row).Value = "'";//Phương thức thanh toán
                    wsExcel.Cell("C" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("D" + row).Value = "'";//Nhận kèm hóa đơn
                    wsExcel.Cell("D" + row).DataType = XLDataType.Text;
                    // The invoice date fills three date columns: E, F and K.
                    wsExcel.Cell("E" + row).Value = item3.Ngay_Hoa_Don;//Ngày hạch toán (*)
                    wsExcel.Cell("E" + row).DataType = XLDataType.DateTime;
                    wsExcel.Cell("F" + row).Value = item3.Ngay_Hoa_Don;//Ngày chứng từ (*)
                    wsExcel.Cell("F" + row).DataType = XLDataType.DateTime;
                    // The invoice number is used twice, as the voucher number in G and as the
                    // invoice number in J.
                    wsExcel.Cell("G" + row).Value = "'"+item3.So_Hoa_Don;//Số chứng từ (*)
                    wsExcel.Cell("G" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("H" + row).Value = item3.Mau_So;//Mẫu số HĐ
                    wsExcel.Cell("I" + row).Value = item3.So_Seri;//Ký hiệu HĐ
                    wsExcel.Cell("J" + row).Value = "'" + item3.So_Hoa_Don;//Số hóa đơn
                    wsExcel.Cell("J" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("K" + row).Value = item3.Ngay_Hoa_Don;//Ngày hóa đơn
                    wsExcel.Cell("K" + row).DataType = XLDataType.DateTime;
                    // With "V" the code is MNCCap; otherwise it is MKHang. Name (M) and
                    // description (N) follow the same switch below.
                    wsExcel.Cell("L" + row).Value = "'"+(sLoaiHDon.Equals("V") ? item3.MNCCap : item3.MKHang);//Mã nhà cung cấp
                    wsExcel.Cell("L" + row).DataType = XLDataType.Text;
                    string sOng_Ba_Mua = "";
                    // The buyer name prefers Ten_Nmua and falls back to Ong_Ba_Mua when Ten_Nmua
                    // is null or empty. Any exception thrown while reading these leaves the name
                    // as an empty string.
                    try
                    {
                        sOng_Ba_Mua = string.IsNullOrEmpty(item3.Ten_Nmua) ? item3.Ong_Ba_Mua : item3.Ten_Nmua;
                    }
                    catch
                    {

                    }
                    wsExcel.Cell("M" + row).Value = "'" +(sLoaiHDon.Equals("V") ? item3.Ten_Nban : sOng_Ba_Mua);//Tên nhà cung cấp
                    wsExcel.Cell("M" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("N" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item3.InfoInvoiceBan : item3.InfoInvoiceMua);//Diễn giải
                    wsExcel.Cell("N" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("O" + row).Value = "'";//NV mua hàng
                    wsExcel.Cell("O" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("P" + row).Value = "'"+item3.Ma_Tte;//Loại tiền
                    wsExcel.Cell("P" + row).DataType = XLDataType.Text;
                    // The exchange rate is reused below as the multiplier for every converted
                    // amount (Z, AC, AH).
                    wsExcel.Cell("Q" + row).Value = item3.Ty_Gia;//Tỷ giá
                    wsExcel.Cell("Q" + row).DataType = XLDataType.Number;
                    // If assigning the first number format throws, the same pattern with comma and
                    // dot swapped is applied instead. Every numeric column below repeats this
                    // pair.
                    try { wsExcel.Cell("Q" + row).Style.NumberFormat.Format = "#,##0.00"; } catch { wsExcel.Cell("Q" + row).Style.NumberFormat.Format = "#.##0,00"; }
                    wsExcel.Cell("R" + row).Value = "'" + item3.MHHDVu;//Mã hàng (*)
                    wsExcel.Cell("R" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("S" + row).Value = "'" + item3.THHDVu;//Tên hàng
                    wsExcel.Cell("S" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("T" + row).Value = "'";//TK chi phí (*)
                    wsExcel.Cell("T" + row).DataType = XLDataType.Text;
                    // The account depends on Tong_Tien being strictly above 20,000,000. For
                    // example, 25,000,000 gives _sTk331, while exactly 20,000,000 or less gives
                    // _sTk111.
                    wsExcel.Cell("U" + row).Value = "'"+(item3.Tong_Tien > 20000000 ? _sTk331 : _sTk111);//TK công nợ/TK tiền (*)
                    wsExcel.Cell("U" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("V" + row).Value = "'" + item3.DVTinh;//ĐVT
                    wsExcel.Cell("V" + row).DataType = XLDataType.Text;
                    // Quantity (W) and unit price (X) keep two decimals, while amount columns from
                    // Y onward use whole-number formats.
                    wsExcel.Cell("W" + row).Value = item3.SLuong;//Số lượng
                    wsExcel.Cell("W" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("W" + row).Style.NumberFormat.Format = "#,##0.00"; } catch { wsExcel.Cell("W" + row).Style.NumberFormat.Format = "#.##0,00"; }
                    wsExcel.Cell("X" + row).Value = item3.DGia;//Đơn giá
                    wsExcel.Cell("X" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("X" + row).Style.NumberFormat.Format = "#,##0.00"; } catch { wsExcel.Cell("X" + row).Style.NumberFormat.Format = "#.##0,00"; }
                    wsExcel.Cell("Y" + row).Value = item3.ThTien;//Thành tiền
                    wsExcel.Cell("Y" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("Y" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("Y" + row).Style.NumberFormat.Format = "#.##0"; }
                    // The converted amount is ThTien times Ty_Gia; for example, ThTien 100 at
                    // Ty_Gia 24,000 gives 2,400,000. AC and AH convert the discount and the VAT
                    // amount the same way.
                    wsExcel.Cell("Z" + row).Value = item3.ThTien * item3.Ty_Gia;//Thành tiền quy đổi
                    wsExcel.Cell("Z" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("Z" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("Z" + row).Style.NumberFormat.Format = "#.##0"; }
                    // The discount rate (AA) and purchase cost (AD) are always written as 0, while
                    // the discount amount (AB) comes from Tien_Ckkm.
                    wsExcel.Cell("AA" + row).Value = 0;//Tỷ lệ CK
                    wsExcel.Cell("AA" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AA" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AA" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AB" + row).Value = item3.Tien_Ckkm;//Tiền chiết khấu
                    wsExcel.Cell("AB" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AB" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AB" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AC" + row).Value = item3.Tien_Ckkm * item3.Ty_Gia;//Tiền chiết khấu quy đổi
                    wsExcel.Cell("AC" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AC" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AC" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AD" + row).Value = 0;//Chi phí mua hàng
                    wsExcel.Cell("AD" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AD" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AD" + row).Style.NumberFormat.Format = "#.##0"; }
                    // The VAT percent starts at "0" and is read from TSuat only if TSuat is
                    // non-empty, has a "%" after its first character, and contains no "KHAC". For
                    // example, "10%" becomes "10", while "%" alone or "KHAC:5%" stays "0". A value
                    // that is empty after stripping "%" and trimming also falls back to "0".
                    string spVat = "0";
                    if (!string.IsNullOrEmpty(item3.TSuat) && item3.TSuat.IndexOf("%") > 0 && item3.TSuat.IndexOf("KHAC") < 0)
                    {
                        spVat = item3.TSuat.Replace("%", "").Trim();
                        if (string.IsNullOrEmpty(spVat))
                        {
                            spVat = "0";
                        }
                    }
                    // Anything after a dot or a comma is cut off, not rounded. For example, "8.5"
                    // and "8,5" both become "8".
                    if (spVat.Contains("."))
                    {
                        spVat = spVat.Substring(0, spVat.IndexOf("."));
                    }    
                    if (spVat.Contains(","))
                    {
                        spVat = spVat.Substring(0, spVat.IndexOf(","));
                    }
                    // When no percent was found, it is derived from the amounts if both are
                    // positive: Tien_Thue 80,000 over Tien_Tthue 1,000,000 gives 8. Math.Round
                    // here uses round-half-to-even, so a ratio of exactly 2.5 gives 2.
                    if (item3.Tien_Thue > 0)
                    {
                        if (item3.Tien_Tthue > 0 && spVat == "0")
                        {
                            spVat = Math.Round(item3.Tien_Thue * 100 / item3.Tien_Tthue, 0).ToString();
                        }    
                    }
                    // The percent is assigned as a string and then typed as Number.
                    wsExcel.Cell("AE" + row).Value = spVat;//% thuế GTGT
                    wsExcel.Cell("AE" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AE" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AE" + row).Style.NumberFormat.Format = "#.##0"; }
                    // AF is always 0, whatever TSuat held.
                    wsExcel.Cell("AF" + row).Value = 0;//Tỷ lệ tính thuế
                    wsExcel.Cell("AF" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AF" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AF" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AG" + row).Value = item3.Tien_Thue;//Tiền thuế GTGT
                    wsExcel.Cell("AG" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AG" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AG" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AH" + row).Value = item3.Tien_Thue * item3.Ty_Gia;//Tiền thuế GTGT quy đổi
                    wsExcel.Cell("AH" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AH" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AH" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AI" + row).Value = "'";//TKĐƯ thuế GTGT
                    wsExcel.Cell("AI" + row).DataType = XLDataType.Text;
                    // The VAT account is always _sTk1331, taken from the class field and not from
                    // the invoice.
                    wsExcel.Cell("AJ" + row).Value = "'"+_sTk1331;//TK thuế GTGT
                    wsExcel.Cell("AJ" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("AK" + row).Value = "'";//Nhóm HHDV mua vào
                    wsExcel.Cell("AK" + row).DataType = XLDataType.Text;
                    // The import-tax and excise columns (AL through AR) receive only constant
                    // zeros or apostrophe placeholders, never invoice data.
                    wsExcel.Cell("AL" + row).Value = 0;//Giá tính thuế NK
                    wsExcel.Cell("AL" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AL" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AL" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AM" + row).Value = 0;//% thuế NK
                    wsExcel.Cell("AM" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AM" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AM" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AN" + row).Value = "'";//Tiền thuế NK
                    wsExcel.Cell("AN" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("AO" + row).Value = "'";//TK thuế NK
                    wsExcel.Cell("AO" + row).DataType = XLDataType.Text;
                    wsExcel.Cell("AP" + row).Value = 0;//% thuế TTĐB
                    wsExcel.Cell("AP" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AP" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AP" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AQ" + row).Value = 0;//Tiền thuế TTĐB
                    wsExcel.Cell("AQ" + row).DataType = XLDataType.Number;
                    try { wsExcel.Cell("AQ" + row).Style.NumberFormat.Format = "#,##0"; } catch { wsExcel.Cell("AQ" + row).Style.NumberFormat.Format = "#.##0"; }
                    wsExcel.Cell("AR" + row).Value = "'";//TK thuế TTĐB
                    wsExcel.Cell("AR" + row).DataType = XLDataType.Text;
                    // Advancing after every invoice leaves row pointing at the first empty line,
                    // which becomes rowOut.
                    row++;
                }
                // The out values are set only after the whole loop finishes, so the caller sees
                // them only when every row was written.
                colStartNameOut = colStartName;
                colFinishNameOut = colFinishName;
                rowDetailOut = rowDetail;
                rowOut = row;
            }
            catch (Exception)
            {
                // Any failure, including a missing "Misa" sheet or a null sLoaiHDon, is rethrown
                // unchanged to the caller.
                throw;

            }
            // Returns the same worksheet object that was looked up, now filled, so the caller can
            // keep styling it using the returned bounds.
            return wsExcel;
        }
        #endregion
    }
}
