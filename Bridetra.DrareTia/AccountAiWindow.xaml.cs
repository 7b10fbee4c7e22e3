/*
 * Builds the window around a new AccountAiViewModel, which it binds as the DataContext, and caps
 * the window height at the height of the maximized primary screen.
 */
using Bridetra.DrareTia.ViewModel;
using Bridetra.BaseViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for AccountAiWindow.xaml
    /// </summary>
    public partial class AccountAiWindow : Window
    {
        public AccountAiWindow()
        {
            InitializeComponent();

            AccountAiViewModel _Viewmodel = new AccountAiViewModel();
            // Viewmodel and DataContext refer to the same instance, typed as the shared base class
            // so that callers can reach it without knowing the concrete type.
            Bridetra.BaseViewModel.BaseViewModel _viewmodel = _Viewmodel;
            Viewmodel = _Viewmodel;
            this.DataContext = _viewmodel;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
    }
}
