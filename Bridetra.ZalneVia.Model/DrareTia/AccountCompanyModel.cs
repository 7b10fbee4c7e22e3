using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Links between accounts and companies in Ght_AccountCompany: which companies an account may
    /// open, its role there and which one it opens by default.
    /// </summary>
    public class AccountCompanyModel
    {
        private static AccountCompanyModel instance;
        public static AccountCompanyModel Instance
        {
            get { if (instance == null) instance = new AccountCompanyModel(); return AccountCompanyModel.instance; }
            private set { AccountCompanyModel.instance = value; }
        }

        public AccountCompanyModel()
        {
        }

        #region Select..

        private const string SqlSelect = "SELECT ac.IdKey, ac.Id_Account, ISNULL(a.IdKey, -1) AS IdKey_Account, ISNULL(a.Ten_Hien_Thi, '') AS Account_Name, ac.IdKey_Company, ISNULL(c.Ten_Cong_Ty, '') AS Company_Name, ac.Id_Role, ac.IsDefault"
            + " FROM Ght_AccountCompany AS ac LEFT OUTER JOIN Ght_Account AS a ON a.Id = ac.Id_Account LEFT OUTER JOIN Ght_Company AS c ON c.IdKey = ac.IdKey_Company ";

        private List<AccountCompany> GetList(string where, SqlParameter parameter)
        {
            List<AccountCompany> list = new List<AccountCompany>();
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(SqlSelect + where, new SqlParameter[] { parameter });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new AccountCompany(item));
            }
            return list;
        }

        /// <summary>
        /// The company links of one account, with the company names.
        /// </summary>
        public List<AccountCompany> GetListModel_ByIdAccount(string id_Account)
        {
            return GetList("WHERE ac.Id_Account = @Id_Account ORDER BY ac.IdKey", new SqlParameter("@Id_Account", id_Account ?? ""));
        }

        /// <summary>
        /// The accounts linked to the current company, with their IdKey and display name.
        /// </summary>
        public List<AccountCompany> GetListModel_ByIdKeyCom()
        {
            return GetList("WHERE ac.IdKey_Company = @IdKey_Company ORDER BY ac.IdKey", new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent });
        }

        public bool CheckExitsData(string id_Account, int idKey_Company)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_AccountCompany] WHERE Id_Account = @Id_Account AND IdKey_Company = @IdKey_Company", Parameters(id_Account, idKey_Company));
        }

        private SqlParameter[] Parameters(string id_Account, int idKey_Company, params SqlParameter[] more)
        {
            List<SqlParameter> list = new List<SqlParameter>
            {
                new SqlParameter("@Id_Account", id_Account ?? ""),
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = idKey_Company }
            };
            list.AddRange(more);
            return list.ToArray();
        }

        #endregion Select..

        #region Insert, update, delete..

        /// <summary>
        /// id_Role is the account's role in the company (0 for a staff member, the owner's role
        /// when the creator links a new company); isDefault is 1 for the company opened first.
        /// </summary>
        public bool InsertData(string id_Account, int idKey_Company, int id_Role, int isDefault)
        {
            return SqlExecute.NonQuery("INSERT [dbo].[Ght_AccountCompany] (Id_Account, IdKey_Company, Id_Role, IsDefault) VALUES (@Id_Account, @IdKey_Company, @Id_Role, @IsDefault)",
                Parameters(id_Account, idKey_Company,
                    new SqlParameter("@Id_Role", SqlDbType.Int) { Value = id_Role },
                    new SqlParameter("@IsDefault", SqlDbType.Bit) { Value = isDefault != 0 }));
        }

        /// <summary>
        /// Makes the company the signed-in account's default (isSet) or clears it; every other link
        /// of the account stops being the default.
        /// </summary>
        public bool SetDefaultCompany(Company company, bool isSet)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Ght_AccountCompany] SET IsDefault = CASE WHEN IdKey_Company = @IdKey_Company THEN @IsDefault ELSE 0 END WHERE Id_Account = @Id_Account",
                Parameters(PublicVariable.PubAccountCurrent.Id, company.IdKey, new SqlParameter("@IsDefault", SqlDbType.Bit) { Value = isSet }));
        }

        /// <summary>
        /// Removes every company link of the account.
        /// </summary>
        public bool DeleteData(string id_Account)
        {
            return SqlExecute.NonQuery("DELETE FROM [dbo].[Ght_AccountCompany] WHERE Id_Account = @Id_Account", new SqlParameter("@Id_Account", id_Account ?? ""));
        }

        public bool DeleteData(string id_Account, int idKey_Company)
        {
            return SqlExecute.NonQuery("DELETE FROM [dbo].[Ght_AccountCompany] WHERE Id_Account = @Id_Account AND IdKey_Company = @IdKey_Company", Parameters(id_Account, idKey_Company));
        }


        #endregion Insert, update, delete..
    }
}
