using Bridetra.DrareTia.DTO;
using Bridetra.Resource;
using Bridetra.ZalneVia.Model;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Per-company settings of a report in Ght_ReportByCom: the three signers printed under it and
    /// the favourite flag.
    /// </summary>
    public class ReportByComModel
    {
        /// <summary>
        /// Created on first read of Instance. The public constructor still allows separate
        /// instances, which hold no state.
        /// </summary>
        private static ReportByComModel instance;
        public static ReportByComModel Instance
        {
            get { if (instance == null) instance = new ReportByComModel(); return ReportByComModel.instance; }
            private set { ReportByComModel.instance = value; }
        }

        public ReportByComModel()
        {
        }

        /// <summary>
        /// Starts with FROM so that a select list, SELECT COUNT(*) or SELECT 1 can be put in front.
        /// It always needs the two parameters built by Parameters.
        /// </summary>
        private const string SqlWhere = " FROM [dbo].[Ght_ReportByCom] WHERE IdKey_Report = @IdKey_Report AND IdKey_Company = @IdKey_Company";

        /// <summary>
        /// A fresh array is built on each call, because ADO.NET refuses a SqlParameter that is
        /// already in another command's collection.
        /// </summary>
        private SqlParameter[] Parameters(int idKey_Report, int idKey_Company)
        {
            return new SqlParameter[]
            {
                new SqlParameter("@IdKey_Report", SqlDbType.Int) { Value = idKey_Report },
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = idKey_Company }
            };
        }

        /// <summary>
        /// True when the current company has settings for the report.
        /// </summary>
        public bool CheckExits_ByIdKeyReport(int idKey_Report)
        {
            // The company is always the current one and is never chosen by the caller.
            return SqlExecute.Exists("SELECT COUNT(*)" + SqlWhere, Parameters(idKey_Report, PublicVariable.PubIdCompanyCurrent));
        }

        /// <summary>
        /// The current company's settings for the report; an empty ReportByCom when it has none.
        /// </summary>
        public ReportByCom GetItemModel_ByIdKeyReport(int idKey_Report)
        {
            ReportByCom model = new ReportByCom();
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara("SELECT IdKey, IdKey_Report, IdKey_Company, Chuc_Danh1, Ten_Nguoi_Ky1, Chuc_Danh2, Ten_Nguoi_Ky2, Chuc_Danh3, Ten_Nguoi_Ky3, IsFavorite, CreatedBy, ModifiedBy" + SqlWhere,
                Parameters(idKey_Report, PublicVariable.PubIdCompanyCurrent));
            // Report and company form the key, so at most one row is expected. If more matched,
            // the last one read would win.
            foreach (DataRow item in data.Rows)
            {
                model = new ReportByCom(item);
            }
            return model;
        }

        /// <summary>
        /// Updates the company's settings of the report, or inserts them the first time (a new
        /// item carries IdKey -1 and may be saved several times before it is read back).
        /// </summary>
        public bool InsertUpdateData(ReportByCom item)
        {
            // The row is found by report and company, not by IdKey, so saving a new item twice
            // updates the row its first save inserted. An insert sets ModifiedBy to -1, and an
            // update leaves CreatedBy unchanged.
            string query = @"IF EXISTS (SELECT 1" + SqlWhere + @")
                                UPDATE [dbo].[Ght_ReportByCom] SET Chuc_Danh1 = @Chuc_Danh1, Ten_Nguoi_Ky1 = @Ten_Nguoi_Ky1, Chuc_Danh2 = @Chuc_Danh2, Ten_Nguoi_Ky2 = @Ten_Nguoi_Ky2,
                                    Chuc_Danh3 = @Chuc_Danh3, Ten_Nguoi_Ky3 = @Ten_Nguoi_Ky3, IsFavorite = @IsFavorite, ModifiedBy = @ModifiedBy
                                WHERE IdKey_Report = @IdKey_Report AND IdKey_Company = @IdKey_Company
                             ELSE
                                INSERT [dbo].[Ght_ReportByCom] (IdKey_Report, IdKey_Company, Chuc_Danh1, Ten_Nguoi_Ky1, Chuc_Danh2, Ten_Nguoi_Ky2, Chuc_Danh3, Ten_Nguoi_Ky3, IsFavorite, CreatedBy, ModifiedBy)
                                VALUES (@IdKey_Report, @IdKey_Company, @Chuc_Danh1, @Ten_Nguoi_Ky1, @Chuc_Danh2, @Ten_Nguoi_Ky2, @Chuc_Danh3, @Ten_Nguoi_Ky3, @IsFavorite, @CreatedBy, -1)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@IdKey_Report", SqlDbType.Int) { Value = item.IdKey_Report },
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = item.IdKey_Company },
                new SqlParameter("@Chuc_Danh1", item.Chuc_Danh1 ?? ""),
                new SqlParameter("@Ten_Nguoi_Ky1", item.Ten_Nguoi_Ky1 ?? ""),
                new SqlParameter("@Chuc_Danh2", item.Chuc_Danh2 ?? ""),
                new SqlParameter("@Ten_Nguoi_Ky2", item.Ten_Nguoi_Ky2 ?? ""),
                new SqlParameter("@Chuc_Danh3", item.Chuc_Danh3 ?? ""),
                new SqlParameter("@Ten_Nguoi_Ky3", item.Ten_Nguoi_Ky3 ?? ""),
                new SqlParameter("@IsFavorite", SqlDbType.Bit) { Value = item.IsFavorite },
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent }
            };
            return SqlExecute.NonQuery(query, parameters);
        }
    }
}
