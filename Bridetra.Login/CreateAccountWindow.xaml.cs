/*
 * Builds the account-creation window on the login window's view model. Both windows then bind to
 * one LoginViewModel instance, so changes made in either show in the other.
 */
using Bridetra.BaseViewModel;
using Bridetra.Lib;
using Bridetra.Login.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Login
{
    /// <summary>
    /// Interaction logic for CreateAccountWindow.xaml
    /// </summary>
    public partial class CreateAccountWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public CreateAccountWindow(LoginWindow loginWindow)
        {
            InitializeComponent();

            // Reads the login window's view model. A null loginWindow throws
            // NullReferenceException here, after InitializeComponent has already run.
            LoginViewModel _loginViewModel = (LoginViewModel)loginWindow.Viewmodel;
            BaseViewModel.BaseViewModel _loginBaseViewModel = (BaseViewModel.BaseViewModel)_loginViewModel;

            this.Viewmodel = _loginViewModel;
            this.DataContext = _loginBaseViewModel;

            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
