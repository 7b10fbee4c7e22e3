/*
 * Keeps rows of the Gdm_Dau_Xe table for the current company. Reads run USP_GetListDauXe and turn
 * each DataRow into a DauXe. Deletes and the plate check build SQL text with escaped values.
 * Inserts and updates send SqlParameter values from GetParameters, so both statements share one
 * set of value rules. Insert and update catch any exception, log it through
 * BridetraLibrary.CreateLogFile and return false rather than throwing, so callers see only the
 * boolean.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;

namespace Bridetra.ZalneVia.Model
{
    public class DauXeModel
    {
        /// <summary>
        /// Holds the shared instance, which the first read of Instance creates and later reads
        /// reuse; the public constructor still permits other instances.
        /// </summary>
        private static DauXeModel instance;
        public static DauXeModel Instance
        {
            get { if (instance == null) instance = new DauXeModel(); return instance; }
            private set { instance = value; }
        }

        public DauXeModel() { }

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals, so O'Hara becomes O''Hara; a
        /// null stays null and interpolates as an empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        public List<DauXe> GetListModel()
        {
            var lst = new List<DauXe>();
            string query = $"EXEC USP_GetListDauXe @IdKey_Company = {PublicVariable.PubIdCompanyCurrent}";
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow row in data.Rows)
            {
                DauXe item = new DauXe(row);
                lst.Add(item);
            }
            return lst;
        }

        /// <summary>
        /// Returns the blank DauXe made first when no row matches; with several rows the last one
        /// read is kept.
        /// </summary>
        public DauXe GetItemModel_ById(string id)
        {
            var item = new DauXe();
            string query = $"EXEC USP_GetListDauXe @IdKey_Company = {PublicVariable.PubIdCompanyCurrent} , @Id = '{EscapeSql(id)}'";
            DataTable data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow row in data.Rows)
            {
                item = new DauXe(row);
            }
            return item;
        }

        /// <summary>
        /// Returns true when the plate is free, not when it exists: it counts active rows of the
        /// current company with this Bien_So and returns true only for a count of zero. Passing id
        /// skips that row, so editing row A, the only one with the plate, counts 0 and gives true,
        /// while another row holding it gives 1 and false.
        /// </summary>
        public bool GetExistsModel_ByBienSo(string bien_So, string id = null)
        {
            string query = "";
            if (id == null)
            {
                query = $"SELECT COUNT(*) FROM dbo.Gdm_Dau_Xe WHERE Bien_So = N'{EscapeSql(bien_So)}' AND IdKey_Company = {PublicVariable.PubIdCompanyCurrent} AND IsActive = 1";
            }
            else
            {
                query = $"SELECT COUNT(*) FROM dbo.Gdm_Dau_Xe WHERE Bien_So = N'{EscapeSql(bien_So)}' AND Id <> N'{EscapeSql(id)}'  AND IdKey_Company = {PublicVariable.PubIdCompanyCurrent} AND IsActive = 1";
            }

            // COUNT(*) comes back as an int scalar, which the direct cast expects.
            int result = (int)DataProvider.Instance.ExecuteScalar(query);
            return result <= 0;
        }

        public bool DeleteData(string id)
        {
            // Deletes only within the current company; true means at least one row went.
            string query = $"DELETE FROM dbo.Gdm_Dau_Xe WHERE Id = '{EscapeSql(id)}' AND IdKey_Company= { PublicVariable.PubIdCompanyCurrent }";
            int result = DataProvider.Instance.ExecuteNonQuery(query);
            return result > 0;
        }

        public bool InsertData(DauXe item)
        {
            // Stays 0 when the statement throws, so the method then returns false.
            int result = 0;
            try
            {
                string query = $@"INSERT INTO [dbo].[Gdm_Dau_Xe] (
                            Id, 
                            Bien_So, 
                            Ten_Xe, 
                            So_Nghe, 
                            Chung_Loai, 
                            Id_Lai_Xe, 
                            Id_Loai1, 
                            Id_Loai2, 
                            Id_Loai3, 
                            Ghi_Chu, 
                            CreatedBy, 
                            ModifiedBy, 
                            IdKey_Company, 
                            IsActive) 
                        VALUES (@Id, 
                                @Bien_So, 
                                @Ten_Xe, 
                                @So_Nghe, 
                                @Chung_Loai, 
                                @Id_Lai_Xe, 
                                @Id_Loai1, 
                                @Id_Loai2, 
                                @Id_Loai3, 
                                @Ghi_Chu, 
                                @CreatedBy, 
                                @ModifiedBy, 
                                @IdKey_Company, 
                                @IsActive)";

                // Column values come only from GetParameters, so CreatedBy is the current user,
                // ModifiedBy -1 and IsActive 1 for every new row.
                result = DataProvider.Instance.ExecuteNonQueryWithPara(query, GetParameters(item));
            }
            catch (System.Exception e)
            {
                // The exception is written to the log file and not rethrown; the caller gets
                // false.
                BridetraLibrary.CreateLogFile(e.ToString());
            }

            return result > 0;
        }

        public bool UpdateData(DauXe item)
        {
            // Starts at 0 so that a thrown exception leads to a false result.
            int result = 0;

            try
            {
                // The WHERE clause matches Id only, with no company filter. ModifiedBy takes
                // @CreatedBy, the current user (GetParameters sends -1 as @ModifiedBy for a new row).
                string query = @"UPDATE [dbo].[Gdm_Dau_Xe] 
                                    SET Bien_So = @Bien_So,
                                        Ten_Xe = @Ten_Xe,
                                        So_Nghe = @So_Nghe,
                                        Chung_Loai = @Chung_Loai,
                                        Id_Lai_Xe = @Id_Lai_Xe,
                                        Id_Loai1 = @Id_Loai1,
                                        Id_Loai2 = @Id_Loai2,
                                        Id_Loai3 = @Id_Loai3,
                                        Ghi_Chu = @Ghi_Chu,
                                        ModifiedBy = @CreatedBy
                                        WHERE Id = @Id ";

                result = DataProvider.Instance.ExecuteNonQueryWithPara(query, GetParameters(item));
            }
            catch (System.Exception e)
            {
                // Update failures are logged the same way as insert failures and end as false.
                BridetraLibrary.CreateLogFile(e.ToString());
            }

            return result > 0;
        }

        /// <summary>
        /// Builds the one parameter array that both InsertData and UpdateData send, so a column
        /// added to either statement needs its parameter here.
        /// </summary>
        private SqlParameter[] GetParameters(DauXe item)
        {
            // A negative So_Nghe is sent as 0, so -2 becomes 0, and a null or empty Chung_Loai,
            // Id_Lai_Xe, Id_Loai1, Id_Loai2, Id_Loai3 or Ghi_Chu is sent as "". Id, Bien_So and
            // Ten_Xe are passed as given. CreatedBy carries the current user and IdKey_Company the
            // current company.
            return new SqlParameter[]
            {
                new SqlParameter("@Id", SqlDbType.NVarChar) { Value = item.Id },
                new SqlParameter("@Bien_So", SqlDbType.NVarChar) { Value = item.Bien_So },
                new SqlParameter("@Ten_Xe", SqlDbType.NVarChar) { Value = item.Ten_Xe },
                new SqlParameter("@So_Nghe", SqlDbType.Int) { Value = item.So_Nghe < 0 ? 0 : item.So_Nghe },
                new SqlParameter("@Chung_Loai", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Chung_Loai) ? "" : item.Chung_Loai },
                new SqlParameter("@Id_Lai_Xe", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Id_Lai_Xe) ? ""  : item.Id_Lai_Xe},
                new SqlParameter("@Id_Loai1", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Id_Loai1) ? ""  : item.Id_Loai1},
                new SqlParameter("@Id_Loai2", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Id_Loai2) ? ""  : item.Id_Loai2},
                new SqlParameter("@Id_Loai3", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Id_Loai3) ? ""  : item.Id_Loai3},
                new SqlParameter("@Ghi_Chu", SqlDbType.NVarChar) { Value = string.IsNullOrEmpty(item.Ghi_Chu) ? ""  : item.Ghi_Chu},
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = PublicVariable.PubIdUserCurrent },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = -1 },
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = PublicVariable.PubIdCompanyCurrent },
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = 1 }
            };
        }
    }
}
