/*
 * Runs USP_GetDataListDefault for a company and account and reports whether the procedure affected
 * any rows. The culture name comes from the company, or from the current thread's culture when the
 * company's culture is null or empty.
 */
using Bridetra.Lib;

using Bridetra.Resource;
using System;


namespace Bridetra.ZalneVia.Model
{
    public class MainCrmModel
    {
        private static MainCrmModel instance;
        public static MainCrmModel Instance
        {
            get { if (instance == null) instance = new MainCrmModel(); return MainCrmModel.instance; }
            private set { MainCrmModel.instance = value; }
        }

        public MainCrmModel()
        {
        }


        /// <summary>
        /// Any exception is logged and turns into false, including the one raised when
        /// companyCurrent is null and Culture is read. The result is also false when the returned
        /// count is zero or less.
        /// </summary>
        public bool GetDataListDefault(int idKey_Company, int idKey_Account, Bridetra.DrareTia.DTO.Company companyCurrent)
        {
            int kq = 0;

            try
            {
                string _StrCulture = companyCurrent.Culture;
                if(String.IsNullOrEmpty(_StrCulture))
                {
                    _StrCulture = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
                }

                string sSql = string.Format("EXEC USP_GetDataListDefault @IdKey_Company = '{0}' , @IdKey_Account = '{1}' , @StrCulture = '{2}' ", idKey_Company, idKey_Account, SqlText.Escape(_StrCulture));

                kq = DataProvider.Instance.ExecuteNonQuery(sSql);

            }
            catch (System.Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
                return false;
            }

            return (kq > 0);
        }
    }
}
