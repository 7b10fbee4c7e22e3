/*
 * Opens the forgotten-password window on the login window's own LoginViewModel. Its bindings
 * therefore share state with the login and account-creation windows instead of holding their own.
 */
using Bridetra.BaseViewModel;
using Bridetra.Login.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Login
{
    /// <summary>
    /// Interaction logic for ForgotPasswordWindow.xaml
    /// </summary>
    public partial class ForgotPasswordWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public ForgotPasswordWindow(LoginWindow loginWindow)
        {
            InitializeComponent();

            // Caps the height at that of a maximized window on the primary screen, so a tall
            // layout cannot grow past it.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;

            LoginViewModel _loginViewModel = (LoginViewModel)loginWindow.Viewmodel;
            BaseViewModel.BaseViewModel _loginBaseViewModel = (BaseViewModel.BaseViewModel)_loginViewModel;

            this.Viewmodel = _loginViewModel;
            this.DataContext = _loginBaseViewModel;
        }
    }
}
