namespace Bridetra.DrareTia.DTO
{
    /// <summary>
    /// A tax declaration or payment slip listed on the tax-portal screen, with its grid selection flag.
    /// </summary>
    public class ToKhai : Bridetra.BaseViewModel.BaseViewModel
    {
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        private decimal soTien;

        public decimal SoTien
        {
            get { return soTien; }
            set { soTien = value; OnPropertyChanged("SoTien"); }
        }
    }
}
