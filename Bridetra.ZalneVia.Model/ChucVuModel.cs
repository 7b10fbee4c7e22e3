/*
 * Reads and writes rows of dbo.Gdm_Chuc_Vu for the company in PublicVariable.PubIdCompanyCurrent,
 * building a ChucVu from each result row. Listing and lookup by id run USP_GetListChucVu. Delete,
 * insert and update hand DataProvider.ExecuteNonQuery an object array that it binds to the '@'
 * tokens in their order of appearance, so array order and placeholder order must agree. Each write
 * returns true only when the affected row count is above zero; errors are logged there and surface
 * as false.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.ZalneVia.Model
{
    public class ChucVuModel
    {
        private static ChucVuModel instance;
        public ChucVuModel() { }
        /// <summary>
        /// Shared lazily built instance; the constructor stays public, so separate instances can
        /// still be made.
        /// </summary>
        public static ChucVuModel Instance
        {
            get { if (instance == null) instance = new ChucVuModel(); return ChucVuModel.instance; }
            private set { ChucVuModel.instance = value; }
        }

        #region Method..

        public List<ChucVu> GetListModel()
        {
            List<ChucVu> listItem = new List<ChucVu>();
            // No parameter array is passed, so the company id must already be part of the text.
            string query = string.Format("EXEC USP_GetListChucVu @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow item in data.Rows)
            {
                ChucVu temp = new ChucVu(item);
                listItem.Add(temp);
            }
            return listItem;
        }

        public ChucVu GetItemModel_ById(string id)
        {
            ChucVu item = new ChucVu();
            // Only the command parameter @Id is bound here. A lookup with no match yields the
            // default ChucVu from above rather than null; with several rows, the last row read is
            // kept.
            string query = string.Format("EXEC USP_GetListChucVu @IdKey_Company = {0} , @Id = @Id", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            foreach (DataRow row in data.Rows)
            {
                item = new ChucVu(row);
            }
            return item;
        }

        public bool DeleteData(string id)
        {
            // Both the id and the current company must match; a null id is passed as "".
            string query = string.Format("DELETE FROM dbo.Gdm_Chuc_Vu WHERE Id = @Id AND IdKey_Company= {0}", PublicVariable.PubIdCompanyCurrent);
            return DataProvider.Instance.ExecuteNonQuery(query, new object[] { id ?? "" }) > 0 ? true : false;
        }

        public bool InsertData(ChucVu item)
        {
            string query = "";
            query += string.Format("INSERT dbo.Gdm_Chuc_Vu (Id, Ten_Chuc_Vu, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive)");
            // The audit and status columns are filled with literals: the current user as creator,
            // -1 as modifier, the current company and IsActive 1. Null DTO fields are stored as
            // empty strings.
            query += string.Format(" VALUES ( @Id , @Ten_Chuc_Vu , @Ghi_Chu , {0}, {1}, {2}, {3})",
                PublicVariable.PubIdUserCurrent, -1, PublicVariable.PubIdCompanyCurrent, 1
                );
            object[] parameter = new object[] { item.Id ?? "", item.Ten_Chuc_Vu ?? "", item.Ghi_Chu ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        public bool UpdateData(ChucVu item)
        {
            string query = "";
            // The WHERE clause tests only Id. ModifiedBy is overwritten with the current user, and
            // the array ends with Id to match the last placeholder.
            query += string.Format("UPDATE dbo.Gdm_Chuc_Vu SET Ten_Chuc_Vu = @Ten_Chuc_Vu , Ghi_Chu = @Ghi_Chu , ModifiedBy = {0} WHERE Id = @Id",
                PublicVariable.PubIdUserCurrent
                );
            object[] parameter = new object[] { item.Ten_Chuc_Vu ?? "", item.Ghi_Chu ?? "", item.Id ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        #endregion Method..
    }
}
