/*
 * Two static methods fill the "Bridetra_Invoice" sheet of a given workbook with a VAT reduction
 * appendix built from invoice lines, hide the rows above it, and return the sheet with out values
 * for the caller's later styling. Both keep only lines whose rate text starts with "8" and group
 * them by item name and exchange rate. Each group becomes one row with the converted pre-tax
 * amount, a fixed 10 in column E, the whole-number rate in F and the reduced tax in G. The first
 * method writes one table under a two-line title. The second writes an empty five-row purchases
 * table as section I, then the same sales table as section II. They use only their parameters, and
 * both write their sales table from row 36 down, so calling both on one workbook writes into the
 * same cells.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Data;
using ClosedXML.Excel;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {

        /// <summary>
        /// Writes the 8%-rate appendix into the "Bridetra_Invoice" sheet of the given workbook and
        /// returns that sheet. The header block starts at row 36. The out values give the table's
        /// first row, its row after the last item, and the edge columns B and G for further
        /// formatting by the caller.
        /// </summary>
        public static IXLWorksheet GetWb_Bridetra_Pl101(out string colStartNameOut,
            out string colFinishNameOut,
            out int rowDetailOut,
            out int rowOut,
            XLWorkbook workbook,
            System.Collections.ObjectModel.ObservableCollection<Invoice> ListData
            )
        {

            // The workbook must already hold a sheet with this name, since nothing here creates
            // it. The sheet's existing content is kept, and only the cells named below are
            // overwritten.
            IXLWorksheet wsheet_Bridetra_Pl101 = workbook.Worksheet("Bridetra_Invoice");

            // Merging B32:G32 before setting the value centres the title across the full width of
            // the table, which runs from column B to column G.
            wsheet_Bridetra_Pl101.Range("B32:G32").Merge();
            wsheet_Bridetra_Pl101.Range("B32:G32").Style.Font.Bold = true;
            wsheet_Bridetra_Pl101.Range("B32:G32").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wsheet_Bridetra_Pl101.Range("B32:G32").Value = "Phụ lục";


            wsheet_Bridetra_Pl101.Range("B33:G33").Merge();
            wsheet_Bridetra_Pl101.Range("B33:G33").Style.Font.Bold = true;
            wsheet_Bridetra_Pl101.Range("B33:G33").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wsheet_Bridetra_Pl101.Range("B33:G33").Value = "GIẢM THUẾ GIÁ TRỊ GIA TĂNG THEO NGHỊ QUYẾT SỐ 101/2023/QH15";

            // Rows 1 to 31 are hidden and not cleared. Whatever the sheet already holds there
            // stays in the file but does not show above the appendix title.
            for (int i = 1; i <= 31; i++)
            {
                wsheet_Bridetra_Pl101.Row(i).Hide();
            }

            // Fixed layout: header cells fill rows 36 to 38 merged, the legend is on row 39 and
            // items start on row 40. rowStart is kept as the table's top row for the bold range
            // and for numbering the rows.
            int rowStart = 36;
            int row = rowStart;
            string colStartName = "B";
            string colFinishName = "G";
            wsheet_Bridetra_Pl101.Cell("B" + row).Value = "STT";
            wsheet_Bridetra_Pl101.Cell("C" + row).Value = "Tên hàng hóa, dịch vụ";
            wsheet_Bridetra_Pl101.Cell("D" + row).Value = "Giá trị hàng hóa, dịch vụ chưa có thuế GTGT";
            wsheet_Bridetra_Pl101.Cell("E" + row).Value = "Thuế suất";
            // Column F gets the same caption as E. The legend on row 39 tells them apart as (4)
            // and (5)=(4)x80%.
            wsheet_Bridetra_Pl101.Cell("F" + row).Value = "Thuế suất";
            wsheet_Bridetra_Pl101.Cell("G" + row).Value = "Thuế GTGT được giảm";
            // Each header cell is merged down three rows, from row to row + 2, which is why row
            // then jumps by 3 to reach the legend row.
            wsheet_Bridetra_Pl101.Range("B" + row + ":B" + (row + 2)).Merge();
            wsheet_Bridetra_Pl101.Range("C" + row + ":C" + (row + 2)).Merge();
            wsheet_Bridetra_Pl101.Range("D" + row + ":D" + (row + 2)).Merge();
            wsheet_Bridetra_Pl101.Range("E" + row + ":E" + (row + 2)).Merge();
            wsheet_Bridetra_Pl101.Range("F" + row + ":F" + (row + 2)).Merge();
            wsheet_Bridetra_Pl101.Range("G" + row + ":G" + (row + 2)).Merge();
            row += 3;
            wsheet_Bridetra_Pl101.Cell("B" + row).Value = "(1)";
            wsheet_Bridetra_Pl101.Cell("C" + row).Value = "(2)";
            wsheet_Bridetra_Pl101.Cell("D" + row).Value = "(3)";
            wsheet_Bridetra_Pl101.Cell("E" + row).Value = "(4)";
            // The legend states the rule the item rows follow: E holds 10, F holds the reduced
            // rate, and G is the pre-tax amount times the rate difference in percent.
            wsheet_Bridetra_Pl101.Cell("F" + row).Value = "(5)=(4)x80%";
            wsheet_Bridetra_Pl101.Cell("G" + row).Value = "(6)=(3)x[(4)-(5)]";

            // This bolds and centres header and legend together, the range B36:G39, because row
            // now points at the legend row.
            wsheet_Bridetra_Pl101.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Font.Bold = true;
            wsheet_Bridetra_Pl101.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            // Column B holds only the running number, so it is narrowed to width 2 after the
            // header is written.
            wsheet_Bridetra_Pl101.Columns(colStartName).Width = 2;

            row++;
            // Only lines whose trimmed TSuat starts with "8" are kept, so "8%" and "8.0%" both
            // qualify. Lines are then grouped by item name and exchange rate. For each group the
            // amounts are summed, and the rate text is the largest in the group. MaxSuat is a
            // string maximum, not a numeric one.
            foreach (var item in ListData.Where(a => !string.IsNullOrEmpty(a.TSuat) && a.TSuat.Trim().Substring(0, 1).Equals("8")).GroupBy(a => new { a.THHDVu, a.Ty_Gia })
     .Select(g => new { MaxSuat = g.Max(x => x.TSuat), THHDVu = g.Key.THHDVu, Thtien = g.Sum(x => x.ThTien), tygia = g.Max(x => x.Ty_Gia) }).ToList())
            {
                // The running number comes from the row position. The first item on row 40 gets 40
                // - 36 - 3 = 1, so numbers stay consecutive as long as row rises by exactly one
                // per item.
                wsheet_Bridetra_Pl101.Cell("B" + row).Value = row - rowStart - 3;
                wsheet_Bridetra_Pl101.Cell("B" + row).DataType = XLDataType.Number;

                wsheet_Bridetra_Pl101.Cell("C" + row).Value = item.THHDVu;
                wsheet_Bridetra_Pl101.Cell("C" + row).DataType = XLDataType.Text;

                // An exchange rate above 1 converts the summed amount, and any rate of 1 or less,
                // including 0, leaves it as is. Example: Thtien 100 at tygia 23,000 gives
                // 2,300,000, while Thtien 500,000 at tygia 0 gives 500,000.
                wsheet_Bridetra_Pl101.Cell("D" + row).Value = item.Thtien * (item.tygia > 1 ? item.tygia : 1);
                wsheet_Bridetra_Pl101.Cell("D" + row).DataType = XLDataType.Number;
                // If setting the "#,##0" format throws, the catch applies "#.##0" instead, and the
                // cell value is unchanged either way.
                try
                {
                    wsheet_Bridetra_Pl101.Cell("D" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wsheet_Bridetra_Pl101.Cell("D" + row).Style.NumberFormat.Format = "#.##0";
                }

                // Column E always holds the full rate 10, whatever the item's own rate text says,
                // matching (4) in the legend.
                wsheet_Bridetra_Pl101.Cell("E" + row).Value = 10;
                wsheet_Bridetra_Pl101.Cell("E" + row).DataType = XLDataType.Number;
                // value starts as "0" and stays so when MaxSuat has no "%" after its first
                // character or contains "KHAC". In that case F shows 0 and G becomes Thtien × 10 /
                // 100, the whole 10.
                string value = "0";
                try
                {
                    // Example: "8%" becomes "8", "8.0%" becomes "8.0" and then "8", and "8,5 %"
                    // becomes "8,5" and then "8". The cut at "." or "," keeps only the whole part,
                    // so later int.Parse sees digits only.
                    if (!string.IsNullOrEmpty(item.MaxSuat) && item.MaxSuat.IndexOf("%") > 0 && item.MaxSuat.IndexOf("KHAC") < 0)
                    {
                        value = item.MaxSuat.Replace("%", "").Trim();

                        if (string.IsNullOrEmpty(value))
                        {
                            value = "0";
                        }
                    }
                    if (value.Contains("."))
                    {
                        value = value.Substring(0, value.IndexOf("."));
                    }
                    if (value.Contains(","))
                    {
                        value = value.Substring(0, value.IndexOf(","));
                    }
                }
                catch { }
                // The rate is written as text and then the cell is switched to number type, so "8"
                // lands in the sheet as the number 8.
                try
                {
                    wsheet_Bridetra_Pl101.Cell("F" + row).Value = value;
                    wsheet_Bridetra_Pl101.Cell("F" + row).Style.NumberFormat.Format = "#,##0";
                    wsheet_Bridetra_Pl101.Cell("F" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsheet_Bridetra_Pl101.Cell("F" + row).Value = value;
                    wsheet_Bridetra_Pl101.Cell("F" + row).Style.NumberFormat.Format = "#.##0";
                    wsheet_Bridetra_Pl101.Cell("F" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // Example with value "8": Thtien 1,000,000 at tygia 1 gives 1,000,000 × (10 -
                    // 8) / 100 = 20,000. The same Thtien at tygia 25 gives 500,000. The exchange
                    // rate is applied after the percentage, just as in column D.
                    wsheet_Bridetra_Pl101.Cell("G" + row).Value = (item.Thtien * (10 - int.Parse(value)) / 100) * (item.tygia > 1 ? item.tygia : 1);
                    wsheet_Bridetra_Pl101.Cell("G" + row).Style.NumberFormat.Format = "#,##0";
                    wsheet_Bridetra_Pl101.Cell("G" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsheet_Bridetra_Pl101.Cell("G" + row).Value = (item.Thtien * (10 - int.Parse(value)) / 100) * (item.tygia > 1 ? item.tygia : 1);
                    wsheet_Bridetra_Pl101.Cell("G" + row).Style.NumberFormat.Format = "#.##0";
                    wsheet_Bridetra_Pl101.Cell("G" + row).DataType = XLDataType.Number;
                }
                // row is advanced after each item, so when the loop ends it points at the first
                // free row below the table. With no matching lines it stays at 40.
                row++;
            }

            // The values handed back let the caller format B36 down to the row before rowOut
            // across columns B to G without working out the layout again.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowStart;
            rowOut = row;

            return wsheet_Bridetra_Pl101;
        }

        public static IXLWorksheet GetWb_Bridetra_Pl142_Ra(out string colStartNameOut,
            out string colFinishNameOut,
            out int rowDetailOut,
            out int rowOut,
            XLWorkbook workbook,
            System.Collections.ObjectModel.ObservableCollection<Invoice> ListData
            )
        {

            IXLWorksheet wsheet_Bridetra_Pl142_Ra = workbook.Worksheet("Bridetra_Invoice");

            for (int i = 1; i <= 22; i++)
            {
                wsheet_Bridetra_Pl142_Ra.Row(i).Hide();
            }

            wsheet_Bridetra_Pl142_Ra.Range("B25:E25").Value = "I. Hàng hóa, dịch vụ mua vào trong kỳ được áp dụng mức thuế suất thuế giá trị gia tăng 8% (áp dụng cho người nộp thuế kê khai theo phương pháp khấu trừ thuế)"; ;
            wsheet_Bridetra_Pl142_Ra.Range("B25:E25").Merge();
            // Text wrapping is set on B35:G35 before section II writes its title there. Row 35
            // gets its value and merge further down.
            wsheet_Bridetra_Pl142_Ra.Range("B35:G35").Style.Alignment.WrapText = true;

            int rowStart = 26;
            int row = rowStart;
            string colStartName = "B";
            string colFinishName = "E";
            wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = "STT";
            wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Value = "Tên hàng hóa, dịch vụ";
            wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Value = "Giá trị hàng hóa, dịch vụ mua vào chưa có thuế GTGT được khấu trừ trong kỳ";
            wsheet_Bridetra_Pl142_Ra.Cell("E" + row).Value = "Thuế GTGT của hàng hóa, dịch vụ mua vào được khấu trừ trong kỳ";
            wsheet_Bridetra_Pl142_Ra.Range("B" + row + ":B" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("C" + row + ":C" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("D" + row + ":D" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("E" + row + ":E" + (row + 2)).Merge();
            // Wrapping is needed because the D and E captions are long and their columns are given
            // fixed widths further down.
            wsheet_Bridetra_Pl142_Ra.Range("B" + row + ":E" + (row + 2)).Style.Alignment.WrapText = true;
            row += 3;
            wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = "(1)";
            wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Value = "(2)";
            wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Value = "(3)";
            wsheet_Bridetra_Pl142_Ra.Cell("E" + row).Value = "(4)";

            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Font.Bold = true;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wsheet_Bridetra_Pl142_Ra.Columns(colStartName).Width = 2;

            // row moves from the legend row 29 to 30, where the first of the five numbered rows
            // goes.
            row++;
            // The five rows get only a text number in column B. Columns C to E are left empty, and
            // row ends at 35.
            for (int i = 1; i <= 5; i++)
            {
                wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = i.ToString();
                row++;
            }

            // The border range runs from row 26 to row, which is 35 after the loop, so it also
            // frames row 35, the row that then receives the section II title. The sides get thin
            // lines and the inner lines are dotted.
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.TopBorder = XLBorderStyleValues.Thin;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.InsideBorder = XLBorderStyleValues.Dotted;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.RightBorder = XLBorderStyleValues.Thin;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Border.TopBorder = XLBorderStyleValues.Thin;

            wsheet_Bridetra_Pl142_Ra.Range("B35:E35").Value = "II. Hàng hóa, dịch vụ bán ra trong kỳ"; ;
            wsheet_Bridetra_Pl142_Ra.Range("B35:E35").Merge();
            wsheet_Bridetra_Pl142_Ra.Range("B35:E35").Style.Alignment.WrapText = true;


            // rowStart, row and the column names are reused for section II. From here on they
            // describe the sales table, and the out values are taken from these later values.
            rowStart = 36;
            row = rowStart;
            colStartName = "B";
            colFinishName = "G";
            wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = "STT";
            wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Value = "Tên hàng hóa, dịch vụ";
            wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Value = "Giá trị hàng hóa, dịch vụ chưa có thuế GTGT";
            wsheet_Bridetra_Pl142_Ra.Cell("E" + row).Value = "Thuế suất";
            wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Value = "Thuế suất";
            wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Value = "Thuế GTGT được giảm";
            wsheet_Bridetra_Pl142_Ra.Range("B" + row + ":B" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("C" + row + ":C" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("D" + row + ":D" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("E" + row + ":E" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("F" + row + ":F" + (row + 2)).Merge();
            wsheet_Bridetra_Pl142_Ra.Range("G" + row + ":G" + (row + 2)).Merge();

            //Chỉnh cột
            wsheet_Bridetra_Pl142_Ra.Column("C").Width = 70;
            // Widths are set per column for the whole sheet, so they also apply to section I,
            // which shares columns B to E.
            wsheet_Bridetra_Pl142_Ra.Column("D").Width = 25;
            wsheet_Bridetra_Pl142_Ra.Column("E").Width = 25;
            wsheet_Bridetra_Pl142_Ra.Column("F").Width = 12;
            wsheet_Bridetra_Pl142_Ra.Column("G").Width = 25;

            // row is still 36 here, so wrapping covers the three merged header rows of section II.
            wsheet_Bridetra_Pl142_Ra.Range("B" + row + ":G" + (row + 2)).Style.Alignment.WrapText = true;

            row += 3;
            wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = "(1)";
            wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Value = "(2)";
            wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Value = "(3)";
            wsheet_Bridetra_Pl142_Ra.Cell("E" + row).Value = "(4)";
            wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Value = "(5)=(4)x80%";
            wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Value = "(6)=(3)x[(4)-(5)]";

            // Bolds and centres B36:G39, the section II header and legend, the same range as in
            // GetWb_Bridetra_Pl101.
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Font.Bold = true;
            wsheet_Bridetra_Pl142_Ra.Range(colStartName + rowStart + ":" + colFinishName + row).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            wsheet_Bridetra_Pl142_Ra.Columns(colStartName).Width = 2;

            // This uses the same filter and grouping as GetWb_Bridetra_Pl101. Here the row is
            // advanced at the top of each pass instead of the bottom.
            foreach (var item in ListData.Where(a => !string.IsNullOrEmpty(a.TSuat) && a.TSuat.Trim().Substring(0, 1).Equals("8")).GroupBy(a => new { a.THHDVu, a.Ty_Gia })
     .Select(g => new { MaxSuat = g.Max(x => x.TSuat), THHDVu = g.Key.THHDVu, Thtien = g.Sum(x => x.ThTien), tygia = g.Max(x => x.Ty_Gia) }).ToList())
            {
                // Advancing first takes the first item to row 40. After the loop row is the last
                // item's row, or 39 when no line matched.
                row++;

                // Because the increment comes first, the first item sits on row 40 and gets 40 -
                // 36 - 3 = 1, the same numbering as the other method.
                wsheet_Bridetra_Pl142_Ra.Cell("B" + row).Value = row - rowStart - 3;
                wsheet_Bridetra_Pl142_Ra.Cell("B" + row).DataType = XLDataType.Number;

                wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Value = item.THHDVu;
                wsheet_Bridetra_Pl142_Ra.Cell("C" + row).DataType = XLDataType.Text;
                wsheet_Bridetra_Pl142_Ra.Cell("C" + row).Style.Alignment.WrapText = true;

                // Here the amount is converted at the exchange rate and then rounded to whole
                // units. Column G below is not rounded, so G may not equal D × 2% exactly.
                wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Value = Math.Round(item.Thtien * (item.tygia > 1 ? item.tygia : 1), 0);
                wsheet_Bridetra_Pl142_Ra.Cell("D" + row).DataType = XLDataType.Number;
                try
                {
                    wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    wsheet_Bridetra_Pl142_Ra.Cell("D" + row).Style.NumberFormat.Format = "#.##0";
                }

                // The full rate in E is fixed at 10 here too, so G is always based on 10 minus the
                // parsed rate.
                wsheet_Bridetra_Pl142_Ra.Cell("E" + row).Value = 10;
                wsheet_Bridetra_Pl142_Ra.Cell("E" + row).DataType = XLDataType.Number;
                // If MaxSuat has no "%" after its first character or contains "KHAC", value stays
                // "0", and G then takes the full 10 percent of the amount.
                string value = "0";
                try
                {
                    // This parsing is the same as in GetWb_Bridetra_Pl101. Any change to one copy
                    // has to be made in the other.
                    if (!string.IsNullOrEmpty(item.MaxSuat) && item.MaxSuat.IndexOf("%") > 0 && item.MaxSuat.IndexOf("KHAC") < 0)
                    {
                        value = item.MaxSuat.Replace("%", "").Trim();

                        if (string.IsNullOrEmpty(value))
                        {
                            value = "0";
                        }
                    }
                    if (value.Contains("."))
                    {
                        value = value.Substring(0, value.IndexOf("."));
                    }
                    if (value.Contains(","))
                    {
                        value = value.Substring(0, value.IndexOf(","));
                    }
                }
                catch { }
                // The rate text is written and then the cell is switched to number type, with
                // "#.##0" applied if the first format throws.
                try
                {
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Value = value;
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Style.NumberFormat.Format = "#,##0";
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Value = value;
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).Style.NumberFormat.Format = "#.##0";
                    wsheet_Bridetra_Pl142_Ra.Cell("F" + row).DataType = XLDataType.Number;
                }
                try
                {
                    // Uses the same 10 minus rate formula as GetWb_Bridetra_Pl101, on the
                    // unrounded sum.
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Value = (item.Thtien * (10 - int.Parse(value)) / 100) * (item.tygia > 1 ? item.tygia : 1);
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Style.NumberFormat.Format = "#,##0";
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).DataType = XLDataType.Number;
                }
                catch
                {
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Value = (item.Thtien * (10 - int.Parse(value)) / 100) * (item.tygia > 1 ? item.tygia : 1);
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).Style.NumberFormat.Format = "#.##0";
                    wsheet_Bridetra_Pl142_Ra.Cell("G" + row).DataType = XLDataType.Number;
                }
            }
            // Unlike GetWb_Bridetra_Pl101, rowOut is the last row written rather than the next
            // free one. With no qualifying lines it is the legend row, rowStart + 3. rowDetailOut
            // and the column names describe section II only.
            colStartNameOut = colStartName;
            colFinishNameOut = colFinishName;
            rowDetailOut = rowStart;
            // rowOut keeps the last row written, so the caller's range from rowDetailOut to rowOut
            // covers section II's header, legend and all item rows.
            rowOut = row;

            return wsheet_Bridetra_Pl142_Ra;
        }

    }

}
