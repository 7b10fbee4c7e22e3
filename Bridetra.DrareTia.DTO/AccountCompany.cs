using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// Link between an account and a company it may work in, carrying the joined company and account
    /// names for the rights and activity-log screens.
    /// </summary>
    public class AccountCompany : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Builds a link from a query row joined with the company (Company_Name) and the account
        /// (Account_Name). The int columns must be non-NULL.
        /// </summary>
        public AccountCompany(DataRow row)
        {
            IdKey = (int)row["IdKey"];
            IdKey_Company = (int)row["IdKey_Company"];
            IdKey_Account = (int)row["IdKey_Account"];
            Company_Name = row["Company_Name"].ToString();
            Account_Name = row["Account_Name"].ToString();
        }

        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private int idKey_Account;

        public int IdKey_Account
        {
            get { return idKey_Account; }
            set { idKey_Account = value; OnPropertyChanged("IdKey_Account"); }
        }

        private string company_Name;

        public string Company_Name
        {
            get { return company_Name; }
            set { company_Name = value; OnPropertyChanged("Company_Name"); }
        }

        private string account_Name;

        public string Account_Name
        {
            get { return account_Name; }
            set { account_Name = value; OnPropertyChanged("Account_Name"); }
        }
    }
}
