/*
 * Code-behind for a window whose DataContext is a new VerifyAccountViewModel. It keeps the Account
 * given to its constructor in ItemAccCur, a plain property that raises no change notification.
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
    /// Interaction logic for VerifiedAccountWindow.xaml
    /// </summary>
    public partial class VerifiedAccountWindow : Window
    {
        #region ****************************DECLARE VARIABLES****************************
        private Account _ItemAccCur;
        #endregion ****************************END OF DECLARE VARIABLES****************************

        #region ****************************PROPERTIES****************************
        public VerifyAccountViewModel Viewmodel { get; set; }
        public Account ItemAccCur
        {
            get
            { return _ItemAccCur; }
            set
            { _ItemAccCur = value; }
        }
        #endregion ****************************EMD OF PROPERTIES****************************
        #region ****************************CONSTRUCTOR****************************
        /// <summary>
        /// Phương thức khởi tạo, bắt đầu load WINDOW.
        /// </summary>
        public VerifiedAccountWindow(Account itemAccCur)
        {
            InitializeComponent();
            // The height is capped at the primary screen's maximized height so the window fits the
            // visible work area.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = Viewmodel = new VerifyAccountViewModel();
            // ItemAccCur is assigned only after the view model has been built and set as
            // DataContext, so it is still null during those steps.
            ItemAccCur = itemAccCur;
        }
        #endregion ****************************END OF CONSTRUCTOR****************************
    }
}
