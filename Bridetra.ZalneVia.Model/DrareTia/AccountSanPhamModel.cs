using Bridetra.DrareTia.DTO;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Links between accounts and products in Ght_AccountSanPham. A link carries the product
    /// database the account works in and its subscription period; So_Ngay_Hhan (days left) and
    /// So_Ngay_Sdung (days used) are counted from it at each read.
    /// </summary>
    public class AccountSanPhamModel
    {
        private static AccountSanPhamModel instance;
        public static AccountSanPhamModel Instance
        {
            get { if (instance == null) instance = new AccountSanPhamModel(); return AccountSanPhamModel.instance; }
            private set { AccountSanPhamModel.instance = value; }
        }

        public AccountSanPhamModel()
        {
        }

        #region Select..

        public List<AccountSanPham> GetListModel(string id_Account, string id_San_Pham)
        {
            List<AccountSanPham> list = new List<AccountSanPham>();
            string query = @"SELECT IdKey, Id_Account, Id_San_Pham, ServerName, DbName, [User], [Password], InSecurity, StartDate, EndDate,
                                DATEDIFF(DAY, GETDATE(), EndDate) AS So_Ngay_Hhan, DATEDIFF(DAY, StartDate, GETDATE()) AS So_Ngay_Sdung, IsUsed, IsDefault
                             FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account AND Id_San_Pham = @Id_San_Pham";
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, Parameters(id_Account, id_San_Pham));
            foreach (DataRow item in data.Rows)
            {
                list.Add(new AccountSanPham(item));
            }
            return list;
        }

        public bool CheckExitsData(string id_Account, string id_San_Pham)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account AND Id_San_Pham = @Id_San_Pham", Parameters(id_Account, id_San_Pham));
        }

        private SqlParameter[] Parameters(string id_Account, string id_San_Pham)
        {
            return new SqlParameter[] { new SqlParameter("@Id_Account", id_Account ?? ""), new SqlParameter("@Id_San_Pham", id_San_Pham ?? "") };
        }

        #endregion Select..

        #region Insert, delete..

        /// <summary>
        /// Links the account to the product once: the product's database (the connection columns
        /// of Ght_SanPham) is copied onto the link, and the period starts and ends today, so no
        /// paid days come with it. isUsed and isDefault are the account's flags on the product.
        /// A link that already exists is left as it is, and the result is then false.
        /// </summary>
        public bool InsertData(string id_Account, SanPham sanPham, int isUsed, int isDefault)
        {
            string query = @"INSERT [dbo].[Ght_AccountSanPham] (Id_Account, Id_San_Pham, ServerName, DbName, [User], [Password], InSecurity, StartDate, EndDate, IsUsed, IsDefault)
                             SELECT @Id_Account, Id, ServerName, DbName, [User], [Password], InSecurity, GETDATE(), GETDATE(), @IsUsed, @IsDefault
                             FROM [dbo].[Ght_SanPham] WHERE Id = @Id_San_Pham
                                AND NOT EXISTS (SELECT 1 FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account AND Id_San_Pham = @Id_San_Pham)";
            List<SqlParameter> parameters = new List<SqlParameter>(Parameters(id_Account, sanPham.Id));
            parameters.Add(new SqlParameter("@IsUsed", SqlDbType.Bit) { Value = isUsed != 0 });
            parameters.Add(new SqlParameter("@IsDefault", SqlDbType.Bit) { Value = isDefault != 0 });
            return SqlExecute.NonQuery(query, parameters.ToArray());
        }

        /// <summary>
        /// Makes the product the account's default (isDefault true) or clears it; the account's
        /// other products stop being default. False when the account has no link to the product.
        /// </summary>
        public bool SetDefault(string id_Account, string id_San_Pham, bool isDefault)
        {
            string query = @"UPDATE [dbo].[Ght_AccountSanPham] SET IsDefault = CASE WHEN Id_San_Pham = @Id_San_Pham THEN @IsDefault ELSE 0 END
                             WHERE Id_Account = @Id_Account
                                AND EXISTS (SELECT 1 FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account AND Id_San_Pham = @Id_San_Pham)";
            List<SqlParameter> parameters = new List<SqlParameter>(Parameters(id_Account, id_San_Pham));
            parameters.Add(new SqlParameter("@IsDefault", SqlDbType.Bit) { Value = isDefault });
            return SqlExecute.NonQuery(query, parameters.ToArray());
        }

        /// <summary>
        /// Removes every product link of the account.
        /// </summary>
        public bool DeleteData(string id_Account)
        {
            return SqlExecute.NonQuery("DELETE FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account", new SqlParameter("@Id_Account", id_Account ?? ""));
        }

        public bool DeleteData(string id_Account, string id_San_Pham)
        {
            return SqlExecute.NonQuery("DELETE FROM [dbo].[Ght_AccountSanPham] WHERE Id_Account = @Id_Account AND Id_San_Pham = @Id_San_Pham", Parameters(id_Account, id_San_Pham));
        }

        #endregion Insert, delete..
    }
}
