using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Sellers' registration data as last read from tracuunnt.gdt.gov.vn (TaxCus), one row per tax
    /// code, so a check does not need the website each time.
    /// </summary>
    public class TaxCusModel
    {
        private static TaxCusModel instance;
        public static TaxCusModel Instance
        {
            get { if (instance == null) instance = new TaxCusModel(); return TaxCusModel.instance; }
            private set { TaxCusModel.instance = value; }
        }

        public TaxCusModel()
        {
        }

        /// <summary>
        /// The stored rows whose tax code is one of the input items' Ma_So_Thue.
        /// </summary>
        public List<TaxCus> GetListModel(List<TaxCus> listInput)
        {
            List<TaxCus> list = new List<TaxCus>();
            List<SqlParameter> parameters = new List<SqlParameter>();
            foreach (TaxCus item in listInput)
            {
                // One parameter per item, named @Mst0, @Mst1 and so on from the count before
                // adding. Codes are trimmed the same way InsertUpdateData trims them, so lookups
                // match stored codes.
                parameters.Add(new SqlParameter("@Mst" + parameters.Count, (item.Ma_So_Thue ?? "").Trim()));
            }
            // An empty input returns without running a query, since IN () is not valid SQL.
            if (parameters.Count == 0) return list;

            // Only parameter names enter the text: three items give "IN (@Mst0, @Mst1, @Mst2)".
            // SQL Server takes at most 2100 parameters per request, which bounds the input size.
            string query = string.Format("SELECT IdKey, Id, Ten_Doi_Tuong, Dia_Chi, Dien_Thoai, Email, Ma_So_Thue, Ghi_Chu, CreatedBy, ModifiedBy, IsActive, Ccuc_Qly, Ngay_Ktra, Tinh_Trang FROM [dbo].[TaxCus] WHERE Ma_So_Thue IN ({0})",
                string.Join(", ", parameters.ConvertAll(x => x.ParameterName)));
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, parameters.ToArray());
            foreach (DataRow item in data.Rows)
            {
                list.Add(new TaxCus(item));
            }
            return list;
        }

        /// <summary>
        /// Stores the data read for a tax code: the row of that tax code is updated, or inserted
        /// the first time. Returns "" when saved, otherwise the error text.
        /// </summary>
        public string InsertUpdateData(TaxCus item)
        {
            try
            {
                // The trimmed tax code is the key. Id is used only on insert, an update leaves
                // CreatedBy unchanged, and an insert sets ModifiedBy to -1.
                string query = @"IF EXISTS (SELECT 1 FROM [dbo].[TaxCus] WHERE Ma_So_Thue = @Ma_So_Thue)
                                    UPDATE [dbo].[TaxCus] SET Ten_Doi_Tuong = @Ten_Doi_Tuong, Dia_Chi = @Dia_Chi, Dien_Thoai = @Dien_Thoai, Email = @Email, Ghi_Chu = @Ghi_Chu,
                                        Ccuc_Qly = @Ccuc_Qly, Ngay_Ktra = @Ngay_Ktra, Tinh_Trang = @Tinh_Trang, IsActive = @IsActive, ModifiedBy = @ModifiedBy
                                    WHERE Ma_So_Thue = @Ma_So_Thue
                                 ELSE
                                    INSERT [dbo].[TaxCus] (Id, Ten_Doi_Tuong, Dia_Chi, Dien_Thoai, Email, Ma_So_Thue, Ghi_Chu, CreatedBy, ModifiedBy, IsActive, Ccuc_Qly, Ngay_Ktra, Tinh_Trang)
                                    VALUES (@Id, @Ten_Doi_Tuong, @Dia_Chi, @Dien_Thoai, @Email, @Ma_So_Thue, @Ghi_Chu, @CreatedBy, -1, @IsActive, @Ccuc_Qly, @Ngay_Ktra, @Tinh_Trang)";
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@Id", item.Id ?? Guid.NewGuid().ToString()),
                    new SqlParameter("@Ten_Doi_Tuong", item.Ten_Doi_Tuong ?? ""),
                    new SqlParameter("@Dia_Chi", item.Dia_Chi ?? ""),
                    new SqlParameter("@Dien_Thoai", item.Dien_Thoai ?? ""),
                    new SqlParameter("@Email", item.Email ?? ""),
                    new SqlParameter("@Ma_So_Thue", (item.Ma_So_Thue ?? "").Trim()),
                    new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                    new SqlParameter("@Ccuc_Qly", item.Ccuc_Qly ?? ""),
                    new SqlParameter("@Ngay_Ktra", SqlDbType.DateTime) { Value = item.Ngay_Ktra },
                    new SqlParameter("@Tinh_Trang", item.Tinh_Trang ?? ""),
                    new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                    new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent },
                    new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent }
                };
                // The count of rows changed is not checked. Only an exception makes the result
                // non-empty.
                DataProvider.Instance.ExecuteNonQueryWithPara(query, parameters);
                return "";
            }
            catch (Exception e)
            {
                BridetraLibrary.CreateLogFile(e.ToString());
                return e.Message;
            }
        }
    }
}
