using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The AI (Gemini) browser logins of an account, in AccountAi.
    /// </summary>
    public class AccountAiModel
    {
        private static AccountAiModel instance;
        public static AccountAiModel Instance
        {
            // The single shared instance, created on the first read of Instance.
            get { if (instance == null) instance = new AccountAiModel(); return AccountAiModel.instance; }
            private set { AccountAiModel.instance = value; }
        }

        public AccountAiModel()
        {
        }

        /// <summary>
        /// Every AI login of the signed-in account.
        /// </summary>
        public List<AccountAi> GetListModel()
        {
            List<AccountAi> list = new List<AccountAi>();
            string query = "SELECT Id, Id_Acc, Ten_Tai_Khoan, Trang_Thai, Email, Phan_Loai, IsActive, Ghi_Chu FROM [dbo].[AccountAi] WHERE Id_Acc = @Id_Acc";
            // PubAccountCurrent must be set before this call. A null Id is sent as "", which
            // matches only rows with an empty Id_Acc.
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id_Acc", PublicVariable.PubAccountCurrent.Id ?? "") });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new AccountAi(item));
            }
            return list;
        }

        public bool InsertData(AccountAi item)
        {
            // The caller supplies Id; nothing in this method generates one.
            string query = @"INSERT [dbo].[AccountAi] (Id, Id_Acc, Ten_Tai_Khoan, Trang_Thai, Email, Phan_Loai, IsActive, Ghi_Chu)
                             VALUES (@Id, @Id_Acc, @Ten_Tai_Khoan, @Trang_Thai, @Email, @Phan_Loai, @IsActive, @Ghi_Chu)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", item.Id ?? ""),
                new SqlParameter("@Id_Acc", item.Id_Acc ?? ""),
                new SqlParameter("@Ten_Tai_Khoan", item.Ten_Tai_Khoan ?? ""),
                new SqlParameter("@Trang_Thai", item.Trang_Thai ?? ""),
                new SqlParameter("@Email", item.Email ?? ""),
                new SqlParameter("@Phan_Loai", SqlDbType.Int) { Value = item.Phan_Loai },
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? "")
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        public bool DeleteData(string id)
        {
            // Matches on Id only; Id_Acc is not part of the filter.
            return SqlExecute.NonQuery("DELETE FROM [dbo].[AccountAi] WHERE Id = @Id", new SqlParameter("@Id", id ?? ""));
        }
    }
}
