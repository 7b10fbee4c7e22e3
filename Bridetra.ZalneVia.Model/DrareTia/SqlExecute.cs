using Bridetra.Lib;
using Bridetra.ZalneVia.Model;
using System;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The two calls every DrareTia model makes through DataProvider with named SqlParameters.
    /// </summary>
    internal static class SqlExecute
    {
        /// <summary>
        /// Runs a write. An error is written to the log file and counts as no row changed, so the
        /// result is true only when at least one row changed.
        /// </summary>
        public static bool NonQuery(string query, params SqlParameter[] parameters)
        {
            int result = 0;
            try
            {
                result = DataProvider.Instance.ExecuteNonQueryWithPara(query, parameters);
            }
            catch (Exception e)
            {
                BridetraLibrary.CreateLogFile(e.ToString());
            }
            return result > 0;
        }

        /// <summary>
        /// Runs a SELECT COUNT(*) and tells whether it found a row.
        /// </summary>
        public static bool Exists(string query, params SqlParameter[] parameters)
        {
            return (int)DataProvider.Instance.ExecuteScalarWithPara(query, parameters) > 0;
        }
    }
}
