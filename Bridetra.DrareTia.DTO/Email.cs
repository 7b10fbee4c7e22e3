using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A received invoice e-mail and what was made of it: the attached XML/PDF (names and Base64
    /// content) and the check flags the inbox shows as a status.
    /// </summary>
    public class Email : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Leaves every flag false and the file names and Base64 strings null.
        /// </summary>
        public Email()
        {
        }

        /// <summary>
        /// Builds a mail record from a query row. The int, date and bit columns must be non-NULL.
        /// </summary>
        public Email(DataRow row)
        {
            Id_Email = row["Id_Email"].ToString();
            // IdKey_Company must be a non-NULL int column; a different integer type throws
            // InvalidCastException.
            IdKey_Company = (int)row["IdKey_Company"];
            DateReceived = (DateTime)row["DateReceived"];
            Subject = row["Subject"].ToString();
            From_Email = row["From_Email"].ToString();
            IsActive = (bool)row["IsActive"];
            // Each of these flags is cast directly, so one NULL among them aborts the whole
            // record.
            IsChecked = (bool)row["IsChecked"];
            IsCheck_Nmua = (bool)row["IsCheck_Nmua"];
            IsDownload = (bool)row["IsDownload"];
            IsDuplicate = (bool)row["IsDuplicate"];
            IsIdentify = (bool)row["IsIdentify"];
            IsToInvoice = (bool)row["IsToInvoice"];
            IsManual = (bool)row["IsManual"];
            // The names and Base64 contents are read independently, so a file name can be present
            // with empty content and the other way round.
            XmlFileName = row["XmlFileName"].ToString();
            PdfFileName = row["PdfFileName"].ToString();
            // The full Base64 text of each attachment is held in memory for every loaded record. A
            // NULL content becomes empty text.
            XmlFileBase64 = row["XmlFileBase64"].ToString();
            PdfFileBase64 = row["PdfFileBase64"].ToString();
        }

        private string id_Email;

        public string Id_Email
        {
            get { return id_Email; }
            set { id_Email = value; OnPropertyChanged("Id_Email"); }
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private DateTime dateReceived;

        public DateTime DateReceived
        {
            get { return dateReceived; }
            set { dateReceived = value; OnPropertyChanged("DateReceived"); }
        }

        private string subject;

        public string Subject
        {
            get { return subject; }
            set { subject = value; OnPropertyChanged("Subject"); }
        }

        private string from_Email;

        public string From_Email
        {
            get { return from_Email; }
            set { from_Email = value; OnPropertyChanged("From_Email"); }
        }

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }

        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private bool isCheck_Nmua;

        public bool IsCheck_Nmua
        {
            get { return isCheck_Nmua; }
            set { isCheck_Nmua = value; OnPropertyChanged("IsCheck_Nmua"); }
        }

        private bool isDownload;

        public bool IsDownload
        {
            get { return isDownload; }
            set { isDownload = value; OnPropertyChanged("IsDownload"); }
        }

        private bool isDuplicate;

        public bool IsDuplicate
        {
            get { return isDuplicate; }
            set { isDuplicate = value; OnPropertyChanged("IsDuplicate"); }
        }

        private bool isIdentify;

        public bool IsIdentify
        {
            get { return isIdentify; }
            set { isIdentify = value; OnPropertyChanged("IsIdentify"); }
        }

        private bool isToInvoice;

        public bool IsToInvoice
        {
            get { return isToInvoice; }
            set { isToInvoice = value; OnPropertyChanged("IsToInvoice"); }
        }

        private bool isManual;

        public bool IsManual
        {
            get { return isManual; }
            set { isManual = value; OnPropertyChanged("IsManual"); }
        }

        private string xmlFileName;

        public string XmlFileName
        {
            get { return xmlFileName; }
            set { xmlFileName = value; OnPropertyChanged("XmlFileName"); }
        }

        private string pdfFileName;

        public string PdfFileName
        {
            get { return pdfFileName; }
            set { pdfFileName = value; OnPropertyChanged("PdfFileName"); }
        }

        private string xmlFileBase64;

        public string XmlFileBase64
        {
            get { return xmlFileBase64; }
            set { xmlFileBase64 = value; OnPropertyChanged("XmlFileBase64"); }
        }

        private string pdfFileBase64;

        /// <summary>
        /// Each assignment raises a notification, even when a large string is set to the same
        /// value, so bindings to it are notified on every set.
        /// </summary>
        public string PdfFileBase64
        {
            get { return pdfFileBase64; }
            set { pdfFileBase64 = value; OnPropertyChanged("PdfFileBase64"); }
        }
    }
}
