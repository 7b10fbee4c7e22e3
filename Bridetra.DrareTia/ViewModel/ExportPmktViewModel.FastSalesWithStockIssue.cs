/*
 * Writes an invoice list into the "Fast" worksheet of an existing workbook as a sales import
 * layout: one header row across columns A to AO, then one data row per invoice in date order. The
 * sLoaiHDon flag chooses the sources for the partner code, the buyer name and the description.
 * Each numeric cell is first written with a comma-grouped format; if that throws, the catch writes
 * the same value again with a dot-grouped, comma-decimal format. The caller gets back the sheet,
 * the column bounds, the header row and the next free row.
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
		/// Needs a sheet named "Fast" already in workbook, and a non-null sLoaiHDon, since Equals
		/// is called on it for every row. When sLoaiHDon is "V", supplier fields feed column A and
		/// the description; any other value uses customer fields.
		/// </summary>
		public ClosedXML.Excel.IXLWorksheet GetWb_Fast_HDKiemPx(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
		{
			IXLWorksheet worksheet = workbook.Worksheet("Fast");
			#region Format
			// These bounds drive the header styling below and are returned through the out
			// parameters.
			string colStartName = "A"; string colFinishName = "AO";
			// The header sits on row 1; row then advances as the write cursor.
			int rowDetail = 1, row = rowDetail;

			// Each header holds a label, a line break and the field code in parentheses. The wrap
			// text set below shows both on separate lines.
			worksheet.Cell("A" + row).Value = "Mã khách \n(ma_kh)";
			worksheet.Cell("B" + row).Value = "Người mua hàng \n(ong_ba)";
			worksheet.Cell("C" + row).Value = "Quyển sổ \n(ma_qs)";
			worksheet.Cell("D" + row).Value = "Số seri \n(so_seri)";
			worksheet.Cell("E" + row).Value = "Số chứng từ \n(so_ct)";
			worksheet.Cell("F" + row).Value = "Ngày c.từ \n(ngay_ct)";
			worksheet.Cell("G" + row).Value = "Số lượng:Q \n(so_luong)";
			worksheet.Cell("H" + row).Value = "Giá bán n.tệ:P1 \n(gia_nt2)";
			worksheet.Cell("I" + row).Value = "Tiền bán n.tệ:N1 \n(tien_nt2)";
			worksheet.Cell("J" + row).Value = "Giá vốn n.tệ:P1 \n(gia_nt)";
			worksheet.Cell("K" + row).Value = "Tiền vốn n.tệ:N1 \n(tien_nt)";
			worksheet.Cell("L" + row).Value = "Mã n.tệ \n(ma_nt)";
			worksheet.Cell("M" + row).Value = "Tỷ giá:R \n(ty_gia)";
			worksheet.Cell("N" + row).Value = "Giá bán:P0 \n(gia2)";
			worksheet.Cell("O" + row).Value = "Tiền bán:N0 \n(tien2)";
			worksheet.Cell("P" + row).Value = "Giá vốn:P0 \n(gia)";
			worksheet.Cell("Q" + row).Value = "Tiền vốn:N0 \n(tien)";
			worksheet.Cell("R" + row).Value = "Tỷ lệ chiết khấu \n(tl_ck)";
			worksheet.Cell("S" + row).Value = "Tiền chiết khấu n.tệ:N1 \n(tien_ck_nt)";
			worksheet.Cell("T" + row).Value = "Tiền chiết khấu:N0 \n(tien_ck)";
			worksheet.Cell("U" + row).Value = "Mã thuế \n(ma_thue)";
			worksheet.Cell("V" + row).Value = "Thuế suất \n(thue_suat)";
			worksheet.Cell("W" + row).Value = "Tiền thuế n.tệ:N1 \n(tien_thue_nt)";
			worksheet.Cell("X" + row).Value = "Tiền thuế:N0 \n(tien_thue)";
			worksheet.Cell("Y" + row).Value = "Mã nx (Tk nợ) \n(ma_nx)";
			worksheet.Cell("Z" + row).Value = "Tk doanh thu \n(tk_dt)";
			worksheet.Cell("AA" + row).Value = "Tk vật tư \n(tk_vt)";
			worksheet.Cell("AB" + row).Value = "Tk giá vốn \n(tk_gv)";
			worksheet.Cell("AC" + row).Value = "Tk chiết khấu \n(tk_ck)";
			worksheet.Cell("AD" + row).Value = "Tài khoản thuế \n(tk_thue_co)";
			worksheet.Cell("AE" + row).Value = "Mã kho \n(ma_kho)";
			worksheet.Cell("AF" + row).Value = "Mã vật tư \n(ma_vt)";
			worksheet.Cell("AG" + row).Value = "Diễn giải \n(dien_giai)";
			worksheet.Cell("AH" + row).Value = "Hạn thanh toán:N \n(han_tt)";
			worksheet.Cell("AI" + row).Value = "Loại hoá đơn \n(ma_gd)";
			worksheet.Cell("AJ" + row).Value = "Mã dự án \n(ma_vv_i)";
			worksheet.Cell("AK" + row).Value = "Mã phí \n(ma_phi_i)";
			worksheet.Cell("AL" + row).Value = "Khuyến mại \n(km_ck)";
			worksheet.Cell("AM" + row).Value = "Tk cp km \n(tk_km_i)";
			worksheet.Cell("AN" + row).Value = "Mã ĐVCS \n(ma_dvcs)";
			worksheet.Cell("AO" + row).Value = "Sử dụng HĐĐT \n(sd_hddt_yn)";

			// Bold, centring and wrapping apply only to the header row, across all 41 columns from
			// A to AO.
			worksheet.Range(colStartName + row + ":" + colFinishName + row).Style.Font.Bold = true;
			worksheet.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			worksheet.Range(colStartName + row + ":" + colFinishName + row).Style.Alignment.SetWrapText();

			// Column A gets width 2 even though it holds the partner code.
			worksheet.Columns(colStartName).Width = 2;

			// The header row is fitted to its wrapped text, then its height is doubled.
			worksheet.Row(row).AdjustToContents();
			worksheet.Row(row).Height *= 2;

			row++;

			// The invoices are copied into a new collection and sorted ascending by Ngay_Hoa_Don,
			// so ListData keeps its own order. OrderBy is stable, so invoices with the same date
			// stay in their input order.
			var listNew = new ObservableCollection<Invoice>(ListData);
			listNew = new ObservableCollection<Invoice>(listNew.OrderBy(x => x.Ngay_Hoa_Don));
			foreach (var item in listNew)
			{
				// A leading apostrophe plus the Text data type keeps codes such as "0012" from
				// becoming numbers.
				worksheet.Cell("A" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang); worksheet.Cell("A" + row).DataType = XLDataType.Text;
				// With "V" the buyer column gets only the apostrophe; otherwise it gets
				// Ong_Ba_Mua.
				worksheet.Cell("B" + row).Value = "'" + (sLoaiHDon.Equals("V") ? "" : item.Ong_Ba_Mua); worksheet.Cell("B" + row).DataType = XLDataType.Text;
				// Columns with no source data still get an apostrophe and the Text type, so every
				// column is filled on every row.
				worksheet.Cell("C" + row).Value = "'"; worksheet.Cell("C" + row).DataType = XLDataType.Text;
				worksheet.Cell("D" + row).Value = "'" + item.So_Seri; worksheet.Cell("D" + row).DataType = XLDataType.Text;
				worksheet.Cell("E" + row).Value = "'" + item.So_Hoa_Don; worksheet.Cell("E" + row).DataType = XLDataType.Text;
				// The invoice date keeps the DateTime type so the sheet stores a real date, not
				// text.
				worksheet.Cell("F" + row).Value = item.Ngay_Hoa_Don; worksheet.Cell("F" + row).DataType = XLDataType.DateTime;
				// The same try/catch shape repeats for most numeric columns. The catch writes the
				// identical value again and swaps only the format mask from "#,##0.00" to
				// "#.##0,00".
				try
				{
					worksheet.Cell("G" + row).Value = item.SLuong; worksheet.Cell("G" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("G" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("G" + row).Value = item.SLuong; worksheet.Cell("G" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("G" + row).DataType = XLDataType.Number;
				}
				try
				{
					worksheet.Cell("H" + row).Value = item.DGia; worksheet.Cell("H" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("H" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("H" + row).Value = item.DGia; worksheet.Cell("H" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("H" + row).DataType = XLDataType.Number;
				}

				try
				{
					// The sale amount in foreign currency uses an integer mask, unlike the
					// two-decimal mask for quantity and price.
					worksheet.Cell("I" + row).Value = item.ThTien; worksheet.Cell("I" + row).Style.NumberFormat.Format = "#,##0"; worksheet.Cell("I" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("I" + row).Value = item.ThTien; worksheet.Cell("I" + row).Style.NumberFormat.Format = "#.##0"; worksheet.Cell("I" + row).DataType = XLDataType.Number;
				}
				try
				{
					// Cost price and cost amount in foreign currency (J, K) are always 0.
					worksheet.Cell("J" + row).Value = 0; worksheet.Cell("J" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("J" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("J" + row).Value = 0; worksheet.Cell("J" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("J" + row).DataType = XLDataType.Number;
				}
				try
				{
					worksheet.Cell("K" + row).Value = 0; worksheet.Cell("K" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("K" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("K" + row).Value = 0; worksheet.Cell("K" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("K" + row).DataType = XLDataType.Number;
				}
				worksheet.Cell("L" + row).Value = "'" + item.Ma_Tte; worksheet.Cell("L" + row).DataType = XLDataType.Text;
				try
				{
					worksheet.Cell("M" + row).Value = item.Ty_Gia; worksheet.Cell("M" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("M" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("M" + row).Value = item.Ty_Gia; worksheet.Cell("M" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("M" + row).DataType = XLDataType.Number;
				}
				try
				{
					// Columns N and O convert price and amount by the exchange rate, e.g. DGia 10
					// with Ty_Gia 23000 gives 230000 in N.
					worksheet.Cell("N" + row).Value = item.DGia * item.Ty_Gia; worksheet.Cell("N" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("N" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("N" + row).Value = item.DGia * item.Ty_Gia; worksheet.Cell("N" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("N" + row).DataType = XLDataType.Number;

				}
				try
				{
					worksheet.Cell("O" + row).Value = item.ThTien * item.Ty_Gia; worksheet.Cell("O" + row).Style.NumberFormat.Format = "#,##0"; worksheet.Cell("O" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("O" + row).Value = item.ThTien * item.Ty_Gia; worksheet.Cell("O" + row).Style.NumberFormat.Format = "#.##0"; worksheet.Cell("O" + row).DataType = XLDataType.Number;
				}
				try
				{
					// Cost price and cost amount in local currency (P, Q) are also always 0.
					worksheet.Cell("P" + row).Value = 0; worksheet.Cell("P" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("P" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("P" + row).Value = 0; worksheet.Cell("P" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("P" + row).DataType = XLDataType.Number;
				}
				try
				{
					worksheet.Cell("Q" + row).Value = 0; worksheet.Cell("Q" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("Q" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("Q" + row).Value = 0; worksheet.Cell("Q" + row).Style.NumberFormat.Format = "#.##0,00"; worksheet.Cell("Q" + row).DataType = XLDataType.Number;
				}
				// The discount rate and both discount amounts are written as 0 with one format and
				// no fallback.
				worksheet.Cell("R" + row).Value = 0; worksheet.Cell("R" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("R" + row).DataType = XLDataType.Number;
				worksheet.Cell("S" + row).Value = 0; worksheet.Cell("S" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("S" + row).DataType = XLDataType.Number;
				worksheet.Cell("T" + row).Value = 0; worksheet.Cell("T" + row).Style.NumberFormat.Format = "#,##0.00"; worksheet.Cell("T" + row).DataType = XLDataType.Number;
				// The tax code stays empty, while the tax rate is computed next.
				worksheet.Cell("U" + row).Value = "'"; worksheet.Cell("U" + row).DataType = XLDataType.Text;

				// The rate starts as "0". It is read from TSuat only when TSuat contains a '%'
				// that is not its first character and does not contain "KHAC". For example "10%"
				// gives "10", "KHAC" keeps "0", and "%" alone trims to empty and falls back to
				// "0".
				var sTSuat = "0";
				if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
				{
					sTSuat = item.TSuat.Replace("%", "").Trim();
					if (string.IsNullOrEmpty(sTSuat)) sTSuat = "0";
				}
				// Anything after the first '.' or ',' is cut off, so "5.5" becomes "5". This
				// applies to the text only and does not round.
				if (sTSuat.Contains(".")) sTSuat = sTSuat.Substring(0, sTSuat.IndexOf("."));
				if (sTSuat.Contains(",")) sTSuat = sTSuat.Substring(0, sTSuat.IndexOf(","));
				// If the rate is still "0" but both tax and pre-tax amounts are positive, the rate
				// is derived from them. For example, 800 tax on 10000 gives 8. Math.Round rounds a
				// midpoint to even, so 12.5 gives 12.
				if ((item.Tien_Thue > 0) && (item.Tien_Tthue > 0) && sTSuat == "0")
					sTSuat = Math.Round(((item.Tien_Thue * 100) / item.Tien_Tthue)).ToString();

				try
				{
					// The rate goes in as a string, and the cell is then given the Number type.
					worksheet.Cell("V" + row).Value = sTSuat;
					worksheet.Cell("V" + row).Style.NumberFormat.Format = "#,##0"; worksheet.Cell("V" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("V" + row).Value = sTSuat;
					worksheet.Cell("V" + row).Style.NumberFormat.Format = "#.##0"; worksheet.Cell("V" + row).DataType = XLDataType.Number;
				}
				try
				{
					// W holds tax in the invoice currency; X multiplies it by Ty_Gia for local
					// currency, as O does for the amount.
					worksheet.Cell("W" + row).Value = item.Tien_Thue; worksheet.Cell("W" + row).Style.NumberFormat.Format = "#,##0"; worksheet.Cell("W" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("W" + row).Value = item.Tien_Thue; worksheet.Cell("W" + row).Style.NumberFormat.Format = "#.##0"; worksheet.Cell("W" + row).DataType = XLDataType.Number;
				}
				try
				{
					worksheet.Cell("X" + row).Value = item.Tien_Thue * item.Ty_Gia; worksheet.Cell("X" + row).Style.NumberFormat.Format = "#,##0"; worksheet.Cell("X" + row).DataType = XLDataType.Number;
				}
				catch
				{
					worksheet.Cell("X" + row).Value = item.Tien_Thue * item.Ty_Gia; worksheet.Cell("X" + row).Style.NumberFormat.Format = "#.##0"; worksheet.Cell("X" + row).DataType = XLDataType.Number;
				}
				// The ledger accounts: Y the debit account chosen by amount as in the other Fast
				// sales layout, then revenue, goods, cost of goods; AC (discount) stays empty and the
				// tax column AD takes _sTk33311.
				worksheet.Cell("Y" + row).Value = "'" + ((item.Tong_Tien > 20000000) ? _sTk331 : _sTk111); worksheet.Cell("Y" + row).DataType = XLDataType.Text;
				worksheet.Cell("Z" + row).Value = "'" + _sTk511; worksheet.Cell("Z" + row).DataType = XLDataType.Text;
				worksheet.Cell("AA" + row).Value = "'" + _sTk15; worksheet.Cell("AA" + row).DataType = XLDataType.Text;

				worksheet.Cell("AB" + row).Value = "'" + _sTk632; worksheet.Cell("AB" + row).DataType = XLDataType.Text;
				worksheet.Cell("AC" + row).Value = "'"; worksheet.Cell("AC" + row).DataType = XLDataType.Text;
				worksheet.Cell("AD" + row).Value = "'" + _sTk33311; worksheet.Cell("AD" + row).DataType = XLDataType.Text;
				// The warehouse code is left empty.
				worksheet.Cell("AE" + row).Value = "'"; worksheet.Cell("AE" + row).DataType = XLDataType.Text;

				// The goods code comes from MHHDVu.
				worksheet.Cell("AF" + row).Value = "'" + item.MHHDVu; worksheet.Cell("AF" + row).DataType = XLDataType.Text;
				// With "V" the description comes from InfoInvoiceBan; otherwise it comes from
				// InfoInvoiceMua.
				worksheet.Cell("AG" + row).Value = "'" + (sLoaiHDon.Equals("V") ? item.InfoInvoiceBan : item.InfoInvoiceMua); worksheet.Cell("AG" + row).DataType = XLDataType.Text;
				// Due date, invoice type, project, fee, promotion, promotion account, unit and
				// e-invoice flag are all left as empty text.
				worksheet.Cell("AH" + row).Value = "'"; worksheet.Cell("AH" + row).DataType = XLDataType.Text;
				worksheet.Cell("AI" + row).Value = "'"; worksheet.Cell("AI" + row).DataType = XLDataType.Text;
				worksheet.Cell("AJ" + row).Value = "'"; worksheet.Cell("AJ" + row).DataType = XLDataType.Text;
				worksheet.Cell("AK" + row).Value = "'"; worksheet.Cell("AK" + row).DataType = XLDataType.Text;
				worksheet.Cell("AL" + row).Value = "'"; worksheet.Cell("AL" + row).DataType = XLDataType.Text;
				worksheet.Cell("AM" + row).Value = "'"; worksheet.Cell("AM" + row).DataType = XLDataType.Text;
				worksheet.Cell("AN" + row).Value = "'"; worksheet.Cell("AN" + row).DataType = XLDataType.Text;
				worksheet.Cell("AO" + row).Value = "'"; worksheet.Cell("AO" + row).DataType = XLDataType.Text;
				// After the loop, row is one past the last data row. For an empty list it stays 2,
				// just below the header.
				row++;
			}
			#endregion

			// The out parameters are assigned only here, after all cells are written.
			colStartNameOut = colStartName;
			colFinishNameOut = colFinishName;
			rowDetailOut = rowDetail;
			rowOut = row;

			return worksheet;
		}
	}
}
