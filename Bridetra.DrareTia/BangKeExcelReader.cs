/*
 * Reads an invoice list from the first worksheet of an Excel file and returns it as a JSON string
 * of invoice objects. It finds the header row, whose first used cell reads "STT", and maps each
 * header text to its column number. It then walks every row below that header and builds a
 * HoaDonItem from the cells, locating each column by a header prefix. Dates are reformatted and
 * status texts are turned into numeric codes along the way. On success the result is an indented
 * JSON envelope holding the list and its count; a missing header or any exception instead comes
 * back as a string that starts with "ERRO: ".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Newtonsoft.Json;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Đọc file Excel bảng kê hóa đơn
    /// và trả về KQ = JSON mảng hóa đơn.
    /// </summary>
    public static class BangKeExcelReader
    {
        /// <summary>
        /// Takes a path and returns either the JSON envelope or an "ERRO: " string, so callers must
        /// check the prefix before parsing the result. Every lookup goes through the header
        /// dictionary built here, which the helper methods below share.
        /// </summary>
        public static string DocExcelHoaDonRaJson(string filePath)
        {
            // All work sits inside this try, so a bad path, a locked file, a workbook with no
            // sheets or a cell read failure surfaces as the "ERRO: " text from the catch block
            // instead of as an exception.
            try
            {
                var danhSach = new List<HoaDonItem>();
                // FileShare.ReadWrite lets the file be read even while another process still holds
                // it open for writing.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var wb = new XLWorkbook(fs))
                {
                    // Only the first worksheet is read, and any later sheets are ignored. First()
                    // throws on a workbook with no sheets, and the catch turns that into an error
                    // string.
                    var ws = wb.Worksheets.First();
                    // Excel row numbers start at 1, so 0 can stand for "no header row found".
                    var headerRow = 0;
                    foreach (var r in ws.RowsUsed())
                    {
                        // Only the first non-empty cell of each row is tested, so "STT" placed
                        // after another filled cell in the same row is not recognised as the
                        // header.
                        var c = r.CellsUsed().FirstOrDefault();
                        if (c != null && c.GetString().Trim().Equals("STT", StringComparison.OrdinalIgnoreCase)) { headerRow = r.RowNumber(); break; }
                    }
                    if (headerRow == 0) return "ERRO: Không tìm thấy dòng tiêu đề (STT) trong file Excel";
                    var header = new Dictionary<string, int>();  // tên cột → vị trí
                    // If two header cells trim to the same text, the later column overwrites the
                    // earlier one, so only the rightmost of those columns is read.
                    foreach (var c in ws.Row(headerRow).CellsUsed()) header[c.GetString().Trim()] = c.Address.ColumnNumber;
                    // Every row up to the last used row of the sheet is visited, including empty
                    // rows in between; the check on the invoice number filters those out.
                    var lastRow = ws.LastRowUsed().RowNumber();
                    for (int r = headerRow + 1; r <= lastRow; r++)
                    {
                        var row = ws.Row(r);
                        var soHd = Str(row, header, "Số hóa đơn");
                        // Rows with no invoice number, such as blank lines or trailing total rows,
                        // produce no item. A row with a non-numeric number is still kept, with
                        // Shdon left null.
                        if (soHd == null) continue;
                        var ngayLap = Str(row, header, "Ngày lập");
                        // The raw cell is fetched again because Str loses the cell type. A cell
                        // typed as a date would otherwise yield text in whatever form its
                        // formatting gives, which the exact dd/MM/yyyy parse below could reject.
                        var oNgayLap = GetCell(row, header, "Ngày lập");
                        // For example, a date cell holding 8 May 2026 becomes "08/05/2026". That
                        // string then feeds both Tdlap and Thlap.
                        if (oNgayLap != null && oNgayLap.DataType == XLDataType.DateTime) ngayLap = oNgayLap.GetDateTime().ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        var item = new HoaDonItem
                        {
                            Khmshdon = Int(Str(row, header, "Ký hiệu mẫu số")),
                            Khhdon = Str(row, header, "Ký hiệu hóa đơn"),
                            Shdon = Int(soHd),
                            Tdlap = NgayLapToUtc(ngayLap),
                            Nbmst = Str(row, header, "MST người bán"),
                            Nbten = Str(row, header, "Tên người bán"),
                            Nmmst = Str(row, header, "MST người mua"),
                            Nmten = Str(row, header, "Tên người mua"),
                            Nmdchi = Str(row, header, "Địa chỉ người mua"),
                            Tgtcthue = Num(row, header, "Tổng tiền chưa thuế"),
                            Tgtthue = Num(row, header, "Tổng tiền thuế"),
                            Ttcktmai = Num(row, header, "Tổng tiền chiết khấu thương mại"),
                            Tgtphi = Num(row, header, "Tổng tiền phí"),
                            Tgtttbso = Num(row, header, "Tổng tiền thanh toán"),
                            Dvtte = Str(row, header, "Đơn vị tiền tệ"),
                            Tgia = Num(row, header, "Tỷ giá"),
                        };
                        // The numeric template code is padded to two digits, so "1" gives Khmshdon
                        // 1 and Hdon "01". Text that is not an integer leaves both fields null.
                        if (item.Khmshdon.HasValue) item.Hdon = item.Khmshdon.Value.ToString("00");
                        // Thlap is year*100+month taken from the local date before any UTC shift,
                        // so "08/05/2026" gives 202605 even though Tdlap falls on 7 May. A date
                        // text cell not in exact dd/MM/yyyy form leaves both Thlap and Tdlap null.
                        if (ngayLap != null && DateTime.TryParseExact(ngayLap, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var ngay)) item.Thlap = ngay.Year * 100 + ngay.Month;
                        // t is a shared out variable for both lookups. Status text missing from a
                        // map leaves Tthai or Ttxly null instead of failing the row.
                        int t;
                        // The lookup ignores case but otherwise needs the whole trimmed text to
                        // match a key exactly.
                        var ttr = Str(row, header, "Trạng thái hóa đơn"); if (ttr != null && MapTthai.TryGetValue(ttr, out t)) item.Tthai = t;
                        var kq = Str(row, header, "Kết quả kiểm tra"); if (kq != null && MapTtxly.TryGetValue(kq, out t)) item.Ttxly = t;
                        danhSach.Add(item);
                    }
                }
                // The envelope always reports error null and code 0 on this path. Every HoaDonItem
                // property is written, including nulls and the empty lists, so the output has the
                // same keys for each item.
                return JsonConvert.SerializeObject(new { datas = danhSach, totalRows = danhSach.Count, error = (string)null, code = 0 }, Formatting.Indented);
            }
            catch (Exception e)
            {
                // The text from e.ToString() includes the exception type and stack trace, and it
                // shares the "ERRO: " prefix with the missing-header case above.
                return "ERRO: " + e.ToString();
            }
        }

        // cột theo tên (prefix khớp)
        private static IXLCell GetCell(IXLRow row, Dictionary<string, int> cols, string prefix)
        {
            // The match ignores case and uses the first matching key the dictionary enumerates. A
            // header such as "Ngày lập hóa đơn" therefore answers to "Ngày lập", and a column with
            // no matching header yields null instead of an exception.
            var key = cols.Keys.FirstOrDefault(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            // cols[key] holds the column number taken from the header row, so the cell sits in
            // that column of the given row.
            return key == null ? null : row.Cell(cols[key]);
        }
        private static string Str(IXLRow row, Dictionary<string, int> cols, string prefix)
        {
            var cell = GetCell(row, cols, prefix);
            // A missing column and an empty cell are treated alike and both return null.
            if (cell == null || cell.IsEmpty()) return null;
            var s = cell.GetString().Trim();
            // Whitespace-only text trims to length 0 and is also reported as null, so callers only
            // test for null.
            return s.Length == 0 ? null : s;
        }
        private static double? Num(IXLRow row, Dictionary<string, int> cols, string prefix)
        {
            var cell = GetCell(row, cols, prefix);
            if (cell == null || cell.IsEmpty()) return null;
            // Cells already typed as numbers are returned directly, which avoids depending on
            // their display format.
            if (cell.DataType == XLDataType.Number) return cell.GetDouble();
            // Text cells are parsed with the invariant culture and NumberStyles.Any, so "1,234.5"
            // gives 1234.5. Text that does not parse gives null, not zero.
            return double.TryParse(cell.GetString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : (double?)null;
        }
        private static int? Int(string s)
        {
            // Null or non-integer text such as "1.5" fails TryParse and gives null, so absent and
            // invalid values look the same to callers.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : (int?)null;
        }
        // "08/05/2026" (giờ VN) → UTC ISO
        private static string NgayLapToUtc(string s)
        {
            // The parsed date has no time zone and a time of midnight, and subtracting 7 hours
            // gives its UTC instant. For example, "08/05/2026" becomes "2026-05-07T17:00:00Z",
            // while any other text or null gives null.
            return s != null && DateTime.TryParseExact(s, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? d.AddHours(-7).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
                : null;
        }

        /// <summary>
        /// Maps the trimmed "Trạng thái hóa đơn" text to codes 1 to 6, ignoring case.
        /// </summary>
        private static readonly Dictionary<string, int> MapTthai = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "Hóa đơn mới", 1 }, { "Hóa đơn thay thế", 2 }, { "Hóa đơn điều chỉnh", 3 },
            { "Hóa đơn đã bị thay thế", 4 }, { "Hóa đơn đã bị điều chỉnh", 5 }, { "Hóa đơn đã bị hủy", 6 }
        };
        /// <summary>
        /// Maps the trimmed "Kết quả kiểm tra" text to codes 0 to 8, ignoring case. A text absent
        /// from this table leaves Ttxly null.
        /// </summary>
        private static readonly Dictionary<string, int> MapTtxly = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "Tổng cục thuế đã nhận", 0 }, { "Đang tiến hành kiểm tra điều kiện cấp mã", 1 },
            { "CQT từ chối hóa đơn theo từng lần phát sinh", 2 }, { "Hóa đơn đủ điều kiện cấp mã", 3 },
            { "Hóa đơn không đủ điều kiện cấp mã", 4 }, { "Đã cấp mã hóa đơn", 5 },
            { "Tổng cục thuế đã nhận không mã", 6 }, { "Đã kiểm tra định kỳ HDDT không mã", 7 },
            { "Cục Thuế đã nhận hóa đơn có mã khởi tạo từ máy tính tiền", 8 }
        };
    }

    // DTO theo JSON hóa đơn (camelCase)
    public class HoaDonItem
    {
        /// <summary>
        /// BangKeExcelReader fills only the properties it reads from columns, plus Hdon, Thlap,
        /// Tthai and Ttxly. All other properties stay at their defaults and are serialized that
        /// way.
        /// </summary>
        [JsonProperty("nbmst")] public string Nbmst { get; set; }
        [JsonProperty("khmshdon")] public int? Khmshdon { get; set; }
        [JsonProperty("khhdon")] public string Khhdon { get; set; }
        [JsonProperty("shdon")] public int? Shdon { get; set; }
        [JsonProperty("cqt")] public string Cqt { get; set; }
        [JsonProperty("dvtte")] public string Dvtte { get; set; }
        [JsonProperty("hdon")] public string Hdon { get; set; }
        [JsonProperty("hsgcma")] public string Hsgcma { get; set; }
        [JsonProperty("hsgoc")] public string Hsgoc { get; set; }
        [JsonProperty("hthdon")] public int? Hthdon { get; set; }
        [JsonProperty("htttoan")] public int? Htttoan { get; set; }
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("idtbao")] public string Idtbao { get; set; }
        [JsonProperty("khdon")] public string Khdon { get; set; }
        [JsonProperty("khhdgoc")] public string Khhdgoc { get; set; }
        [JsonProperty("khmshdgoc")] public string Khmshdgoc { get; set; }
        [JsonProperty("lhdgoc")] public string Lhdgoc { get; set; }
        [JsonProperty("mhdon")] public string Mhdon { get; set; }
        [JsonProperty("mtdiep")] public string Mtdiep { get; set; }
        [JsonProperty("mtdtchieu")] public string Mtdtchieu { get; set; }
        [JsonProperty("nbdchi")] public string Nbdchi { get; set; }
        [JsonProperty("chma")] public string Chma { get; set; }
        [JsonProperty("chten")] public string Chten { get; set; }
        [JsonProperty("nbhdktngay")] public string Nbhdktngay { get; set; }
        [JsonProperty("nbhdktso")] public string Nbhdktso { get; set; }
        [JsonProperty("nbhdso")] public string Nbhdso { get; set; }
        [JsonProperty("nblddnbo")] public string Nblddnbo { get; set; }
        [JsonProperty("nbptvchuyen")] public string Nbptvchuyen { get; set; }
        [JsonProperty("nbstkhoan")] public string Nbstkhoan { get; set; }
        [JsonProperty("nbten")] public string Nbten { get; set; }
        [JsonProperty("nbtnhang")] public string Nbtnhang { get; set; }
        [JsonProperty("nbtnvchuyen")] public string Nbtnvchuyen { get; set; }
        [JsonProperty("ncma")] public string Ncma { get; set; }
        [JsonProperty("ncnhat")] public string Ncnhat { get; set; }
        [JsonProperty("ngcnhat")] public string Ngcnhat { get; set; }
        [JsonProperty("nky")] public string Nky { get; set; }
        [JsonProperty("nmdchi")] public string Nmdchi { get; set; }
        [JsonProperty("nmmst")] public string Nmmst { get; set; }
        [JsonProperty("nmstkhoan")] public string Nmstkhoan { get; set; }
        [JsonProperty("nmten")] public string Nmten { get; set; }
        [JsonProperty("nmtnhang")] public string Nmtnhang { get; set; }
        [JsonProperty("nmtnmua")] public string Nmtnmua { get; set; }
        [JsonProperty("ntao")] public string Ntao { get; set; }
        [JsonProperty("ntnhan")] public string Ntnhan { get; set; }
        [JsonProperty("pban")] public string Pban { get; set; }
        [JsonProperty("ptgui")] public int? Ptgui { get; set; }
        [JsonProperty("shdgoc")] public string Shdgoc { get; set; }
        [JsonProperty("tchat")] public int? Tchat { get; set; }
        /// <summary>
        /// Holds the UTC ISO text built by NgayLapToUtc, not the dd/MM/yyyy text from the sheet.
        /// </summary>
        [JsonProperty("tdlap")] public string Tdlap { get; set; }
        [JsonProperty("tgia")] public double? Tgia { get; set; }
        [JsonProperty("tgtcthue")] public double? Tgtcthue { get; set; }
        [JsonProperty("tgtthue")] public double? Tgtthue { get; set; }
        [JsonProperty("tgtttbchu")] public string Tgtttbchu { get; set; }
        [JsonProperty("tgtttbso")] public double? Tgtttbso { get; set; }
        [JsonProperty("thdon")] public string Thdon { get; set; }
        /// <summary>
        /// Holds year*100+month, for example 202605 for May 2026.
        /// </summary>
        [JsonProperty("thlap")] public int? Thlap { get; set; }
        [JsonProperty("tlhdon")] public string Tlhdon { get; set; }
        [JsonProperty("ttcktmai")] public double? Ttcktmai { get; set; }
        [JsonProperty("tthai")] public int? Tthai { get; set; }
        [JsonProperty("tttbao")] public int? Tttbao { get; set; }
        [JsonProperty("ttxly")] public int? Ttxly { get; set; }
        [JsonProperty("tvandnkntt")] public string Tvandnkntt { get; set; }
        /// <summary>
        /// These list properties start as empty lists, so they serialize as [] rather than null.
        /// The reader shown never adds entries to them.
        /// </summary>
        [JsonProperty("cttkhac")] public List<TruongKhac> Cttkhac { get; set; } = new List<TruongKhac>();
        [JsonProperty("nbttkhac")] public List<TruongKhac> Nbttkhac { get; set; } = new List<TruongKhac>();
        [JsonProperty("nmttkhac")] public List<TruongKhac> Nmttkhac { get; set; } = new List<TruongKhac>();
        [JsonProperty("thttlphi")] public List<PhiItem> Thttlphi { get; set; } = new List<PhiItem>();
        [JsonProperty("thttltsuat")] public List<ThueSuat> Thttltsuat { get; set; } = new List<ThueSuat>();
        [JsonProperty("ttkhac")] public List<TruongKhac> Ttkhac { get; set; } = new List<TruongKhac>();
        [JsonProperty("ttttkhac")] public List<TruongKhac> Ttttkhac { get; set; } = new List<TruongKhac>();
        [JsonProperty("mhso")] public string Mhso { get; set; }
        [JsonProperty("ladhddt")] public int? Ladhddt { get; set; }
        [JsonProperty("mkhang")] public string Mkhang { get; set; }
        [JsonProperty("nbsdthoai")] public string Nbsdthoai { get; set; }
        [JsonProperty("nbdctdtu")] public string Nbdctdtu { get; set; }
        [JsonProperty("nbfax")] public string Nbfax { get; set; }
        [JsonProperty("nbwebsite")] public string Nbwebsite { get; set; }
        [JsonProperty("nbcks")] public string Nbcks { get; set; }
        [JsonProperty("nmsdthoai")] public string Nmsdthoai { get; set; }
        [JsonProperty("nmdctdtu")] public string Nmdctdtu { get; set; }
        [JsonProperty("nmcmnd")] public string Nmcmnd { get; set; }
        [JsonProperty("nmcks")] public string Nmcks { get; set; }
        [JsonProperty("bhphap")] public int? Bhphap { get; set; }
        [JsonProperty("hddunlap")] public string Hddunlap { get; set; }
        [JsonProperty("gchdgoc")] public string Gchdgoc { get; set; }
        [JsonProperty("tbhgtngay")] public string Tbhgtngay { get; set; }
        [JsonProperty("bhpldo")] public string Bhpldo { get; set; }
        [JsonProperty("bhpcbo")] public string Bhpcbo { get; set; }
        [JsonProperty("bhpngay")] public string Bhpngay { get; set; }
        [JsonProperty("tdlhdgoc")] public string Tdlhdgoc { get; set; }
        [JsonProperty("tgtphi")] public double? Tgtphi { get; set; }
        [JsonProperty("unhiem")] public string Unhiem { get; set; }
        [JsonProperty("mstdvnunlhdon")] public string Mstdvnunlhdon { get; set; }
        [JsonProperty("tdvnunlhdon")] public string Tdvnunlhdon { get; set; }
        [JsonProperty("nbmdvqhnsach")] public string Nbmdvqhnsach { get; set; }
        [JsonProperty("nbsqdinh")] public string Nbsqdinh { get; set; }
        [JsonProperty("nbncqdinh")] public string Nbncqdinh { get; set; }
        [JsonProperty("nbcqcqdinh")] public string Nbcqcqdinh { get; set; }
        [JsonProperty("nbhtban")] public string Nbhtban { get; set; }
        [JsonProperty("nmmdvqhnsach")] public string Nmmdvqhnsach { get; set; }
        [JsonProperty("nmddvchden")] public string Nmddvchden { get; set; }
        [JsonProperty("nmtgvchdtu")] public string Nmtgvchdtu { get; set; }
        [JsonProperty("nmtgvchdden")] public string Nmtgvchdden { get; set; }
        [JsonProperty("nbtnban")] public string Nbtnban { get; set; }
        [JsonProperty("dcdvnunlhdon")] public string Dcdvnunlhdon { get; set; }
        [JsonProperty("dksbke")] public string Dksbke { get; set; }
        [JsonProperty("dknlbke")] public string Dknlbke { get; set; }
        [JsonProperty("thtttoan")] public string Thtttoan { get; set; }
        [JsonProperty("msttcgp")] public string Msttcgp { get; set; }
        [JsonProperty("cqtcks")] public string Cqtcks { get; set; }
        [JsonProperty("gchu")] public string Gchu { get; set; }
        [JsonProperty("kqcht")] public string Kqcht { get; set; }
        [JsonProperty("hdntgia")] public string Hdntgia { get; set; }
        [JsonProperty("tgtkcthue")] public double? Tgtkcthue { get; set; }
        [JsonProperty("tgtkhac")] public double? Tgtkhac { get; set; }
        [JsonProperty("nmshchieu")] public string Nmshchieu { get; set; }
        [JsonProperty("nmnchchieu")] public string Nmnchchieu { get; set; }
        [JsonProperty("nmnhhhchieu")] public string Nmnhhhchieu { get; set; }
        [JsonProperty("nmqtich")] public string Nmqtich { get; set; }
        [JsonProperty("ktkhthue")] public string Ktkhthue { get; set; }
        [JsonProperty("nmstttoan")] public string Nmstttoan { get; set; }
        [JsonProperty("nmttttoan")] public string Nmttttoan { get; set; }
        [JsonProperty("mddkdoanh")] public string Mddkdoanh { get; set; }
        [JsonProperty("tddkdoanh")] public string Tddkdoanh { get; set; }
        [JsonProperty("dcddkdoanh")] public string Dcddkdoanh { get; set; }
        [JsonProperty("nmmtinh")] public string Nmmtinh { get; set; }
        [JsonProperty("nmttinh")] public string Nmttinh { get; set; }
        [JsonProperty("nmmxa")] public string Nmmxa { get; set; }
        [JsonProperty("nmtxa")] public string Nmtxa { get; set; }
        [JsonProperty("qrcode")] public string Qrcode { get; set; }
        [JsonProperty("ttmstten")] public string Ttmstten { get; set; }
        [JsonProperty("nbmstgoc")] public string Nbmstgoc { get; set; }
        [JsonProperty("ladhddtten")] public string Ladhddtten { get; set; }
        /// <summary>
        /// These object-typed properties are never set by the reader and serialize as null.
        /// </summary>
        [JsonProperty("hdxkhau")] public object Hdxkhau { get; set; }
        [JsonProperty("hdxkptquan")] public object Hdxkptquan { get; set; }
        [JsonProperty("hdgktkhthue")] public object Hdgktkhthue { get; set; }
        [JsonProperty("hdonLquans")] public object HdonLquans { get; set; }
        /// <summary>
        /// This is a non-nullable bool, so it serializes as false when not set, unlike the nullable
        /// fields around it.
        /// </summary>
        [JsonProperty("tthdclquan")] public bool Tthdclquan { get; set; }
        [JsonProperty("pdndungs")] public object Pdndungs { get; set; }
        [JsonProperty("hdtbssrses")] public object Hdtbssrses { get; set; }
        [JsonProperty("hdTrung")] public object HdTrung { get; set; }
        [JsonProperty("isHDTrung")] public object IsHDTrung { get; set; }
        [JsonProperty("lddctthe")] public string Lddctthe { get; set; }
        [JsonProperty("hdcttchinh")] public int? Hdcttchinh { get; set; }
        [JsonProperty("dlhquan")] public object Dlhquan { get; set; }
        [JsonProperty("dlnhtmai")] public object Dlnhtmai { get; set; }
        [JsonProperty("bltphi")] public object Bltphi { get; set; }
        [JsonProperty("tcsvhdChinh")] public object TcsvhdChinh { get; set; }
        [JsonProperty("hdhhdvu")] public object Hdhhdvu { get; set; }
    }
    /// <summary>
    /// Element type of the Cttkhac, Nbttkhac, Nmttkhac, Ttkhac and Ttttkhac lists, each entry
    /// carrying three text values under the JSON keys shown.
    /// </summary>
    public class TruongKhac
    {
        [JsonProperty("ttruong")] public string Ttruong { get; set; }
        [JsonProperty("kdlieu")] public string Kdlieu { get; set; }
        [JsonProperty("dlieu")] public string Dlieu { get; set; }
    }
    /// <summary>
    /// Element type of the Thttltsuat list, pairing one text value with three nullable numbers.
    /// </summary>
    public class ThueSuat
    {
        [JsonProperty("tsuat")] public string Tsuat { get; set; }
        [JsonProperty("thtien")] public double? Thtien { get; set; }
        [JsonProperty("tthue")] public double? Tthue { get; set; }
        [JsonProperty("gttsuat")] public double? Gttsuat { get; set; }
    }
    /// <summary>
    /// Element type of the Thttlphi list, pairing one text value with one nullable number.
    /// </summary>
    public class PhiItem
    {
        [JsonProperty("tlphi")] public string Tlphi { get; set; }
        [JsonProperty("tphi")] public double? Tphi { get; set; }
    }
}
