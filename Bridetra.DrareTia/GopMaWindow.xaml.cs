/*
 * Initializes its XAML and caps the window height at the maximized primary-screen height; no view
 * model or DataContext is assigned here.
 */
using Bridetra.DrareTia.UserControlDrareTia;
using Bridetra.Lib;
using Bridetra.BaseViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// Interaction logic for GopMaWindow.xaml
    /// </summary>
    public partial class GopMaWindow : Window
    {
        public GopMaWindow()
        {
            InitializeComponent();
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }
        /// <summary>
        /// Stays null unless a caller assigns it.
        /// </summary>
        public Bridetra.BaseViewModel.BaseViewModel Viewmodel { get; set; }
    }
}
