/*
 * Code-behind for a window whose DataContext is a new UserRightsViewModel. It keeps the Account
 * passed to its constructor in ItemAccount, a plain property that raises no change notification.
 */
using System.Windows;
using Bridetra.Controls;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.DrareTia.ViewModel;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for UserRightsWindow.xaml
    /// </summary>
    public partial class UserRightsWindow : Window
    {
        #region ****************************DECLARE VARIABLES****************************
        private Account _ItemAccount;
        #endregion ****************************END OF DECLARE VARIABLES****************************

        #region ****************************PROPERTIES****************************
        public UserRightsViewModel Viewmodel { get; set; }
        public Account ItemAccount
        {
            get
            { return _ItemAccount; }
            set
            { _ItemAccount = value; }
        }
        #endregion ****************************EMD OF PROPERTIES****************************
        #region ****************************CONSTRUCTOR****************************
        /// <summary>
        /// Phương thức khởi tạo, bắt đầu load WINDOW.
        /// </summary>
        public UserRightsWindow(Account _ItemAccount)
        {
            InitializeComponent();
            // The account is stored before the view model is created, but it is not passed to the
            // view model here.
            ItemAccount = _ItemAccount;
            this.DataContext = Viewmodel = new UserRightsViewModel();
            // The height is capped at the primary screen's maximized height so the window stays
            // within the visible work area.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
        #endregion ****************************END OF CONSTRUCTOR****************************
    }
}
