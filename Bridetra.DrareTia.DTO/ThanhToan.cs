using System;
using System.Data;

namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// One commission payment of a partner. TypePayment 2 is a payout, which the partner screen
    /// negates; Stt and Trang_Thai are filled by that screen, not read from the row.
    /// </summary>
    public class ThanhToan : Bridetra.BaseViewModel.BaseViewModel
    {
        /// <summary>
        /// Builds a payment from a query row. Every column read here must be non-NULL.
        /// </summary>
        public ThanhToan(DataRow row)
        {
            TypePayment = (int)row["TypePayment"];
            Tien_Ttoan = (decimal)row["Tien_Ttoan"];
            Ptram_Hhong = (decimal)row["Ptram_Hhong"];
            Tien_Hh = (decimal)row["Tien_Hh"];
            IsFinished = (bool)row["IsFinished"];
        }

        private int typePayment;

        public int TypePayment
        {
            get { return typePayment; }
            set { typePayment = value; OnPropertyChanged("TypePayment"); }
        }

        private decimal tien_Ttoan;

        public decimal Tien_Ttoan
        {
            get { return tien_Ttoan; }
            set { tien_Ttoan = value; OnPropertyChanged("Tien_Ttoan"); }
        }

        private decimal ptram_Hhong;

        public decimal Ptram_Hhong
        {
            get { return ptram_Hhong; }
            set { ptram_Hhong = value; OnPropertyChanged("Ptram_Hhong"); }
        }

        private decimal tien_Hh;

        public decimal Tien_Hh
        {
            get { return tien_Hh; }
            set { tien_Hh = value; OnPropertyChanged("Tien_Hh"); }
        }

        private bool isFinished;

        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; OnPropertyChanged("IsFinished"); }
        }

        private int stt;

        public int Stt
        {
            get { return stt; }
            set { stt = value; OnPropertyChanged("Stt"); }
        }

        private string trang_Thai;

        public string Trang_Thai
        {
            get { return trang_Thai; }
            set { trang_Thai = value; OnPropertyChanged("Trang_Thai"); }
        }
    }
}
