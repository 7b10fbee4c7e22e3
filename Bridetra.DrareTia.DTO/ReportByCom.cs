using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// Per-company settings of one report: the three signer titles and names printed at its foot, and
    /// whether it is a favourite. IdKey -1 marks a record not stored yet.
    /// </summary>
    public class ReportByCom : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// IdKey starts at 0 here, not -1, so a caller making an unsaved record sets -1 itself.
        /// </summary>
        public ReportByCom()
        {
        }

        /// <summary>
        /// Builds the settings from a query row. The int and bit columns must be non-NULL, except
        /// ModifiedBy.
        /// </summary>
        public ReportByCom(DataRow row)
        {
            // All three keys are unboxed directly, so each column must be a 32-bit int. A NULL key
            // arrives as DBNull and throws InvalidCastException.
            IdKey = (int)row["IdKey"];
            IdKey_Report = (int)row["IdKey_Report"];
            IdKey_Company = (int)row["IdKey_Company"];
            // Each signer title and name becomes "" when NULL, so an unused signer slot reads as
            // empty text, never null.
            Chuc_Danh1 = row["Chuc_Danh1"].ToString();
            Ten_Nguoi_Ky1 = row["Ten_Nguoi_Ky1"].ToString();
            Chuc_Danh2 = row["Chuc_Danh2"].ToString();
            Ten_Nguoi_Ky2 = row["Ten_Nguoi_Ky2"].ToString();
            Chuc_Danh3 = row["Chuc_Danh3"].ToString();
            Ten_Nguoi_Ky3 = row["Ten_Nguoi_Ky3"].ToString();
            IsFavorite = (bool)row["IsFavorite"];
            CreatedBy = (int)row["CreatedBy"];
            // A NULL ModifiedBy (a row never edited) leaves it at 0.
            if (!string.IsNullOrEmpty(row["ModifiedBy"].ToString()))
            {
                // This is reached only for a non-NULL cell, which still must be a 32-bit int.
                ModifiedBy = (int)row["ModifiedBy"];
            }
        }

        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }

        private int idKey_Report;

        public int IdKey_Report
        {
            get { return idKey_Report; }
            set { idKey_Report = value; OnPropertyChanged("IdKey_Report"); }
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private string chuc_Danh1;

        public string Chuc_Danh1
        {
            get { return chuc_Danh1; }
            set { chuc_Danh1 = value; OnPropertyChanged("Chuc_Danh1"); }
        }

        private string ten_Nguoi_Ky1;

        public string Ten_Nguoi_Ky1
        {
            get { return ten_Nguoi_Ky1; }
            set { ten_Nguoi_Ky1 = value; OnPropertyChanged("Ten_Nguoi_Ky1"); }
        }

        private string chuc_Danh2;

        public string Chuc_Danh2
        {
            get { return chuc_Danh2; }
            set { chuc_Danh2 = value; OnPropertyChanged("Chuc_Danh2"); }
        }

        private string ten_Nguoi_Ky2;

        public string Ten_Nguoi_Ky2
        {
            get { return ten_Nguoi_Ky2; }
            set { ten_Nguoi_Ky2 = value; OnPropertyChanged("Ten_Nguoi_Ky2"); }
        }

        private string chuc_Danh3;

        public string Chuc_Danh3
        {
            get { return chuc_Danh3; }
            set { chuc_Danh3 = value; OnPropertyChanged("Chuc_Danh3"); }
        }

        private string ten_Nguoi_Ky3;

        public string Ten_Nguoi_Ky3
        {
            get { return ten_Nguoi_Ky3; }
            set { ten_Nguoi_Ky3 = value; OnPropertyChanged("Ten_Nguoi_Ky3"); }
        }

        private bool isFavorite;

        public bool IsFavorite
        {
            get { return isFavorite; }
            // The notice lets a bound favourite toggle refresh as soon as the value changes.
            set { isFavorite = value; OnPropertyChanged("IsFavorite"); }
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
