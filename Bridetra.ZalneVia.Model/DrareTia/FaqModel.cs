using Bridetra.DrareTia.DTO;
using Bridetra.ZalneVia.Model;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Error reports and questions sent by users, in Ght_Faq.
    /// </summary>
    public class FaqModel
    {
        /// <summary>
        /// Built on first read; the constructor is public, so other instances can still be made
        /// beside this one.
        /// </summary>
        private static FaqModel instance;
        public static FaqModel Instance
        {
            get { if (instance == null) instance = new FaqModel(); return FaqModel.instance; }
            private set { FaqModel.instance = value; }
        }

        public FaqModel()
        {
        }

        /// <summary>
        /// How many reports were already sent for this function (the failing class), so each one
        /// is reported once.
        /// </summary>
        public int GetCountExistsModel(string functionName)
        {
            // COUNT(*) is an SQL int, so the cast to int holds; there is always one row, even when
            // nothing matches.
            return (int)DataProvider.Instance.ExecuteScalarWithPara("SELECT COUNT(*) FROM [dbo].[Ght_Faq] WHERE FunctionName = @FunctionName",
                new SqlParameter[] { new SqlParameter("@FunctionName", functionName ?? "") });
        }

        public bool InsertData(Faq item)
        {
            // Columns not listed here take the table's defaults.
            string query = @"INSERT [dbo].[Ght_Faq] (IdKey_Company, IdKey_Parent, FunctionName, Content, IdKey_Type, Picture, Note, CreatedBy, ModifiedBy)
                             VALUES (@IdKey_Company, @IdKey_Parent, @FunctionName, @Content, @IdKey_Type, @Picture, @Note, @CreatedBy, @ModifiedBy)";
            // A SqlParameter whose Value is null is not sent at all, so a missing picture is
            // passed as DBNull to store SQL NULL. Missing texts are stored as "".
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = item.IdKey_Company },
                new SqlParameter("@IdKey_Parent", SqlDbType.Int) { Value = item.IdKey_Parent },
                new SqlParameter("@FunctionName", item.FunctionName ?? ""),
                new SqlParameter("@Content", item.Content ?? ""),
                new SqlParameter("@IdKey_Type", SqlDbType.Int) { Value = item.IdKey_Type },
                new SqlParameter("@Picture", SqlDbType.VarBinary) { Value = (object)item.Picture ?? DBNull.Value },
                new SqlParameter("@Note", item.Note ?? ""),
                new SqlParameter("@CreatedBy", SqlDbType.Int) { Value = item.CreatedBy },
                new SqlParameter("@ModifiedBy", SqlDbType.Int) { Value = item.ModifiedBy }
            };
            return SqlExecute.NonQuery(query, parameters);
        }
    }
}
