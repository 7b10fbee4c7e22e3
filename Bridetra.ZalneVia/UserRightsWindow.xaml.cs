/*
 * Builds the window from XAML and stores the given Account. Then it sets one new
 * UserRightsViewModel as Viewmodel and DataContext and caps height at the primary screen's
 * maximized height.
 */
using System.Windows;
using System.Windows.Controls;
using Bridetra.ZalneVia.ViewModel;
using Bridetra.DrareTia.DTO;


namespace Bridetra.ZalneVia
{
    public partial class UserRightsWindow : System.Windows.Window
    {
        #region Khai báo thuộc tính

        private DrareTia.DTO.Account _ItemAccount;
        public DrareTia.DTO.Account ItemAccount
        {
            get { return _ItemAccount; }
            set { _ItemAccount = value; }
        }
        public UserRightsViewModel Viewmodel { get; set; }

        #endregion

        public UserRightsWindow(Account _ItemAccount)
        {
            this.InitializeComponent();
            // The parameter shares the backing field's name _ItemAccount and hides it, so the
            // value is stored through the ItemAccount property using this.
            this.ItemAccount = _ItemAccount;
            this.DataContext = Viewmodel = new UserRightsViewModel();
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
