/*
 * Runs SQL Server commands for the model classes, opening a new connection on each call from
 * ConnectionSTR. Methods taking an object array bind values by splitting the query on whitespace
 * and assigning the array entries in order to each token that starts with '@'. Methods taking
 * SqlParameter arrays add them unchanged. Only ExecuteNonQuery catches exceptions, logging them
 * and returning 0; the others let them reach the caller. CheckExistsData_ByCode and both
 * GetTimestamp overloads are built on top of these calls.
 */
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.ZalneVia.Model
{
    public class DataProvider
    {
        private static DataProvider instance;
        public DataProvider() { }

        public static DataProvider Instance
        {
            // Built on first access and reused after that.
            get { if (instance == null) instance = new DataProvider(); return DataProvider.instance; }
            private set { DataProvider.instance = value; }
        }

        #region Connection..

        /// <summary>
        /// This initializer runs when an instance is built. The setting is therefore read and
        /// decrypted at that moment, even when PubConnectionSTRSql later overrides the result.
        /// </summary>
        private string _ConnectionSTR = "Data Source=(local)\\BRIDETRA; Initial Catalog=ZalneVia; user id=zalnevia; password=" + BridetraLibrary.DecryptString(BridetraLibrary.ReadValueFromXmlFile("sql_password")) + ";Integrated Security=false;";

        /// <summary>
        /// A non-empty PublicVariable.PubConnectionSTRSql takes precedence over the built-in
        /// default, whose password is the machine's setting sql_password.
        /// </summary>
        public string ConnectionSTR
        {
            get
            {
                if (String.IsNullOrEmpty(PublicVariable.PubConnectionSTRSql))
                    return _ConnectionSTR;
                else
                    return PublicVariable.PubConnectionSTRSql;
            }
        }

        #endregion Connection..

        #region Suport..

        public DataTable ExecuteQuery(string query, object[] parameter = null)
        {
            DataTable data = new DataTable();
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(query, connection);
                if (parameter != null)
                {
                    // Split() with no arguments breaks the text on whitespace. For example, "SET A
                    // = @A , B = @B WHERE Id = @Id" with {a, b, id} binds @A to index 0, @B to 1
                    // and @Id to 2. A placeholder stuck to punctuation, as in "@A,", is added
                    // under that whole token. If there are more placeholders than entries,
                    // indexing goes past the array's end; extra entries are ignored.
                    string[] listParam = query.Split();
                    int i = 0;

                    foreach (string item in listParam)
                    {
                        if (item.StartsWith("@"))
                        {
                            command.Parameters.AddWithValue(item, parameter[i]);
                            i++;
                        }
                    }
                }
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                // The adapter fills the table with the first result set.
                adapter.Fill(data);
                connection.Close();
            }
            return data;
        }

        public DataSet ExecuteQueryFillDataSet(string query, object[] parameter = null)
        {
            DataSet data = new DataSet();
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(query, connection);
                if (parameter != null)
                {
                    // Uses the same positional token binding as ExecuteQuery.
                    string[] listParam = query.Split();
                    int i = 0;

                    foreach (string item in listParam)
                    {
                        if (item.StartsWith("@"))
                        {
                            command.Parameters.AddWithValue(item, parameter[i]);
                            i++;
                        }
                    }
                }
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                // Filling a DataSet keeps every result set the command returns, each as its own
                // table.
                adapter.Fill(data);
                connection.Close();
            }
            return data;
        }

        public int ExecuteNonQueryWithPara(string query, SqlParameter[] parameters)
        {
            int data = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                // The query text is logged before the connection opens, so it is written even if
                // the command then fails.
                BridetraLibrary.CreateLogFile(query);

                connection.Open();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    // Names come from the SqlParameter objects themselves, so placeholders need no
                    // surrounding whitespace and procedure argument names such as @_X are not
                    // mistaken for values.
                    if (parameters != null && parameters.Length > 0)
                        command.Parameters.AddRange(parameters);
                    data = command.ExecuteNonQuery();
                }
            }
            return data;
        }

        internal DataTable ExecuteQueryWithPara(string query, SqlParameter[] parameters)
        {
            DataTable data = new DataTable();
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    if (parameters != null && parameters.Length > 0)
                        command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    // No exception handling here; callers such as the models' GetItemModel_ById
                    // get any SQL error directly.
                    adapter.Fill(data);
                }
            }
            return data;
        }

        internal object ExecuteScalarWithPara(string query, SqlParameter[] parameters)
        {
            object data = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    if (parameters != null && parameters.Length > 0)
                        command.Parameters.AddRange(parameters);
                    // ExecuteScalar returns the first column of the first row, or null when there
                    // are no rows, replacing the initial 0.
                    data = command.ExecuteScalar();
                }
            }
            return data;
        }

        public int ExecuteNonQuery(string query, object[] parameter = null)
        {
            int data = 0;
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionSTR))
                {
                    // The text is logged before execution; on failure the exception is logged too,
                    // and 0 is returned, which callers comparing "> 0" read as no change.
                    BridetraLibrary.CreateLogFile(query);

                    connection.Open();
                    SqlCommand command = new SqlCommand(query, connection);
                    if (parameter != null)
                    {
                        string[] listParam = query.Split();
                        int i = 0;
                        foreach (string item in listParam)
                        {
                            if (item.StartsWith("@"))
                            {
                                command.Parameters.AddWithValue(item, parameter[i]);
                                i++;
                            }
                        }
                    }

                    // The result is the affected row count, so a statement that matches no row
                    // also returns 0.
                    data = command.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }
            return data;
        }

        public object ExecuteScalar(string query, object[] parameter = null)
        {
            object data = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionSTR))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(query, connection);
                if (parameter != null)
                {
                    string[] listParam = query.Split();
                    int i = 0;

                    foreach (string item in listParam)
                    {
                        if (item.StartsWith("@"))
                        {
                            command.Parameters.AddWithValue(item, parameter[i]);
                            i++;
                        }
                    }
                }
                // The scalar from the first row and column replaces the starting 0.
                data = command.ExecuteScalar();
                connection.Close();
            }
            return data;
        }

        public int CheckExistsData_ByCode(string fieldName, string fieldValue, int idKeyCompany)
        {
            // The explicit SqlParameter path is needed here: positional splitting would treat
            // @_Master_Field and the other procedure argument names as values to bind. The company
            // id is written as a literal.
            string query = string.Format("EXEC [USP_SysCheckExistsData] @_Master_Field = @Master_Field , @_Value_Field = @Value_Field , @_IdKey_Company = {0}", idKeyCompany);
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Master_Field", fieldName ?? ""),
                new SqlParameter("@Value_Field", fieldValue ?? "")
            };
            // The procedure's scalar is unboxed straight to int, so its first column must come
            // back as an integer value.
            return (int)DataProvider.Instance.ExecuteScalarWithPara(query, parameters);
        }

        public string GetTimestamp(string tableName, string fieldCheck, string valueCheck)
        {
            string query = "";
            // Table and column names are formatted into the text as identifiers; only the compared
            // value is bound, as @Value.
            query = string.Format("SELECT MAX(Timestamp) AS Timestamp FROM {0} WHERE {1} = @Value", tableName, fieldCheck);
            byte[] data = DataProvider.Instance.ExecuteScalar(query, new object[] { valueCheck ?? "" }) as byte[];
            // A DBNull or non-binary result becomes null through "as", so no matching row gives
            // "". Otherwise the bytes are Base64-encoded; n bytes give 4·ceil(n/3) characters, so
            // 8 bytes become 12.
            if (data == null || data.Length == 0)
                return "";
            else
                return Convert.ToBase64String(data);
        }

        public string GetTimestamp(string tableName, string fieldCheck, int valueCheck)
        {
            string query = "";
            // Here the integer value is inlined and the scalar is cast directly to byte[], with no
            // empty-result branch as in the string overload.
            query = string.Format("SELECT Timestamp FROM {0} WHERE {1} = {2}", tableName, fieldCheck, valueCheck);
            byte[] data = (byte[])DataProvider.Instance.ExecuteScalar(query);

            return Convert.ToBase64String(data);
        }

        #endregion Suport..
    }
}
