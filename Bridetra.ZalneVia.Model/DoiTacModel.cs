/*
 * Reads and writes partner rows in Gdm_Doi_Tac by building SQL text and passing it to the shared
 * DataProvider singleton. Reads call the USP_GetListDoiTac procedure for the current company in
 * PublicVariable and turn each returned DataRow into a DoiTac. Writes are INSERT, UPDATE and
 * DELETE statements, and each reports success as a positive affected-row count. Every item field
 * and id placed inside quotes first goes through SqlText.Escape, so a value a'b is sent as a''b.
 */
using Bridetra.ZalneVia.DTO;

using Bridetra.Resource;

using System.Collections.Generic;
using System.Data;



namespace Bridetra.ZalneVia.Model
{
    public class DoiTacModel
    {
        /// <summary>
        /// Created lazily: the Instance getter builds it on the first read and returns the same
        /// object on later reads.
        /// </summary>
        private static DoiTacModel instance;
        public static DoiTacModel Instance
        {
            get { if (instance == null) instance = new DoiTacModel(); return DoiTacModel.instance; }
            private set { DoiTacModel.instance = value; }
        }

        public DoiTacModel()
        {
        }

        /// <summary>
        /// Returns one DoiTac per row in the order the procedure yields them. An empty result gives
        /// an empty list, not null.
        /// </summary>
        public List<DoiTac> GetListModel()
        {
            List<DoiTac> iList = new List<DoiTac>();

            string sSql = string.Format("EXEC USP_GetListDoiTac @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                DoiTac nKhach = new DoiTac(dr);
                iList.Add(nKhach);
            }

            return iList;
        }

        public DoiTac GetItemModel_ById(string id)
        {
            DoiTac item = new DoiTac();

            string sSql = string.Format("EXEC USP_GetListDoiTac @IdKey_Company = {0} , @Id = '{1}'", PublicVariable.PubIdCompanyCurrent, SqlText.Escape(id));
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                item = new DoiTac(dr);
            }

            return item;
        }

        /// <summary>
        /// Inserts one row from item using the Id the caller supplies; this method does not
        /// generate one. The VALUES list is appended piece by piece, so each piece must stay in the
        /// same position as its column in the list above.
        /// </summary>
        public bool InsertData(DoiTac item)
        {
            string sSql = "INSERT [dbo].[Gdm_Doi_Tac] (Id, Ho_Ten, Dia_Chi, Dia_Chi1, Link_Face, Zalo, Tel, Email, Id_Cvu, Id_Dtuong, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive) VALUES";
            sSql += string.Format(" (N'{0}',", SqlText.Escape(item.Id));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ho_Ten));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Dia_Chi));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Dia_Chi1));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Link_Face));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Zalo));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Tel));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Email));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Cvu));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Dtuong));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai1));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai2));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai3));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ghi_Chu));
            // CreatedBy gets the current user, ModifiedBy is written as -1, IdKey_Company gets the
            // current company and IsActive is set to 1.
            sSql += string.Format(" {0},", PublicVariable.PubIdUserCurrent);
            sSql += string.Format(" {0},", -1);
            sSql += string.Format(" {0},", PublicVariable.PubIdCompanyCurrent);
            sSql += string.Format(" {0})", 1);

            // The affected-row count becomes a bool: one row inserted gives true, zero gives
            // false.
            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }

        /// <summary>
        /// Overwrites every editable column of the row and stamps ModifiedBy with the current user.
        /// Id, CreatedBy, IdKey_Company and IsActive are left unchanged.
        /// </summary>
        public bool UpdateData(DoiTac item)
        {
            string sSql = "UPDATE [dbo].[Gdm_Doi_Tac] ";
            sSql += string.Format("SET Ho_Ten = N'{0}'", SqlText.Escape(item.Ho_Ten));
            sSql += string.Format(", Dia_Chi = N'{0}'", SqlText.Escape(item.Dia_Chi));
            sSql += string.Format(", Dia_Chi1 = N'{0}'", SqlText.Escape(item.Dia_Chi1));
            sSql += string.Format(", Link_Face = N'{0}'", SqlText.Escape(item.Link_Face));
            sSql += string.Format(", Zalo = N'{0}'", SqlText.Escape(item.Zalo));
            sSql += string.Format(", Tel = N'{0}'", SqlText.Escape(item.Tel));
            sSql += string.Format(", Email = N'{0}'", SqlText.Escape(item.Email));
            sSql += string.Format(", Id_Cvu = N'{0}'", SqlText.Escape(item.Id_Cvu));
            sSql += string.Format(", Id_Dtuong = N'{0}'", SqlText.Escape(item.Id_Dtuong));
            sSql += string.Format(", Id_Loai1 = N'{0}'", SqlText.Escape(item.Id_Loai1));
            sSql += string.Format(", Id_Loai2 = N'{0}'", SqlText.Escape(item.Id_Loai2));
            sSql += string.Format(", Id_Loai3 = N'{0}'", SqlText.Escape(item.Id_Loai3));
            sSql += string.Format(", Ghi_Chu = N'{0}'", SqlText.Escape(item.Ghi_Chu));
            sSql += string.Format(", ModifiedBy = {0}", PublicVariable.PubIdUserCurrent);
            // The row is matched on Id alone. If no row has that Id, nothing changes and the
            // method returns false.
            sSql += string.Format(" WHERE Id = N'{0}'", SqlText.Escape(item.Id));

            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }

        public bool DeleteData(string id)
        {
            // Deletes only within the current company, so an Id that belongs to another company
            // removes nothing and returns false.
            string sSql = string.Format("DELETE FROM dbo.Gdm_Doi_Tac WHERE Id = '{0}' AND IdKey_Company= {1}", SqlText.Escape(id), PublicVariable.PubIdCompanyCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(sSql) > 0);
        }
    }
}
