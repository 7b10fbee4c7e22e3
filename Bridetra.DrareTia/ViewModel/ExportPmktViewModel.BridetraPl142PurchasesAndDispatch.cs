/*
 * Builds an Excel invoice report with ClosedXML from a collection of invoice lines.
 * GetWb_BridetraInvoice creates the workbook and its single "Bridetra_Invoice" sheet, then picks a
 * layout builder from SelectedLoaiBkCt.Id. Each builder fills the sheet and reports a column span
 * and a start and end row through out parameters. The caller then draws borders over that reported
 * range, so every builder must return a range that covers its last table. GetWb_Bridetra_Pl142_Vao
 * writes a purchases table of 8% lines, then the header of a sales table with five numbered rows.
 */
using ClosedXML.Excel;
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Bridetra.DrareTia.ViewModel
{
    public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Draws its own borders for the purchases table and returns the sheet. Its out values
        /// describe only the sales section: columns B to G, from that section's header row to the
        /// row after its fifth number. The caller borders exactly that range.
        /// </summary>
        public static ClosedXML.Excel.IXLWorksheet GetWb_Bridetra_Pl142_Vao(out System.String colStartNameOut, out System.String colFinishNameOut, out System.Int32 rowDetailOut, out System.Int32 rowOut, ClosedXML.Excel.XLWorkbook workbook, System.Collections.ObjectModel.ObservableCollection<Bridetra.DrareTia.DTO.Invoice> ListData)
        {
            var ws = workbook.Worksheet("Bridetra_Invoice");
            // Rows 1 to 22 are hidden so the sheet opens on this layout. The "Bridetra_Invoice"
            // sheet must already exist, which the caller ensures before calling here.
            for (int i = 1; i < 22 + 1; i++)
            {
                ws.Row(i).Hide();
            }

            ws.Range("B25:E25").Value = "I. Hàng hóa, dịch vụ mua vào trong kỳ được áp dụng mức thuế suất thuế giá trị gia tăng 8% (áp dụng cho người nộp thuế kê khai theo phương pháp khấu trừ thuế)";
            ws.Range("B25:E25").Merge();

            ws.Range("B35:G35").Style.Alignment.WrapText = true;

            // RowDetail marks the top header row (26). Row then advances through the header and
            // the data, and both set the ranges styled below.
            var RowDetail = 26;
            var Row = RowDetail;

            string start = "B", finish = "E";


            ws.Cell("B" + Row).Value = "STT";
            ws.Cell("C" + Row).Value = "Tên hàng hóa, dịch vụ";
            ws.Cell("D" + Row).Value = "Giá trị hàng hóa, dịch vụ mua vào chưa có thuế GTGT được khấu trừ trong kỳ";
            ws.Cell("E" + Row).Value = "Thuế GTGT của hàng hóa, dịch vụ mua vào được khấu trừ trong kỳ";

            // Each header cell spans three rows, 26 to 28, so the column-number labels land on row
            // 29 after the jump of 3.
            ws.Range("B" + Row + ":B" + (Row + 2)).Merge();
            ws.Range("C" + Row + ":C" + (Row + 2)).Merge();
            ws.Range("D" + Row + ":D" + (Row + 2)).Merge();
            ws.Range("E" + Row + ":E" + (Row + 2)).Merge();

            ws.Range("B" + Row + ":E" + (Row + 2)).Style.Alignment.WrapText = true;
            Row += 3;
            ws.Cell("B" + Row).Value = "(1)";
            ws.Cell("C" + Row).Value = "(2)";
            ws.Cell("D" + Row).Value = "(3)";
            ws.Cell("E" + Row).Value = "(4)";

            // Bold and centring cover only rows 26 to 29 here, because no data row has been
            // written yet.
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Font.Bold = true;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;
            // Column B is narrowed to width 2, and this is set again for section II.
            ws.Columns(start).Width = 2;

            // Only lines whose tax rate text starts with "8" after trimming are kept, and null or
            // empty rates are skipped. Lines are grouped by item name and exchange rate, so the
            // same name at different tax rates becomes one row with summed amounts and the
            // largest tax rate, while different exchange rates stay on separate rows.
            foreach (var g in ListData.Where(a => !string.IsNullOrEmpty(a.TSuat) && a.TSuat.Trim().Substring(0, 1).Equals("8"))
                .GroupBy(a => new { a.THHDVu, a.Ty_Gia })
                .Select(g => new
                {
                    TSuat = g.Max(x => x.TSuat),
                    THHDVu = g.Key.THHDVu,
                    ThTien = g.Sum(x => x.ThTien),
                    Tien_Thue = g.Sum(x => x.Tien_Thue),
                    tygia = g.Max(x => x.Ty_Gia)
                }).ToList())
            {
                Row++;
                // Numbering is derived from the row: the first item goes on row 30, which gives 30
                // − 26 − 3 = 1.
                ws.Cell("B" + Row).Value = (Row - RowDetail - 3);
                ws.Cell("B" + Row).DataType = XLDataType.Number;

                ws.Cell("C" + Row).Value = g.THHDVu;
                ws.Cell("C" + Row).DataType = XLDataType.Text;

                ws.Cell("C" + Row).Style.Alignment.WrapText = true;

                // The summed value is converted at the exchange rate and then rounded to whole
                // units, and a rate of 1 or less counts as 1. For example, 100.4 at a rate of 25000
                // becomes 100.4 × 25000 = 2,510,000.
                ws.Cell("D" + Row).Value = Math.Round(g.ThTien * (g.tygia > 1 ? g.tygia : 1), 0);
                // The format "#,##0" shows a thousands separator and no decimals.
                ws.Cell("D" + Row).DataType = XLDataType.Number;
                try
                {
                    ws.Cell("D" + Row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    ws.Cell("D" + Row).Style.NumberFormat.Format = "#.##0";
                }

                // Unlike column D, the tax is not rounded after the exchange rate is applied, so
                // the cell can hold fractions that only the number format hides.
                ws.Cell("E" + Row).Value = g.Tien_Thue * (g.tygia > 1 ? g.tygia : 1);
                // Applying the exchange rate gives E the same currency basis as column D.
                ws.Cell("E" + Row).DataType = XLDataType.Number;
                try
                {
                    ws.Cell("E" + Row).Style.NumberFormat.Format = "#,##0";
                }
                catch
                {
                    ws.Cell("E" + Row).Style.NumberFormat.Format = "#.##0";
                }

            }
            // The border range runs from the header to the last data row. With no 8% lines it
            // covers only rows 26 to 29.
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Dotted;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.OutsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;

            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;

            // The section II title goes on the row right after the last purchases row. With two
            // items that is row 32.
            Row++;
            ws.Range("B" + Row + ":E" + Row).Value = "II. Hàng hóa, dịch vụ bán ra trong kỳ";
            ws.Range("B" + Row + ":E" + Row).Merge();
            ws.Range("B" + Row + ":E" + Row).Style.Alignment.WrapText = true;

            Row++;

            // RowDetail is moved to the new header row. The bold range and the returned range then
            // cover section II only, and in the two-item case this is row 33.
            RowDetail = Row;
            Row = RowDetail;

            start = "B";
            finish = "G";


            ws.Cell("B" + Row).Value = "STT";
            ws.Cell("C" + Row).Value = "Tên hàng hóa, dịch vụ";
            ws.Cell("D" + Row).Value = "Giá trị hàng hóa, dịch vụ chưa có thuế GTGT";
            ws.Cell("E" + Row).Value = "Thuế suất";
            ws.Cell("F" + Row).Value = "Thuế suất";
            ws.Cell("G" + Row).Value = "Thuế GTGT được giảm";

            ws.Range("B" + Row + ":B" + (Row + 2)).Merge();
            ws.Range("C" + Row + ":C" + (Row + 2)).Merge();
            ws.Range("D" + Row + ":D" + (Row + 2)).Merge();
            ws.Range("E" + Row + ":E" + (Row + 2)).Merge();
            ws.Range("F" + Row + ":F" + (Row + 2)).Merge();
            ws.Range("G" + Row + ":G" + (Row + 2)).Merge();

            // These widths apply to whole columns, so they also size columns C to E of the
            // purchases table above.
            ws.Column("C").Width = 70;
            ws.Column("D").Width = 25;
            ws.Column("E").Width = 25;
            ws.Column("F").Width = 12;
            ws.Column("G").Width = 25;

            ws.Range("B" + Row + ":G" + (Row + 2)).Style.Alignment.WrapText = true;
            Row += 3;
            ws.Cell("B" + Row).Value = "(1)";
            ws.Cell("C" + Row).Value = "(2)";
            ws.Cell("D" + Row).Value = "(3)";
            ws.Cell("E" + Row).Value = "(4)";
            // These labels hold the formulas only as text. No reduced-tax values are computed or
            // written.
            ws.Cell("F" + Row).Value = "(5)=(4)x80%";
            ws.Cell("G" + Row).Value = "(6)=(3)x[(4)-(5)]";

            ws.Range(start + RowDetail + ":" + finish + Row).Style.Font.Bold = true;
            ws.Range(start + RowDetail + ":" + finish + Row).Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;
            ws.Columns(start).Width = 2;

            // Five numbers, 1 to 5, are written in column B on consecutive rows, and Row ends one
            // past the last of them. In the two-item case the labels are on row 36, the numbers on
            // rows 37 to 41, and Row finishes at 42.
            Row++;
            for (int i = 1; i < 6; i++)
            {
                ws.Cell("B" + Row).Value = i.ToString();
                Row++;
            }

            // These out values are what GetWb_BridetraInvoice uses to border the sales table.
            colStartNameOut = start;
            colFinishNameOut = finish;
            rowDetailOut = RowDetail;
            rowOut = Row;

            return ws;
        }

        /// <summary>
        /// Returns a new workbook filled according to SelectedLoaiBkCt.Id. Only the two "Mau"
        /// layouts receive sLoaiHDon.
        /// </summary>
        public ClosedXML.Excel.XLWorkbook GetWb_BridetraInvoice(System.Collections.ObjectModel.ObservableCollection<Bridetra.DrareTia.DTO.Invoice> ListData, string sLoaiHDon)
        {
            var workbook = new XLWorkbook();
            try
            {
                // The sheet is created here, and the builders fetch it again by this exact name.
                workbook.AddWorksheet("Bridetra_Invoice");
                var ws = workbook.Worksheet("Bridetra_Invoice");
                string start = "A", finish = "A";

                var RowDetail = 2;
                var Row = RowDetail;

                // Ids "0" to "4" each pick one builder. Any other id leaves start and finish at
                // "A" and both rows at 2, so only cell A2 of an empty sheet gets borders.
                if (SelectedLoaiBkCt.Id.Equals("0"))
                {
                    ws = GetWb_Bridetra_Mau1(out   start,
        out   finish,
        out   RowDetail,
        out   Row,
        workbook,
        ListData, sLoaiHDon);

                    // Columns are first fitted to their contents. The fixed widths that follow
                    // then override that fit for the long text columns.
                    ws.Columns(start, finish).AdjustToContents();

                    ws.Column("E").Width = 80;
                    ws.Column("I").Width = 80;
                }
                else if (SelectedLoaiBkCt.Id.Equals("1"))
                {
                    ws = GetWb_Bridetra_Mau2(out   start,
        out   finish,
        out   RowDetail,
        out   Row,
        workbook,
        ListData, sLoaiHDon);
                    ws.Columns(start, finish).AdjustToContents();
                    ws.Column("J").Width = 80;
                    ws.Column("L").Width = 80;
                    ws.Column("N").Width = 80;
                }
                else if (SelectedLoaiBkCt.Id.Equals("2"))
                {
                    // The Pl101 and Pl142 layouts set their own column widths, so no fitting is
                    // done here.
                    ws = GetWb_Bridetra_Pl101(out   start ,
 out   finish,
 out   RowDetail,
 out   Row,
 workbook,
 ListData);
                }
                else if (SelectedLoaiBkCt.Id.Equals("3"))
                {
                    ws = GetWb_Bridetra_Pl142_Vao(out   start ,
 out   finish,
 out   RowDetail,
 out   Row,
 workbook,
 ListData);
                }
                else if (SelectedLoaiBkCt.Id.Equals("4"))
                {
                    ws = GetWb_Bridetra_Pl142_Ra(out   start ,
 out   finish,
 out   RowDetail,
 out   Row,
 workbook,
 ListData);
                }



                // Borders are drawn over the range the chosen builder reported. For id "3" this is
                // the sales section only, since the purchases table is bordered inside its
                // builder.
                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Dotted;
                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.OutsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;

                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
                ws.Range(start + RowDetail + ":" + finish + Row).Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;


            }
            catch (Exception ex)
            {
                // Any exception shows its full text in a message box. The workbook is then
                // returned in whatever state it had reached, so the caller gets a possibly partial
                // workbook instead of the exception.
                System.Windows.MessageBox.Show(ex.ToString());
                return workbook;
            }
            return workbook;
        }



    }
}
