using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A product offered on the product-choice screen. IsUsed says whether the current account may open
    /// it, IsDefault whether it is the one opened first; Image_Cover is a file name under the login
    /// assembly's Pictures folder.
    /// </summary>
    public class SanPham : Bridetra.BaseViewModel.BaseViewModel
    {
        public SanPham()
        {
        }

        /// <summary>
        /// Builds a product from a query row joined with the account's subscription (IsUsed,
        /// IsDefault). The bit columns must be non-NULL.
        /// </summary>
        public SanPham(DataRow row)
        {
            Id = row["Id"].ToString();
            Ten_San_Pham = row["Ten_San_Pham"].ToString();
            Mo_Ta = row["Mo_Ta"].ToString();
            Image_Cover = row["Image_Cover"].ToString();
            Link_Video = row["Link_Video"].ToString();
            IsUsed = (bool)row["IsUsed"];
            IsDefault = (bool)row["IsDefault"];
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }

        private string ten_San_Pham;

        public string Ten_San_Pham
        {
            get { return ten_San_Pham; }
            set { ten_San_Pham = value; OnPropertyChanged("Ten_San_Pham"); }
        }

        private string mo_Ta;

        public string Mo_Ta
        {
            get { return mo_Ta; }
            set { mo_Ta = value; OnPropertyChanged("Mo_Ta"); }
        }

        private string image_Cover;

        public string Image_Cover
        {
            get { return image_Cover; }
            set { image_Cover = value; OnPropertyChanged("Image_Cover"); }
        }

        private string link_Video;

        public string Link_Video
        {
            get { return link_Video; }
            set { link_Video = value; OnPropertyChanged("Link_Video"); }
        }

        private bool isUsed;

        public bool IsUsed
        {
            get { return isUsed; }
            set { isUsed = value; OnPropertyChanged("IsUsed"); }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; OnPropertyChanged("IsDefault"); }
        }
    }
}
