/*
 * Pairs a boolean outcome with an email identifier string, both readable and writable through
 * plain properties.
 */
namespace Bridetra.DrareTia.ViewModel
{
    public class MyResultReadPdfToInvoice
    {
        string id_Email;
        bool bResult;
        /// <summary>
        /// Leaves the result false and the email identifier null.
        /// </summary>
        public MyResultReadPdfToInvoice()
        {

        }

        public MyResultReadPdfToInvoice(bool bResult, string id_Email)
        {
            Id_Email = id_Email;
            BResult = bResult;
        }

        public bool BResult { get => bResult; set => bResult = value; }
        public string Id_Email { get => id_Email; set => id_Email = value; }
    }
}
