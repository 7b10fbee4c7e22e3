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
    /// Accounts in Ght_Account, shared by both products. Login names and passwords arrive already
    /// encrypted by the callers (BridetraLibrary.EncryptString) and are compared as stored.
    /// </summary>
    public class AccountModel
    {
        private static AccountModel instance;
        public static AccountModel Instance
        {
            get { if (instance == null) instance = new AccountModel(); return AccountModel.instance; }
            private set { AccountModel.instance = value; }
        }

        public AccountModel()
        {
        }

        #region Select..

        /// <summary>
        /// Every read returns the role name and the subscription figures of the account's product
        /// links (of its admin for a staff account): days used, days left and the end date. An
        /// account without a link gets 0, 0 and its creation date. So_Hoa_Don_Clai is the invoice
        /// allowance less the invoices kept for the companies of the account (of its admin).
        /// </summary>
        private const string SqlSelect = "SELECT a.IdKey, a.Id, a.Id_Role, ISNULL(r.Ten_Role, '') AS Ten_Role, a.Ten_Dang_Nhap, a.Mat_Khau, a.Ten_Hien_Thi, a.Dien_Thoai, a.Email, a.Dia_Chi, a.Ghi_Chu,"
            + " ISNULL(DATEDIFF(DAY, sp.StartDate, GETDATE()), 0) AS So_Ngay_Sdung, ISNULL(DATEDIFF(DAY, GETDATE(), sp.EndDate), 0) AS So_Ngay_Hhan, a.So_Hoa_Don, ISNULL(sp.EndDate, a.CreatedAt) AS Ngay_Het_Han,"
            + " a.CreatedBy, a.ModifiedBy, a.IsActive, a.Mac_Address, a.IsAccount, a.IsStaff, a.IsProMax, a.IsVerified, a.CompanyNumber, a.IsPartner, a.Id_Partner, a.Id_Admin, a.Id_Quan_Ly, a.CreatedAt,"
            + " a.So_Hoa_Don - hd.So_Hd AS So_Hoa_Don_Clai"
            + " FROM Ght_Account AS a LEFT OUTER JOIN Ght_Role AS r ON r.Id = a.Id_Role"
            + " OUTER APPLY (SELECT MIN(StartDate) AS StartDate, MAX(EndDate) AS EndDate FROM Ght_AccountSanPham WHERE Id_Account = ISNULL(NULLIF(a.Id_Admin, ''), a.Id)) AS sp"
            + " OUTER APPLY (SELECT COUNT(*) AS So_Hd FROM Invoice AS i INNER JOIN Ght_AccountCompany AS ac ON ac.IdKey_Company = i.IdKey_Company WHERE ac.Id_Account = ISNULL(NULLIF(a.Id_Admin, ''), a.Id)) AS hd ";

        private List<Account> GetList(string where, SqlParameter[] parameters)
        {
            List<Account> list = new List<Account>();
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(SqlSelect + where, parameters);
            foreach (DataRow item in data.Rows)
            {
                // The row constructor reads neither Id_Admin, which the callers branch on, nor
                // So_Hoa_Don_Clai, which the quota notices show.
                Account model = new Account(item);
                model.Id_Admin = item["Id_Admin"].ToString();
                model.So_Hoa_Don_Clai = Convert.ToInt32(item["So_Hoa_Don_Clai"]);
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// The staff accounts whose admin is idAdmin.
        /// </summary>
        public List<Account> GetListModel_ByIdAdmin(string idAdmin)
        {
            return GetList("WHERE a.Id_Admin = @Id_Admin ORDER BY a.IdKey", new SqlParameter[] { new SqlParameter("@Id_Admin", idAdmin ?? "") });
        }

        /// <summary>
        /// Returns an empty Account when the Id is not found.
        /// </summary>
        public Account GetItemModel_ById(string id)
        {
            Account model = new Account();
            foreach (Account item in GetList("WHERE a.Id = @Id", new SqlParameter[] { new SqlParameter("@Id", id ?? "") }))
            {
                model = item;
            }
            return model;
        }

        /// <summary>
        /// The account with this (encrypted) login name and password; null when there is none.
        /// </summary>
        public Account GetItemModel_ByUserPas(string ten_Dang_Nhap, string mat_Khau)
        {
            Account model = null;
            foreach (Account item in GetList("WHERE a.Ten_Dang_Nhap = @Ten_Dang_Nhap AND a.Mat_Khau = @Mat_Khau",
                new SqlParameter[] { new SqlParameter("@Ten_Dang_Nhap", ten_Dang_Nhap ?? ""), new SqlParameter("@Mat_Khau", mat_Khau ?? "") }))
            {
                model = item;
            }
            return model;
        }

        /// <summary>
        /// The account that verified this e-mail; null when there is none.
        /// </summary>
        public Account GetItemModel_ByEmail(string email)
        {
            Account model = null;
            foreach (Account item in GetList("WHERE a.Email = @Email AND a.IsVerified = 1", new SqlParameter[] { new SqlParameter("@Email", email ?? "") }))
            {
                model = item;
            }
            return model;
        }

        /// <summary>
        /// The accounts referred by a partner, newest first.
        /// </summary>
        public List<Account> GetListModelByIdPartner_Account(string idPartner)
        {
            return GetList("WHERE a.Id_Partner = @Id_Partner ORDER BY a.CreatedAt DESC", new SqlParameter[] { new SqlParameter("@Id_Partner", idPartner ?? "") });
        }

        #endregion Select..

        #region Insert, update, delete..

        /// <summary>
        /// companyNumber is the number of companies the new account may create; the user screens
        /// pass -1, so a staff account creates none. A staff account created without an admin
        /// belongs to the signed-in account.
        /// </summary>
        public bool InsertData(Account item, int companyNumber)
        {
            string idAdmin = item.Id_Admin;
            if (item.IsStaff && string.IsNullOrEmpty(idAdmin))
            {
                idAdmin = PublicVariable.PubAccountCurrent.Id;
            }
            string query = @"INSERT [dbo].[Ght_Account] (Id, Id_Role, Ten_Dang_Nhap, Mat_Khau, Ten_Hien_Thi, Dien_Thoai, Email, Dia_Chi, Ghi_Chu, Mac_Address,
                                CreatedBy, ModifiedBy, IsActive, IsAccount, IsStaff, IsProMax, IsVerified, CompanyNumber, So_Hoa_Don, IsPartner, Id_Partner, Id_Admin, Id_Quan_Ly)
                             VALUES (@Id, @Id_Role, @Ten_Dang_Nhap, @Mat_Khau, @Ten_Hien_Thi, @Dien_Thoai, @Email, @Dia_Chi, @Ghi_Chu, @Mac_Address,
                                @CreatedBy, @ModifiedBy, @IsActive, @IsAccount, @IsStaff, @IsProMax, @IsVerified, @CompanyNumber, @So_Hoa_Don, @IsPartner, @Id_Partner, @Id_Admin, @Id_Quan_Ly)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", item.Id ?? ""),
                new SqlParameter("@Id_Role", item.Id_Role ?? ""),
                new SqlParameter("@Ten_Dang_Nhap", item.Ten_Dang_Nhap ?? ""),
                new SqlParameter("@Mat_Khau", item.Mat_Khau ?? ""),
                new SqlParameter("@Ten_Hien_Thi", item.Ten_Hien_Thi ?? ""),
                new SqlParameter("@Dien_Thoai", item.Dien_Thoai ?? ""),
                new SqlParameter("@Email", item.Email ?? ""),
                new SqlParameter("@Dia_Chi", item.Dia_Chi ?? ""),
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                new SqlParameter("@Mac_Address", item.Mac_Address ?? ""),
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = item.CreatedBy },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = item.ModifiedBy },
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                new SqlParameter("@IsAccount", SqlDbType.Bit) { Value = item.IsAccount },
                new SqlParameter("@IsStaff", SqlDbType.Bit) { Value = item.IsStaff },
                new SqlParameter("@IsProMax", SqlDbType.Bit) { Value = item.IsProMax },
                new SqlParameter("@IsVerified", SqlDbType.Bit) { Value = item.IsVerified },
                new SqlParameter("@CompanyNumber", SqlDbType.Int) { Value = companyNumber },
                new SqlParameter("@So_Hoa_Don", SqlDbType.Int) { Value = item.So_Hoa_Don },
                new SqlParameter("@IsPartner", SqlDbType.Bit) { Value = item.IsPartner },
                new SqlParameter("@Id_Partner", item.Id_Partner ?? ""),
                new SqlParameter("@Id_Admin", idAdmin ?? ""),
                new SqlParameter("@Id_Quan_Ly", item.Id_Quan_Ly ?? "")
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        /// <summary>
        /// Writes the editable fields by Id; the row version changes with it, so a pending edit
        /// elsewhere sees a new GetTimestamp.
        /// </summary>
        public bool UpdateData(Account item)
        {
            string query = @"UPDATE [dbo].[Ght_Account]
                                SET Ten_Hien_Thi = @Ten_Hien_Thi,
                                    Ten_Dang_Nhap = @Ten_Dang_Nhap,
                                    Dia_Chi = @Dia_Chi,
                                    Email = @Email,
                                    Dien_Thoai = @Dien_Thoai,
                                    Ghi_Chu = @Ghi_Chu,
                                    Id_Role = @Id_Role,
                                    Id_Quan_Ly = @Id_Quan_Ly,
                                    ModifiedBy = @ModifiedBy
                                WHERE Id = @Id";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Ten_Hien_Thi", item.Ten_Hien_Thi ?? ""),
                new SqlParameter("@Ten_Dang_Nhap", item.Ten_Dang_Nhap ?? ""),
                new SqlParameter("@Dia_Chi", item.Dia_Chi ?? ""),
                new SqlParameter("@Email", item.Email ?? ""),
                new SqlParameter("@Dien_Thoai", item.Dien_Thoai ?? ""),
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                new SqlParameter("@Id_Role", item.Id_Role ?? ""),
                new SqlParameter("@Id_Quan_Ly", item.Id_Quan_Ly ?? ""),
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent },
                new SqlParameter("@Id", item.Id ?? "")
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        public bool DeleteData(string id)
        {
            return SqlExecute.NonQuery("DELETE FROM [dbo].[Ght_Account] WHERE Id = @Id", new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// Sets the password of the account with this login name.
        /// </summary>
        public bool PasswordChange(string ten_Dang_Nhap, string mat_Khau_Moi)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Ght_Account] SET Mat_Khau = @Mat_Khau WHERE Ten_Dang_Nhap = @Ten_Dang_Nhap",
                new SqlParameter("@Mat_Khau", mat_Khau_Moi ?? ""), new SqlParameter("@Ten_Dang_Nhap", ten_Dang_Nhap ?? ""));
        }

        /// <summary>
        /// Records the e-mail as verified for the account with this Id (the name says IdKey, the
        /// callers pass the Id).
        /// </summary>
        public bool SetVerify_ByIdKey(string id, string email)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Ght_Account] SET Email = @Email, IsVerified = 1 WHERE Id = @Id",
                new SqlParameter("@Email", email ?? ""), new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// Adds the free invoices granted on the first verification
        /// (PubInvoiceNumberFreeVerifiedAccount) to the account's invoice allowance.
        /// </summary>
        public bool SetSoHoaDon_ById(string id)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Ght_Account] SET So_Hoa_Don = So_Hoa_Don + @So_Hoa_Don WHERE Id = @Id",
                new SqlParameter("@So_Hoa_Don", SqlDbType.Int) { Value = PublicVariable.PubInvoiceNumberFreeVerifiedAccount }, new SqlParameter("@Id", id ?? ""));
        }

        public bool SetIsPartner_ById(string id)
        {
            return SqlExecute.NonQuery("UPDATE [dbo].[Ght_Account] SET IsPartner = 1 WHERE Id = @Id", new SqlParameter("@Id", id ?? ""));
        }


        #endregion Insert, update, delete..

        #region Check..


        /// <summary>
        /// True when the administrator role is held by one account at most in the signed-in
        /// account's network (its admin and that admin's staff), so the last one cannot be deleted.
        /// </summary>
        public bool CheckIsOnlyAdmin()
        {
            string idAdmin = PublicVariable.PubAccountCurrent.Id_Admin;
            if (string.IsNullOrEmpty(idAdmin))
            {
                idAdmin = PublicVariable.PubAccountCurrent.Id;
            }
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id_Role", ((int)PublicVariable.BridetraEnumRole.UserAdministrator).ToString()),
                new SqlParameter("@Id_Admin", idAdmin)
            };
            int count = (int)DataProvider.Instance.ExecuteScalarWithPara("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Id_Role = @Id_Role AND (Id = @Id_Admin OR Id_Admin = @Id_Admin)", parameters);
            return count <= 1;
        }

        /// <summary>
        /// True when another account already has this (encrypted) login name. id is the account
        /// being edited, which does not count; it is "" for a new one.
        /// </summary>
        public bool CheckExist_ByTenDangNhap(string ten_Dang_Nhap, string id)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Ten_Dang_Nhap = @Ten_Dang_Nhap AND Id <> @Id",
                new SqlParameter("@Ten_Dang_Nhap", ten_Dang_Nhap ?? ""), new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// Same rule as CheckExist_ByTenDangNhap, for the e-mail.
        /// </summary>
        public bool CheckExistEmail(string email, string id)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Email = @Email AND Id <> @Id",
                new SqlParameter("@Email", email ?? ""), new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// True when the login name and the password (both encrypted) belong to one account.
        /// </summary>
        public bool CheckExistsAccount_ByUserPas(string ten_Dang_Nhap, string mat_Khau)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Ten_Dang_Nhap = @Ten_Dang_Nhap AND Mat_Khau = @Mat_Khau",
                new SqlParameter("@Ten_Dang_Nhap", ten_Dang_Nhap ?? ""), new SqlParameter("@Mat_Khau", mat_Khau ?? ""));
        }

        public bool CheckVerified_ById(string id)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Id = @Id AND IsVerified = 1", new SqlParameter("@Id", id ?? ""));
        }

        /// <summary>
        /// True when some account has already verified this e-mail.
        /// </summary>
        public bool CheckVerified_ByEmail(string email)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Email = @Email AND IsVerified = 1", new SqlParameter("@Email", email ?? ""));
        }

        public bool CheckIsPartner_ById(string id)
        {
            return SqlExecute.Exists("SELECT COUNT(*) FROM [dbo].[Ght_Account] WHERE Id = @Id AND IsPartner = 1", new SqlParameter("@Id", id ?? ""));
        }

        #endregion Check..
    }
}
