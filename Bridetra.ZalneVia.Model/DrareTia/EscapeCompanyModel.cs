using Bridetra.DrareTia.DTO;
using Bridetra.ZalneVia.Model;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The tax authority's list of businesses that left their registered address (EscapeCompany).
    /// </summary>
    public class EscapeCompanyModel
    {
        private static EscapeCompanyModel instance;
        public static EscapeCompanyModel Instance
        {
            get { if (instance == null) instance = new EscapeCompanyModel(); return EscapeCompanyModel.instance; }
            private set { EscapeCompanyModel.instance = value; }
        }

        public EscapeCompanyModel()
        {
        }

        /// <summary>
        /// Returns an empty EscapeCompany (no Ma_So_Thue) when the tax code is not on the list.
        /// </summary>
        public EscapeCompany GetItemModel_ByMst(string ma_So_Thue)
        {
            EscapeCompany model = new EscapeCompany();
            string query = "SELECT IdKey, Ma_Cqt, Ten_Cqt, Ma_So_Thue, Ten_Doanh_Nghiep, Van_Ban, Ghi_Chu, CreatedBy, ModifiedBy, IsActive FROM [dbo].[EscapeCompany] WHERE Ma_So_Thue = @Ma_So_Thue AND IsActive = 1";
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Ma_So_Thue", (ma_So_Thue ?? "").Trim()) });
            foreach (DataRow item in data.Rows)
            {
                model = new EscapeCompany(item);
            }
            return model;
        }
    }
}
