/*
 * Code-behind for a window that reuses the main window's existing view model instead of creating
 * its own, binds it as data context, and caps the window height at the primary screen's maximized
 * height.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.DrareTia.ViewModel;
using Bridetra.Lib;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia
{
    public partial class AddCompanyWindow : Window
    {
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
        public AddCompanyWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            MainViewModel mainViewModel = mainWindow.Viewmodel;
            Bridetra.BaseViewModel.BaseViewModel baseViewModel = mainViewModel;
            // Viewmodel and DataContext hold the same MainViewModel instance the main window uses,
            // so state changed through this window is seen there too.
            Viewmodel = mainViewModel;
            this.DataContext = baseViewModel;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
    }
}
