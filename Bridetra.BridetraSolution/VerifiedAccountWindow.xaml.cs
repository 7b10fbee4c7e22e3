/*
 * Hosts the account email verification dialog. It caps the height at the maximized primary-screen
 * height, sets a new VerifyAccountViewModel as DataContext and Viewmodel, and keeps the given
 * account.
 */
using Bridetra.DrareTia.DTO;
using Bridetra.BridetraSolution.ViewModel;
using Bridetra.DrareTia.Model;
using Bridetra.Lib;
using Bridetra.Resource;
using System.Windows;
using System.Windows.Controls;
using Bridetra.BaseViewModel;

namespace Bridetra.BridetraSolution
{
    /// <summary>
    /// Interaction logic for VerifiedAccountWindow.xaml
    /// </summary>
    public partial class VerifiedAccountWindow : Window
    {
        #region -- Variable --

        private Account _ItemAccCur;
        #endregion

        public VerifyAccountViewModel Viewmodel { get; set; }

        public Account ItemAccCur { get => _ItemAccCur; set => _ItemAccCur = value; }

        public VerifiedAccountWindow(Account itemAccCur)
        {
            InitializeComponent();

            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            DataContext = Viewmodel = new ViewModel.VerifyAccountViewModel();

            // The view model copies this into its ItemAccount when LoadedWindowCommand runs, so it
            // must be set here first.
            ItemAccCur = itemAccCur;
        }
    }
}
