using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The social-network logins ("nicks") of the current company, in Nick. Type_Nick is the
    /// LOAI_THUE_NHA_THAU category: 1 Facebook, 2 TikTok.
    /// </summary>
    public class NickModel
    {
        private static NickModel instance;
        public static NickModel Instance
        {
            get { if (instance == null) instance = new NickModel(); return NickModel.instance; }
            private set { NickModel.instance = value; }
        }

        public NickModel()
        {
        }

        #region Select..

        /// <summary>
        /// where is appended to the SQL text as it is given. It must start with "AND" and pass its
        /// values through more as parameters, as the typed overload does.
        /// </summary>
        private List<Nick> GetList(string where, params SqlParameter[] more)
        {
            List<Nick> list = new List<Nick>();
            // Every read is limited to the current company.
            List<SqlParameter> parameters = new List<SqlParameter> { new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent } };
            parameters.AddRange(more);
            string query = "SELECT Id, Id_Account, IdKey_Company, Key_Nick, UserName, Password, Profile, Ten_Hien_Thi, Type_Nick, Ten_Loai, IsActive, Ghi_Chu, CreatedBy, ModifiedBy FROM [dbo].[Nick] WHERE IdKey_Company = @IdKey_Company " + where;
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, parameters.ToArray());
            foreach (DataRow item in data.Rows)
            {
                list.Add(new Nick(item));
            }
            return list;
        }

        public List<Nick> GetListModel()
        {
            return GetList("");
        }

        public List<Nick> GetListModel(PublicVariable.BridetraEnumNickType nickType)
        {
            // The enum is sent as its number, which must match Type_Nick.
            return GetList("AND Type_Nick = @Type_Nick", new SqlParameter("@Type_Nick", SqlDbType.Int) { Value = (int)nickType });
        }

        #endregion Select..

        /// <summary>
        /// Stores the nick by its Id: updated when it is already stored, inserted otherwise.
        /// </summary>
        public bool InsertUpdateDataServer(Nick item)
        {
            // The nick is found by Id alone, in any company. An update moves the row to
            // item.IdKey_Company and keeps CreatedBy. An insert stores ModifiedBy as -1, not the
            // current user.
            string query = @"IF EXISTS (SELECT 1 FROM [dbo].[Nick] WHERE Id = @Id)
                                UPDATE [dbo].[Nick] SET Id_Account = @Id_Account, IdKey_Company = @IdKey_Company, Key_Nick = @Key_Nick, UserName = @UserName, Password = @Password, Profile = @Profile,
                                    Ten_Hien_Thi = @Ten_Hien_Thi, Type_Nick = @Type_Nick, Ten_Loai = @Ten_Loai, IsActive = @IsActive, Ghi_Chu = @Ghi_Chu, ModifiedBy = @ModifiedBy
                                WHERE Id = @Id
                             ELSE
                                INSERT [dbo].[Nick] (Id, Id_Account, IdKey_Company, Key_Nick, UserName, Password, Profile, Ten_Hien_Thi, Type_Nick, Ten_Loai, IsActive, Ghi_Chu, CreatedBy, ModifiedBy)
                                VALUES (@Id, @Id_Account, @IdKey_Company, @Key_Nick, @UserName, @Password, @Profile, @Ten_Hien_Thi, @Type_Nick, @Ten_Loai, @IsActive, @Ghi_Chu, @CreatedBy, -1)";
            // Null texts are stored as "". The password is stored as the item holds it.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", item.Id ?? ""),
                new SqlParameter("@Id_Account", item.Id_Account ?? ""),
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = item.IdKey_Company },
                new SqlParameter("@Key_Nick", item.Key_Nick ?? ""),
                new SqlParameter("@UserName", item.UserName ?? ""),
                new SqlParameter("@Password", item.Password ?? ""),
                new SqlParameter("@Profile", item.Profile ?? ""),
                new SqlParameter("@Ten_Hien_Thi", item.Ten_Hien_Thi ?? ""),
                new SqlParameter("@Type_Nick", SqlDbType.Int) { Value = item.Type_Nick },
                new SqlParameter("@Ten_Loai", item.Ten_Loai ?? ""),
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                new SqlParameter("@Ghi_Chu", item.Ghi_Chu ?? ""),
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = item.CreatedBy },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent }
            };
            // ModifiedBy on update is the current user, not item.ModifiedBy.
            return SqlExecute.NonQuery(query, parameters);
        }
    }
}
