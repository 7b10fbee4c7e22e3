/*
 * Reads and writes rows of the Gdm_Dau_Viec table for the company in
 * PublicVariable.PubIdCompanyCurrent. Each SQL statement is built as text and run through
 * DataProvider.Instance. Reads call the USP_GetListDauViec procedure and turn each DataRow into a
 * DauViec. Every string value passes through EscapeSql before it is placed inside a quoted
 * literal. Writes return true when at least one row was affected.
 */
using System.Collections.Generic;
using System.Data;
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;

namespace Bridetra.ZalneVia.Model
{
    public class DauViecModel
    {
        /// <summary>
        /// Holds the shared instance, which the first read of Instance creates; later reads return
        /// that same object, though the public constructor still allows separate instances.
        /// </summary>
        private static DauViecModel instance;
        public static DauViecModel Instance
        {
            get { if (instance == null) instance = new DauViecModel(); return instance; }
            private set { instance = value; }
        }

        public DauViecModel() { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, so O'Hara becomes
        /// O''Hara. A null stays null and interpolates as nothing, which yields N''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs the procedure without an Id, which returns every row of the current company.
        /// </summary>
        public List<DauViec> GetListModel()
        {
            var lst = new List<DauViec>();
            string query = $"EXEC USP_GetListDauViec @IdKey_Company = {PublicVariable.PubIdCompanyCurrent}";
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow row in data.Rows)
            {
                DauViec item = new DauViec(row);
                lst.Add(item);
            }
            return lst;
        }

        /// <summary>
        /// Returns the empty DauViec made first when the procedure yields no row; when there are
        /// several rows, the last one read wins.
        /// </summary>
        public DauViec GetItemModel_ById(string id)
        {
            var item = new DauViec();
            string query = $"EXEC USP_GetListDauViec @IdKey_Company = {PublicVariable.PubIdCompanyCurrent} , @Id = '{EscapeSql(id)}'";
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow row in data.Rows)
            {
                item = new DauViec(row);
            }
            return item;
        }

        public bool DeleteData(string id)
        {
            // The company filter limits the delete to the current company's rows; true means at
            // least one row was removed.
            string query = $"DELETE FROM dbo.Gdm_Dau_Viec WHERE Id = '{EscapeSql(id)}' AND IdKey_Company= { PublicVariable.PubIdCompanyCurrent }";
            int result = DataProvider.Instance.ExecuteNonQuery(query);
            return result > 0;
        }

        public bool InsertData(DauViec item)
        {
            // A new row gets CreatedBy set to the current user, ModifiedBy -1, the current company
            // and IsActive 1, next to the escaped item fields.
            string query = "INSERT [dbo].[Gdm_Dau_Viec] (Id, Ten_Dau_Viec, Id_Loai_Dviec, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, IsActive) VALUES";
            query += $" (N'{EscapeSql(item.Id)}',";
            query += $" N'{EscapeSql(item.Ten_Dau_Viec)}',";
            query += $" N'{EscapeSql(item.Id_Loai_Dviec)}',";
            query += $" N'{EscapeSql(item.Id_Loai1)}',";
            query += $" N'{EscapeSql(item.Id_Loai2)}',";
            query += $" N'{EscapeSql(item.Id_Loai3)}',";
            query += $" N'{EscapeSql(item.Ghi_Chu)}',";
            query += $" {PublicVariable.PubIdUserCurrent},";
            query += $" {-1},";
            query += $" {PublicVariable.PubIdCompanyCurrent},";
            query += $" {1})";

            int result = DataProvider.Instance.ExecuteNonQuery(query);
            return result > 0;
        }

        public bool UpdateData(DauViec item)
        {
            // Rows are matched by Id alone, and ModifiedBy becomes the current user; CreatedBy,
            // IdKey_Company and IsActive keep their stored values.
            string query = $"UPDATE [dbo].[Gdm_Dau_Viec] ";
            query += $"SET Ten_Dau_Viec = N'{EscapeSql(item.Ten_Dau_Viec)}'";
            query += $", Id_Loai_Dviec = N'{EscapeSql(item.Id_Loai_Dviec)}'";
            query += $", Id_Loai1 = N'{EscapeSql(item.Id_Loai1)}'";
            query += $", Id_Loai2 = N'{EscapeSql(item.Id_Loai2)}'";
            query += $", Id_Loai3 = N'{EscapeSql(item.Id_Loai3)}'";
            query += $", Ghi_Chu = N'{EscapeSql(item.Ghi_Chu)}'";
            query += $", ModifiedBy = {PublicVariable.PubIdUserCurrent}";
            query += $" WHERE Id = N'{EscapeSql(item.Id)}'";

            int result = DataProvider.Instance.ExecuteNonQuery(query);
            return result > 0;
        }
    }
}
