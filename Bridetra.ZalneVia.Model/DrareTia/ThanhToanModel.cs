using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Commission payments of a partner in Ght_ThanhToan.
    /// </summary>
    public class ThanhToanModel
    {
        private static ThanhToanModel instance;
        public static ThanhToanModel Instance
        {
            get { if (instance == null) instance = new ThanhToanModel(); return ThanhToanModel.instance; }
            private set { ThanhToanModel.instance = value; }
        }

        public ThanhToanModel()
        {
        }

        /// <summary>
        /// The payments of the signed-in account as a partner, newest first.
        /// </summary>
        public List<ThanhToan> GetListModel_ByIdPartner()
        {
            List<ThanhToan> list = new List<ThanhToan>();
            string query = "SELECT IdKey, Id_Partner, TypePayment, Tien_Ttoan, Ptram_Hhong, Tien_Hh, IsFinished, CreatedAt FROM [dbo].[Ght_ThanhToan] WHERE Id_Partner = @Id_Partner ORDER BY CreatedAt DESC";
            // PubAccountCurrent itself must be set. Only a null Id is replaced, and the empty
            // string finds only payments whose Id_Partner is empty.
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id_Partner", PublicVariable.PubAccountCurrent.Id ?? "") });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new ThanhToan(item));
            }
            return list;
        }
    }
}
