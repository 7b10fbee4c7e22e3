/*
 * Maintains route records in dbo.Gdm_Tuyen_Duong for the company in
 * PublicVariable.PubIdCompanyCurrent. All three readers run USP_GetListTuyenDuong: with only the
 * company argument, with @Ma_Tuyen for a lookup by code, or with @Id for a lookup by id. They turn
 * each row into a TuyenDuong. Insert, update and delete pass object arrays to
 * DataProvider.ExecuteNonQuery, which binds them by placeholder position, and return true when
 * rows were affected. SQL errors on those writes are logged there and become false.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.ZalneVia.Model
{
    public class TuyenDuongModel
    {
        public TuyenDuongModel()
        { }

        private static TuyenDuongModel instance;

        /// <summary>
        /// The getter creates the instance on first use and hands back the same one afterwards.
        /// </summary>
        public static TuyenDuongModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new TuyenDuongModel();
                return TuyenDuongModel.instance;
            }

            private set
            {
                TuyenDuongModel.instance = value;
            }
        }

        public List<TuyenDuong> GetListModel()
        {
            List<TuyenDuong> listItem = new List<TuyenDuong>();
            // The company id is inlined, and ExecuteQuery receives no parameters to bind.
            string query = string.Format("EXEC USP_GetListTuyenDuong @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);

            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow item in data.Rows)
            {
                TuyenDuong temp = new TuyenDuong(item);
                listItem.Add(temp);
            }
            return listItem;
        }

        public TuyenDuong GetItemModel_ByCode(string code)
        {
            TuyenDuong item = new TuyenDuong();
            // Only @Ma_Tuyen is bound as a command parameter; a null code is sent as "". No match
            // returns the empty TuyenDuong from above, and with several rows the last one is kept.
            string query = string.Format("EXEC USP_GetListTuyenDuong @IdKey_Company = {0} , @Ma_Tuyen = @Ma_Tuyen", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Ma_Tuyen", code ?? "") });
            foreach (DataRow row in data.Rows)
            {
                item = new TuyenDuong(row);
            }
            return item;
        }

        public TuyenDuong GetItemModel_ById(string id)
        {
            TuyenDuong item = new TuyenDuong();
            // Same lookup pattern as the by-code search, filtered through the procedure's @Id
            // argument.
            string query = string.Format("EXEC USP_GetListTuyenDuong @IdKey_Company = {0} , @Id = @Id", PublicVariable.PubIdCompanyCurrent);
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            foreach (DataRow row in data.Rows)
            {
                item = new TuyenDuong(row);
            }
            return item;
        }

        public bool DeleteData(string id)
        {
            // A row must match both the id and the current company to be deleted.
            string query = string.Format("DELETE FROM dbo.Gdm_Tuyen_Duong WHERE Id = @Id AND IdKey_Company= {0}", PublicVariable.PubIdCompanyCurrent);
            return DataProvider.Instance.ExecuteNonQuery(query, new object[] { id ?? "" }) > 0 ? true : false;
        }

        public bool InsertData(TuyenDuong item)
        {
            string query = "";
            query += string.Format("INSERT dbo.Gdm_Tuyen_Duong (Id, Ma_Tuyen, Ten_Tuyen, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive)");
            // Four bound values are followed by literals for the current user as creator, -1 as
            // modifier, the current company and IsActive 1.
            query += string.Format(" VALUES ( @Id , @Ma_Tuyen , @Ten_Tuyen , @Ghi_Chu , {0}, {1}, {2}, {3})",
                PublicVariable.PubIdUserCurrent, -1, PublicVariable.PubIdCompanyCurrent, 1
                );
            // The order Id, code, name, note matches the placeholders; null fields are stored as
            // "".
            object[] parameter = new object[] { item.Id ?? "", item.Ma_Tuyen ?? "", item.Ten_Tuyen ?? "", item.Ghi_Chu ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }

        public bool UpdateData(TuyenDuong item)
        {
            string query = "";
            // The filter uses Id only; ModifiedBy becomes the current user.
            query += string.Format("UPDATE dbo.Gdm_Tuyen_Duong SET Ma_Tuyen = @Ma_Tuyen , Ten_Tuyen = @Ten_Tuyen , Ghi_Chu = @Ghi_Chu , ModifiedBy = {0} WHERE Id = @Id",
                PublicVariable.PubIdUserCurrent
                );
            // Id is last because @Id is the final placeholder in the text.
            object[] parameter = new object[] { item.Ma_Tuyen ?? "", item.Ten_Tuyen ?? "", item.Ghi_Chu ?? "", item.Id ?? "" };
            return DataProvider.Instance.ExecuteNonQuery(query, parameter) > 0 ? true : false;
        }
    }
}
