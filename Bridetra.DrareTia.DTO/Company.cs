using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// Bindable company (the working unit every list is filed under). IsDefault comes from the account-
    /// company link, so the same company can be default for one account and not for another.
    /// </summary>
    public class Company : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Strings stay null, ids 0 and every flag false, including IsDefault.
        /// </summary>
        public Company()
        {
        }

        /// <summary>
        /// Builds a company from a query row joined with the account-company link (IsDefault). The int
        /// and bit columns are unboxed directly and must be non-NULL, except ModifiedBy. NULL text
        /// becomes "".
        /// </summary>
        public Company(DataRow row)
        {
            // Unboxing needs an int column exactly; a bigint IdKey throws InvalidCastException
            // even for small values.
            IdKey = (int)row["IdKey"];
            Id = row["Id"].ToString();
            Ten_Cong_Ty = row["Ten_Cong_Ty"].ToString();
            Dia_Chi = row["Dia_Chi"].ToString();
            Ma_So_Thue = row["Ma_So_Thue"].ToString();
            Dien_Thoai = row["Dien_Thoai"].ToString();
            Email = row["Email"].ToString();
            Website = row["Website"].ToString();
            Ma_Tien_Te = row["Ma_Tien_Te"].ToString();
            // Culture is kept as raw text; nothing here checks that it names a valid culture.
            Culture = row["Culture"].ToString();
            Mac_Address = row["Mac_Address"].ToString();
            Id_Loai_Tk = row["Id_Loai_Tk"].ToString();
            Ghi_Chu = row["Ghi_Chu"].ToString();
            // CreatedBy has no NULL guard, unlike ModifiedBy below, so a NULL CreatedBy throws.
            CreatedBy = (int)row["CreatedBy"];
            // A NULL ModifiedBy (a row never edited) leaves it at 0.
            if (!string.IsNullOrEmpty(row["ModifiedBy"].ToString()))
            {
                // Once the value is present, the cast still needs an int column.
                ModifiedBy = (int)row["ModifiedBy"];
            }
            IsActive = (bool)row["IsActive"];
            // IsDefault is not a company-table column. A row read without the account-company join
            // lacks it, and the indexer throws ArgumentException.
            IsDefault = (bool)row["IsDefault"];
            IsFinished = (bool)row["IsFinished"];
        }

        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }

        private string ten_Cong_Ty;

        public string Ten_Cong_Ty
        {
            get { return ten_Cong_Ty; }
            set { ten_Cong_Ty = value; OnPropertyChanged("Ten_Cong_Ty"); }
        }

        private string dia_Chi;

        public string Dia_Chi
        {
            get { return dia_Chi; }
            set { dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
        }

        private string ma_So_Thue;

        public string Ma_So_Thue
        {
            get { return ma_So_Thue; }
            set { ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
        }

        private string dien_Thoai;

        public string Dien_Thoai
        {
            get { return dien_Thoai; }
            set { dien_Thoai = value; OnPropertyChanged("Dien_Thoai"); }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        private string website;

        public string Website
        {
            get { return website; }
            set { website = value; OnPropertyChanged("Website"); }
        }

        private string ma_Tien_Te;

        public string Ma_Tien_Te
        {
            get { return ma_Tien_Te; }
            set { ma_Tien_Te = value; OnPropertyChanged("Ma_Tien_Te"); }
        }

        private string culture;

        public string Culture
        {
            get { return culture; }
            set { culture = value; OnPropertyChanged("Culture"); }
        }

        private string mac_Address;

        public string Mac_Address
        {
            get { return mac_Address; }
            set { mac_Address = value; OnPropertyChanged("Mac_Address"); }
        }

        private string id_Loai_Tk;

        public string Id_Loai_Tk
        {
            get { return id_Loai_Tk; }
            set { id_Loai_Tk = value; OnPropertyChanged("Id_Loai_Tk"); }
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

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }

        private bool isDefault;

        /// <summary>
        /// Setting IsDefault on one Company does not clear it on others, so a list can hold several
        /// defaults at once.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; OnPropertyChanged("IsDefault"); }
        }

        private bool isFinished;

        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; OnPropertyChanged("IsFinished"); }
        }
    }
}
