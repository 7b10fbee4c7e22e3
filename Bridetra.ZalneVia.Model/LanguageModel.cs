/*
 * Loads Ght_Language rows through the shared DataProvider and maps them to Language objects,
 * either all active languages or the one matching a culture name. Neither query filters by
 * company.
 */
using System.Data;
using System.Collections.Generic;
using Bridetra.ZalneVia.DTO;
using Bridetra.Resource;

namespace Bridetra.ZalneVia.Model
{
    public class LanguageModel
    {
        private static LanguageModel instance;
        public static LanguageModel Instance
        {
            get { if (instance == null) instance = new LanguageModel(); return LanguageModel.instance; }
            private set { LanguageModel.instance = value; }
        }

        public LanguageModel()
        {
        }

        public List<Language> GetListModel()
        {
            List<Language> langList = new List<Language>();

            string sSql = string.Format("SELECT * FROM [dbo].[Ght_Language] WHERE IsActive = 1");
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                Language itemLang = new Language(dr);
                langList.Add(itemLang);
            }


            return langList;
        }


        /// <summary>
        /// Unlike GetListModel, this lookup does not require IsActive = 1. With no match it returns
        /// the default Language instead of null; with several matches the last row wins.
        /// </summary>
        public Language GetListModel_ByCulture(string culture)
        {
            Language itemLang = new Language();

            string sSql = string.Format("SELECT * FROM [dbo].[Ght_Language] WHERE Culture = '{0}'", SqlText.Escape(culture));
            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                itemLang = new Language(dr);
            }

            return itemLang;
        }
    }
}
