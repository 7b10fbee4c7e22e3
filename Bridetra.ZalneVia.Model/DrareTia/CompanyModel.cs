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
    /// Companies in Ght_Company. IsDefault is not a company column: it is the signed-in account's
    /// flag on its link in Ght_AccountCompany.
    /// </summary>
    public class CompanyModel
    {
        /// <summary>
        /// Created on first read of Instance; the public constructor still allows separate
        /// instances.
        /// </summary>
        private static CompanyModel instance;
        public static CompanyModel Instance
        {
            get { if (instance == null) instance = new CompanyModel(); return CompanyModel.instance; }
            private set { CompanyModel.instance = value; }
        }

        public CompanyModel()
        {
        }

        #region Select..

        /// <summary>
        /// The text ends after the alias c, and each caller must append a join of
        /// Ght_AccountCompany named ac, because ac.IsDefault is read. ISNULL gives 0 where the left
        /// join finds no link, and the CAST makes the column a bit.
        /// </summary>
        private const string SqlSelect = "SELECT c.IdKey, c.Id, c.Ten_Cong_Ty, c.Dia_Chi, c.Ma_So_Thue, c.Dien_Thoai, c.Email, c.Website, c.Ma_Tien_Te, c.Culture, c.Mac_Address, c.Id_Loai_Tk, c.Ghi_Chu,"
            + " c.IsActive, c.IsFinished, c.CreatedBy, c.ModifiedBy, CAST(ISNULL(ac.IsDefault, 0) AS bit) AS IsDefault FROM Ght_Company AS c ";

        private List<Company> GetList(string query, int idKey)
        {
            List<Company> list = new List<Company>();
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id_Account", PublicVariable.PubAccountCurrent.Id ?? ""),
                new SqlParameter("@IdKey", SqlDbType.Int) { Value = idKey }
            };
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(SqlSelect + query, parameters);
            foreach (DataRow item in data.Rows)
            {
                list.Add(new Company(item));
            }
            return list;
        }

        /// <summary>
        /// Returns null when no company has this IdKey.
        /// </summary>
        public Company GetListModel_ByIdKey(int idKey)
        {
            Company model = null;
            // The loop keeps the last row. With several links between the signed-in account and
            // the company, the last joined row decides IsDefault.
            foreach (Company item in GetList("LEFT OUTER JOIN Ght_AccountCompany AS ac ON ac.IdKey_Company = c.IdKey AND ac.Id_Account = @Id_Account WHERE c.IdKey = @IdKey", idKey))
            {
                model = item;
            }
            return model;
        }

        /// <summary>
        /// The companies the signed-in account is linked to, with its default flag on each.
        /// </summary>
        public List<Company> GetListModel_ByIdKeyUser()
        {
            // The inner join drops companies the account is not linked to. -1 fills the unused
            // @IdKey.
            return GetList("INNER JOIN Ght_AccountCompany AS ac ON ac.IdKey_Company = c.IdKey AND ac.Id_Account = @Id_Account ORDER BY c.IdKey", -1);
        }

        /// <summary>
        /// The identity key the database gave the company with this Id; 0 when there is none.
        /// </summary>
        public int GetIdKey_ById(string id)
        {
            object data = DataProvider.Instance.ExecuteScalarWithPara("SELECT IdKey FROM [dbo].[Ght_Company] WHERE Id = @Id", new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            // A null result (no such Id) maps to 0, which callers treat as "no company".
            return data == null ? 0 : Convert.ToInt32(data);
        }

        #endregion Select..

        #region Check..

        /// <summary>
        /// True when another company already has this tax code. id is the company being edited,
        /// which does not count; it is "" for a new one.
        /// </summary>
        public bool CheckExistMst(string ma_So_Thue, string id)
        {
            // Id <> @Id with "" for a new company compares it against every stored company. A
            // blank tax code counts as a duplicate of any other company with a blank one.
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Company] WHERE Ma_So_Thue = @Ma_So_Thue AND Id <> @Id",
                new SqlParameter("@Ma_So_Thue", ma_So_Thue ?? ""), new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// Same rule for the mailbox name that receives the company's invoices.
        /// </summary>
        public bool CheckExistEmail(string email, string id)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Company] WHERE Email = @Email AND Id <> @Id",
                new SqlParameter("@Email", email ?? ""), new SqlParameter("@Id", id ?? ""));
        }


        #endregion Check..

        #region Insert, update..

        /// <summary>
        /// The database assigns IdKey; read it back with GetIdKey_ById.
        /// </summary>
        public bool InsertData(Company item)
        {
            // ModifiedBy is taken from the item here, while UpdateData uses the signed-in user
            // instead.
            string query = @"INSERT [dbo].[Ght_Company] (Id, Ten_Cong_Ty, Dia_Chi, Ma_So_Thue, Dien_Thoai, Email, Website, Ma_Tien_Te, Culture, Mac_Address, Id_Loai_Tk, Ghi_Chu, IsActive, CreatedBy, ModifiedBy)
                             VALUES (@Id, @Ten_Cong_Ty, @Dia_Chi, @Ma_So_Thue, @Dien_Thoai, @Email, @Website, @Ma_Tien_Te, @Culture, @Mac_Address, @Id_Loai_Tk, @Ghi_Chu, @IsActive, @CreatedBy, @ModifiedBy)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", item.Id ?? ""),
                new SqlParameter("@Ten_Cong_Ty", item.Ten_Cong_Ty ?? ""),
                new SqlParameter("@Dia_Chi", item.Dia_Chi ?? ""),
                new SqlParameter("@Ma_So_Thue", item.Ma_So_Thue ?? ""),
                new SqlParameter("@Dien_Thoai", item.Dien_Thoai ?? ""),
                new SqlParameter("@Email", item.Email ?? ""),
                new SqlParameter("@Website", item.Website ?? ""),
                new SqlParameter("@Ma_Tien_Te", item.Ma_Tien_Te ?? ""),
                new SqlParameter("@Culture", item.Culture ?? ""),
                new SqlParameter("@Mac_Address", item.Mac_Address ?? ""),
                new SqlParameter("@Id_Loai_Tk", item.Id_Loai_Tk ?? ""),
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = item.CreatedBy },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = item.ModifiedBy }
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        public bool UpdateData(Company item)
        {
            // Rows are matched by Id, not IdKey. Mac_Address, Id_Loai_Tk, IsActive and CreatedBy
            // keep their stored values, and item.ModifiedBy is ignored in favour of
            // PublicVariable.PubIdUserCurrent.
            string query = @"UPDATE [dbo].[Ght_Company]
                                SET Ten_Cong_Ty = @Ten_Cong_Ty,
                                    Dia_Chi = @Dia_Chi,
                                    Email = @Email,
                                    Dien_Thoai = @Dien_Thoai,
                                    Ma_So_Thue = @Ma_So_Thue,
                                    Ma_Tien_Te = @Ma_Tien_Te,
                                    Website = @Website,
                                    Culture = @Culture,
                                    Ghi_Chu = @Ghi_Chu,
                                    ModifiedBy = @ModifiedBy
                                WHERE Id = @Id";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Ten_Cong_Ty", item.Ten_Cong_Ty ?? ""),
                new SqlParameter("@Dia_Chi", item.Dia_Chi ?? ""),
                new SqlParameter("@Email", item.Email ?? ""),
                new SqlParameter("@Dien_Thoai", item.Dien_Thoai ?? ""),
                new SqlParameter("@Ma_So_Thue", item.Ma_So_Thue ?? ""),
                new SqlParameter("@Ma_Tien_Te", item.Ma_Tien_Te ?? ""),
                new SqlParameter("@Website", item.Website ?? ""),
                new SqlParameter("@Culture", item.Culture ?? ""),
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent },
                new SqlParameter("@Id", item.Id ?? "")
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        #endregion Insert, update..
    }
}
