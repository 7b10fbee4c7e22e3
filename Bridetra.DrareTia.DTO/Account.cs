/*
 * Holds one account record as a bindable object: every public property stores into its private
 * field and then calls OnPropertyChanged from BaseViewModel with its own name, so anything
 * listening is told about each assignment. An Account is built in one of three ways: empty and
 * then filled through the setters, from a full list of positional values, or from a
 * System.Data.DataRow whose column names match the field names. Both filling constructors assign
 * through the properties rather than the fields, so they raise one change notification per value,
 * just as later edits do. ToString yields the display name, so any code that formats the object as
 * text shows that name.
 */
namespace Bridetra.DrareTia.DTO
{
    using Bridetra.BaseViewModel;
    using System;

    /// <summary>
    /// Every property follows the same pattern: the setter writes the field and then passes the
    /// property name to OnPropertyChanged as a string literal. Renaming a property therefore means
    /// changing that literal too, or listeners keyed on the old name stop updating.
    /// </summary>
    public class Account : BaseViewModel
    {
        /// <summary>
        /// Integer key read from the idKey column, kept apart from the string id below; the row
        /// constructor fills both.
        /// </summary>
        private int idKey;

        private string id;

        private string ten_Dang_Nhap;

        private string mat_Khau;

        private string ten_Hien_Thi;

        private string dien_Thoai;

        private string email;

        private string dia_Chi;

        private string ghi_Chu;

        private int createdBy;

        private int modifiedBy;

        private bool isActive;

        private string mac_Address;

        private bool isAccount;

        private bool isStaff;

        private bool isVerified;

        private int companyNumber;

        private int so_Ngay_Hhan;

        private int so_Hoa_Don;

        private DateTime ngay_Het_Han;

        private string id_Role;

        private string ten_Role;

        private bool isPartner;

        private string id_Partner;

        private DateTime createdAt;

        private bool isProMax;

        private string id_Admin;
        private string id_Quan_Ly;

        private int so_Ngay_Sdung;

        /// <summary>
        /// so_Hoa_Don_Clai, stt and ten_Dn_Decry are set by neither filling constructor; they keep
        /// 0 or null until a caller sets them through their properties.
        /// </summary>
        private int so_Hoa_Don_Clai;

        private int stt;

        private string ten_Dn_Decry;



        /// <summary>
        /// Leaves every string null, every number 0, every bool false and both dates at
        /// DateTime.MinValue, so code reading an unfilled Account sees those defaults.
        /// </summary>
        public Account()
        {
        }

        /// <summary>
        /// Takes 29 values in an order that differs from the order of assignment below, and many
        /// neighbours share a type. A caller that swaps two arguments of the same type still
        /// compiles but stores them in the wrong properties; for example, so_Ngay_Hhan and
        /// so_Ngay_Sdung passed in each other's places land in each other's properties.
        /// </summary>
        public Account(int idKey, string id, string id_Role, string ten_Dang_Nhap, string mat_Khau, string ten_Hien_Thi, string dien_Thoai, string email, string dia_Chi, string ghi_Chu, int createdBy, int modifiedBy, bool isActive, string mac_Address, bool isAccount, bool isStaff, string ten_Role, bool isVerified, int companyNumber, int so_Hoa_Don, DateTime ngay_Het_Han, int so_Ngay_Hhan, int so_Ngay_Sdung, bool isPartner, string id_Partner, DateTime createdAt, bool isProMax, string id_Admin, string id_Quan_Ly)
        {
            this.IdKey = idKey;
            this.Id = id;
            this.Ten_Role = ten_Role;
            this.Id_Role = id_Role;
            this.Ten_Dang_Nhap = ten_Dang_Nhap;
            this.Mat_Khau = mat_Khau;
            this.Ten_Hien_Thi = ten_Hien_Thi;
            this.Dien_Thoai = dien_Thoai;
            this.Email = email;
            this.Dia_Chi = dia_Chi;
            this.So_Ngay_Sdung = so_Ngay_Sdung;
            this.So_Ngay_Hhan = so_Ngay_Hhan;
            this.So_Hoa_Don = so_Hoa_Don;
            this.Ngay_Het_Han = ngay_Het_Han;
            this.Ghi_Chu = ghi_Chu;
            this.CreatedBy = createdBy;
            this.ModifiedBy = modifiedBy;
            this.IsActive = isActive;
            this.Mac_Address = mac_Address;
            this.IsAccount = isAccount;
            this.IsStaff = isStaff;
            this.IsVerified = isVerified;
            this.IsProMax = isProMax;
            this.CompanyNumber = companyNumber;
            this.IsPartner = isPartner;
            this.Id_Partner = id_Partner;
            this.CreatedAt = createdAt;
            this.Id_Admin = id_Admin;
            this.Id_Quan_Ly = id_Quan_Ly;
        }

        /// <summary>
        /// Reads columns by name, so the query feeding it must return every column named here, or
        /// the DataRow indexer throws ArgumentException. Text columns go through ToString, which
        /// turns a DBNull into an empty string rather than null.
        /// </summary>
        public Account(System.Data.DataRow row)
        {
            // The int columns go through int.Parse; a NULL column (empty text) throws
            // FormatException.
            this.IdKey = int.Parse(row["idKey"].ToString());
            this.Id = row["id"].ToString();
            this.Ten_Role = row["ten_Role"].ToString();
            this.Id_Role = row["id_Role"].ToString();
            this.Ten_Dang_Nhap = row["ten_Dang_Nhap"].ToString();
            this.Mat_Khau = row["mat_Khau"].ToString();
            this.Ten_Hien_Thi = row["ten_Hien_Thi"].ToString();
            this.Dien_Thoai = row["dien_Thoai"].ToString();
            this.Email = row["email"].ToString();
            this.Dia_Chi = row["dia_Chi"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            // NULL in any of the day and invoice counts below aborts the whole constructor.
            this.So_Ngay_Sdung = int.Parse(row["so_Ngay_Sdung"].ToString());
            this.So_Ngay_Hhan = int.Parse(row["so_Ngay_Hhan"].ToString());
            // Parsing the text form accepts any integer column type, but a decimal column whose
            // text is for example "3.00" throws FormatException, and a value above int.MaxValue
            // throws OverflowException.
            this.So_Hoa_Don = int.Parse(row["so_Hoa_Don"].ToString());
            // The date is unboxed directly with no text round trip, so a NULL, or a string column
            // holding a date, throws InvalidCastException.
            this.Ngay_Het_Han = (DateTime)row["ngay_Het_Han"];
            this.CreatedBy = int.Parse(row["createdBy"].ToString());
            this.ModifiedBy = int.Parse(row["modifiedBy"].ToString());
            // IsActive, IsAccount, IsStaff, IsProMax and IsPartner are unboxed straight from the
            // row, so each column must be a non-NULL boolean; a NULL, or an integer column holding
            // 0 or 1, throws InvalidCastException.
            this.IsActive = (bool)row["isActive"];
            this.Mac_Address = row["mac_Address"].ToString();
            this.IsAccount = (bool)row["IsAccount"];
            this.IsStaff = (bool)row["IsStaff"];
            this.IsProMax = (bool)row["IsProMax"];

            // isVerified is the one bool column here that tolerates NULL: DBNull.ToString() is
            // empty, so the cast is skipped and the property stays false. Any non-NULL value must
            // still be a real bool to unbox.
            this.IsVerified = false;
            if (!string.IsNullOrEmpty(row["isVerified"].ToString()))
            {
                this.IsVerified = (bool)row["isVerified"];
            }

            this.CompanyNumber = int.Parse(row["companyNumber"].ToString());

            this.IsPartner = (bool)row["IsPartner"];
            this.Id_Partner = row["Id_Partner"].ToString();
            // Id_Partner and Id_Quan_Ly come from the row, but Id_Admin is not read, so an Account
            // built from a row has a null Id_Admin.
            this.Id_Quan_Ly = row["Id_Quan_Ly"].ToString();
            this.CreatedAt = (DateTime)row["createdAt"];

        }

        public string Id_Quan_Ly
        {
            get { return this.id_Quan_Ly; }

            set

            {

                this.id_Quan_Ly = value;

                this.OnPropertyChanged("Id_Quan_Ly");

            }
        }

        public string Ten_Dn_Decry
        {
            get { return this.ten_Dn_Decry; }

            set

            {

                this.ten_Dn_Decry = value;

                this.OnPropertyChanged("Ten_Dn_Decry");

            }
        }

        public string Id_Admin
        {
            get { return this.id_Admin; }

            set

            {

                this.id_Admin = value;

                this.OnPropertyChanged("Id_Admin");

            }
        }

        public bool IsProMax
        {
            get { return this.isProMax; }

            set

            {

                this.isProMax = value;

                this.OnPropertyChanged("IsProMax");

            }
        }

        public int Stt
        {
            get { return this.stt; }

            set

            {

                this.stt = value;

                this.OnPropertyChanged("Stt");

            }
        }

        public DateTime CreatedAt
        {
            get { return this.createdAt; }

            set

            {

                this.createdAt = value;

                this.OnPropertyChanged("CreatedAt");

            }
        }

        public string Id_Partner
        {
            get { return this.id_Partner; }

            set

            {

                this.id_Partner = value;

                this.OnPropertyChanged("Id_Partner");

            }
        }

        public bool IsPartner
        {
            get { return this.isPartner; }

            set

            {

                this.isPartner = value;

                this.OnPropertyChanged("IsPartner");

            }
        }

        public int So_Hoa_Don_Clai
        {
            get { return this.so_Hoa_Don_Clai; }

            set

            {

                this.so_Hoa_Don_Clai = value;

                this.OnPropertyChanged("So_Hoa_Don_Clai");

            }
        }

        public int So_Ngay_Sdung
        {
            get { return this.so_Ngay_Sdung; }

            set

            {

                this.so_Ngay_Sdung = value;

                this.OnPropertyChanged("So_Ngay_Sdung");

            }
        }

        public int So_Hoa_Don
        {
            get { return this.so_Hoa_Don; }

            set

            {

                this.so_Hoa_Don = value;

                this.OnPropertyChanged("So_Hoa_Don");

            }
        }

        public DateTime Ngay_Het_Han
        {
            get { return this.ngay_Het_Han; }

            set

            {

                this.ngay_Het_Han = value;

                this.OnPropertyChanged("Ngay_Het_Han");

            }
        }

        public int So_Ngay_Hhan
        {
            get { return this.so_Ngay_Hhan; }

            set

            {

                this.so_Ngay_Hhan = value;

                this.OnPropertyChanged("So_Ngay_Hhan");

            }
        }

        public string Id
        {

            get { return this.id; }

            set

            {

                this.id = value;

                this.OnPropertyChanged("Id");

            }

        }



        public string Id_Role
        {

            get { return this.id_Role; }

            set

            {

                this.id_Role = value;

                this.OnPropertyChanged("Id_Role");

            }

        }

        public string Ten_Dang_Nhap
        {

            get { return this.ten_Dang_Nhap; }

            set

            {

                this.ten_Dang_Nhap = value;

                this.OnPropertyChanged("Ten_Dang_Nhap");

            }

        }



        public string Mat_Khau
        {

            get { return this.mat_Khau; }

            set

            {

                this.mat_Khau = value;

                this.OnPropertyChanged("Mat_Khau");

            }

        }



        public string Ten_Hien_Thi
        {

            get { return this.ten_Hien_Thi; }

            set

            {

                this.ten_Hien_Thi = value;

                this.OnPropertyChanged("Ten_Hien_Thi");

            }

        }



        public string Dien_Thoai
        {

            get { return this.dien_Thoai; }

            set

            {

                this.dien_Thoai = value;

                this.OnPropertyChanged("Dien_Thoai");

            }

        }



        public string Email
        {

            get { return this.email; }

            set

            {

                this.email = value;

                this.OnPropertyChanged("Email");

            }

        }



        public string Dia_Chi
        {

            get { return this.dia_Chi; }

            set

            {

                this.dia_Chi = value;

                this.OnPropertyChanged("Dia_Chi");

            }

        }



        public string Ghi_Chu
        {

            get { return this.ghi_Chu; }

            set

            {

                this.ghi_Chu = value;

                this.OnPropertyChanged("Ghi_Chu");

            }

        }



        public int CreatedBy
        {

            get { return this.createdBy; }

            set

            {

                this.createdBy = value;

                this.OnPropertyChanged("CreatedBy");

            }

        }



        public int ModifiedBy
        {

            get { return this.modifiedBy; }

            set

            {

                this.modifiedBy = value;

                this.OnPropertyChanged("ModifiedBy");

            }

        }



        public bool IsActive
        {

            get { return this.isActive; }

            set

            {

                this.isActive = value;

                this.OnPropertyChanged("IsActive");

            }

        }



        public int IdKey
        {

            get { return this.idKey; }

            set

            {

                this.idKey = value;

                this.OnPropertyChanged("IdKey");

            }

        }



        public string Mac_Address
        {

            get { return this.mac_Address; }

            set

            {

                this.mac_Address = value;

                this.OnPropertyChanged("Mac_Address");

            }

        }



        public bool IsAccount
        {

            get { return this.isAccount; }

            set

            {

                this.isAccount = value;

                this.OnPropertyChanged("IsAccount");

            }

        }



        public bool IsStaff
        {

            get { return this.isStaff; }

            set

            {

                this.isStaff = value;

                this.OnPropertyChanged("IsStaff");

            }

        }



        public string Ten_Role
        {

            get { return this.ten_Role; }

            set

            {

                this.ten_Role = value;

                this.OnPropertyChanged("Ten_Role");

            }

        }



        public bool IsVerified
        {

            get { return this.isVerified; }

            set

            {

                this.isVerified = value;

                this.OnPropertyChanged("IsVerified");

            }

        }



        public int CompanyNumber
        {

            get { return this.companyNumber; }

            set

            {

                this.companyNumber = value;

                this.OnPropertyChanged("CompanyNumber");

            }

        }



        /// <summary>
        /// Returns null for an Account made by the parameterless constructor until Ten_Hien_Thi is
        /// set, so callers that format the object must allow for that.
        /// </summary>
        public override string ToString()
        {
            return this.Ten_Hien_Thi;
        }
    }
}
