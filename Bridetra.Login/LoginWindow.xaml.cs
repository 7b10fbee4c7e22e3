/*
 * Creates the login window with a new LoginViewModel. The account-creation and forgotten-password
 * windows later take over that same instance through Viewmodel.
 */
using Bridetra.BaseViewModel;
using Bridetra.Login.ViewModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.Login
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : System.Windows.Window
    {
        public LoginViewModel Viewmodel { get; set; }

        public LoginWindow()
        {
            InitializeComponent();

            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;

            // The chained assignment makes one object both the binding source and Viewmodel.
            this.DataContext = this.Viewmodel = new LoginViewModel();
        }
    }
}
