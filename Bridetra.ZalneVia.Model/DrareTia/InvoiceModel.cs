using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Invoices of the current company: the warning text of each invoice, the invoices read from
    /// the tax portal's JSON, and invoices kept in the Invoice table (key columns plus the whole
    /// invoice as JSON).
    /// </summary>
    public class InvoiceModel
    {
        private static InvoiceModel instance;
        public static InvoiceModel Instance
        {
            get { if (instance == null) instance = new InvoiceModel(); return InvoiceModel.instance; }
            private set { InvoiceModel.instance = value; }
        }

        public InvoiceModel()
        {
        }

        /// <summary>
        /// Tax code of Meta Platforms Ireland, the foreign contractor whose invoices are not
        /// e-invoices of the tax portal (no signature, no tax-authority data).
        /// </summary>
        private const string MstNTNN = "9000000327";

        private static readonly DateTime MinDateTime = new DateTime(1900, 1, 1, 0, 0, 0);

        #region Warning..

        /// <summary>
        /// Sets IsWarning and MsgWarning of every invoice in place, with the checks of the invoice
        /// check window: buyer name and address accepted, signing date within the seller's
        /// certificate, a certificate present once checked on the tax portal, signing date equal to
        /// the invoice date, and the seller still active. A foreign contractor's invoice is checked
        /// for its buyer only. MsgWarning lists each failed check on a line of its own after
        /// "Cần kiểm tra lại thông tin hóa đơn"; it is "" when none failed.
        /// </summary>
        public void GetContentWarning(ObservableCollection<Invoice> list)
        {
            foreach (Invoice item in list)
            {
                string sWarning = "";
                if (!item.IsCheckTen_Nmua) sWarning += "\nTên người mua chưa được chấp nhận";
                if (!item.IsCheckDc_Nmua) sWarning += "\nĐịa chỉ người mua chưa được chấp nhận";

                if ((item.Mst_Nban ?? "").Contains(MstNTNN))
                {
                    sWarning += GetWarningNmua(item.Ten_Nmua, item.Mst_Nmua, item.Dchi_Nmua);
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.Cks_Nban))
                    {
                        DateTime datetimeFrom = MinDateTime;
                        DateTime datetimeTo = MinDateTime;
                        try
                        {
                            JObject cks = JsonConvert.DeserializeObject<JObject>(item.Cks_Nban, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                            datetimeFrom = DateTime.ParseExact(cks["NotBefore"].ToString().Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            datetimeTo = DateTime.ParseExact(cks["NotAfter"].ToString().Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                        }
                        if (!(item.Ngay_Ky >= datetimeFrom && item.Ngay_Ky <= datetimeTo))
                        {
                            sWarning += "\nHiện tại không kiểm tra được thông tin ngày hiệu lực của CKS";
                        }
                    }
                    else if (item.IsKtra_Thue)
                    {
                        sWarning += "\nKhông có thông tin về CKS người bán";
                    }

                    if (item.Ngay_Ky.Date != item.Ngay_Hoa_Don.Date)
                    {
                        sWarning += item.Ngay_Ky.Date <= MinDateTime ? "\nNgày ký trống - Không kiểm tra được ngày ký và ngày hóa đơn"
                            : string.Format("\nNgày ký khác ngày hóa đơn (ngày ký: {0}; ngày hóa đơn: {1})", item.Ngay_Ky.DateTimeToString(true), item.Ngay_Hoa_Don.DateTimeToString(true));
                    }

                    if (item.IsKtra_Nban && !(item.Ttrang_Nban ?? "").ToLower().Contains("đang hoạt động"))
                    {
                        sWarning += string.Format("\nNgười bán không ở trạng thái đang hoạt động ({0})", item.Ttrang_Nban);
                    }
                }

                item.IsWarning = sWarning.Length > 0;
                item.MsgWarning = item.IsWarning ? "Cần kiểm tra lại thông tin hóa đơn" + sWarning : "";
            }
        }

        /// <summary>
        /// One line for each part of the buyer that is still unknown, in the words of the PDF
        /// check of foreign-contractor invoices.
        /// </summary>
        internal static string GetWarningNmua(string ten_Nmua, string mst_Nmua, string dchi_Nmua)
        {
            string sWarning = "";
            if (string.IsNullOrEmpty(ten_Nmua)) sWarning += "\nChưa kiểm tra được tên người mua";
            if (string.IsNullOrEmpty(mst_Nmua)) sWarning += "\nChưa kiểm tra được MST người mua";
            if (string.IsNullOrEmpty(dchi_Nmua)) sWarning += "\nChưa kiểm tra được địa chỉ người mua";
            return sWarning;
        }

        #endregion Warning..

        #region Json..

        /// <summary>
        /// Texts of the tax portal's invoice status (tthai), the same texts its invoice lists show.
        /// </summary>
        private static readonly Dictionary<int, string> MapTthai = new Dictionary<int, string>
        {
            { 1, "Hóa đơn mới" }, { 2, "Hóa đơn thay thế" }, { 3, "Hóa đơn điều chỉnh" },
            { 4, "Hóa đơn đã bị thay thế" }, { 5, "Hóa đơn đã bị điều chỉnh" }, { 6, "Hóa đơn đã bị hủy" }
        };

        /// <summary>
        /// Texts of the tax authority's processing result (ttxly).
        /// </summary>
        private static readonly Dictionary<int, string> MapTtxly = new Dictionary<int, string>
        {
            { 0, "Tổng cục thuế đã nhận" }, { 1, "Đang tiến hành kiểm tra điều kiện cấp mã" },
            { 2, "CQT từ chối hóa đơn theo từng lần phát sinh" }, { 3, "Hóa đơn đủ điều kiện cấp mã" },
            { 4, "Hóa đơn không đủ điều kiện cấp mã" }, { 5, "Đã cấp mã hóa đơn" },
            { 6, "Tổng cục thuế đã nhận không mã" }, { 7, "Đã kiểm tra định kỳ HDDT không mã" },
            { 8, "Cục Thuế đã nhận hóa đơn có mã khởi tạo từ máy tính tiền" }
        };

        /// <summary>
        /// Turns the tax portal's reply to a related-invoice lookup into invoices. The reply may be
        /// an array of invoices, an object holding the array under "datas" or "data", or one
        /// invoice whose related invoices are under "hdonLquans". Each invoice is marked as
        /// checked on the portal and as a related invoice (ThongTu).
        /// </summary>
        public List<Invoice> JsonToRelateInvoice(string json)
        {
            JToken root = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            IEnumerable<JToken> items;
            if (root is JArray)
            {
                items = root.Children();
            }
            else if (root["datas"] is JArray || root["data"] is JArray)
            {
                items = (root["datas"] as JArray ?? root["data"] as JArray).Children();
            }
            else if (root["hdonLquans"] is JArray)
            {
                items = root["hdonLquans"].Children();
            }
            else
            {
                items = new JToken[] { root };
            }

            List<Invoice> list = new List<Invoice>();
            foreach (JToken it in items)
            {
                Invoice inv = new Invoice
                {
                    Mau_So = Str(it, "khmshdon"),
                    So_Seri = Str(it, "khhdon"),
                    So_Hoa_Don = Str(it, "shdon"),
                    Ngay_Hoa_Don = Date(it, "tdlap"),
                    Ngay_Ky = Date(it, "nky"),
                    Ngay_Cap_Ma = Date(it, "ncma"),
                    Ma_Cqt = Str(it, "mhdon"),
                    Mst_Nban = Str(it, "nbmst"),
                    Ten_Nban = Str(it, "nbten"),
                    Dchi_Nban = Str(it, "nbdchi"),
                    Cks_Nban = Str(it, "nbcks"),
                    Mst_Nmua = Str(it, "nmmst"),
                    Ten_Nmua = Str(it, "nmten"),
                    Dchi_Nmua = Str(it, "nmdchi"),
                    Ong_Ba_Mua = Str(it, "nmtnmua"),
                    Httt = Str(it, "thtttoan"),
                    Ma_Tte = Str(it, "dvtte"),
                    Ty_Gia = Dec(it, "tgia", 1),
                    Tien_Tthue = Dec(it, "tgtcthue", 0),
                    Tien_Thue = Dec(it, "tgtthue", 0),
                    Tien_Ckkm = Dec(it, "ttcktmai", 0),
                    Tien_Phi = Dec(it, "tgtphi", 0),
                    Tong_Tien = Dec(it, "tgtttbso", 0),
                    Mau_So_Goc = Str(it, "khmshdgoc"),
                    So_Seri_Goc = Str(it, "khhdgoc"),
                    So_Hd_Goc = Str(it, "shdgoc"),
                    Ngay_Lap_Goc = Date(it, "tdlhdgoc"),
                    Trang_Thai = Text(MapTthai, it, "tthai"),
                    TThai_Xly = Text(MapTtxly, it, "ttxly"),
                    IsKtra_Thue = true,
                    IsExistsOnTax = true,
                    ThongTu = "Hóa đơn liên quan"
                };
                inv.InfoInvoiceBan = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nban, inv.Dchi_Nban, inv.Mst_Nban);
                inv.InfoInvoiceMua = string.Format("{0} \nĐịa chỉ: {1} \nMã số thuế: {2}", inv.Ten_Nmua, inv.Dchi_Nmua, inv.Mst_Nmua);
                list.Add(inv);
            }
            return list;
        }

        private static string Str(JToken it, string name)
        {
            JToken value = it[name];
            return value == null || value.Type == JTokenType.Null ? "" : value.ToString().Trim();
        }

        private static decimal Dec(JToken it, string name, decimal valueNull)
        {
            JToken value = it[name];
            if (value == null || value.Type == JTokenType.Null || value.ToString().Trim().Length == 0) return valueNull;
            return value.Type == JTokenType.String ? decimal.Parse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture) : value.Value<decimal>();
        }

        /// <summary>
        /// The portal writes times in UTC ("2026-05-07T17:00:00Z" is 8 May in Vietnam); they are
        /// turned into Vietnam time (UTC+7). A missing time gives 1900-01-01.
        /// </summary>
        private static DateTime Date(JToken it, string name)
        {
            string value = Str(it, name);
            if (value.Length == 0) return MinDateTime;
            DateTime date = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return DateTime.SpecifyKind(date.AddHours(7), DateTimeKind.Unspecified);
        }

        private static string Text(Dictionary<int, string> map, JToken it, string name)
        {
            string value = Str(it, name);
            return int.TryParse(value, out int code) && map.ContainsKey(code) ? map[code] : value;
        }

        #endregion Json..

        #region Save..

        /// <summary>
        /// Keeps an invoice found on the tax portal but missing locally: the invoice is stored in
        /// the Invoice table under the mail record idEmail, identified by seller tax code, series
        /// and number, and its other party (the seller of a purchase invoice, the buyer of a sales
        /// invoice) is added to the company's contacts when no contact has that tax code yet.
        /// doiTuong is that contact when the caller has it; null builds it from the invoice.
        /// nguon_Hoa_Don is where the invoice came from. Returns 0 when the invoice was added, 1
        /// when it was stored already and has been replaced, 2 when it could not be saved.
        /// </summary>
        public int SaveInvoiceAndCustomer(string idEmail, Invoice item, DoiTuong doiTuong, int nguon_Hoa_Don)
        {
            int result = 2;
            try
            {
                item.Id_Email = idEmail;
                item.Nguon_Hoa_Don = nguon_Hoa_Don;
                item.IdKey_Company = PublicVariable.PubIdCompanyCurrent;
                string query = @"UPDATE [dbo].[Invoice] SET Id_Email = @Id_Email, Loai_Hoa_Don = @Loai_Hoa_Don, Nguon_Hoa_Don = @Nguon_Hoa_Don, Mau_So = @Mau_So, Ngay_Hoa_Don = @Ngay_Hoa_Don, Json = @Json
                                 WHERE IdKey_Company = @IdKey_Company AND Mst_Nban = @Mst_Nban AND So_Seri = @So_Seri AND So_Hoa_Don = @So_Hoa_Don
                                 IF @@ROWCOUNT > 0
                                    SELECT 1
                                 ELSE
                                 BEGIN
                                    INSERT [dbo].[Invoice] (IdKey_Company, Id_Email, Loai_Hoa_Don, Nguon_Hoa_Don, Mst_Nban, Mau_So, So_Seri, So_Hoa_Don, Ngay_Hoa_Don, Json, CreatedBy)
                                    VALUES (@IdKey_Company, @Id_Email, @Loai_Hoa_Don, @Nguon_Hoa_Don, @Mst_Nban, @Mau_So, @So_Seri, @So_Hoa_Don, @Ngay_Hoa_Don, @Json, @CreatedBy)
                                    SELECT 0
                                 END";
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = item.IdKey_Company },
                    new SqlParameter("@Id_Email", idEmail ?? ""),
                    new SqlParameter("@Loai_Hoa_Don", SqlDbType.Int) { Value = item.Loai_Hoa_Don },
                    new SqlParameter("@Nguon_Hoa_Don", SqlDbType.Int) { Value = nguon_Hoa_Don },
                    new SqlParameter("@Mst_Nban", (item.Mst_Nban ?? "").Trim()),
                    new SqlParameter("@Mau_So", (item.Mau_So ?? "").Trim()),
                    new SqlParameter("@So_Seri", (item.So_Seri ?? "").Trim()),
                    new SqlParameter("@So_Hoa_Don", (item.So_Hoa_Don ?? "").Trim()),
                    new SqlParameter("@Ngay_Hoa_Don", SqlDbType.DateTime) { Value = item.Ngay_Hoa_Don },
                    new SqlParameter("@Json", SqlDbType.NVarChar, -1) { Value = JsonConvert.SerializeObject(item) },
                    new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent }
                };
                result = Convert.ToInt32(DataProvider.Instance.ExecuteScalarWithPara(query, parameters));

                if (doiTuong == null)
                {
                    bool isMua = item.Loai_Hoa_Don == 1;
                    doiTuong = new DoiTuong
                    {
                        Id = Guid.NewGuid().ToString(),
                        Ma_Doi_Tuong = ((isMua ? item.Mst_Nban : item.Mst_Nmua) ?? "").Trim(),
                        Ten_Doi_Tuong = isMua ? item.Ten_Nban : item.Ten_Nmua,
                        Dia_Chi = isMua ? item.Dchi_Nban : item.Dchi_Nmua,
                        Ma_So_Thue = ((isMua ? item.Mst_Nban : item.Mst_Nmua) ?? "").Trim(),
                        Ngay_Bdau_Qhe = item.Ngay_Hoa_Don
                    };
                }
                // The contact's code is its tax code; GetExistsModel_ByCode is true when the code is
                // still free.
                if (!string.IsNullOrEmpty(doiTuong.Ma_Doi_Tuong) && DoiTuongModel.Instance.GetExistsModel_ByCode(doiTuong.Ma_Doi_Tuong))
                {
                    DoiTuongModel.Instance.InsertData(doiTuong);
                }
            }
            catch (Exception e)
            {
                BridetraLibrary.CreateLogFile(e.ToString());
            }
            return result;
        }

        /// <summary>
        /// Writes the invoice (its JSON, with the accepted buyer name and address) over the row
        /// kept for it in the current company; an invoice that is not kept is left out.
        /// </summary>
        public bool UpdateJson(Invoice item)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Invoice] SET Json = @Json WHERE IdKey_Company = @IdKey_Company AND Mst_Nban = @Mst_Nban AND So_Seri = @So_Seri AND So_Hoa_Don = @So_Hoa_Don",
                new SqlParameter("@Json", SqlDbType.NVarChar, -1) { Value = JsonConvert.SerializeObject(item) },
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent },
                new SqlParameter("@Mst_Nban", (item.Mst_Nban ?? "").Trim()),
                new SqlParameter("@So_Seri", (item.So_Seri ?? "").Trim()),
                new SqlParameter("@So_Hoa_Don", (item.So_Hoa_Don ?? "").Trim()));
        }

        /// <summary>
        /// The invoices of the current company kept in the Invoice table, of one kind (1 purchase,
        /// 2 sold) and dated in the period (both days included; no period when fromDate is
        /// DateTime.MinValue), read back from their JSON.
        /// </summary>
        public List<Invoice> GetListModel(int loai_Hoa_Don, DateTime fromDate, DateTime toDate)
        {
            List<Invoice> list = new List<Invoice>();
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent },
                new SqlParameter("@Loai_Hoa_Don", SqlDbType.Int) { Value = loai_Hoa_Don }
            };
            string query = "SELECT Id_Email, Nguon_Hoa_Don, Json FROM [dbo].[Invoice] WHERE IdKey_Company = @IdKey_Company AND Loai_Hoa_Don = @Loai_Hoa_Don";
            if (fromDate > DateTime.MinValue)
            {
                query += " AND CAST(Ngay_Hoa_Don AS date) BETWEEN CAST(@Tu_Ngay AS date) AND CAST(@Den_Ngay AS date)";
                parameters.Add(new SqlParameter("@Tu_Ngay", SqlDbType.DateTime) { Value = fromDate });
                parameters.Add(new SqlParameter("@Den_Ngay", SqlDbType.DateTime) { Value = toDate });
            }
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query + " ORDER BY Ngay_Hoa_Don, So_Hoa_Don", parameters.ToArray());
            foreach (DataRow row in data.Rows)
            {
                Invoice item = JsonConvert.DeserializeObject<Invoice>(row["Json"].ToString());
                item.Id_Email = row["Id_Email"].ToString();
                item.Nguon_Hoa_Don = Convert.ToInt32(row["Nguon_Hoa_Don"]);
                item.IsSelected = false;
                list.Add(item);
            }
            return list;
        }

        #endregion Save..
    }
}
