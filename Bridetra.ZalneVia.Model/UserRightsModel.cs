/*
 * Reads and saves per-account access rights kept in dbo.Ght_UserRights and in the account-company
 * and account-product link tables. Lists come from USP_GetUserRights, called with the object type
 * COMPANY or MENU, and each row becomes a UserRights. Saving company rights adds or removes links
 * through AccountCompanyModel and AccountSanPhamModel for the current product. Saving menu rights
 * keeps rows only for menus an account is denied: granting a menu deletes its row and denying one
 * inserts a row.
 */
namespace Bridetra.ZalneVia.Model
{
    using Bridetra.ZalneVia.DTO;
    using Bridetra.DrareTia.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;

    public class UserRightsModel
    {
        private static UserRightsModel instance;

        public static UserRightsModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserRightsModel();
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public UserRightsModel()
        {
        }

        /// <summary>
        /// Doubles single quotes for quoted SQL literals; null becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public List<UserRights> GetListModel_ByCompany(string id_Account)
        {
            return this.GetListModel(id_Account, "COMPANY");
        }

        public List<UserRights> GetListModel_ByMenu(string id_Account)
        {
            return this.GetListModel(id_Account, "MENU");
        }

        private List<UserRights> GetListModel(string id_Account, string objectType)
        {
            List<UserRights> list = new List<UserRights>();
            // The current user id is passed as @IdKey_AccAdmin; objectType is one of the two
            // literals from the public wrappers and is inserted without escaping.
            string query = string.Format("EXEC USP_GetUserRights @IdKey_AccAdmin = {0} , @Id_Account = N'{1}' , @ObjectType = '{2}' , @CultureName = '{3}' ", Bridetra.Resource.PublicVariable.PubIdUserCurrent, SqlText(id_Account), objectType, Bridetra.Resource.PublicVariable.PubCultureForLanguageDefault);
            var data = DataProvider.Instance.ExecuteQuery(query);
            foreach (System.Data.DataRow item in data.Rows)
            {
                UserRights model = new UserRights(item);
                list.Add(model);
            }
            return list;
        }

        public UserRights GetItemModel_ByIdKeyObject(int idKeyObject, string idAccount)
        {
            UserRights model = new UserRights();
            string query = string.Format("SELECT * FROM [dbo].[Ght_UserRights] WHERE IdKey_Object = {0} AND Id_Account = '{1}' AND ObjectType = 'MENU' ", idKeyObject, SqlText(idAccount));
            var data = DataProvider.Instance.ExecuteQuery(query);
            // Keeps the last matching MENU row, or returns the empty UserRights when none exists.
            foreach (System.Data.DataRow item in data.Rows)
            {
                model = new UserRights(item);
            }
            return model;
        }

        public bool UpdateCompanyRights(ObservableCollection<UserRights> listUserRights)
        {
            int countUpdate = 0;
            // Unchecked entries lose both their company link and their link to the current
            // product.
            List<UserRights> customerNoAccess = listUserRights.Where(x => x.IsAccess == false).ToList();
            foreach (UserRights item in customerNoAccess)
            {
                AccountCompanyModel.Instance.DeleteData(item.Id_Account, item.IdKey_Object);
                AccountSanPhamModel.Instance.DeleteData(item.Id_Account, Bridetra.Resource.PublicVariable.PubSanPhamCurrent.Id);
            }
            // Checked entries get each missing link inserted; existing links are left alone, so a
            // second identical save inserts nothing.
            List<UserRights> customerAccess = listUserRights.Where(x => x.IsAccess == true).ToList();
            foreach (UserRights item in customerAccess)
            {
                if (!(AccountCompanyModel.Instance.CheckExitsData(item.Id_Account, item.IdKey_Object)))
                {
                    if (AccountCompanyModel.Instance.InsertData(item.Id_Account, item.IdKey_Object, 0, 0)) countUpdate++;
                }
                if (!(AccountSanPhamModel.Instance.CheckExitsData(item.Id_Account, Bridetra.Resource.PublicVariable.PubSanPhamCurrent.Id)))
                {
                    if (AccountSanPhamModel.Instance.InsertData(item.Id_Account, Bridetra.Resource.PublicVariable.PubSanPhamCurrent, 0, 0)) countUpdate++;
                }
            }
            // Only successful inserts are counted, so a save that only removes access returns
            // false.
            return (countUpdate > 0);
        }

        public bool UpdateMenuRights(ObservableCollection<UserRights> listUserRights)
        {
            int countUpdate = 0;
            // Granting a menu removes its stored row, so a missing row means access; each deleted
            // row adds to the count.
            List<UserRights> menuAccess = listUserRights.Where(x => x.IsAccess == true).ToList();
            foreach (UserRights item in menuAccess)
            {
                string query = string.Format("DELETE FROM dbo.[Ght_UserRights] WHERE Id_Account = N'{0}' AND IdKey_Object = {1} AND ObjectType = 'MENU'", SqlText(item.Id_Account), item.IdKey_Object);
                countUpdate += (DataProvider.Instance.ExecuteNonQuery(query));
            }
            List<UserRights> menuNoAccess = listUserRights.Where(x => x.IsAccess == false).ToList();
            // A denied menu gets a row inserted, with IsAccess stored as 0, unless a row with the
            // same account, object and ObjectType already exists.
            foreach (UserRights item in menuNoAccess)
            {
                if (!CheckExitsData(item.Id_Account, item.IdKey_Object, item.ObjectType))
                {
                    if (InsertData(item)) countUpdate++;
                }
            }
            // Returns true when any row was deleted or inserted.
            return (countUpdate > 0);
        }

        public bool CheckExitsData(string idAccount, int idKeyCompany, string objectType)
        {
            string query = "";
            query = string.Format("SELECT COUNT(*) FROM dbo.Ght_UserRights WHERE Id_Account = N'{0}' AND IdKey_Object = {1} AND ObjectType = N'{2}'", SqlText(idAccount), idKeyCompany, SqlText(objectType));
            // COUNT(*) comes back as an int, so the cast holds; any count above zero means the row
            // exists.
            int count = (int)DataProvider.Instance.ExecuteScalar(query);
            return (count > 0);
        }

        public bool InsertData(UserRights item)
        {
            // Booleans are written as 1 or 0 and text fields are escaped; the method returns true
            // when a row was inserted.
            string query = string.Format("INSERT dbo.Ght_UserRights (Id_Account, IdKey_Object, ObjectType, IsAccess, RoleAction, ObjectOrder, IsMyReadOnly) VALUES (N'{0}', {1}, N'{2}', {3}, N'{4}', {5}, {6})",
                SqlText(item.Id_Account), item.IdKey_Object, SqlText(item.ObjectType), (item.IsAccess ? 1 : 0), SqlText(item.RoleAction), item.ObjectOrder, (item.IsMyReadOnly ? 1 : 0));
            return (DataProvider.Instance.ExecuteNonQuery(query) > 0);
        }
    }
}
