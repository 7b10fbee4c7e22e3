using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Foreign-contractor invoices (Facebook, TikTok) of the current company kept as JSON in
    /// InvoiceNTNNJson, one row per kind, number and date.
    /// </summary>
    public class InvoiceNTNNJsonModel
    {
        private static InvoiceNTNNJsonModel instance;
        public static InvoiceNTNNJsonModel Instance
        {
            get { if (instance == null) instance = new InvoiceNTNNJsonModel(); return InvoiceNTNNJsonModel.instance; }
            private set { InvoiceNTNNJsonModel.instance = value; }
        }

        public InvoiceNTNNJsonModel()
        {
        }

        /// <summary>
        /// The stored invoices of one kind (LOAI_THUE_NHA_THAU Id) dated from fromDate to toDate,
        /// both days included; DateTime.MinValue for fromDate means no period.
        /// </summary>
        public List<InvoiceNTNNJson> GetListModel(string loai_Hd, DateTime fromDate, DateTime toDate)
        {
            List<InvoiceNTNNJson> list = new List<InvoiceNTNNJson>();
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent },
                new SqlParameter("@Loai_Hd", loai_Hd ?? "")
            };
            string query = "SELECT IdKey, IdKey_Company, Loai_Hd, So_Hoa_Don, Ngay_Hoa_Don, Json, IsActive, CreatedAt FROM [dbo].[InvoiceNTNNJson] WHERE IdKey_Company = @IdKey_Company AND Loai_Hd = @Loai_Hd";
            if (fromDate > DateTime.MinValue)
            {
                // Casting to date drops the time, so whole days are taken at both ends. When
                // fromDate is DateTime.MinValue, toDate is ignored.
                query += " AND CAST(Ngay_Hoa_Don AS date) BETWEEN CAST(@Tu_Ngay AS date) AND CAST(@Den_Ngay AS date)";
                parameters.Add(new SqlParameter("@Tu_Ngay", SqlDbType.DateTime) { Value = fromDate });
                parameters.Add(new SqlParameter("@Den_Ngay", SqlDbType.DateTime) { Value = toDate });
            }
            // Rows come oldest first, and by number within a day.
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query + " ORDER BY Ngay_Hoa_Don, So_Hoa_Don", parameters.ToArray());
            foreach (DataRow item in data.Rows)
            {
                list.Add(new InvoiceNTNNJson(item));
            }
            return list;
        }

        /// <summary>
        /// Stores the invoice JSON under its number and date (the day only): replaced when it is
        /// stored already, inserted otherwise.
        /// </summary>
        public bool InsertUpdateData(string so_Hoa_Don, DateTime ngay_Hoa_Don, string loai_Hd, string json)
        {
            // The row is matched by day, so saving the same number again on the same day, at any
            // time, replaces only Json. The stored time and IsActive are kept. A new row starts
            // active.
            string query = @"IF EXISTS (SELECT 1 FROM [dbo].[InvoiceNTNNJson] WHERE IdKey_Company = @IdKey_Company AND Loai_Hd = @Loai_Hd AND So_Hoa_Don = @So_Hoa_Don AND CAST(Ngay_Hoa_Don AS date) = CAST(@Ngay_Hoa_Don AS date))
                                UPDATE [dbo].[InvoiceNTNNJson] SET Json = @Json
                                WHERE IdKey_Company = @IdKey_Company AND Loai_Hd = @Loai_Hd AND So_Hoa_Don = @So_Hoa_Don AND CAST(Ngay_Hoa_Don AS date) = CAST(@Ngay_Hoa_Don AS date)
                             ELSE
                                INSERT [dbo].[InvoiceNTNNJson] (IdKey_Company, Loai_Hd, So_Hoa_Don, Ngay_Hoa_Don, Json, IsActive) VALUES (@IdKey_Company, @Loai_Hd, @So_Hoa_Don, @Ngay_Hoa_Don, @Json, 1)";
            // Null texts are sent as "" so that the lookup and the inserted key never hold NULL.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent },
                new SqlParameter("@Loai_Hd", loai_Hd ?? ""),
                new SqlParameter("@So_Hoa_Don", so_Hoa_Don ?? ""),
                new SqlParameter("@Ngay_Hoa_Don", SqlDbType.DateTime) { Value = ngay_Hoa_Don },
                new SqlParameter("@Json", SqlDbType.NVarChar, -1) { Value = json ?? "" }
            };
            return SqlExecute.NonQuery(query, parameters);
        }
    }
}
