/*
 * Reads roles from the Ght_Role table and maps each row to a Role, either every row or only those
 * with one Id. The SQL is built as text and run through the shared DataProvider, and the lazily
 * created Instance carries no state of its own.
 */
using Bridetra.ZalneVia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using System;
using System.Collections.Generic;

namespace Bridetra.ZalneVia.Model
{
    public class RoleModel
    {
        private static RoleModel instance;

        public static RoleModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RoleModel();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public RoleModel()
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can sit between quotes in the SQL text; null becomes
        /// an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public List<Role> GetListModel()
        {
            List<Role> list = new List<Role>();
            // No filter is applied, so inactive roles with IsActive = 0 are returned as well.
            string query = string.Format("SELECT IdKey, Id, Ten_Role, Ghi_Chu, CreatedBy, ModifiedBy, IsActive FROM Ght_Role");
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (System.Data.DataRow item in data.Rows)
            {
                Role model = new Role(item);
                list.Add(model);
            }
            return list;
        }

        public Role GetItemModel_ById(string id)
        {
            Role model = new Role();
            string query = string.Format("SELECT IdKey, Id, Ten_Role, Ghi_Chu, CreatedBy, ModifiedBy, IsActive FROM Ght_Role WHERE Id = '{0}'", SqlText(id));
            var data = DataProvider.Instance.ExecuteQuery(query);
            // Keeps the last matching row; when no role has this Id, the caller gets the default
            // Role built above.
            foreach (System.Data.DataRow item in data.Rows)
            {
                model = new Role(item);
            }
            return model;
        }
    }
}
