/*
 * Loads the classification entries of one group through the USP_GetListPhanLoai stored procedure
 * and turns each result row into a PhanLoai. Both queries are built as text, with every argument
 * passed through SqlText, and run through the shared DataProvider instance. The class keeps no
 * data of its own, so callers use the lazily created Instance.
 */
namespace Bridetra.ZalneVia.Model
{
    using Bridetra.ZalneVia.DTO;
    using Bridetra.Lib;
    using Bridetra.Resource;
    using System;
    using System.Collections.Generic;

    public class PhanLoaiModel
    {
        private static PhanLoaiModel instance;

        public static PhanLoaiModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PhanLoaiModel();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public PhanLoaiModel()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null object becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public List<PhanLoai> GetListModel_ByMaNhom(string ma_Nhom_Phan_Loai)
        {
            List<PhanLoai> list = new List<PhanLoai>();
            // Takes the culture from PublicVariable rather than from the thread's current culture.
            string tempCulture = PublicVariable.PubCultureForLanguageDefault;
            string query = string.Format("EXEC USP_GetListPhanLoai @Ma_Nhom = '{0}', @CultureName = '{1}' ", SqlText(ma_Nhom_Phan_Loai), SqlText(tempCulture));
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (System.Data.DataRow item in data.Rows)
            {
                PhanLoai model = new PhanLoai(item);
                list.Add(model);
            }
            return list;
        }

        public PhanLoai GetItemModel_ById(string id, string ma_Nhom)
        {
            PhanLoai model = new PhanLoai();
            string query = string.Format("EXEC USP_GetListPhanLoai @Ma_Nhom = '{0}', @Id = '{1}'", SqlText(ma_Nhom), SqlText(id));
            // No culture is passed in this query, and the query text is written to the log before
            // it runs.
            BridetraLibrary.CreateLogFile(query);
            var data = DataProvider.Instance.ExecuteQuery(query);
            // If several rows match, the last one wins; with none, the empty PhanLoai built above
            // is returned.
            foreach (System.Data.DataRow item in data.Rows)
            {
                model = new PhanLoai(item);
            }
            return model;

        }

    }
}
