using System.Windows;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Window of the tax portal log-in: LoginToTaxViewModel (set by the caller as Viewmodel and
    /// DataContext) puts a UcLoginToTax into grdMain when the window has loaded.
    /// </summary>
    public partial class LoginHddtGdtWindow : Window
    {
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }

        public LoginHddtGdtWindow()
        {
            InitializeComponent();
        }
    }
}
