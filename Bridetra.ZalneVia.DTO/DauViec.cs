/*
 * Holds one DauViec record as a bindable object, filled from constructor arguments or from a
 * DataRow. Each setter stores its value and then calls the inherited OnPropertyChanged with the
 * property's name. Both constructors assign through those setters, so filling an object raises one
 * call per property set. Besides its own code and name, a record carries both the Id_Loai_Dviec
 * code and its display name Ten_Loai_Dviec, and ToString returns Ten_Dau_Viec.
 */
using Bridetra.BaseViewModel;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    public class DauViec : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey;
        private string id;
        private int idKey_Company;
        private string ten_Dau_Viec;
        private string id_Loai_Dviec;
        private string ten_Loai_Dviec;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;
       
        /// <summary>
        /// All fields keep their defaults: ints 0, strings null, IsActive false.
        /// </summary>
        public DauViec() { }
        /// <summary>
        /// Thirteen positional arguments. id_Loai_Dviec and ten_Loai_Dviec are adjacent strings, so
        /// swapping them compiles without error and stores the code and name in each other's place.
        /// </summary>
        public DauViec(int idKey, string id, int idKey_Company, string ten_Dau_Viec, string id_Loai_Dviec, string ten_Loai_Dviec,
            string id_Loai1, string id_Loai2, string id_Loai3, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            this.IdKey = idKey;
            this.Id = id;
            this.IdKey_Company = idKey_Company;
            this.Ten_Dau_Viec = ten_Dau_Viec;
            this.Id_Loai_Dviec = id_Loai_Dviec;
            this.Ten_Loai_Dviec = ten_Loai_Dviec;
            this.Id_Loai1 = id_Loai1;
            this.Id_Loai2 = id_Loai2;
            this.Id_Loai3 = id_Loai3;
            this.Ghi_Chu = ghi_Chu;
            this.CreatedBy = createdBy;
            this.ModifiedBy = modifiedBy;
            this.IsActive = isActive;

        }
        /// <summary>
        /// Builds the object from one row. The four int and bool columns are unboxed with casts, so
        /// a DBNull or a differently typed value there (for example a long) throws
        /// InvalidCastException. A missing column throws ArgumentException. The string columns use
        /// ToString, turning DBNull into "".
        /// </summary>
        public DauViec (DataRow row)
        {
            this.IdKey = (int)row["idKey"];
            this.Id = row["id"].ToString();
            this.IdKey_Company = (int)row["idKey_Company"];
            this.Ten_Dau_Viec = row["ten_Dau_Viec"].ToString();
            // The row must carry both the type code and its name. The name is copied as a separate
            // string and is not looked up from the code here.
            this.Id_Loai_Dviec = row["id_Loai_Dviec"].ToString();
            this.Ten_Loai_Dviec = row["ten_Loai_Dviec"].ToString();
            this.Id_Loai1 = row["Id_Loai1"].ToString();
            this.Id_Loai2 = row["Id_Loai2"].ToString();
            this.Id_Loai3 = row["Id_Loai3"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            this.CreatedBy = (int)row["createdBy"];
            // modifiedBy is the only integer column tolerated as null. An empty string from DBNull
            // skips the cast and leaves ModifiedBy at 0.
            if (string.IsNullOrEmpty(row["modifiedBy"].ToString()) == false)
            {
                this.ModifiedBy = (int)row["modifiedBy"];
            }

            this.IsActive = (bool)row["isActive"];
        }
        public string Ten_Loai_Dviec
        {
            get { return ten_Loai_Dviec; }
            // Like every setter here, it notifies even when the value is unchanged, because there
            // is no equality check before OnPropertyChanged.
            set
            {
                ten_Loai_Dviec = value;
                OnPropertyChanged("Ten_Loai_Dviec");
            }
        }

        public string Id_Loai1
        {
            get { return id_Loai1; }
            set
            {
                id_Loai1 = value;
                OnPropertyChanged("Id_Loai1");
            }
        }

        public string Id_Loai2
        {
            get { return id_Loai2; }
            set
            {
                id_Loai2 = value;
                OnPropertyChanged("Id_Loai2");
            }
        }

        public string Id_Loai3
        {
            get { return id_Loai3; }
            set
            {
                id_Loai3 = value;
                OnPropertyChanged("Id_Loai3");
            }
        }
        public int IdKey
        {
            get { return idKey; }
            set
            {
                idKey = value;
                OnPropertyChanged("IdKey");
            }
        }

        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set
            {
                idKey_Company = value;
                OnPropertyChanged("IdKey_Company");
            }
        }

        public string Ten_Dau_Viec
        {
            get { return ten_Dau_Viec; }
            set
            {
                ten_Dau_Viec = value;
                OnPropertyChanged("Ten_Dau_Viec");
            }
        }

        public string Id_Loai_Dviec
        {
            get { return id_Loai_Dviec; }
            set
            {
                id_Loai_Dviec = value;
                OnPropertyChanged("Id_Loai_Dviec");
            }
        }

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set
            {
                ghi_Chu = value;
                OnPropertyChanged("Ghi_Chu");
            }
        }

       

        public int CreatedBy
        {
            get { return createdBy; }
            set
            {
                createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        public int ModifiedBy
        {
            get { return modifiedBy; }
            set
            {
                modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Yields null when Ten_Dau_Viec was never set, for instance after the parameterless
        /// constructor.
        /// </summary>
        public override string ToString()
        {
            return Ten_Dau_Viec;
        }
    }
}
