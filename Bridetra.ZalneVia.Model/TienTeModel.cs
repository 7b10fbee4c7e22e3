/*
 * Reads and writes currency records in dbo.Gdm_Tien_Te for the company in
 * PublicVariable.PubIdCompanyCurrent, mapping result rows to TienTe. Reads go through
 * USP_GetListTienTe, and writes go through plain INSERT, UPDATE and DELETE text, all run via the
 * shared DataProvider. The GetCountList_ByCode pair answers whether a currency code is still free,
 * either for a new row or for an existing row being edited.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Collections.Generic;

namespace Bridetra.ZalneVia.Model
{
    public class TienTeModel
    {
        private static TienTeModel instance;
        public static TienTeModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TienTeModel();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public TienTeModel()
        {
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null turns into an empty
        /// string.
        /// </summary>
        private static string SqlText(object value)
        {
            return System.Convert.ToString(value).Replace("'", "''");
        }

        public List<TienTe> GetListTemplateModel()
        {
            // Unlike the other readers, this one takes the thread's current culture, and the
            // boolean is written into the text as True.
            string tempCulture = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
            List<TienTe> list = new List<TienTe>();
            string query = string.Format("EXEC USP_GetListTienTe @IsTemplate = {0} , @CultureName = '{1}'", true, tempCulture);
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (System.Data.DataRow item in data.Rows)
            {
                TienTe model = new TienTe(item);
                list.Add(model);
            }
            return list;
        }

        public List<TienTe> GetListModel()
        {
            List<TienTe> list = new List<TienTe>();
            // Lists currencies for the current company only, with no culture argument.
            string query = string.Format("EXEC USP_GetListTienTe @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (System.Data.DataRow item in data.Rows)
            {
                TienTe model = new TienTe(item);
                list.Add(model);
            }
            return list;
        }

        public TienTe GetListModel_ByCode(string ma_Tien_Te)
        {
            TienTe model = new TienTe();
            string query = string.Format("EXEC USP_GetListTienTe @IdKey_Company = {0} , @Ma_Tien_Te = '{1}'", PublicVariable.PubIdCompanyCurrent, SqlText(ma_Tien_Te));
            var data = DataProvider.Instance.ExecuteQuery(query);
            // With several rows the last one wins; with none, the empty TienTe from above is
            // returned.
            foreach (System.Data.DataRow item in data.Rows)
            {
                model = new TienTe(item);
            }
            return model;
        }

        public bool InsertData(TienTe item)
        {
            // CreatedBy is the current user, ModifiedBy is fixed at -1, IsActive at 1, and the row
            // belongs to the current company. Ty_Gia goes through NumberFormatToSaveSQL and is
            // written unquoted. The method returns true when at least one row was inserted.
            string query = string.Format("INSERT dbo.Gdm_Tien_Te (Id, Ma_Tien_Te, Ten_Tien_Te, Ghi_Chu, Ty_Gia, CreatedBy, ModifiedBy, IdKey_Company, IsActive) VALUES (N'{0}', N'{1}', N'{2}', N'{3}', {4}, {5}, {6}, {7}, {8})",
                SqlText(item.Id), SqlText(item.Ma_Tien_Te), SqlText(item.Ten_Tien_Te), SqlText(item.Ghi_Chu), BridetraLibrary.NumberFormatToSaveSQL(item.Ty_Gia, ""), PublicVariable.PubIdUserCurrent, -1, PublicVariable.PubIdCompanyCurrent, 1);
            return (DataProvider.Instance.ExecuteNonQuery(query) > 0);
        }

        public bool UpdateData(TienTe item)
        {
            // Matches on Id alone, without the company filter that DeleteData adds. ModifiedBy is
            // overwritten with the current user, while CreatedBy and IsActive are left unchanged.
            string query = string.Format("UPDATE dbo.Gdm_Tien_Te SET Ma_Tien_Te = N'{1}', Ten_Tien_Te = N'{2}', Ghi_Chu = N'{3}', Ty_Gia = {4}, ModifiedBy = {5} WHERE Id = N'{0}'",
                SqlText(item.Id), SqlText(item.Ma_Tien_Te), SqlText(item.Ten_Tien_Te), SqlText(item.Ghi_Chu), BridetraLibrary.NumberFormatToSaveSQL(item.Ty_Gia, ""), PublicVariable.PubIdUserCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(query) > 0);
        }

        public bool DeleteData(string id)
        {
            string query = string.Format("DELETE FROM dbo.Gdm_Tien_Te WHERE Id = '{0}' AND IdKey_Company= {1}", SqlText(id), PublicVariable.PubIdCompanyCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(query) > 0);
        }

        public bool GetCountList_ByCode(string ma_Tien_Te)
        {
            // Returns true when no active row of the current company uses this code; for example,
            // a count of 2 gives false.
            string query = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Tien_Te WHERE Ma_Tien_Te = N'{0}' AND IdKey_Company = {1} AND IsActive = 1", SqlText(ma_Tien_Te), PublicVariable.PubIdCompanyCurrent);
            int count = (int)DataProvider.Instance.ExecuteScalar(query);
            return (count <= 0);
        }

        public bool GetCountList_ByCode(string ma_Tien_Te, string id = null)
        {
            // A null id falls back to the plain check. Otherwise the row with this Id is left out
            // of the count, so an edited currency does not clash with its own code.
            if (id == null) return GetCountList_ByCode(ma_Tien_Te);
            string query = "";
            query = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Tien_Te WHERE Ma_Tien_Te = N'{0}' AND Id <> N'{1}' AND IdKey_Company = {2} AND IsActive = 1", SqlText(ma_Tien_Te), SqlText(id), PublicVariable.PubIdCompanyCurrent);
            int count = (int)DataProvider.Instance.ExecuteScalar(query);
            return (count <= 0);
        }
    }
}
