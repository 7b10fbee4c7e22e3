/*
 * Holds one record with ten values and raises OnPropertyChanged from every setter, passing the
 * property's name, so a bound view refreshes on each change. An instance is built empty, from
 * explicit values, or from a DataRow whose column names match the properties.
 */
using Bridetra.BaseViewModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;


namespace Bridetra.DrareTia.DTO
{
    public class EscapeCompany:BaseViewModel.BaseViewModel
    {
        private int idKey;

        /// <summary>
        /// The name passed to OnPropertyChanged is a string literal in each setter, so renaming a
        /// property means changing that literal too.
        /// </summary>
        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }
        private string ma_Cqt;

        public string Ma_Cqt
        {
            get { return ma_Cqt; }
            set { ma_Cqt = value; OnPropertyChanged("Ma_Cqt"); }
        }
        private string ten_Cqt;

        public string Ten_Cqt
        {
            get { return ten_Cqt; }
            set { ten_Cqt = value; OnPropertyChanged("Ten_Cqt"); }
        }
        private string ma_So_Thue;

        public string Ma_So_Thue
        {
            get { return ma_So_Thue; }
            set { ma_So_Thue = value; OnPropertyChanged("Ma_So_Thue"); }
        }
        private string ten_Doanh_Nghiep;

        public string Ten_Doanh_Nghiep
        {
            get { return ten_Doanh_Nghiep; }
            set { ten_Doanh_Nghiep = value; OnPropertyChanged("Ten_Doanh_Nghiep"); }
        }
        private string van_Ban;

        public string Van_Ban
        {
            get { return van_Ban; }
            set { van_Ban = value; OnPropertyChanged("Van_Ban"); }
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
     

        public EscapeCompany()
        {

        }

        /// <summary>
        /// Assignments go through the setters, so each one raises a change notification during
        /// construction as well.
        /// </summary>
        public EscapeCompany(int idKey, string ma_Cqt, string ten_Cqt, string ma_So_Thue, string ten_Doanh_Nghiep, string van_Ban, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            IdKey = idKey;
            Ma_Cqt = ma_Cqt;
            Ten_Cqt = ten_Cqt;
            Ma_So_Thue = ma_So_Thue;
            Ten_Doanh_Nghiep = ten_Doanh_Nghiep;
            Van_Ban = van_Ban;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;

        }

        public EscapeCompany(DataRow row)
        {
            // An empty key cell throws.
            this.IdKey = int.Parse(row["idKey"].ToString());
            // Text columns go through ToString, so a DBNull cell becomes an empty string rather
            // than null.
            this.Ma_Cqt = row["ma_Cqt"].ToString();
            this.Ten_Cqt = row["ten_Cqt"].ToString();
            this.Ma_So_Thue =row["ma_So_Thue"].ToString();
            this.Ten_Doanh_Nghiep = row["ten_Doanh_Nghiep"].ToString();
          
            this.Van_Ban =row["van_Ban"].ToString();
            this.Ghi_Chu =row["ghi_Chu"].ToString();
            // The direct cast unboxes, so the cell must hold an Int32; a DBNull or another numeric
            // type throws InvalidCastException.
            this.CreatedBy =(int) row["createdBy"];
            // DBNull's ToString is empty, so a null modifiedBy cell skips the cast and ModifiedBy
            // stays 0.
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
            {
                this.ModifiedBy = (int)row["modifiedBy"];

            }
            // A DBNull isActive cell makes this cast throw.
            this.IsActive =(bool) row["isActive"];            

        }
    }
}
