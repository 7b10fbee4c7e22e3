using Bridetra.DrareTia.ViewModel;
using System.Windows;

namespace Bridetra.DrareTia
{
    /// <summary>
    /// DrareTia's main window, opened after the product choice. It hosts the dashboard, the invoice
    /// look-up, the foreign-contractor invoices and the invoice mailbox, and opens the other windows
    /// from its menu. AddCompanyWindow shares its view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainViewModel Viewmodel { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // One view model for the window and its company dialog (AddCompanyWindow).
            this.DataContext = Viewmodel = new MainViewModel();
        }
    }
}
