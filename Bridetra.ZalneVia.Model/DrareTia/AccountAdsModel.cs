using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The Facebook ad accounts found under each nick (AccountAds), with the buyer data read from
    /// their billing page, so the next search needs neither page.
    /// </summary>
    public class AccountAdsModel
    {
        private static AccountAdsModel instance;
        public static AccountAdsModel Instance
        {
            get { if (instance == null) instance = new AccountAdsModel(); return AccountAdsModel.instance; }
            private set { AccountAdsModel.instance = value; }
        }

        public AccountAdsModel()
        {
        }

        /// <summary>
        /// The ad accounts of the nick, narrowed to one account id and/or one buyer tax code when
        /// they are given. Each item is read by property name (Id_Acc_Ads, Ten_Cong_Ty, Dc_Cong_Ty,
        /// Ma_So_Thue, THHDVu, IsWarning, MsgWarning); the warning tells which buyer data is still
        /// missing, in the same words as the PDF check.
        /// </summary>
        public List<dynamic> GetListModel(string key_Nick, string id_Acc_Ads = "", string ma_So_Thue = "")
        {
            List<dynamic> list = new List<dynamic>();
            string query = @"SELECT Key_Nick, Id_Acc_Ads, Ten_Cong_Ty, Dc_Cong_Ty, Ma_So_Thue, THHDVu FROM [dbo].[AccountAds]
                             WHERE Key_Nick = @Key_Nick AND (@Id_Acc_Ads = '' OR Id_Acc_Ads = @Id_Acc_Ads) AND (@Ma_So_Thue = '' OR Ma_So_Thue = @Ma_So_Thue)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Key_Nick", key_Nick ?? ""),
                new SqlParameter("@Id_Acc_Ads", id_Acc_Ads ?? ""),
                new SqlParameter("@Ma_So_Thue", ma_So_Thue ?? "")
            };
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, parameters);
            foreach (DataRow row in data.Rows)
            {
                dynamic item = new ExpandoObject();
                item.Key_Nick = row["Key_Nick"].ToString();
                item.Id_Acc_Ads = row["Id_Acc_Ads"].ToString();
                item.Ten_Cong_Ty = row["Ten_Cong_Ty"].ToString();
                item.Dc_Cong_Ty = row["Dc_Cong_Ty"].ToString();
                item.Ma_So_Thue = row["Ma_So_Thue"].ToString();
                item.THHDVu = row["THHDVu"].ToString();

                string sWarning = InvoiceModel.GetWarningNmua(item.Ten_Cong_Ty, item.Ma_So_Thue, item.Dc_Cong_Ty);
                item.IsWarning = sWarning.Length > 0;
                item.MsgWarning = sWarning.Length > 0 ? "Cần kiểm tra lại thông tin hóa đơn" + sWarning : "";
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Adds the ad account under the nick unless it is there already.
        /// </summary>
        public bool InsertData(string key_Nick, string id_Acc_Ads)
        {
            string query = @"IF NOT EXISTS (SELECT 1 FROM [dbo].[AccountAds] WHERE Key_Nick = @Key_Nick AND Id_Acc_Ads = @Id_Acc_Ads)
                                INSERT [dbo].[AccountAds] (Key_Nick, Id_Acc_Ads, Ten_Cong_Ty, Dc_Cong_Ty, Ma_So_Thue, THHDVu) VALUES (@Key_Nick, @Id_Acc_Ads, '', '', '', '')";
            return SqlExecute.NonQuery(query, new SqlParameter("@Key_Nick", key_Nick ?? ""), new SqlParameter("@Id_Acc_Ads", id_Acc_Ads ?? ""));
        }

        /// <summary>
        /// Stores the company read from the ad account's billing page.
        /// </summary>
        public bool UpdateData(string key_Nick, string id_Acc_Ads, string ten_Cong_Ty, string dc_Cong_Ty, string ma_So_Thue)
        {
            string query = "UPDATE [dbo].[AccountAds] SET Ten_Cong_Ty = @Ten_Cong_Ty, Dc_Cong_Ty = @Dc_Cong_Ty, Ma_So_Thue = @Ma_So_Thue WHERE Key_Nick = @Key_Nick AND Id_Acc_Ads = @Id_Acc_Ads";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Ten_Cong_Ty", ten_Cong_Ty ?? ""),
                new SqlParameter("@Dc_Cong_Ty", dc_Cong_Ty ?? ""),
                new SqlParameter("@Ma_So_Thue", ma_So_Thue ?? ""),
                new SqlParameter("@Key_Nick", key_Nick ?? ""),
                new SqlParameter("@Id_Acc_Ads", id_Acc_Ads ?? "")
            };
            return SqlExecute.NonQuery(query, parameters);
        }
    }
}
