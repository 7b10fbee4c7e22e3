/*
 * Lists, looks up, inserts, updates and deletes Gdm_Nguon_Khach rows for the current company
 * through the shared DataProvider and maps rows to NguonKhach objects. Reads use
 * USP_GetListNguonKhach. Writes are SQL text whose string values pass through SqlText.Escape.
 */
using Bridetra.ZalneVia.DTO;

using Bridetra.Resource;

using System.Collections.Generic;
using System.Data;



namespace Bridetra.ZalneVia.Model
{
    public class NguonKhachModel
    {
        private static NguonKhachModel instance;
        public static NguonKhachModel Instance
        {
            get { if (instance == null) instance = new NguonKhachModel(); return NguonKhachModel.instance; }
            private set { NguonKhachModel.instance = value; }
        }

        public NguonKhachModel()
        {
        }

        public List<NguonKhach> GetListModel()
        {
            List<NguonKhach> list = new List<NguonKhach>();

            string sSql = string.Format("EXEC USP_GetListNguonKhach @IdKey_Company = {0}" , PublicVariable.PubIdCompanyCurrent);
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                NguonKhach nKhach = new NguonKhach(dr);
                list.Add(nKhach);
            }

            return list;
        }

        /// <summary>
        /// No match returns the default-constructed NguonKhach rather than null, and with several
        /// matches the last row wins.
        /// </summary>
        public NguonKhach GetItemModel_ById(string id)
        {
            NguonKhach itemNKhach = new NguonKhach();

            string sSql = string.Format("EXEC USP_GetListNguonKhach @IdKey_Company = {0} , @Id = '{1}'", PublicVariable.PubIdCompanyCurrent, SqlText.Escape(id)); 
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                itemNKhach = new NguonKhach(dr);
            }

            return itemNKhach;
        }


        public bool DeleteData(string id)
        {
            // Scoped to the current company, so an Id from another company deletes nothing and
            // returns false.
            string sSql = string.Format("DELETE FROM dbo.Gdm_Nguon_Khach WHERE Id = '{0}' AND IdKey_Company= {1}", SqlText.Escape(id), PublicVariable.PubIdCompanyCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(sSql) > 0);
        }


        /// <summary>
        /// Inserts with the caller's Id, CreatedBy as the current user, ModifiedBy as -1, the
        /// current company and IsActive as 1. All values sit in one VALUES clause whose placeholder
        /// order must follow the column list.
        /// </summary>
        public bool InsertData(NguonKhach item)
        {
            string sSql = "";

            sSql += string.Format("INSERT dbo.Gdm_Nguon_Khach (Id, Ten_Nguon_Khach, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive)");

            sSql += string.Format(" VALUES (N'{0}', N'{1}', N'{2}', {3}, {4}, {5}, {6})", SqlText.Escape(item.Id), SqlText.Escape(item.Ten_Nguon_Khach), SqlText.Escape(item.Ghi_Chu), PublicVariable.PubIdUserCurrent, -1, PublicVariable.PubIdCompanyCurrent, 1);

            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }

        /// <summary>
        /// Only Ten_Nguon_Khach, Ghi_Chu and ModifiedBy change. The row is matched on Id alone, and
        /// false means no row had that Id.
        /// </summary>
        public bool UpdateData(NguonKhach item)
        {
            string sSql = "";

            sSql += string.Format("UPDATE dbo.Gdm_Nguon_Khach SET Ten_Nguon_Khach = N'{0}', Ghi_Chu = N'{1}', ModifiedBy = {2} WHERE Id = '{3}'", SqlText.Escape(item.Ten_Nguon_Khach), SqlText.Escape(item.Ghi_Chu), PublicVariable.PubIdUserCurrent, SqlText.Escape(item.Id));

            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }
    }
}
