using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// One entry of the report list. Str_Key names the report file (report\<Str_Key>.rpt) and the query
    /// behind it; an entry whose Str_Key is PubSeparatorReportName is a separator line.
    /// </summary>
    public class Report : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Builds a report entry from a query row. IdKey must be non-NULL.
        /// </summary>
        public Report(DataRow row)
        {
            IdKey = (int)row["IdKey"];
            Str_Key = row["Str_Key"].ToString();
            Ten_Bc = row["Ten_Bc"].ToString();
            Tieu_De = row["Tieu_De"].ToString();
        }

        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }

        private string str_Key;

        public string Str_Key
        {
            get { return str_Key; }
            set { str_Key = value; OnPropertyChanged("Str_Key"); }
        }

        private string ten_Bc;

        public string Ten_Bc
        {
            get { return ten_Bc; }
            set { ten_Bc = value; OnPropertyChanged("Ten_Bc"); }
        }

        private string tieu_De;

        public string Tieu_De
        {
            get { return tieu_De; }
            set { tieu_De = value; OnPropertyChanged("Tieu_De"); }
        }

        /// <summary>
        /// The report list shows the report name.
        /// </summary>
        public override string ToString()
        {
            return Ten_Bc;
        }
    }
}
