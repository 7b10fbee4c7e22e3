/*
 * Reads Ght_Menu rows into Menu objects for two layouts: the panel (IsPanel = 1, ordered by
 * Stt_Sap_Xep) and the menu (IsMenu = 1, ordered by Stt_Sap_Xep_Menu). For each layout, one method
 * returns the groups (IsParent = 1) and another the items (IsParent = 0). None of the queries
 * filters by company or IsActive.
 */
using Bridetra.ZalneVia.DTO;

using Bridetra.Resource;

using System.Collections.Generic;
using System.Data;




namespace Bridetra.ZalneVia.Model
{
    public class MenuModel
    {
        private static MenuModel instance;
        public static MenuModel Instance
        {
            get { if (instance == null) instance = new MenuModel(); return MenuModel.instance; }
            private set { MenuModel.instance = value; }
        }

        public MenuModel()
        {
        }


        /// <summary>
        /// Items come back as one flat list in Stt_Sap_Xep order. No link to their groups is
        /// resolved here.
        /// </summary>
        public List<Menu> GetListModel_Panel_AllItem()
        {
            List<Menu> menuList = new List<Menu>();

            string sSql = "SELECT * FROM Ght_Menu WHERE IsPanel = 1 AND IsParent = 0 ORDER BY Stt_Sap_Xep";

            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                Menu itemMenu = new Menu(dr);
                menuList.Add(itemMenu);
            }
            

            return menuList;
        }

        public List<Menu> GetListModel_Panel_AllGroup()
        {
            List<Menu> menuList = new List<Menu>();

            string sSql = "SELECT * FROM Ght_Menu WHERE IsPanel = 1 AND IsParent = 1 ORDER BY Stt_Sap_Xep";

            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                Menu itemMenu = new Menu(dr);
                menuList.Add(itemMenu);
            }
            

            return menuList;
        }

        /// <summary>
        /// The menu methods sort by Stt_Sap_Xep_Menu rather than Stt_Sap_Xep, so the panel and the
        /// menu can order the same rows differently.
        /// </summary>
        public List<Menu> GetListModel_Menu_AllGroup()
        {
            List<Menu> menuList = new List<Menu>();

            string sSql = "SELECT * FROM Ght_Menu WHERE IsMenu = 1 AND IsParent = 1 ORDER BY Stt_Sap_Xep_Menu";

            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                Menu itemMenu = new Menu(dr);
                menuList.Add(itemMenu);
            }
            return menuList;
        }

        public List<Menu> GetListModel_Menu_AllItem()
        {
            List<Menu> menuList = new List<Menu>();

            string sSql = "SELECT * FROM Ght_Menu WHERE IsMenu = 1 AND IsParent = 0 ORDER BY Stt_Sap_Xep_Menu";

            DataTable dt = DataProvider.Instance.ExecuteQuery(sSql);

            foreach (DataRow dr in dt.Rows)
            {
                Menu itemMenu = new Menu(dr);
                menuList.Add(itemMenu);
            }
            return menuList;
        }

    }
}
