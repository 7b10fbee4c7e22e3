namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A stored support entry; the error dialog files one per failing class (FunctionName) with the
    /// error text in Content. IdKey_Parent -1 marks a top-level entry, Picture is an optional
    /// screenshot.
    /// </summary>
    public class Faq : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Only constructor: strings and Picture start null, every id and user field at 0.
        /// </summary>
        public Faq()
        {
        }

        private int idKey_Company;

        public int IdKey_Company
        {
            get { return idKey_Company; }
            set { idKey_Company = value; OnPropertyChanged("IdKey_Company"); }
        }

        private int idKey_Parent;

        /// <summary>
        /// Defaults to 0, not -1, so a top-level entry has to be given -1 explicitly after
        /// construction.
        /// </summary>
        public int IdKey_Parent
        {
            get { return idKey_Parent; }
            set { idKey_Parent = value; OnPropertyChanged("IdKey_Parent"); }
        }

        private int idKey_Type;

        public int IdKey_Type
        {
            get { return idKey_Type; }
            set { idKey_Type = value; OnPropertyChanged("IdKey_Type"); }
        }

        private string functionName;

        public string FunctionName
        {
            get { return functionName; }
            set { functionName = value; OnPropertyChanged("FunctionName"); }
        }

        private string content;

        public string Content
        {
            get { return content; }
            set { content = value; OnPropertyChanged("Content"); }
        }

        private byte[] picture;

        /// <summary>
        /// The setter keeps the array reference it is given; changing bytes inside that array
        /// afterwards raises no notification and changes this entry too.
        /// </summary>
        public byte[] Picture
        {
            get { return picture; }
            set { picture = value; OnPropertyChanged("Picture"); }
        }

        private string note;

        public string Note
        {
            get { return note; }
            set { note = value; OnPropertyChanged("Note"); }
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
    }
}
