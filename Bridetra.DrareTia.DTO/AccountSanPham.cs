using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// Subscription of an account to a product: the server and database the product runs on, how they
    /// are reached, and the remaining and used days up to EndDate.
    /// </summary>
    public class AccountSanPham : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Builds a subscription from a query row. So_Ngay_Hhan, So_Ngay_Sdung and EndDate must be non-
        /// NULL; NULL text becomes "".
        /// </summary>
        public AccountSanPham(DataRow row)
        {
            Id_Account = row["Id_Account"].ToString();
            ServerName = row["ServerName"].ToString();
            DbName = row["DbName"].ToString();
            User = row["User"].ToString();
            Password = row["Password"].ToString();
            InSecurity = row["InSecurity"].ToString();
            So_Ngay_Hhan = (int)row["So_Ngay_Hhan"];
            So_Ngay_Sdung = (int)row["So_Ngay_Sdung"];
            EndDate = (DateTime)row["EndDate"];
        }

        private string id_Account;

        public string Id_Account
        {
            get { return id_Account; }
            set { id_Account = value; OnPropertyChanged("Id_Account"); }
        }

        private string serverName;

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; OnPropertyChanged("ServerName"); }
        }

        private string dbName;

        public string DbName
        {
            get { return dbName; }
            set { dbName = value; OnPropertyChanged("DbName"); }
        }

        private string user;

        public string User
        {
            get { return user; }
            set { user = value; OnPropertyChanged("User"); }
        }

        private string password;

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        private string inSecurity;

        public string InSecurity
        {
            get { return inSecurity; }
            set { inSecurity = value; OnPropertyChanged("InSecurity"); }
        }

        private int so_Ngay_Hhan;

        public int So_Ngay_Hhan
        {
            get { return so_Ngay_Hhan; }
            set { so_Ngay_Hhan = value; OnPropertyChanged("So_Ngay_Hhan"); }
        }

        private int so_Ngay_Sdung;

        public int So_Ngay_Sdung
        {
            get { return so_Ngay_Sdung; }
            set { so_Ngay_Sdung = value; OnPropertyChanged("So_Ngay_Sdung"); }
        }

        private DateTime endDate;

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; OnPropertyChanged("EndDate"); }
        }
    }
}
