using Bridetra.DrareTia.DTO;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The products of the suite (Ght_SanPham), as offered to an account.
    /// </summary>
    public class SanPhamModel
    {
        private static SanPhamModel instance;
        public static SanPhamModel Instance
        {
            get { if (instance == null) instance = new SanPhamModel(); return SanPhamModel.instance; }
            private set { SanPhamModel.instance = value; }
        }

        public SanPhamModel()
        {
        }

        /// <summary>
        /// Every product, with the account's flags from its link to it (Ght_AccountSanPham); a
        /// product the account has no link to is neither used nor default.
        /// </summary>
        public List<SanPham> GetListModel_ByIdAccount(string id_Account)
        {
            List<SanPham> list = new List<SanPham>();
            string query = @"SELECT sp.Id, sp.Ten_San_Pham, sp.Mo_Ta, sp.Image_Cover, sp.Link_Video,
                                CAST(ISNULL(asp.IsUsed, 0) AS bit) AS IsUsed, CAST(ISNULL(asp.IsDefault, 0) AS bit) AS IsDefault
                             FROM [dbo].[Ght_SanPham] AS sp LEFT OUTER JOIN [dbo].[Ght_AccountSanPham] AS asp ON asp.Id_San_Pham = sp.Id AND asp.Id_Account = @Id_Account
                             ORDER BY sp.Id";
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id_Account", id_Account ?? "") });
            foreach (DataRow item in data.Rows)
            {
                list.Add(new SanPham(item));
            }
            return list;
        }
    }
}
