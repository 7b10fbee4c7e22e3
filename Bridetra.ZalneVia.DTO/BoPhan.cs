/*
 * Carries one record as bindable properties: an int key, a string id, a company key, Ten_Bo_Phan,
 * three Loai codes, a note, creator and modifier ids and an active flag. Each setter stores its
 * value and then calls the inherited OnPropertyChanged with the property's name. Objects are built
 * empty, from positional arguments, or from a DataRow read column by column. Both filling
 * constructors assign through the setters, so a notification is raised for every property during
 * construction.
 */
using Bridetra.BaseViewModel;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    public class BoPhan : BaseViewModel.BaseViewModel
    {
        private int idKey = 0;
        private string id;
        private int idKey_Company = 0;
        private string ten_Bo_Phan;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;

        private string ghi_Chu;

        private int createdBy = 0;
        /// <summary>
        /// Stays 0 when the DataRow constructor finds the modifiedBy column empty, because that
        /// constructor then skips the setter.
        /// </summary>
        private int modifiedBy = 0;

        private bool isActive = false;

        public BoPhan()
        {
        }

        public BoPhan(int idKey, string id, int idKey_Company, string ten_Bo_Phan, string id_Loai1, string id_Loai2, string id_Loai3, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            IdKey = idKey;
            Id = id;
            IdKey_Company = idKey_Company;
            Ten_Bo_Phan = ten_Bo_Phan;
            Id_Loai1 = id_Loai1;
            Id_Loai2 = id_Loai2;
            Id_Loai3 = id_Loai3;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
        }

        /// <summary>
        /// Maps one data row onto the properties. The int and bool columns are unboxed with direct
        /// casts, so each must hold exactly an Int32 or Boolean. A DBNull there, or for example an
        /// Int64, throws InvalidCastException. String columns go through ToString, so a DBNull
        /// arrives as an empty string rather than null.
        /// </summary>
        public BoPhan(DataRow row)
        {
            IdKey = (int)row["idKey"];
            Id = row["id"].ToString();
            IdKey_Company = (int)row["idKey_Company"];
            Ten_Bo_Phan = row["Ten_Bo_Phan"].ToString();
            Id_Loai1 = row["Id_Loai1"].ToString();
            Id_Loai2 = row["Id_Loai2"].ToString();
            Id_Loai3 = row["Id_Loai3"].ToString();
            Ghi_Chu = row["ghi_Chu"].ToString();
            CreatedBy = (int)row["createdBy"];
            // A DBNull modifiedBy renders as empty text, so the cast is skipped and ModifiedBy
            // keeps its default of 0.
            if (string.IsNullOrEmpty(row["modifiedBy"].ToString()) == false)
            {
                ModifiedBy = (int)row["modifiedBy"];
            }
            IsActive = (bool)row["isActive"];
        }

        public int IdKey
        {
            get { return idKey; }
            // Every setter here notifies even when the new value equals the old one, because no
            // comparison is made.
            set { idKey = value; OnPropertyChanged(nameof(IdKey)); }
        }

        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged(nameof(IdKey_Company)); }
        }

        public string Ten_Bo_Phan
        {
            get { return ten_Bo_Phan; }
            set { ten_Bo_Phan = value; OnPropertyChanged(nameof(Ten_Bo_Phan)); }
        }

        public string Id_Loai1
        {
            get { return id_Loai1; }
            set { id_Loai1 = value; OnPropertyChanged(nameof(Id_Loai1)); }
        }

        public string Id_Loai2
        {
            get { return id_Loai2; }
            set { id_Loai2 = value; OnPropertyChanged(nameof(Id_Loai2)); }
        }

        public string Id_Loai3
        {
            get { return id_Loai3; }
            set { id_Loai3 = value; OnPropertyChanged(nameof(Id_Loai3)); }
        }

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set { ghi_Chu = value; OnPropertyChanged(nameof(Ghi_Chu)); }
        }

        public int CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; OnPropertyChanged(nameof(CreatedBy)); }
        }

        public int ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        /// <summary>
        /// Text conversion of the object yields Ten_Bo_Phan, which is null for an instance built
        /// empty and never filled.
        /// </summary>
        public override string ToString()
        {
            return Ten_Bo_Phan;
        }
    }
}
