/*
 * Holds one stored JSON text together with the key of the company it belongs to, a from/to date
 * pair and two text fields. Every setter raises OnPropertyChanged with its property name. The Json
 * text is only carried here and is never parsed. Rows load through the DataRow constructor, which
 * reads each column by name.
 */
using Bridetra.BaseViewModel;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;


namespace Bridetra.DrareTia.DTO
{
   public class InvoiceJson:BaseViewModel.BaseViewModel
    {

        private int idKey_Company;
        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private DateTime tu_Ngay;

        public DateTime Tu_Ngay
        {
            get { return tu_Ngay; }
            set { tu_Ngay = value; OnPropertyChanged("Tu_Ngay"); }
        }

        private DateTime den_Ngay;

        public DateTime Den_Ngay
        {
            get { return den_Ngay; }
            set { den_Ngay = value; OnPropertyChanged("Den_Ngay"); }
        }
        private DateTime createdAt;

        public DateTime CreatedAt
        {
            get { return createdAt; }
            set { createdAt = value; OnPropertyChanged("CreatedAt"); }
        }
        private string loai_Hd;

        public string Loai_Hd
        {
            get { return loai_Hd; }
            set { loai_Hd = value; OnPropertyChanged("Loai_Hd"); }
        }

        private string ttXly;

        public string TtXly
        {
            get { return ttXly; }
            set { ttXly = value; OnPropertyChanged("TtXly"); }
        }
        private string json;

        public string Json
        {
            get { return json; }
            set { json = value; OnPropertyChanged("Json"); }
        }
        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }




        public InvoiceJson()
        {

        }

        /// <summary>
        /// IdKey_Company comes before idKey in the parameter list, the reverse of the assignments
        /// below, so positional callers must keep that order.
        /// </summary>
        public InvoiceJson(int idKey_Company, int idKey, bool isActive, DateTime tu_Ngay, DateTime den_Ngay, string loai_Hd, string ttXly, string json, DateTime createdAt)
        {
            this.IdKey = idKey;
            this.IdKey_Company = idKey_Company;
            this.IsActive = isActive;
            this.Tu_Ngay = tu_Ngay;
            this.Den_Ngay = den_Ngay;
            this.Loai_Hd = loai_Hd;
            this.TtXly = ttXly;
            this.Json = json;
            this.CreatedAt = createdAt;
        }


        public InvoiceJson(DataRow row)
        {
            // An empty key cell throws.
            this.IdKey =  int.Parse(row["idKey"].ToString());
            // The company key is parsed from text like IdKey, so an empty cell throws
            // FormatException here too.
            this.IdKey_Company = int.Parse(row["idKey_Company"].ToString());

            this.IsActive = (bool)row["isActive"];
            this.Loai_Hd = row["loai_Hd"].ToString();
            this.TtXly = row["ttXly"].ToString();
            this.Json = row["json"].ToString();

            // All three dates are unboxed directly, so every date column must hold a non-null
            // DateTime or construction throws InvalidCastException.
            this.Den_Ngay = (DateTime)row["den_Ngay"];
            this.Tu_Ngay =(DateTime) row["tu_Ngay"];
            this.CreatedAt = (DateTime)row["createdAt"];


        }
     
    }
}
