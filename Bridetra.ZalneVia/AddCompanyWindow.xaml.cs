/*
 * Opens over the main CRM window and binds to that window's own view model instead of a new one,
 * so whatever is changed here is already in the main window's state; its height is capped at the
 * maximized primary screen height.
 */
using Bridetra.BaseViewModel;
using Bridetra.ZalneVia.ViewModel;
using static Bridetra.Resource.PublicVariable;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bridetra.ZalneVia
{
    /// <summary>
    /// Interaction logic for AddCompanyWindow.xaml
    /// </summary>
    public partial class AddCompanyWindow : Window
    {
        public BaseViewModel.BaseViewModel Viewmodel { get; set; }
        public AddCompanyWindow(MainCrmWindow mainWindow)
        {
            InitializeComponent();

            this.DataContext = Viewmodel = mainWindow.Viewmodel;
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }

    }
}
