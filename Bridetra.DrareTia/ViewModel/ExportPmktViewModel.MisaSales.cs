/*
 * Writes the "Misa" sheet of a workbook: a bold, centred header row of 47 columns (A through AU),
 * then one row per invoice line from ListData, sorted by invoice date. Each row takes either the
 * seller or the buyer details, depending on sLoaiHDon. Account columns come from the class's _sTk
 * fields, and the VAT rate is parsed from the line's rate text or worked out from the amounts. The
 * method returns the sheet and, through out parameters, the first and last column letters, the
 * header row and the next free row.
 */
using ClosedXML.Excel;
using Bridetra.BaseViewModel;
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Windows;

namespace Bridetra.DrareTia.ViewModel
{
	public partial class ExportPmktViewModel : Bridetra.BaseViewModel.BaseViewModel
	{
		/// <summary>
		/// Expects the workbook to already hold a sheet named "Misa". sLoaiHDon must not be null,
		/// because Equals is called on it for every row, and ListData must not be null, because it
		/// is passed to the ObservableCollection constructor. An empty ListData gives only the
		/// header row, and rowOut comes back as 2.
		/// </summary>
		public IXLWorksheet GetWb_Misa_BanHang(out string colStartNameOut, out string colFinishNameOut, out int rowDetailOut, out int rowOut, XLWorkbook workbook, ObservableCollection<Invoice> ListData, string sLoaiHDon)
		{
			IXLWorksheet iXLWorksheet = workbook.Worksheet("Misa");
			string text = "A";
			string text2 = "AU";
			// num stays fixed as the header row number and is returned as rowDetailOut; num2 is
			// the row cursor that moves past each written row.
			int num = 1;
			int num2 = num;
			iXLWorksheet.Cell("A" + num2).Value = "Hiển thị trên sổ";
			iXLWorksheet.Cell("B" + num2).Value = "Hình thức bán hàng";
			iXLWorksheet.Cell("C" + num2).Value = "Phương thức thanh toán";
			iXLWorksheet.Cell("D" + num2).Value = "Kiêm phiếu xuất kho";
			iXLWorksheet.Cell("E" + num2).Value = "Lập kèm hóa đơn";
			iXLWorksheet.Cell("F" + num2).Value = "Đã lập hóa đơn";
			iXLWorksheet.Cell("G" + num2).Value = "Ngày hạch toán (*)";
			iXLWorksheet.Cell("H" + num2).Value = "Ngày chứng từ (*)";
			iXLWorksheet.Cell("I" + num2).Value = "Số chứng từ (*)";
			iXLWorksheet.Cell("J" + num2).Value = "Số phiếu xuất";
			iXLWorksheet.Cell("K" + num2).Value = "Lý do xuất";
			iXLWorksheet.Cell("L" + num2).Value = "Số hóa đơn";
			iXLWorksheet.Cell("M" + num2).Value = "Ngày hóa đơn";
			iXLWorksheet.Cell("N" + num2).Value = "Mã khách hàng";
			iXLWorksheet.Cell("O" + num2).Value = "Tên khách hàng";
			iXLWorksheet.Cell("P" + num2).Value = "Địa chỉ";
			iXLWorksheet.Cell("Q" + num2).Value = "Mã số thuế";
			iXLWorksheet.Cell("R" + num2).Value = "Diễn giải";
			iXLWorksheet.Cell("S" + num2).Value = "Nộp vào TK";
			iXLWorksheet.Cell("T" + num2).Value = "NV bán hàng";
			iXLWorksheet.Cell("U" + num2).Value = "Mã hàng (*)";
			iXLWorksheet.Cell("V" + num2).Value = "Tên hàng";
			iXLWorksheet.Cell("W" + num2).Value = "Hàng khuyến mại";
			iXLWorksheet.Cell("X" + num2).Value = "TK Tiền/Chi phí/Nợ (*)";
			iXLWorksheet.Cell("Y" + num2).Value = "TK Doanh thu/Có (*)";
			iXLWorksheet.Cell("Z" + num2).Value = "ĐVT";
			iXLWorksheet.Cell("AA" + num2).Value = "Số lượng";
			iXLWorksheet.Cell("AB" + num2).Value = "Đơn giá sau thuế";
			iXLWorksheet.Cell("AC" + num2).Value = "Đơn giá";
			iXLWorksheet.Cell("AD" + num2).Value = "Thành tiền";
			iXLWorksheet.Cell("AE" + num2).Value = "Tỷ lệ CK (%)";
			iXLWorksheet.Cell("AF" + num2).Value = "Tiền chiết khấu";
			iXLWorksheet.Cell("AG" + num2).Value = "TK chiết khấu";
			iXLWorksheet.Cell("AH" + num2).Value = "Giá tính thuế XK";
			iXLWorksheet.Cell("AI" + num2).Value = "% thuế XK";
			iXLWorksheet.Cell("AJ" + num2).Value = "Tiền thuế XK";
			iXLWorksheet.Cell("AK" + num2).Value = "TK thuế XK";
			iXLWorksheet.Cell("AL" + num2).Value = "% thuế GTGT";
			iXLWorksheet.Cell("AM" + num2).Value = "Tiền thuế GTGT";
			iXLWorksheet.Cell("AN" + num2).Value = "TK thuế GTGT";
			iXLWorksheet.Cell("AO" + num2).Value = "HH không TH trên tờ khai thuế GTGT";
			iXLWorksheet.Cell("AP" + num2).Value = "Kho";
			iXLWorksheet.Cell("AQ" + num2).Value = "TK giá vốn";
			iXLWorksheet.Cell("AR" + num2).Value = "TK Kho";
			iXLWorksheet.Cell("AS" + num2).Value = "Đơn giá vốn";
			iXLWorksheet.Cell("AT" + num2).Value = "Tiền vốn";
			iXLWorksheet.Cell("AU" + num2).Value = "Hàng hóa giữ hộ/bán hộ";
			// With text = "A", text2 = "AU" and num2 = 1 this builds the range "A1:AU1", so the
			// styling covers exactly the header cells.
			iXLWorksheet.Range(text + num2.ToString() + ":" + text2 + num2.ToString()).Style.Font.Bold = true;
			iXLWorksheet.Range(text + num2.ToString() + ":" + text2 + num2.ToString()).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
			iXLWorksheet.Columns(text).Width = 2.0;
			num2++;
			// Sorting works on a copy, so the caller's collection keeps its order. OrderBy is
			// stable, so lines that share a Ngay_Hoa_Don keep their input order.
			ObservableCollection<Invoice> observableCollection = new ObservableCollection<Invoice>(ListData);
			observableCollection = new ObservableCollection<Invoice>(observableCollection.OrderBy((Invoice x) => x.Ngay_Hoa_Don));
			foreach (Invoice item in observableCollection)
			{
				// Columns with no source value get a lone apostrophe typed as Text rather than
				// being left untouched; the same pattern repeats for J, K, S, T, W, AG, AK, AO,
				// AP, AT and AU.
				iXLWorksheet.Cell("A" + num2).Value = "'";
				iXLWorksheet.Cell("A" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("B" + num2).Value = "'";
				iXLWorksheet.Cell("B" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("C" + num2).Value = "'";
				iXLWorksheet.Cell("C" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("D" + num2).Value = "'";
				iXLWorksheet.Cell("D" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("E" + num2).Value = "'";
				iXLWorksheet.Cell("E" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("F" + num2).Value = "'";
				iXLWorksheet.Cell("F" + num2).DataType = XLDataType.Text;
				// The invoice date fills three columns: G, H and M.
				iXLWorksheet.Cell("G" + num2).Value = item.Ngay_Hoa_Don;
				iXLWorksheet.Cell("G" + num2).DataType = XLDataType.DateTime;
				iXLWorksheet.Cell("H" + num2).Value = item.Ngay_Hoa_Don;
				iXLWorksheet.Cell("H" + num2).DataType = XLDataType.DateTime;
				iXLWorksheet.Cell("I" + num2).Value = "'" + item.So_Hoa_Don;
				iXLWorksheet.Cell("I" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("J" + num2).Value = "'";
				iXLWorksheet.Cell("J" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("K" + num2).Value = "'";
				iXLWorksheet.Cell("K" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("L" + num2).Value = "'" + item.So_Hoa_Don;
				iXLWorksheet.Cell("L" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("M" + num2).Value = item.Ngay_Hoa_Don;
				iXLWorksheet.Cell("M" + num2).DataType = XLDataType.DateTime;
				// Only the exact, case-sensitive value "V" switches columns N to R to the seller
				// fields (MNCCap, Ten_Nban, Dchi_Nban, Mst_Nban, InfoInvoiceBan); any other value
				// uses the buyer fields.
				iXLWorksheet.Cell("N" + num2).Value = "'" + (sLoaiHDon.Equals("V") ? item.MNCCap : item.MKHang);
				iXLWorksheet.Cell("N" + num2).DataType = XLDataType.Text;
				// The buyer name falls back to Ong_Ba_Mua when Ten_Nmua is null or empty; if
				// reading them throws, the name stays empty. It is worked out for every row, but
				// for "V" it goes unused.
				string value = "";
				try
				{
					value = (string.IsNullOrEmpty(item.Ten_Nmua) ? item.Ong_Ba_Mua : item.Ten_Nmua);
				}
				catch
				{
				}
				iXLWorksheet.Cell("O" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? value : item.Ten_Nban);
				iXLWorksheet.Cell("O" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("P" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.Dchi_Nmua : item.Dchi_Nban);
				iXLWorksheet.Cell("P" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("Q" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.Mst_Nmua : item.Mst_Nban);
				iXLWorksheet.Cell("Q" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("R" + num2).Value = "'" + ((!sLoaiHDon.Equals("V")) ? item.InfoInvoiceMua : item.InfoInvoiceBan);
				iXLWorksheet.Cell("R" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("S" + num2).Value = "'";
				iXLWorksheet.Cell("S" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("T" + num2).Value = "'";
				iXLWorksheet.Cell("T" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("U" + num2).Value = "'" + item.MHHDVu;
				iXLWorksheet.Cell("U" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("V" + num2).Value = "'" + item.THHDVu;
				iXLWorksheet.Cell("V" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("W" + num2).Value = "'";
				iXLWorksheet.Cell("W" + num2).DataType = XLDataType.Text;
				// The cut-off is strictly greater than 20,000,000: a Tong_Tien of 20,000,001 gets
				// _sTk331, while exactly 20,000,000 gets _sTk111.
				iXLWorksheet.Cell("X" + num2).Value = ((item.Tong_Tien > 20000000m) ? ("'" + _sTk331) : ("'" + _sTk111));
				iXLWorksheet.Cell("X" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("Y" + num2).Value = "'" + _sTk511;
				iXLWorksheet.Cell("Y" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("Z" + num2).Value = "'" + item.DVTinh;
				iXLWorksheet.Cell("Z" + num2).DataType = XLDataType.Text;
				// Quantity gets a two-decimal format; if setting that format throws, the catch
				// applies the pattern with swapped separators instead. Every numeric column below
				// uses the same try/catch pairing.
				iXLWorksheet.Cell("AA" + num2).Value = item.SLuong;
				iXLWorksheet.Cell("AA" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AA" + num2).Style.NumberFormat.Format = "#,##0.00";
				}
				catch
				{
					iXLWorksheet.Cell("AA" + num2).Style.NumberFormat.Format = "#.##0,00";
				}
				// The after-tax unit price is always written as 0 here, whatever the invoice
				// holds.
				iXLWorksheet.Cell("AB" + num2).Value = 0;
				iXLWorksheet.Cell("AB" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AB" + num2).Style.NumberFormat.Format = "#,##0.00";
				}
				catch
				{
					iXLWorksheet.Cell("AB" + num2).Style.NumberFormat.Format = "#.##0,00";
				}
				iXLWorksheet.Cell("AC" + num2).Value = item.DGia;
				iXLWorksheet.Cell("AC" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AC" + num2).Style.NumberFormat.Format = "#,##0.00";
				}
				catch
				{
					iXLWorksheet.Cell("AC" + num2).Style.NumberFormat.Format = "#.##0,00";
				}
				iXLWorksheet.Cell("AD" + num2).Value = item.ThTien;
				iXLWorksheet.Cell("AD" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AD" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AD" + num2).Style.NumberFormat.Format = "#.##0";
				}
				// AE, AH, AI and AJ are assigned the string "0" and then given the Number type;
				// the rate in AL is written the same way.
				iXLWorksheet.Cell("AE" + num2).Value = "0";
				iXLWorksheet.Cell("AE" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AE" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AE" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AF" + num2).Value = item.Tien_Ckkm;
				iXLWorksheet.Cell("AF" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AF" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AF" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AG" + num2).Value = "'";
				iXLWorksheet.Cell("AG" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AH" + num2).Value = "0";
				iXLWorksheet.Cell("AH" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AH" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AH" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AI" + num2).Value = "0";
				iXLWorksheet.Cell("AI" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AI" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AI" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AJ" + num2).Value = "0";
				iXLWorksheet.Cell("AJ" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AJ" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AJ" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AK" + num2).Value = "'";
				iXLWorksheet.Cell("AK" + num2).DataType = XLDataType.Text;
				// The rate starts at "0" and is taken from TSuat only when TSuat has a "%" after
				// its first character and does not contain "KHAC". For example "10%" gives "10",
				// "%5" stays "0" and "KHAC5%" stays "0".
				string text3 = "0";
				if (!string.IsNullOrEmpty(item.TSuat) && item.TSuat.IndexOf("%") > 0 && item.TSuat.IndexOf("KHAC") < 0)
				{
					text3 = item.TSuat.Replace("%", "").Trim();
					if (string.IsNullOrEmpty(text3))
					{
						text3 = "0";
					}
				}
				// Anything from the first "." or "," onward is dropped, so "8.5" becomes "8". A
				// value like "0.0" becomes "0", so it also reaches the fallback below.
				if (text3.Contains("."))
				{
					text3 = text3.Substring(0, text3.IndexOf("."));
				}
				if (text3.Contains(","))
				{
					text3 = text3.Substring(0, text3.IndexOf(","));
				}
				// The fallback runs only when the rate is still "0" and both Tien_Thue and
				// Tien_Tthue are positive. For example, 80,000 * 100 / 1,000,000 gives "8".
				// Math.Round on a decimal rounds midpoints to even, so 12.5 gives "12".
				if (item.Tien_Thue > 0m && item.Tien_Tthue > 0m && text3 == "0")
				{
					text3 = Math.Round(item.Tien_Thue * 100m / item.Tien_Tthue, 0).ToString();
				}
				iXLWorksheet.Cell("AL" + num2).Value = text3;
				iXLWorksheet.Cell("AL" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AL" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AL" + num2).Style.NumberFormat.Format = "#.##0";
				}
				// Unlike the rate, the VAT amount is written straight from Tien_Thue, with no
				// check against the rate.
				iXLWorksheet.Cell("AM" + num2).Value = item.Tien_Thue;
				iXLWorksheet.Cell("AM" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AM" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AM" + num2).Style.NumberFormat.Format = "#.##0";
				}
				// The VAT, cost and stock account columns (AN, AQ, AR) take the same class fields
				// on every row, whatever the invoice type.
				iXLWorksheet.Cell("AN" + num2).Value = "'" + _sTk33311;
				iXLWorksheet.Cell("AN" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AO" + num2).Value = "'";
				iXLWorksheet.Cell("AO" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AP" + num2).Value = "'";
				iXLWorksheet.Cell("AP" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AQ" + num2).Value = "'" + _sTk632;
				iXLWorksheet.Cell("AQ" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AR" + num2).Value = "'" + _sTk15;
				iXLWorksheet.Cell("AR" + num2).DataType = XLDataType.Text;
				// The unit cost column AS is fixed at 0, while the cost amount column AT is left
				// as the apostrophe placeholder.
				iXLWorksheet.Cell("AS" + num2).Value = 0;
				iXLWorksheet.Cell("AS" + num2).DataType = XLDataType.Number;
				try
				{
					iXLWorksheet.Cell("AS" + num2).Style.NumberFormat.Format = "#,##0";
				}
				catch
				{
					iXLWorksheet.Cell("AS" + num2).Style.NumberFormat.Format = "#.##0";
				}
				iXLWorksheet.Cell("AT" + num2).Value = "'";
				iXLWorksheet.Cell("AT" + num2).DataType = XLDataType.Text;
				iXLWorksheet.Cell("AU" + num2).Value = "'";
				iXLWorksheet.Cell("AU" + num2).DataType = XLDataType.Text;
				// The cursor moves on once per invoice line, so row n + 1 holds the n-th sorted
				// item.
				num2++;
			}
			// The returned bounds describe the written block: with three invoices, rows 2 to 4 are
			// filled, rowDetailOut is 1, rowOut is 5, and the columns run from "A" to "AU".
			colStartNameOut = text;
			colFinishNameOut = text2;
			rowDetailOut = num;
			rowOut = num2;
			return iXLWorksheet;
		}
	}
}
