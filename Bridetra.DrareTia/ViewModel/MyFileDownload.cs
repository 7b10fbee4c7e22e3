/*
 * Holds the data for one file download as plain get/set properties with no checks: the file
 * extension, a default save folder, a source folder, the downloaded file name, an error message,
 * and references to an Email, an Invoice and a ToKhai object.
 */
using Bridetra.DrareTia.DTO;
using Newtonsoft.Json;

namespace Bridetra.DrareTia.ViewModel
{
    public class MyFileDownload
    {
     
        string extention;
        string folderDefaultSave;
        string folderSource;
        string fileNameDownload;
        string erroMsg;

        Email email;
        Invoice invoice;
        ToKhai toKhai;

        /// <summary>
        /// Leaves every field null, so callers must set the properties they need before use.
        /// </summary>
        public MyFileDownload()
        {
        }

        /// <summary>
        /// The extension, the default save folder and the e-mail the file belongs to.
        /// </summary>
        public MyFileDownload(string extention, string folderDefaultSave,Email email)
        {
            // Assigns through the setters, which only store the value; Invoice, ToKhai,
            // FolderSource, FileNameDownload and ErroMsg stay null.
            Extention = extention;
            FolderDefaultSave = folderDefaultSave;
            Email = email;
        }

        public string FileNameDownload { get => fileNameDownload; set => fileNameDownload = value; }
        public string ErroMsg { get => erroMsg; set => erroMsg = value; }
        public string FolderSource { get => folderSource; set => folderSource = value; }
        public Email Email { get => email; set => email = value; }
        public Invoice Invoice { get => invoice; set => invoice = value; }
        public ToKhai ToKhai { get => toKhai; set => toKhai = value; }

        /// <summary>
        /// Full accessors, but no trimming or path validation happens here.
        /// </summary>
        public string FolderDefaultSave
        {
            get
            {
                return folderDefaultSave;
            }

            set
            {
                folderDefaultSave = value;
            }
        }

        public string Extention
        {
            get
            {
                return extention;
            }

            set
            {
                extention = value;
            }
        }
    }
}
