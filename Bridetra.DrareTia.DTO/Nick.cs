using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A saved social-network login ("nick") whose browser profile is reused to fetch foreign-
    /// contractor invoices. Type_Nick follows the LOAI_THUE_NHA_THAU category Id (1 Facebook, 2
    /// TikTok).
    /// </summary>
    public class Nick : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Strings stay null here, the ints 0 and IsActive false, unlike the row constructor, which
        /// turns NULL text columns into an empty string.
        /// </summary>
        public Nick()
        {
        }

        /// <summary>
        /// Builds a nick from a query row. The int and bit columns must be non-NULL, except ModifiedBy.
        /// </summary>
        public Nick(DataRow row)
        {
            Id = row["Id"].ToString();
            Id_Account = row["Id_Account"].ToString();
            // This is a direct unboxing cast, so the column must hold a 32-bit int. A smallint or
            // bigint column throws InvalidCastException even when the value is present.
            IdKey_Company = (int)row["IdKey_Company"];
            Key_Nick = row["Key_Nick"].ToString();
            UserName = row["UserName"].ToString();
            Password = row["Password"].ToString();
            // A NULL Profile becomes "", never null, for a nick built from a row.
            Profile = row["Profile"].ToString();
            Ten_Hien_Thi = row["Ten_Hien_Thi"].ToString();
            Type_Nick = (int)row["Type_Nick"];
            Ten_Loai = row["Ten_Loai"].ToString();
            // A NULL IsActive arrives as DBNull and the bool cast throws, so no nick is built from
            // that row.
            IsActive = (bool)row["IsActive"];
            Ghi_Chu = row["Ghi_Chu"].ToString();
            CreatedBy = (int)row["CreatedBy"];
            // A NULL ModifiedBy (a row never edited) leaves it at 0.
            if (!string.IsNullOrEmpty(row["ModifiedBy"].ToString()))
            {
                // The empty check only rules out NULL; the cast still needs a 32-bit int column.
                ModifiedBy = (int)row["ModifiedBy"];
            }
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }

        private string id_Account;

        public string Id_Account
        {
            get { return id_Account; }
            set { id_Account = value; OnPropertyChanged("Id_Account"); }
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private string key_Nick;

        public string Key_Nick
        {
            get { return key_Nick; }
            set { key_Nick = value; OnPropertyChanged("Key_Nick"); }
        }

        private string userName;

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        private string password;

        public string Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        private string profile;

        public string Profile
        {
            get { return profile; }
            set { profile = value; OnPropertyChanged("Profile"); }
        }

        private string ten_Hien_Thi;

        public string Ten_Hien_Thi
        {
            get { return ten_Hien_Thi; }
            set { ten_Hien_Thi = value; OnPropertyChanged("Ten_Hien_Thi"); }
        }

        private int type_Nick;

        public int Type_Nick
        {
            get { return type_Nick; }
            set { type_Nick = value; OnPropertyChanged("Type_Nick"); }
        }

        private string ten_Loai;

        public string Ten_Loai
        {
            get { return ten_Loai; }
            set { ten_Loai = value; OnPropertyChanged("Ten_Loai"); }
        }

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }

        private string ghi_Chu;

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set { ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }

        private int createdBy;

        public int CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; OnPropertyChanged("CreatedBy"); }
        }

        private int modifiedBy;

        public int ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; OnPropertyChanged("ModifiedBy"); }
        }
    }
}
