using Bridetra.DrareTia.DTO;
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
        /// The reports of one group, by the group's number (Stt_Nhom), in catalogue order.
        /// </summary>
        public List<Report> GetListModel_ByIdGroup(int stt_Nhom)
        {
            List<Report> list = new List<Report>();
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara("SELECT IdKey, Str_Key, Ten_Bc, Tieu_De FROM [dbo].[Ght_Report] WHERE Stt_Nhom = @Stt_Nhom ORDER BY IdKey",
                new SqlParameter[] { new SqlParameter("@Stt_Nhom", SqlDbType.Int) { Value = stt_Nhom } });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new Report(item));
            }
            return list;
        }
    }
}
