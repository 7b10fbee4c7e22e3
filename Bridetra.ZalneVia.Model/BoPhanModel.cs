/*
 * Reads and writes rows of dbo.Gdm_Bo_Phan for the company held in
 * PublicVariable.PubIdCompanyCurrent, turning each result row into a BoPhan through its DataRow
 * constructor. Reads run USP_GetListBoPhan. Deletes, inserts and updates send SQL whose '@'
 * placeholders DataProvider.ExecuteNonQuery fills by position from an object array, so each array
 * lists its values in the order the placeholders appear in the text. Write methods report true
 * when at least one row changed; a failing statement is logged inside ExecuteNonQuery and comes
 * back here as false.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.ZalneVia.Model
{
    public class BoPhanModel
    {
        private static BoPhanModel instance;
        public BoPhanModel() { }
        /// <summary>
        /// Built on first read and returned on every later read.
        /// </summary>
        public static BoPhanModel Instance
        {
            get { if (instance == null) instance = new BoPhanModel(); return BoPhanModel.instance; }
            private set { BoPhanModel.instance = value; }
        }

        #region Method..

        public List<BoPhan> GetListModel()
        {
            List<BoPhan> listItem = new List<BoPhan>();
            // The company id is written into the text, so ExecuteQuery gets no parameter array and
            // binds nothing; each returned row becomes one list entry.
            string query = string.Format("EXEC USP_GetListBoPhan @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow item in data.Rows)
            {
                BoPhan temp = new BoPhan(item);
                listItem.Add(temp);
            }
            return listItem;
        }

        public BoPhan GetItemModel_ById(string id)
        {
            BoPhan item = new BoPhan();
            // The first @Id names the procedure argument and the second is the command parameter
            // bound below. If no row matches, the empty BoPhan created above is returned; if
            // several match, the last one wins.
            string query = string.Format("EXEC USP_GetListBoPhan @IdKey_Company = {0} , @Id = @Id", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            foreach (DataRow row in data.Rows)
            {
                item = new BoPhan(row);
            }
            return item;
        }

        public bool DeleteData(string id)
        {
            // Deletion is limited to the current company, and a null id is sent as an empty
            // string.
            string query = string.Format("DELETE FROM dbo.Gdm_Bo_Phan WHERE Id = @Id AND IdKey_Company= {0}", PublicVariable.PubIdCompanyCurrent);
            return DataProvider.Instance.ExecuteNonQuery(query, new object[] { id ?? "" }) > 0 ? true : false;
        }

        public bool InsertData(BoPhan item)
        {
            string query = "";
            query += string.Format("INSERT dbo.Gdm_Bo_Phan (Id, Ten_Bo_Phan, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive)");
            // CreatedBy gets the current user, ModifiedBy gets -1, IdKey_Company gets the current
            // company and IsActive gets 1, all as literal text.
            query += string.Format(" VALUES ( @Id , @Ten_Bo_Phan , @Ghi_Chu , {0}, {1}, {2}, {3})",
                PublicVariable.PubIdUserCurrent, -1, PublicVariable.PubIdCompanyCurrent, 1
                );
            object[] parameter = new object[] { item.Id ?? "", item.Ten_Bo_Phan ?? "", item.Ghi_Chu ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        public bool UpdateData(BoPhan item)
        {
            string query = "";
            // Rows are matched by Id alone. Because binding follows placeholder order, Id is last
            // in the array.
            query += string.Format("UPDATE dbo.Gdm_Bo_Phan SET Ten_Bo_Phan = @Ten_Bo_Phan , Ghi_Chu = @Ghi_Chu , ModifiedBy = {0} WHERE Id = @Id",
                PublicVariable.PubIdUserCurrent
                );
            object[] parameter = new object[] { item.Ten_Bo_Phan ?? "", item.Ghi_Chu ?? "", item.Id ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        #endregion Method..
    }
}
