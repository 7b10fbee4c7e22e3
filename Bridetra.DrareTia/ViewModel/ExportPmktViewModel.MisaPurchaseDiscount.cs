/*
 * Writes a header row of 33 headings (columns A to AG) into the workbook's existing "Misa" sheet,
 * then one row per invoice line, ordered by invoice date. Codes, names and descriptions come from
 * the seller or the buyer side depending on sLoaiHDon. Amounts are written as numbers with a
 * two-decimal pattern, and converted amounts are the amount times the exchange rate. The VAT
 * percentage comes from the line's rate text or, when that yields "0", is derived from the tax and
 * the taxable amount. The method returns the sheet and, through its out parameters, the first and
 * last column letters, the header row and the row after the last line, which a caller can use to
 * border and size the filled range.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using ClosedXML.Excel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Preconditions: the workbook already holds a sheet named "Misa", because ClosedXML's
        /// Worksheet(name) throws otherwise. sLoaiHDon must not be null, since each line calls
        /// Equals on it. "V" selects supplier data and any other value selects customer data. An
        /// empty ListData writes only the header and gives rowOut 2.
        /// </summary>
        public IXLWorksheet GetWb_Misa_MuaGiamGia0(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
        {
            var worksheet = workbook.Worksheet("Misa");
            var colStartName = "A";
            // AG is the last of the 33 heading columns; both the header style range and the
            // returned finishing column use it.
            var colFinishName = "AG";

            var rowDetail = 1;
            var row = rowDetail;
            worksheet.Cell("A" + row.ToString()).Value = "Hiển thị trên sổ";
            worksheet.Cell("B" + row.ToString()).Value = "Phương thức thanh toán";
            worksheet.Cell("C" + row.ToString()).Value = "Giảm giá trị hàng nhập kho";
            worksheet.Cell("D" + row.ToString()).Value = "Ngày hạch toán (*)";
            worksheet.Cell("E" + row.ToString()).Value = "Ngày chứng từ (*)";
            worksheet.Cell("F" + row.ToString()).Value = "Số chứng từ (*)";
            worksheet.Cell("G" + row.ToString()).Value = "Mẫu số HĐ";
            worksheet.Cell("H" + row.ToString()).Value = "Ký hiệu HĐ";
            worksheet.Cell("I" + row.ToString()).Value = "Số hóa đơn";
            worksheet.Cell("J" + row.ToString()).Value = "Ngày hóa đơn";
            worksheet.Cell("K" + row.ToString()).Value = "Mã nhà cung cấp";
            worksheet.Cell("L" + row.ToString()).Value = "Tên nhà cung cấp";
            worksheet.Cell("M" + row.ToString()).Value = "Diễn giải/Lý do nộp";
            worksheet.Cell("N" + row.ToString()).Value = "Địa chỉ";
            worksheet.Cell("O" + row.ToString()).Value = "NV mua hàng";
            worksheet.Cell("P" + row.ToString()).Value = "Loại tiền";
            worksheet.Cell("Q" + row.ToString()).Value = "Tỷ giá";
            worksheet.Cell("R" + row.ToString()).Value = "Mã hàng (*)";
            worksheet.Cell("S" + row.ToString()).Value = "Tên hàng";
            worksheet.Cell("T" + row.ToString()).Value = "Kho";
            worksheet.Cell("U" + row.ToString()).Value = "TK công nợ/TK tiền (*)";
            worksheet.Cell("V" + row.ToString()).Value = "TK chi phí/TK kho (*)";
            worksheet.Cell("W" + row.ToString()).Value = "ĐVT";
            worksheet.Cell("X" + row.ToString()).Value = "Số lượng";
            worksheet.Cell("Y" + row.ToString()).Value = "Đơn giá";
            worksheet.Cell("Z" + row.ToString()).Value = "Thành tiền";
            worksheet.Cell("AA" + row.ToString()).Value = "Thành tiền quy đổi";
            worksheet.Cell("AB" + row.ToString()).Value = "% thuế GTGT";
            worksheet.Cell("AC" + row.ToString()).Value = "Tỷ lệ tính thuế (Thuế suất KHAC)";
            worksheet.Cell("AD" + row.ToString()).Value = "Tiền thuế GTGT";
            worksheet.Cell("AE" + row.ToString()).Value = "Tiền thuế GTGT quy đổi";
            worksheet.Cell("AF" + row.ToString()).Value = "TK thuế GTGT";
            worksheet.Cell("AG" + row.ToString()).Value = "Nhóm HHDV mua vào";


            // Only row 1 is bolded and centred; data rows get no style beyond their number
            // formats. Column A, which only ever receives an apostrophe, is then narrowed to width
            // 2.
            worksheet.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Font.Bold = true;
            worksheet.Range(colStartName + row.ToString() + ":" + colFinishName + row.ToString()).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            worksheet.Columns(colStartName).Width = 2;
            row++;
            // The lines are copied into a new collection before sorting, so the caller's ListData
            // keeps its order. OrderBy is stable, so lines with the same date, such as the lines
            // of one invoice, stay in their input order.
            ObservableCollection<Invoice> invoices = new ObservableCollection<Invoice>(ListData);
            invoices = new ObservableCollection<Invoice>(invoices.OrderBy(x => x.Ngay_Hoa_Don));
            foreach (var item in invoices)
            {
                // Columns A, B and C, like N, O, T, AF and AG further on, receive only an
                // apostrophe typed as text; nothing from the invoice is written there.
                worksheet.Cell("A" + row.ToString()).Value = "'";
                worksheet.Cell("A" + row.ToString()).DataType = XLDataType.Text;


                worksheet.Cell("B" + row.ToString()).Value = "'";
                worksheet.Cell("B" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("C" + row.ToString()).Value = "'";
                worksheet.Cell("C" + row.ToString()).DataType = XLDataType.Text;

                {
                    // Posting date (D), voucher date (E) and invoice date (J) all take the same
                    // Ngay_Hoa_Don value, typed as a date.
                    worksheet.Cell("D" + row.ToString()).Value = item.Ngay_Hoa_Don;
                    worksheet.Cell("D" + row.ToString()).DataType = XLDataType.DateTime;

                    worksheet.Cell("E" + row.ToString()).Value = item.Ngay_Hoa_Don;
                    worksheet.Cell("E" + row.ToString()).DataType = XLDataType.DateTime;
                }

                {
                    // The invoice number fills both the voucher number (F) and the invoice number
                    // (I). It is prefixed with an apostrophe and typed as text, so a
                    // numeric-looking number stays text instead of being converted to a number.
                    worksheet.Cell("F" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                    worksheet.Cell("F" + row.ToString()).DataType = XLDataType.Text;
                }
                

                worksheet.Cell("G" + row.ToString()).Value = item.Mau_So;
                worksheet.Cell("H" + row.ToString()).Value = item.So_Seri;

                {
                    worksheet.Cell("I" + row.ToString()).Value = "'" + item.So_Hoa_Don;
                    worksheet.Cell("I" + row.ToString()).DataType = XLDataType.Text;
                }

                {
                    worksheet.Cell("J" + row.ToString()).Value = item.Ngay_Hoa_Don;
                    worksheet.Cell("J" + row.ToString()).DataType = XLDataType.DateTime;
                }


                {
                    // Party code: the supplier code MNCCap when sLoaiHDon is "V", the customer
                    // code MKHang otherwise.
                    worksheet.Cell("K" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
                    worksheet.Cell("K" + row.ToString()).DataType = XLDataType.Text;
                }

                {
                    // The buyer name falls back to Ong_Ba_Mua when Ten_Nmua is null or empty. It
                    // is used only when sLoaiHDon is not "V"; for "V" the seller name Ten_Nban is
                    // written instead. If the choice throws, sTen keeps Ten_Nmua.
                    string sTen = item.Ten_Nmua;
                    try
                    {
                        sTen = string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua;
                    } catch{

                    }
                    worksheet.Cell("L" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.Ten_Nban : sTen);
                    worksheet.Cell("L" + row.ToString()).DataType = XLDataType.Text;
                }

                {
                    // The description comes from the seller-side InfoInvoiceBan for "V" and from
                    // the buyer-side InfoInvoiceMua otherwise.
                    worksheet.Cell("M" + row.ToString()).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua);
                    worksheet.Cell("M" + row.ToString()).DataType = XLDataType.Text;

                }

                worksheet.Cell("N" + row.ToString()).Value = "'";
                worksheet.Cell("N" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("O" + row.ToString()).Value = "'";
                worksheet.Cell("O" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("P" + row.ToString()).Value = "'" + item.Ma_Tte;
                worksheet.Cell("P" + row.ToString()).DataType = XLDataType.Text;

                // Each CreateLogFile call here writes a fixed marker to the log before the next
                // group of cells. When a later cell throws, the last marker logged shows how far
                // the row got.
                BridetraLibrary.CreateLogFile("toi day", "");
                // Each numeric cell is written inside a try/catch. If setting the value, the
                // "#,##0.00" pattern or the Number type throws, the catch writes the same value
                // again with the "#.##0,00" pattern. An exception inside the catch is not handled
                // here and ends the method.
                try
                {
                    worksheet.Cell("Q" + row.ToString()).Value = item.Ty_Gia;
                    worksheet.Cell("Q" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("Q" + row.ToString()).DataType = XLDataType.Number;
                } catch {
                    worksheet.Cell("Q" + row.ToString()).Value = item.Ty_Gia;
                    worksheet.Cell("Q" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("Q" + row.ToString()).DataType = XLDataType.Number;
                }


                worksheet.Cell("R" + row.ToString()).Value = "'" + item.MHHDVu;
                worksheet.Cell("R" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("S" + row.ToString()).Value = "'" + item.THHDVu;
                worksheet.Cell("S" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("T" + row.ToString()).Value = "'";
                worksheet.Cell("T" + row.ToString()).DataType = XLDataType.Text;

                // Payable or cash account: invoices whose Tong_Tien is above 20,000,000 get
                // _sTk131, all others get _sTk111. For example, 25,000,000 gives _sTk131 and
                // exactly 20,000,000 gives _sTk111. The test uses the invoice total, so every line
                // of one invoice gets the same account.
                worksheet.Cell("U" + row.ToString()).Value = "'" + (item.Tong_Tien > 20000000 ? _sTk131 : _sTk111);
                worksheet.Cell("U" + row.ToString()).DataType = XLDataType.Text;

                // The cost or stock account is the line's TkVt, written as text.
                worksheet.Cell("V" + row.ToString()).Value = "'" + (item.TkVt);
                worksheet.Cell("V" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("W" + row.ToString()).Value = "'" + item.DVTinh;
                worksheet.Cell("W" + row.ToString()).DataType = XLDataType.Text;

                BridetraLibrary.CreateLogFile("toi day1", "");

                try
                {
                    worksheet.Cell("X" + row.ToString()).Value = item.SLuong;
                    worksheet.Cell("X" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("X" + row.ToString()).DataType = XLDataType.Number;
                } catch
                {
                    worksheet.Cell("X" + row.ToString()).Value = item.SLuong;
                    worksheet.Cell("X" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("X" + row.ToString()).DataType = XLDataType.Number;
                }


                BridetraLibrary.CreateLogFile("toi day2", "");
                try
                {
                    worksheet.Cell("Y" + row.ToString()).Value = item.DGia;
                    worksheet.Cell("Y" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("Y" + row.ToString()).DataType = XLDataType.Number;
                } catch {
                    worksheet.Cell("Y" + row.ToString()).Value = item.DGia;
                    worksheet.Cell("Y" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("Y" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("toi day3", "");

                try
                {
                    worksheet.Cell("Z" + row.ToString()).Value = item.ThTien;
                    worksheet.Cell("Z" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("Z" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    worksheet.Cell("Z" + row.ToString()).Value = item.ThTien;
                    worksheet.Cell("Z" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";

                    worksheet.Cell("Z" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("toi day4", "");
                try
                {
                    // The converted amount is the line amount times the exchange rate: ThTien
                    // 1,000 at Ty_Gia 24,000 gives 24,000,000. A rate of 0 gives 0.
                    worksheet.Cell("AA" + row.ToString()).Value = (item.ThTien * item.Ty_Gia);
                    worksheet.Cell("AA" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("AA" + row.ToString()).DataType = XLDataType.Number;

                } catch
                {
                    worksheet.Cell("AA" + row.ToString()).Value = (item.ThTien * item.Ty_Gia);
                    worksheet.Cell("AA" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("AA" + row.ToString()).DataType = XLDataType.Number;

                }

                // The VAT percentage is built as text and defaults to "0". The rate text is used
                // only when it is non-empty, has "%" after its first character and does not
                // contain "KHAC". So "10%" gives "10", while "KHAC:5%" and "%" stay "0", and " %"
                // trims to empty and is reset to "0".
                string sTsuat = "0";
                if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
                {
                    sTsuat = item.TSuat.Replace("%", "").Trim();
                    if (string.IsNullOrEmpty(sTsuat))
                    {
                        sTsuat = "0";
                    }
                }

                // Decimals are cut off, not rounded, first at "." and then at ",": "8.5" and "8,5"
                // both become "8".
                if (sTsuat.Contains("."))
                {
                    sTsuat = sTsuat.Substring(0, sTsuat.IndexOf("."));
                }
                if (sTsuat.Contains(","))
                {
                    sTsuat = sTsuat.Substring(0, sTsuat.IndexOf(","));
                }

                // When the rate is still "0" but both the tax and the taxable amount are positive,
                // the rate is derived as tax × 100 / taxable amount, rounded to a whole number.
                // For example, Tien_Thue 80,000 on Tien_Tthue 1,000,000 gives "8". Math.Round
                // rounds halves to even by default, so 2.5 gives "2". An explicit "0%" also
                // reaches this step and may be replaced.
                if (item.Tien_Thue > 0 && item.Tien_Tthue > 0 && sTsuat == "0")
                {
                    sTsuat = Math.Round(item.Tien_Thue * 100 / item.Tien_Tthue,0).ToString();
                }


                BridetraLibrary.CreateLogFile("toi day40", "");
                try
                {
                    // The rate is assigned as text, then typed as a number with a whole-number
                    // pattern.
                    worksheet.Cell("AB" + row.ToString()).Value = sTsuat;
                    worksheet.Cell("AB" + row.ToString()).Style.NumberFormat.Format = "#,##0";
                    worksheet.Cell("AB" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    worksheet.Cell("AB" + row.ToString()).Value = sTsuat;
                    worksheet.Cell("AB" + row.ToString()).Style.NumberFormat.Format = "#.##0";
                    worksheet.Cell("AB" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("toi day41", "");

                try
                {
                    // The rate column for other tax rates (AC) is always 0.
                    worksheet.Cell("AC" + row.ToString()).Value = 0;
                    worksheet.Cell("AC" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("AC" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    worksheet.Cell("AC" + row.ToString()).Value = 0;
                    worksheet.Cell("AC" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("AC" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("ms toi day5", "");

                try
                {
                    // AD holds the line's tax in the invoice currency; AE below holds the same tax
                    // times Ty_Gia.
                    worksheet.Cell("AD" + row.ToString()).Value = item.Tien_Thue;
                    worksheet.Cell("AD" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("AD" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    worksheet.Cell("AD" + row.ToString()).Value = item.Tien_Thue;
                    worksheet.Cell("AD" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("AD" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("ms toi day6", "");

                try
                {
                    worksheet.Cell("AE" + row.ToString()).Value = (item.Tien_Thue * item.Ty_Gia);
                    worksheet.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#,##0.00";
                    worksheet.Cell("AE" + row.ToString()).DataType = XLDataType.Number;
                }
                catch
                {
                    worksheet.Cell("AE" + row.ToString()).Value = (item.Tien_Thue * item.Ty_Gia);
                    worksheet.Cell("AE" + row.ToString()).Style.NumberFormat.Format = "#.##0,00";
                    worksheet.Cell("AE" + row.ToString()).DataType = XLDataType.Number;
                }

                BridetraLibrary.CreateLogFile("ms toi day7", "");

                worksheet.Cell("AF" + row.ToString()).Value = "'";
                worksheet.Cell("AF" + row.ToString()).DataType = XLDataType.Text;

                worksheet.Cell("AG" + row.ToString()).Value = "'";
                worksheet.Cell("AG" + row.ToString()).DataType = XLDataType.Text;
                // The row advances once per line, so after the loop it points one past the last
                // written row.
                row++;
            }

            // With three lines, rows 2 to 4 are filled and the out values are "A", "AG", 1 and 5.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowDetail;
            rowOut = row;

            return worksheet;
        }
    }
}
