using Bridetra.DrareTia.DTO;
using Bridetra.Lib;
using Bridetra.Resource;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;

namespace Bridetra.DrareTia.Model
{
    /// <summary>
    /// Invoice data kept on the server API (PHP pages under PublicVariable.PubConstLinkServer)
    /// rather than in the database: the buyer name/address accept flags and the invoices added by
    /// hand. Each call is a form POST; a reply with a success status means done.
    /// </summary>
    public class InvoiceServerModel
    {
        private static InvoiceServerModel instance;
        public static InvoiceServerModel Instance
        {
            get { if (instance == null) instance = new InvoiceServerModel(); return InvoiceServerModel.instance; }
            private set { InvoiceServerModel.instance = value; }
        }

        public InvoiceServerModel()
        {
        }

        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts the fields to the page. A failed request is written to the log file and gives
        /// false.
        /// </summary>
        private bool Post(string page, Dictionary<string, string> fields)
        {
            try
            {
                Uri uri = new Uri(new Uri(PublicVariable.PubConstLinkServer), page);
                using (HttpResponseMessage response = Client.PostAsync(uri, new FormUrlEncodedContent(fields)).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        BridetraLibrary.CreateLogFile(string.Format("{0}: {1}", uri, (int)response.StatusCode));
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                BridetraLibrary.CreateLogFile(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sends the invoices to the accept page (post_gps_invoice_accept_name.php,
        /// post_gps_invoice_accept_address.php or post_gps_invoice_not_accept_address.php); the
        /// accepted state travels in each invoice's IsCheckTen_Nmua / IsCheckDc_Nmua.
        /// </summary>
        public bool UpdateAcceptNban(bool isProMax, ObservableCollection<Invoice> list, string page)
        {
            return Post(page, new Dictionary<string, string>
            {
                { "IsProMax", isProMax ? "1" : "0" },
                { "IdKey_Company", PublicVariable.PubIdCompanyCurrent.ToString() },
                { "Data", JsonConvert.SerializeObject(list) }
            });
        }

        /// <summary>
        /// Deletes from the server the invoice added by hand under the mail record idEmail.
        /// </summary>
        public bool DeleteModel(bool isProMax, string idEmail)
        {
            return Post("post_gps_invoice_delete.php", new Dictionary<string, string>
            {
                { "IsProMax", isProMax ? "1" : "0" },
                { "IdKey_Company", PublicVariable.PubIdCompanyCurrent.ToString() },
                { "Id_Email", idEmail ?? "" }
            });
        }
    }
}
