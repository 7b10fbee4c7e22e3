/*
 * Loads system-wide and company-specific variables, and saves or resets the company values. System
 * rows come from Gtm_VariableList and company rows from Ght_VariableList for
 * PublicVariable.PubIdCompanyCurrent; both are mapped to VariableList. UpdateData and ResetData
 * walk the same filtered subset of a list and change ObjValue for each Key_Command of the current
 * company through the shared DataProvider.
 */
namespace Bridetra.ZalneVia.Model
{
    using Bridetra.ZalneVia.DTO;
    using Bridetra.Resource;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;

    public class VariableListModel
    {
        private static VariableListModel instance;

        public static VariableListModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VariableListModel();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public VariableListModel()
        {
        }

        /// <summary>
        /// Doubles single quotes for quoted SQL literals; null becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public List<VariableList> GetListModel_BySystem()
        {
            List<VariableList> list = new List<VariableList>();
            // Adds a constant column so that every system row carries an IdKey_Company of -1.
            string query = string.Format("SELECT *, -1 AS IdKey_Company FROM Gtm_VariableList WHERE IsSystem = 1 AND IsActive = 1");
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow item in data.Rows)
            {
                VariableList model = new VariableList(item);
                list.Add(model);
            }
            return list;
        }

        public List<VariableList> GetListModel_ByUser()
        {
            List<VariableList> list = new List<VariableList>();
            string query = string.Format("SELECT * FROM Ght_VariableList WHERE IdKey_Company = {0} AND IsActive = 1", PublicVariable.PubIdCompanyCurrent);
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (DataRow item in data.Rows)
            {
                VariableList model = new VariableList(item);
                list.Add(model);
            }
            return list;
        }

        public bool UpdateData(ObservableCollection<VariableList> list)
        {
            int countUpdate = 0;
            // Only child entries with a command key are saved: an entry with an Id_Parent of 0 or
            // below, or with an empty Key_Command, is skipped. Id_Parent must read as a whole
            // number within short range; otherwise short.Parse throws inside ToList and nothing is
            // saved.
            List<VariableList> listCommand = list.Where(x => short.Parse(x.Id_Parent.ToString()) > 0 && !string.IsNullOrEmpty(x.Key_Command)).ToList();
            foreach (VariableList item in listCommand)
            {
                string query = "UPDATE [dbo].[Ght_VariableList] ";
                query += string.Format("SET ObjValue = N'{0}'", SqlText(item.ObjValue));
                query += string.Format(" WHERE Key_Command = N'{0}' AND IdKey_Company = {1}", SqlText(item.Key_Command), PublicVariable.PubIdCompanyCurrent);
                // Adds up the rows touched, so the result is true when any key matched.
                countUpdate += (DataProvider.Instance.ExecuteNonQuery(query));
            }
            return (countUpdate > 0);
        }

        public bool ResetData(ObservableCollection<VariableList> list)
        {
            int countUpdate = 0;
            List<VariableList> listCommand = list.Where(x => short.Parse(x.Id_Parent.ToString()) > 0 && !string.IsNullOrEmpty(x.Key_Command)).ToList();
            foreach (VariableList item in listCommand)
            {
                string query = "UPDATE [dbo].[Ght_VariableList] ";
                // Copies the value back from Gtm_VariableList for the same key and company; if
                // that subquery finds no row, ObjValue is set to NULL.
                query += string.Format("SET ObjValue = (SELECT ObjValue FROM Gtm_VariableList WHERE Key_Command = N'{0}' AND IdKey_Company = {1})", SqlText(item.Key_Command), PublicVariable.PubIdCompanyCurrent);
                query += string.Format(" WHERE Key_Command = N'{0}' AND IdKey_Company = {1}", SqlText(item.Key_Command), PublicVariable.PubIdCompanyCurrent);
                countUpdate += (DataProvider.Instance.ExecuteNonQuery(query));
            }
            return (countUpdate > 0);
        }
    }
}
