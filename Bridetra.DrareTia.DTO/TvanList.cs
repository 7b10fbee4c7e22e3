using Bridetra.BaseViewModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;


namespace Bridetra.DrareTia.DTO
{
   /// <summary>
   /// Bindable electronic-invoice service provider record with its code, tax number and links.
   /// </summary>
   public class TvanList:BaseViewModel.BaseViewModel
    {
        private int idKey;

        public int IdKey
        {
            get { return idKey; }
            set { idKey = value; OnPropertyChanged("IdKey"); }
        }
        private string tvan_Code;

        public string Tvan_Code
        {
            get { return tvan_Code; }
            set { tvan_Code = value; OnPropertyChanged("Tvan_Code"); }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }
        private string tvan_Mst;

        public string Tvan_Mst
        {
            get { return tvan_Mst; }
            set { tvan_Mst = value; OnPropertyChanged("Tvan_Mst"); }
        }
        private string link;

        public string Link
        {
            get { return link; }
            set { link = value; OnPropertyChanged("Link"); }
        }
        private string ex_Link;

        public string Ex_Link
        {
            get { return ex_Link; }
            set { ex_Link = value; OnPropertyChanged("Ex_Link"); }
        }
        private string ex_Link1;

        public string Ex_Link1
        {
            get { return ex_Link1; }
            set { ex_Link1 = value; OnPropertyChanged("Ex_Link1"); }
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

       
        public TvanList()
        {

        }

        public TvanList(int idKey, string tvan_Code, string name, string tvan_Mst, string link, string ex_Link, string ex_Link1, string ghi_Chu, int createdBy, int modifiedBy, bool isActive)
        {
            IdKey = idKey;
            Tvan_Code = tvan_Code;
            Name = name;
            Tvan_Mst = tvan_Mst;
            Link = link;
            Ex_Link = ex_Link;
            Ex_Link1 = ex_Link1;
            Ghi_Chu = ghi_Chu;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            IsActive = isActive;
            

        }


        /// <summary>
        /// Builds the provider from a database row; all columns below must exist.
        /// </summary>
        public TvanList(DataRow row)
        {
            // An empty or null key cell throws.
            this.IdKey = int.Parse(row["idKey"].ToString());
            this.Tvan_Code =row["Tvan_Code"].ToString();
            this.Name =row["Name"].ToString();
            this.Tvan_Mst =row["Tvan_Mst"].ToString();
            this.Link =row["Link"].ToString();
            this.Ex_Link =row["Ex_Link"].ToString();
            this.Ex_Link1 =row["Ex_Link1"].ToString();
            this.Ghi_Chu = row["ghi_Chu"].ToString();
            // A null modifiedBy (a row never edited) leaves ModifiedBy at 0, as in the customer and
            // flagged-company records.
            this.CreatedBy = int.Parse(row["createdBy"].ToString());
            if (!string.IsNullOrEmpty(row["modifiedBy"].ToString()))
                this.ModifiedBy = int.Parse(row["modifiedBy"].ToString());
            // Throws on a database null, since only a real bool can be unboxed.
            this.IsActive = (bool)row["isActive"];


        }

    }
}
