using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A stored foreign-contractor invoice, kept whole as the JSON of an Invoice.
    /// </summary>
    public class InvoiceNTNNJson : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Builds the record from a query row; a NULL Json becomes "".
        /// </summary>
        public InvoiceNTNNJson(DataRow row)
        {
            Json = row["Json"].ToString();
        }

        private string json;

        public string Json
        {
            get { return json; }
            set { json = value; OnPropertyChanged("Json"); }
        }
    }
}
