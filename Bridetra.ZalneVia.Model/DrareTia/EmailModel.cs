using Bridetra.DrareTia.DTO;
using Bridetra.ZalneVia.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// The invoice mails of a company (Email), one row per Id_Email; invoices saved by hand get a
    /// record of their own with Subject "Add manual".
    /// </summary>
    public class EmailModel
    {
        /// <summary>
        /// Created on first read of Instance; the public constructor still allows separate
        /// instances.
        /// </summary>
        private static EmailModel instance;
        public static EmailModel Instance
        {
            get { if (instance == null) instance = new EmailModel(); return EmailModel.instance; }
            private set { EmailModel.instance = value; }
        }

        public EmailModel()
        {
        }

        /// <summary>
        /// Stores the mail record: replaced when its Id_Email is stored already, inserted
        /// otherwise. The record is the same for every licence tier (isProMax).
        /// </summary>
        public bool InsertUpdateData(bool isProMax, Email item)
        {
            // The check and the write run as one batch keyed on Id_Email. The update rewrites
            // every column, so the item must carry its full state, files included, not just the
            // changed flags.
            string query = @"IF EXISTS (SELECT 1 FROM [dbo].[Email] WHERE Id_Email = @Id_Email)
                                UPDATE [dbo].[Email] SET IdKey_Company = @IdKey_Company, DateReceived = @DateReceived, Subject = @Subject, From_Email = @From_Email, IsActive = @IsActive,
                                    IsChecked = @IsChecked, IsCheck_Nmua = @IsCheck_Nmua, IsDownload = @IsDownload, IsDuplicate = @IsDuplicate, IsIdentify = @IsIdentify, IsToInvoice = @IsToInvoice,
                                    IsManual = @IsManual, XmlFileName = @XmlFileName, PdfFileName = @PdfFileName, XmlFileBase64 = @XmlFileBase64, PdfFileBase64 = @PdfFileBase64
                                WHERE Id_Email = @Id_Email
                             ELSE
                                INSERT [dbo].[Email] (Id_Email, IdKey_Company, DateReceived, Subject, From_Email, IsActive, IsChecked, IsCheck_Nmua, IsDownload, IsDuplicate, IsIdentify, IsToInvoice,
                                    IsManual, XmlFileName, PdfFileName, XmlFileBase64, PdfFileBase64)
                                VALUES (@Id_Email, @IdKey_Company, @DateReceived, @Subject, @From_Email, @IsActive, @IsChecked, @IsCheck_Nmua, @IsDownload, @IsDuplicate, @IsIdentify, @IsToInvoice,
                                    @IsManual, @XmlFileName, @PdfFileName, @XmlFileBase64, @PdfFileBase64)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id_Email", item.Id_Email ?? ""),
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = item.IdKey_Company },
                new SqlParameter("@DateReceived", SqlDbType.DateTime) { Value = item.DateReceived },
                new SqlParameter("@Subject", item.Subject ?? ""),
                new SqlParameter("@From_Email", item.From_Email ?? ""),
                new SqlParameter("@IsActive", SqlDbType.Bit) { Value = item.IsActive },
                new SqlParameter("@IsChecked", SqlDbType.Bit) { Value = item.IsChecked },
                new SqlParameter("@IsCheck_Nmua", SqlDbType.Bit) { Value = item.IsCheck_Nmua },
                new SqlParameter("@IsDownload", SqlDbType.Bit) { Value = item.IsDownload },
                new SqlParameter("@IsDuplicate", SqlDbType.Bit) { Value = item.IsDuplicate },
                new SqlParameter("@IsIdentify", SqlDbType.Bit) { Value = item.IsIdentify },
                new SqlParameter("@IsToInvoice", SqlDbType.Bit) { Value = item.IsToInvoice },
                new SqlParameter("@IsManual", SqlDbType.Bit) { Value = item.IsManual },
                new SqlParameter("@XmlFileName", item.XmlFileName ?? ""),
                new SqlParameter("@PdfFileName", item.PdfFileName ?? ""),
                new SqlParameter("@XmlFileBase64", SqlDbType.NVarChar, -1) { Value = item.XmlFileBase64 ?? "" },
                new SqlParameter("@PdfFileBase64", SqlDbType.NVarChar, -1) { Value = item.PdfFileBase64 ?? "" }
            };
            return SqlExecute.NonQuery(query, parameters);
        }

        /// <summary>
        /// Every mail record of the company, the deleted ones (IsActive 0) included so that a mail
        /// deleted from the inbox is not received again; newest first.
        /// </summary>
        public List<Email> GetListModel(int idKey_Company)
        {
            List<Email> list = new List<Email>();
            // The Base64 columns are read too, so each row carries both whole files.
            string query = @"SELECT Id_Email, IdKey_Company, DateReceived, Subject, From_Email, IsActive, IsChecked, IsCheck_Nmua, IsDownload, IsDuplicate, IsIdentify, IsToInvoice,
                                IsManual, XmlFileName, PdfFileName, XmlFileBase64, PdfFileBase64
                             FROM [dbo].[Email] WHERE IdKey_Company = @IdKey_Company ORDER BY DateReceived DESC";
            DataTable data = DataProvider.Instance.ExecuteQueryWithPara(query, new SqlParameter[]
            {
                new SqlParameter("@IdKey_Company", SqlDbType.Int) { Value = idKey_Company }
            });
            foreach (DataRow row in data.Rows)
            {
                list.Add(new Email(row));
            }
            return list;
        }

        /// <summary>
        /// Deletes the mail from the inbox: the record stays, inactive (IsActive 0).
        /// </summary>
        public bool DeleteModel(string id_Email)
        {
            // A null id becomes "" and matches only a record stored with an empty Id_Email. Since
            // the row stays, InsertUpdateData with the same Id_Email later overwrites IsActive
            // again.
            return SqlExecute.NonQuery("UPDATE [dbo].[Email] SET IsActive = 0 WHERE Id_Email = @Id_Email",
                new SqlParameter("@Id_Email", id_Email ?? ""));
        }
    }
}
