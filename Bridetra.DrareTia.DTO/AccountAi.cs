using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// An AI (Gemini) account of the signed-in account (Id_Acc), signed in through its own browser
    /// profile named after Id.
    /// </summary>
    public class AccountAi : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Leaves the strings null, Phan_Loai 0 and IsActive false until assigned.
        /// </summary>
        public AccountAi()
        {
        }

        /// <summary>
        /// Builds an AI account from a query row. Phan_Loai and IsActive must be non-NULL.
        /// </summary>
        public AccountAi(DataRow row)
        {
            Id = row["Id"].ToString();
            Id_Acc = row["Id_Acc"].ToString();
            Ten_Tai_Khoan = row["Ten_Tai_Khoan"].ToString();
            Trang_Thai = row["Trang_Thai"].ToString();
            Email = row["Email"].ToString();
            // Unboxing needs the exact type. Phan_Loai must be an int column; a smallint or bigint
            // column throws InvalidCastException even with a value in range.
            Phan_Loai = (int)row["Phan_Loai"];
            IsActive = (bool)row["IsActive"];
            // Ghi_Chu and the other text columns become empty text when NULL.
            Ghi_Chu = row["Ghi_Chu"].ToString();
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }

        private string id_Acc;

        public string Id_Acc
        {
            get { return id_Acc; }
            set { id_Acc = value; OnPropertyChanged("Id_Acc"); }
        }

        private string ten_Tai_Khoan;

        public string Ten_Tai_Khoan
        {
            get { return ten_Tai_Khoan; }
            set { ten_Tai_Khoan = value; OnPropertyChanged("Ten_Tai_Khoan"); }
        }

        private string trang_Thai;

        public string Trang_Thai
        {
            get { return trang_Thai; }
            set { trang_Thai = value; OnPropertyChanged("Trang_Thai"); }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        private int phan_Loai;

        public int Phan_Loai
        {
            get { return phan_Loai; }
            set { phan_Loai = value; OnPropertyChanged("Phan_Loai"); }
        }

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }

        private string ghi_Chu;

        public string Ghi_Chu
        {
            get { return ghi_Chu; }
            set { ghi_Chu = value; OnPropertyChanged("Ghi_Chu"); }
        }
    }
}
