/*
 * Reads and writes Gdm_Doi_Tuong rows for the current company through the shared DataProvider and
 * maps result rows to DoiTuong objects. Listing and lookup by Id call USP_GetListDoiTuong.
 * GetExistsModel_ByCode checks whether a Ma_Doi_Tuong is already held by an active row. The
 * insert, update and delete methods send SQL text in which item fields other than the date pass
 * through SqlText.Escape. Only GetListModel catches exceptions; the other methods let them reach
 * the caller.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;

using Bridetra.Resource;
using System;
using System.Collections.Generic;
using System.Data;

namespace Bridetra.ZalneVia.Model
{
    public class DoiTuongModel
    {
        private static DoiTuongModel instance;
        public static DoiTuongModel Instance
        {
            get { if (instance == null) instance = new DoiTuongModel(); return DoiTuongModel.instance; }
            private set { DoiTuongModel.instance = value; }
        }

        public DoiTuongModel()
        {
        }

        /// <summary>
        /// Exceptions from the query or from building a DoiTuong are logged through
        /// BridetraLibrary.CreateLogFile and then swallowed. The caller gets whatever rows were
        /// added before the failure, possibly none, and cannot tell a failure from an empty result.
        /// </summary>
        public List<DoiTuong> GetListModel()
        {
            List<DoiTuong> list = new List<DoiTuong>();
            try
            {
                string sSql = string.Format("EXEC USP_GetListDoiTuong @IdKey_Company = {0}", PublicVariable.PubIdCompanyCurrent);
                DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

                foreach (DataRow dr in dt.Rows)
                {
                    DoiTuong itemDoi_Tuong = new DoiTuong(dr);
                    list.Add(itemDoi_Tuong);
                }
            }
            catch (Exception ex)
            {
                BridetraLibrary.CreateLogFile(ex.ToString());
            }


            return list;
        }

        public DoiTuong GetItemModel_ById(string id)
        {
            DoiTuong itemDoi_Tuong = new DoiTuong();

            string sSql = string.Format("EXEC USP_GetListDoiTuong @IdKey_Company = {0} , @Id = '{1}'",PublicVariable.PubIdCompanyCurrent, SqlText.Escape(id));
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                itemDoi_Tuong = new DoiTuong(dr);
            }

            return itemDoi_Tuong;
        }



        /// <summary>
        /// Returns true when the code is free, meaning the COUNT(*) of active rows in the current
        /// company with this Ma_Doi_Tuong is zero. With id null, every row counts, which suits a
        /// new record. With an id, the row having that Id is left out, so re-saving a record with
        /// its own unchanged code is not a clash. Example: if code X is used only by row 5, the
        /// result is false with id null and true with id 5.
        /// </summary>
        public bool GetExistsModel_ByCode(string ma_Code ,string id = null)
        {
            string sSql = "";
            if (id == null)
            {
                sSql = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Doi_Tuong WHERE Ma_Doi_Tuong = N'{0}' AND IdKey_Company = {1} AND IsActive = 1", SqlText.Escape(ma_Code), PublicVariable.PubIdCompanyCurrent);
            }
            else
            {
                sSql = string.Format("SELECT COUNT(*) FROM dbo.Gdm_Doi_Tuong WHERE Ma_Doi_Tuong = N'{0}' AND Id <> N'{1}'  AND IdKey_Company = {2} AND IsActive = 1", SqlText.Escape(ma_Code), SqlText.Escape(id), PublicVariable.PubIdCompanyCurrent);
            }

            // The scalar is unboxed straight to int, which matches COUNT(*)'s int result. A count
            // of 2 or more from duplicate rows still reads as taken.
            return ((int)DataProvider.Instance.ExecuteScalar(sSql) <= 0);
        }

        public bool InsertData(DoiTuong item)
        {
            // Values are appended in the same order as this column list. Id_Nvien_Kdoanh comes
            // just before IsActive, so a new column must be added at the matching position on both
            // sides.
            string sSql = "INSERT [dbo].[Gdm_Doi_Tuong] (Id, Ma_Doi_Tuong, Ten_Doi_Tuong, Ten_Doi_Tuong1, Dia_Chi, Ma_So_Thue, Email, Website, Zalo, Tel, Link_Zalo, Tk_Ngan_Hang, Ngay_Bdau_Qhe, Id_Loai1, Id_Loai2, Id_Loai3, Ghi_Chu, CreatedBy, ModifiedBy, IdKey_Company, Id_Nvien_Kdoanh, IsActive) VALUES";
            sSql += string.Format(" (N'{0}',", SqlText.Escape(item.Id));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ma_Doi_Tuong));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ten_Doi_Tuong));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ten_Doi_Tuong1));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Dia_Chi));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ma_So_Thue));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Email));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Website));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Zalo));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Tel));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Link_Zalo));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Tk_Ngan_Hang));
            // The date is not escaped. It is formatted through PubStrDateTimeFormatToSave, so its
            // text depends on that format string, and it is still sent inside N'' quotes.
            sSql += string.Format(" N'{0}',", string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Bdau_Qhe));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai1));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai2));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Loai3));
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Ghi_Chu));
            sSql += string.Format(" {0},", PublicVariable.PubIdUserCurrent);
            // ModifiedBy is written as -1, and IsActive is written as 1 at the end of the VALUES
            // list.
            sSql += string.Format(" {0},", -1);
            sSql += string.Format(" {0},", PublicVariable.PubIdCompanyCurrent);
            sSql += string.Format(" N'{0}',", SqlText.Escape(item.Id_Nvien_Kdoanh));
            sSql += string.Format(" {0})", 1);

            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }

        /// <summary>
        /// Unlike the DoiTac update, this one also rewrites Ma_Doi_Tuong. GetExistsModel_ByCode
        /// called with this row's Id is the check that fits this case. CreatedBy, IdKey_Company and
        /// IsActive are not touched.
        /// </summary>
        public bool UpdateData(DoiTuong item)
        {
            string sSql = "UPDATE [dbo].[Gdm_Doi_Tuong] ";
            sSql += string.Format("SET Ten_Doi_Tuong = N'{0}'", SqlText.Escape(item.Ten_Doi_Tuong));
            sSql += string.Format(", Ma_Doi_Tuong = N'{0}'", SqlText.Escape(item.Ma_Doi_Tuong));
            sSql += string.Format(", Ten_Doi_Tuong1 = N'{0}'", SqlText.Escape(item.Ten_Doi_Tuong1));
            sSql += string.Format(", Dia_Chi = N'{0}'", SqlText.Escape(item.Dia_Chi));
            sSql += string.Format(", Ma_So_Thue = N'{0}'", SqlText.Escape(item.Ma_So_Thue));
            sSql += string.Format(", Email = N'{0}'", SqlText.Escape(item.Email));
            sSql += string.Format(", Website = N'{0}'", SqlText.Escape(item.Website));
            sSql += string.Format(", Zalo = N'{0}'", SqlText.Escape(item.Zalo));
            sSql += string.Format(", Tel = N'{0}'", SqlText.Escape(item.Tel));
            sSql += string.Format(", Link_Zalo = N'{0}'", SqlText.Escape(item.Link_Zalo));
            sSql += string.Format(", Tk_Ngan_Hang = N'{0}'", SqlText.Escape(item.Tk_Ngan_Hang));
            sSql += string.Format(", Ngay_Bdau_Qhe = N'{0}'", string.Format(PublicVariable.PubStrDateTimeFormatToSave, item.Ngay_Bdau_Qhe));
            sSql += string.Format(", Id_Loai1 = N'{0}'", SqlText.Escape(item.Id_Loai1));
            sSql += string.Format(", Id_Loai2 = N'{0}'", SqlText.Escape(item.Id_Loai2));
            sSql += string.Format(", Id_Loai3 = N'{0}'", SqlText.Escape(item.Id_Loai3));
            sSql += string.Format(", Ghi_Chu = N'{0}'", SqlText.Escape(item.Ghi_Chu));
            sSql += string.Format(", ModifiedBy = {0}", PublicVariable.PubIdUserCurrent);
            sSql += string.Format(", Id_Nvien_Kdoanh = N'{0}'", SqlText.Escape(item.Id_Nvien_Kdoanh));
            // Matched on Id only. Zero rows affected returns false.
            sSql += string.Format(" WHERE Id = N'{0}'", SqlText.Escape(item.Id));

            return DataProvider.Instance.ExecuteNonQuery(sSql) > 0;
        }

        public bool DeleteData(string id)
        {
            // Scoped to the current company, so an Id from another company deletes nothing and
            // returns false.
            string sSql = string.Format("DELETE FROM dbo.Gdm_Doi_Tuong WHERE Id = '{0}' AND IdKey_Company= {1}", SqlText.Escape(id), PublicVariable.PubIdCompanyCurrent);
            return (DataProvider.Instance.ExecuteNonQuery(sSql) > 0);
        }
    }
}
