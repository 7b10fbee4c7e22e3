/*
 * Represents one DoiTac record as a bindable object: name, two address lines, phone, email, Zalo
 * and a Facebook link. It also holds codes plus display names for Cvu, Dtuong and three Loai
 * slots. The object is filled either from a long positional constructor or from a DataRow, and
 * both paths assign through the property setters. Each setter stores the value and then calls the
 * inherited OnPropertyChanged with the property's name. ToString returns Ho_Ten.
 */
using Bridetra.BaseViewModel;
using System.Data;

namespace Bridetra.ZalneVia.DTO
{
    public class DoiTac : Bridetra.BaseViewModel.BaseViewModel
    {
        private int idKey;
        private string id;
        private int idKey_Company;
        private string ho_Ten;
        private string dia_Chi;
        private string dia_Chi1;
        private string tel;
        private string email;
        private string zalo;
        private string link_Face;
        /// <summary>
        /// Each code field here has a paired display-name field (ten_Cvu, ten_Dtuong, ten_Loai1–3).
        /// The class stores both side by side and never derives one from the other.
        /// </summary>
        private string id_Cvu;
        private string id_Dtuong;
        private string ten_Cvu;
        private string ten_Dtuong;
        private string id_Loai1;
        private string id_Loai2;
        private string id_Loai3;
        private string ten_Loai1;
        private string ten_Loai2;
        private string ten_Loai3;
        private string ghi_Chu;
        private int createdBy;
        private int modifiedBy;
        private bool isActive;
        
        /// <summary>
        /// Creates an empty instance with strings null, ints 0 and IsActive false. No notifications
        /// are raised.
        /// </summary>
        public DoiTac() { }
        /// <summary>
        /// Argument order does not follow field order: ten_Dtuong and ten_Cvu come last, after
        /// isActive. Dtuong also comes before Cvu there, while the ids run Id_Cvu then Id_Dtuong.
        /// Callers passing positionally must follow this signature, since all of these are strings
        /// and a mix-up still compiles.
        /// </summary>
        public DoiTac(int idKey, string id, int idKey_Company, string ho_Ten, string dia_Chi, string dia_chi1,
            string tel, string email, string zalo, string link_Face, string id_Cvu, string id_Dtuong, string id_Loai1,
            string id_Loai2, string id_Loai3, string ten_Loai1, string ten_Loai2, string ten_Loai3, string ghi_Chu,
           
            int createdBy, int modifiedBy, bool isActive, string ten_Dtuong, string ten_Cvu)
        {
            this.IdKey = idKey;
            this.Id = id;
            this.IdKey_Company = idKey_Company;
            this.Ho_Ten = ho_Ten;
            this.Dia_Chi = dia_Chi;
            this.Dia_Chi1 = dia_chi1;
            // Email is assigned before Tel, the reverse of the parameter order. Because each
            // setter only stores and notifies, the order of these assignments changes nothing but
            // the sequence of OnPropertyChanged calls.
            this.Email = email;
            this.Tel = tel;
            this.Zalo = zalo;
            this.Link_Face = link_Face;
            this.Id_Cvu = id_Cvu;
            this.Id_Dtuong = id_Dtuong;
            this.Ten_Cvu = ten_Cvu;
            this.Ten_Dtuong = ten_Dtuong;
            this.Id_Loai1 = id_Loai1;
            this.Id_Loai2 = id_Loai2;
            this.Id_Loai3 = id_Loai3;
            this.Ten_Loai1 = ten_Loai1;
            this.Ten_Loai2 = ten_Loai2;
            this.Ten_Loai3 = ten_Loai3;
            this.Ghi_Chu = ghi_Chu;
            this.CreatedBy = createdBy;
            this.ModifiedBy = modifiedBy;
            this.IsActive = isActive;

        }
        /// <summary>
        /// Reads one row by column name. The row must supply the display-name columns ten_Cvu,
        /// ten_Dtuong and Ten_Loai1–3 as well as the ids. Any absent column throws
        /// ArgumentException. The casts on idKey, idKey_Company, createdBy and isActive throw
        /// InvalidCastException on DBNull or on a value of another type.
        /// </summary>
        public DoiTac(DataRow row)
        {
            this.IdKey = (int)row["idKey"];
            this.Id = row["id"].ToString();
            this.IdKey_Company = (int)row["idKey_Company"];
            // String columns are read with ToString, so a DBNull address, email or link becomes an
            // empty string rather than null.
            this.Ho_Ten = row["Ho_Ten"].ToString();
            this.Dia_Chi = row["Dia_Chi"].ToString();
            this.Dia_Chi1 = row["Dia_Chi1"].ToString();
            this.Email = row["Email"].ToString();
            this.Tel = row["Tel"].ToString();
            this.Zalo = row["Zalo"].ToString();
            this.Link_Face = row["Link_Face"].ToString();
            this.Id_Cvu = row["Id_Cvu"].ToString();
            this.Id_Dtuong = row["Id_Dtuong"].ToString();
            this.Ten_Cvu = row["ten_Cvu"].ToString();
            this.Ten_Dtuong = row["ten_Dtuong"].ToString();
            // These keys are lower-case ("id_Loai1") while the other files use "Id_Loai1". A name
            // with no exact column match is looked up again ignoring case, so either spelling
            // finds the same column.
            this.Id_Loai1 = row["id_Loai1"].ToString();
            this.Id_Loai2 = row["id_Loai2"].ToString();
            this.Id_Loai3 = row["id_Loai3"].ToString();
            this.Ten_Loai1 = row["Ten_Loai1"].ToString();
            this.Ten_Loai2 = row["Ten_Loai2"].ToString();
            this.Ten_Loai3 = row["Ten_Loai3"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
           
            this.CreatedBy = (int)row["createdBy"];
            // If modifiedBy is DBNull, its ToString is empty, so the cast is skipped and
            // ModifiedBy stays 0 without a notification.
            if (string.IsNullOrEmpty(row["modifiedBy"].ToString()) == false)
            {
                this.ModifiedBy = (int)row["modifiedBy"];
            }

            this.IsActive = (bool)row["isActive"];
        }
        
        /// <summary>
        /// Compact form of the same pattern as the longer properties below: store, then notify with
        /// the literal name.
        /// </summary>
        public string Ten_Cvu { get => ten_Cvu; set { ten_Cvu = value; OnPropertyChanged("Ten_Cvu"); } }
        public string Ten_Dtuong { get => ten_Dtuong; set { ten_Dtuong = value; OnPropertyChanged("Ten_Dtuong"); } }

        public string Id_Dtuong
        {
            get { return id_Dtuong; }
            set
            {
                id_Dtuong = value;
                OnPropertyChanged("Id_Dtuong");
            }
        }

        public string Ten_Loai3
        {
            get { return ten_Loai3; }
            set
            {
                ten_Loai3 = value;
                OnPropertyChanged("Ten_Loai3");
            }
        }

        public string Ten_Loai2
        {
            get { return ten_Loai2; }
            set
            {
                ten_Loai2 = value;
                OnPropertyChanged("Ten_Loai2");
            }
        }

        public string Ten_Loai1
        {
            get { return ten_Loai1; }
            set
            {
                ten_Loai1 = value;
                OnPropertyChanged("Ten_Loai1");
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

        public string Id_Loai2
        {
            get { return id_Loai2; }
            set
            {
                id_Loai2 = value;
                OnPropertyChanged("Id_Loai2");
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

        public string Ho_Ten
        {
            get { return ho_Ten; }
            set
            {
                ho_Ten = value;
                OnPropertyChanged("Ho_Ten");
            }
        }

      
        public string Dia_Chi
        {
            get { return dia_Chi; }
            set
            {
                dia_Chi = value;
                OnPropertyChanged("Dia_Chi");
            }
        }

        public string Dia_Chi1
        {
            get { return dia_Chi1; }
            set
            {
                dia_Chi1 = value;
                OnPropertyChanged("Dia_Chi1");
            }
        }

        public string Tel
        {
            get { return tel; }
            set
            {
                tel = value;
                OnPropertyChanged("Tel");
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

     
        public string Zalo
        {
            get { return zalo; }
            set
            {
                zalo = value;
                OnPropertyChanged("Zalo");
            }
        }

        public string Link_Face
        {
            get { return link_Face; }
            set
            {
                link_Face = value;
                OnPropertyChanged("Link_Face");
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

        /// <summary>
        /// The value is 0 both when the row's modifiedBy was null and when an object is built
        /// empty. The two cases cannot be told apart from this property.
        /// </summary>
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
        public string Id_Cvu
        {
            get { return id_Cvu; }
            set
            {
                id_Cvu = value;
                OnPropertyChanged("Id_Cvu");
            }
        }
        /// <summary>
        /// Returns null until Ho_Ten is set on an object made with the parameterless constructor.
        /// </summary>
        public override string ToString()
        {
            return Ho_Ten;
        }
    }
}
