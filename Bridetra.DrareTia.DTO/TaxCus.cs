/*
 * Holds one record with a name, contact details, a tax number, a check date and a status, plus
 * five more properties that only hold UI state or check results. Every setter raises
 * OnPropertyChanged with its property name so bound views refresh. The DataRow constructor fills
 * the stored columns, while IsSelected, Ten_Kiem_Tra, Dc_Kiem_Tra, DcThue_Kiem_Tra and IsCanhBao
 * are never read from a row or set by a constructor. Those five keep their defaults (false or
 * null) until code sets them after construction. ToString returns Ten_Doi_Tuong, so any control
 * that shows the object as text displays that value.
 */
using Bridetra.BaseViewModel;
using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    public class TaxCus:BaseViewModel.BaseViewModel
    {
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
        private string ten_Doi_Tuong;

        public string Ten_Doi_Tuong
        {
            get { return ten_Doi_Tuong; }
            set { ten_Doi_Tuong = value; OnPropertyChanged("Ten_Doi_Tuong"); }
        }
        private string dia_Chi;

        public string Dia_Chi
        {
            get { return dia_Chi; }
            set { dia_Chi = value; OnPropertyChanged("Dia_Chi"); }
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
        private string ma_So_Thue;

        public string Ma_So_Thue
        {
            get { return ma_So_Thue; }
            set { ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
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
        private string ccuc_Qly;

        public string Ccuc_Qly
        {
            get { return ccuc_Qly; }
            set { ccuc_Qly = value; OnPropertyChanged("Ccuc_Qly"); }
        }
        private DateTime ngay_Ktra;

        public DateTime Ngay_Ktra
        {
            get { return ngay_Ktra; }
            set { ngay_Ktra = value; OnPropertyChanged("Ngay_Ktra"); }
        }
        private string tinh_Trang;

        public string Tinh_Trang
        {
            get { return tinh_Trang; }
            set { tinh_Trang = value; OnPropertyChanged("Tinh_Trang"); }
        }
        /// <summary>
        /// The DataRow constructor does not set this value, so every freshly loaded record starts
        /// unselected.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        private string ten_Kiem_Tra;

        public string Ten_Kiem_Tra
        {
            get { return ten_Kiem_Tra; }
            set { ten_Kiem_Tra = value; OnPropertyChanged("Ten_Kiem_Tra"); }
        }
        private string dc_Kiem_Tra;

        public string Dc_Kiem_Tra
        {
            get { return dc_Kiem_Tra; }
            set { dc_Kiem_Tra = value; OnPropertyChanged("Dc_Kiem_Tra"); }
        }
        private string dcThue_Kiem_Tra;

        public string DcThue_Kiem_Tra
        {
            get { return dcThue_Kiem_Tra; }
            set { dcThue_Kiem_Tra = value; OnPropertyChanged("DcThue_Kiem_Tra"); }
        }

        /// <summary>
        /// Like the other check fields below, this is never set by a constructor, so it is false
        /// until code assigns it.
        /// </summary>
        private bool isCanhBao;

        public bool IsCanhBao
        {
            get { return isCanhBao; }
            set { isCanhBao = value; OnPropertyChanged("IsCanhBao"); }
        }


        public TaxCus()
        {

        }

        /// <summary>
        /// The constructor takes fourteen values and leaves the five check and selection properties
        /// at their defaults.
        /// </summary>
        public TaxCus(int idKey, string id, string ten_Doi_Tuong, string dia_Chi, string dien_Thoai, string email, string ma_So_Thue, string ghi_Chu, int createdBy, int modifiedBy, bool isActive, string ccuc_Qly, DateTime ngay_Ktra, string tinh_Trang)
        {
            IdKey = idKey;
            Id = id;
            Ten_Doi_Tuong = ten_Doi_Tuong;
            Dia_Chi = dia_Chi;
            Dien_Thoai = dien_Thoai;
            Email = email;
            Ma_So_Thue = ma_So_Thue;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
            Ccuc_Qly = ccuc_Qly;
            Ngay_Ktra = ngay_Ktra;
            Tinh_Trang = tinh_Trang;

        }

        public TaxCus(DataRow row)
        {
            // An empty or null key cell throws instead of loading.
            this.IdKey = int.Parse(row["idKey"].ToString());
            // Text columns go through ToString, so a DBNull cell becomes an empty string rather
            // than null.
            this.Id = row["id"].ToString();
            this.Ten_Doi_Tuong = row["ten_Doi_Tuong"].ToString();
            this.Dia_Chi = row["dia_Chi"].ToString();
            this.Dien_Thoai =row["dien_Thoai"].ToString();
            this.Email = row["email"].ToString();
            this.Ma_So_Thue = row["Ma_So_Thue"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            // Unlike the direct casts in the other records, createdBy is parsed from text, so any
            // integer column type loads. A DBNull cell gives an empty string, and int.Parse then
            // throws FormatException.
            this.CreatedBy = int.Parse(row["createdBy"].ToString());
            // An empty text means the cell was DBNull, so ModifiedBy stays 0. A cell holding 7
            // gives "7", which parses to 7.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                this.ModifiedBy = int.Parse(row["modifiedBy"].ToString());

            }
            // A DBNull isActive cell makes this cast throw.
            this.IsActive =(bool) row["isActive"];
            this.Ccuc_Qly = row["Ccuc_Qly"].ToString();
            // The check date is unboxed directly, so a DBNull Ngay_Ktra cell throws
            // InvalidCastException and the record does not load.
            this.Ngay_Ktra =(DateTime) row["Ngay_Ktra"];
            this.Tinh_Trang = row["Tinh_Trang"].ToString();

        }


        /// <summary>
        /// A list or combo box bound without a display member shows this name. The result is null
        /// when Ten_Doi_Tuong was never set.
        /// </summary>
        public override string ToString()
        {
            return (this.Ten_Doi_Tuong);
        }

    }
}
