using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The report catalogue in Ght_Report.
    /// </summary>
    public class ReportModel
    {
        private static ReportModel instance;
        public static ReportModel Instance
        {
            get { if (instance == null) instance = new ReportModel(); return ReportModel.instance; }
            private set { ReportModel.instance = value; }
        }

        public ReportModel()
        {
        }

        /// <summary>
        /// The reports of one group, by the group's number (Stt_Nhom), in catalogue order. Group 0
        /// is the current company's favourites (Ght_ReportByCom.IsFavorite) out of every group.
        /// </summary>
        public List<Report> GetListModel_ByIdGroup(int stt_Nhom)
        {
            List<Report> list = new List<Report>();
            // Group 0 has no rows of its own in Ght_Report. It joins the company's favourites and
            // sorts them by group, then by key. Both queries read only four columns.
            string query = stt_Nhom == 0
                ? "SELECT r.IdKey, r.Str_Key, r.Ten_Bc, r.Tieu_De FROM [dbo].[Ght_Report] AS r INNER JOIN [dbo].[Ght_ReportByCom] AS rc ON rc.IdKey_Report = r.IdKey"
                    + " WHERE rc.IdKey_Company = @IdKey_Company AND rc.IsFavorite = 1 ORDER BY r.Stt_Nhom, r.IdKey"
                : "SELECT IdKey, Str_Key, Ten_Bc, Tieu_De FROM [dbo].[Ght_Report] WHERE Stt_Nhom = @Stt_Nhom ORDER BY IdKey";
            // Both parameters are always sent, and each query text uses only one of them.
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query,
                new SqlParameter[] { new SqlParameter("@Stt_Nhom", SqlDbType.Int) { Value = stt_Nhom },
                    new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent } });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new Report(item));
            }
            return list;
        }
    }
}
