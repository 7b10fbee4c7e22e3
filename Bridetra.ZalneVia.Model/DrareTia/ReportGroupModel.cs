using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Report groups in Ght_ReportGroup.
    /// </summary>
    public class ReportGroupModel
    {
        /// <summary>
        /// Created on first read of Instance. The class keeps no other state.
        /// </summary>
        private static ReportGroupModel instance;
        public static ReportGroupModel Instance
        {
            get { if (instance == null) instance = new ReportGroupModel(); return ReportGroupModel.instance; }
            private set { ReportGroupModel.instance = value; }
        }

        public ReportGroupModel()
        {
        }

        /// <summary>
        /// Both reads share this column list, so ReportGroup is always built from the same columns.
        /// </summary>
        private const string SqlSelect = "SELECT IdKey, Stt_Nhom, Ten_Nhom, Ten_Nhom_Ngan, Ten_Nhom_English, Ten_Nhom_Ngan_English, Ten_Nhom_French, Ten_Nhom_Ngan_French,"
            + " Ten_Nhom_Thailand, Ten_Nhom_Ngan_Thailand, Ten_Nhom_Chinese, Ten_Nhom_Ngan_Chinese, Ghi_Chu, CreatedBy, ModifiedBy, IsActive FROM [dbo].[Ght_ReportGroup]";

        public List<ReportGroup> GetListModel()
        {
            List<ReportGroup> list = new List<ReportGroup>();
            DataTable data = DataProvider.Instance.ExecuteQuery(SqlSelect + " ORDER BY Stt_Nhom");
            foreach (DataRow item in data.Rows)
            {
                list.Add(new ReportGroup(item));
            }
            return list;
        }

        /// <summary>
        /// Returns an empty ReportGroup when no group has this number.
        /// </summary>
        public ReportGroup GetListModel_ByStt_Nhom(int stt_Nhom)
        {
            ReportGroup model = new ReportGroup();
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(SqlSelect + " WHERE Stt_Nhom = @Stt_Nhom",
                new SqlParameter[] { new SqlParameter("@Stt_Nhom", SqlDbType.Int) { Value = stt_Nhom } });
            // When several groups share the number, the last row read is returned.
            foreach (DataRow item in data.Rows)
            {
                model = new ReportGroup(item);
            }
            return model;
        }
    }
}
